/*
 * Moves its object along a list of path points and draws that path with a LineRenderer. Path
 * points are child objects with the Helper_Path name prefix under a separate PatrolPathGO.
 * UpdateLineInfo rebuilds the point list and the line from them whenever points are added, moved
 * or removed. StartPatrol records the start position and enables movement. FixedUpdate then steps
 * toward nextPathPoint, waits stayTimePerPoint at each point and notifies the PatrolComponentBase
 * on the same object, and StopPatrol returns the object to the recorded start.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatrolPathSet : MonoBehaviour
{
	public GameObject PathPrefab;

	private int patrolSize;

	private Vector3 m_NextPathPoint;

	private LineRenderer lineRenderer;

	private int lineIndex;

	public bool isLoop;

	public GameObject PatrolPathGO;

	public Vector3 m_Direction;

	private List<Vector3> m_PathList = new List<Vector3> ();

	private float m_stayTimer;

	public float MoveSpeed = 1f;

	public bool Is2DPatrol = true;

	private Vector3 oriPosition;

	public bool startPartol{ get; set; }

	public Color lineColor = Color.gray;

	public float stayTimePerPoint = 3f;

	public static PatrolPathSet CurrentEditPathSet {
		get;
		set;
	}

	public List<Vector3> PathPointsList {
		get{ return m_PathList; }
	}

	private bool finished;

	public void LoadPatrolIndexState (int index)
	{
		patrolIndex = index;
		m_stayTimer = 0;
		// Jumps to the point on x and y but keeps the object's own z; patrolIndex and the stay
		// timer restart from this point.
		transform.position = new Vector3 (PathPointsList [index].x, PathPointsList [index].y, transform.position.z);
		nextPathPoint = PathPointsList [index];
	}

	public void LoadPatrolIndexPosition (int index)
	{
		transform.position = new Vector3 (PathPointsList [index].x, PathPointsList [index].y, transform.position.z);
	}

	public int patrolIndex{ get; set; }

	public Vector3 nextPathPoint {
		get{ return m_NextPathPoint; }
		set { 
			m_NextPathPoint = value;
			// For 2D patrol the target takes the object's current z, so only x and y differ.
			if (Is2DPatrol)
				m_NextPathPoint.z = transform.position.z;
		}
	}

	public Vector3 currentPathPoint {
		get{ return transform.position; }
	}

	public bool isPause{ get; set; }

	void Awake ()
	{ 
		Init ();
	}

	public void CheckRequiredComponents ()
	{
		if (PatrolPathGO == null) {
			PatrolPathGO = new GameObject ("PatrolPath");
			if (MapCreater.instance != null) {
				PatrolPathGO.transform.parent = MapCreater.instance.helperLayer;
			}
		}

		if (lineRenderer == null) {
			GameObject go = new GameObject ("LineRenderer");
			lineRenderer = go.AddComponent<LineRenderer> ();
			go.transform.SetParent (transform);
		}
	}

	void OnDestroy ()
	{ 
		if (PatrolPathGO != null) {
			Destroy (PatrolPathGO);
		}
	}

	private void Init ()
	{
		CheckRequiredComponents ();

		lineRenderer.material = Resources.Load<Material> ("Prefabs/Components/DorviviaBug/LineMaterial");
		lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		lineRenderer.receiveShadows = false;
		lineRenderer.startColor = lineRenderer.endColor = lineColor;
		lineRenderer.startWidth = lineRenderer.endWidth = 0.08f;
	}

	public void RemovePartol ()
	{
		if (PatrolPathGO != null) {
			foreach (Transform child in PatrolPathGO.transform) {
				child.GetComponent<PathPointComponent> ().DestroySelfNow ();
			}
		}
	}

	/// <summary>
	///重置巡逻状态
	/// </summary>
	public void ReStartPatrol ()
	{
		isPause = false;
		StopPatrol ();
		StartPatrol ();
	}

	/// <summary>
	/// 开始巡逻
	/// </summary>
	public void StartPatrol ()
	{
		CheckRequiredComponents ();

		lineRenderer.enabled = false;
		PatrolPathGO.SetActive (false);

		// oriPosition is what ReSetThePatrol returns to, so it is captured before movement starts.
		oriPosition = transform.position;
		patrolSize = m_PathList.Count;
		// With no points the patrol stays off, but the line and point helpers have already been
		// hidden.
		if (patrolSize <= 0)
			return;

		nextPathPoint = m_PathList [0];
		startPartol = true;
	}

	/// <summary>
	/// 停止巡逻
	/// </summary>
	public void StopPatrol ()
	{
		patrolSize = m_PathList.Count;
		if (patrolSize <= 0)
			return;
		
		startPartol = false;
		// The path helpers reappear only in map editing mode, and the line only while the map is
		// not running.
		if (GameConfig.gameMode == GameMode.MapEditing) {
			if (!MapCreater.instance.isRun) {
				lineRenderer.enabled = true;
			}
			PatrolPathGO.SetActive (true);
		}
		ReSetThePatrol ();
	}

	public void AddNewPathPoint (GameObject obj)
	{
		CheckRequiredComponents ();
		var pathComp = obj.GetComponent<PathPointComponent> ();
		if (pathComp != null) {
			if (pathComp.patrolComponent == null)
				pathComp.patrolComponent = this;
		}
			
		obj.transform.parent = PatrolPathGO.transform;
		UpdateLineInfo ();
	}

	public void RemovePathPoint (GameObject obj)
	{
		UpdateLineInfo ();
	}

	public void OnPathPointChangePosition ()
	{
		UpdateLineInfo ();
	}

	public void OnPartolTargetSelected (bool isSelected)
	{
		CheckRequiredComponents ();
		if (isSelected) {
			lineRenderer.startColor = lineRenderer.endColor = Color.green;
			foreach (Transform child in PatrolPathGO.transform) {
				child.position = new Vector3 (child.position.x, child.position.y, -5);
			}

		} else {
			lineRenderer.startColor = lineRenderer.endColor = lineColor;
		}
	}

	public void UpdateLineInfo (float delayTime)
	{
		Invoke ("UpdateLineInfo", delayTime);
	}

	public void UpdateLineInfo ()
	{
		CheckRequiredComponents ();

		m_PathList.Clear ();
		Transform[] childTransforms = PatrolPathGO.GetComponentsInChildren<Transform> ();

		bool isStart = true;
		foreach (Transform child in childTransforms) { 
			// Only children whose names start with Helper_Path become points, in hierarchy order;
			// the first one is coloured black and every point's z is set to -5.
			if (child.name.StartsWith ("Helper_Path")) { 
				if (isStart) {
					isStart = false;
					child.GetComponent<SpriteRenderer> ().color = Color.black;
				}
				Vector3 childpos = child.position;
				childpos.z = -5;
				m_PathList.Add (childpos);
			}
		}

		patrolSize = m_PathList.Count;
		// One extra position closes the line: it repeats the first point when looping, otherwise
		// the last; e.g. 3 points give 4 positions.
		lineRenderer.positionCount = patrolSize + 1;
		if (patrolSize == 0)
			return;
		
		lineIndex = 0;
		while (lineIndex < m_PathList.Count) { 
			lineRenderer.SetPosition (lineIndex, m_PathList [lineIndex]);	
			lineIndex++;
		}

		if (isLoop) {  
			lineRenderer.SetPosition (lineIndex, m_PathList [0]);
		} else {  
			lineRenderer.SetPosition (lineIndex, m_PathList [m_PathList.Count - 1]);
		}
	}

	/// <summary>
	/// 巡逻状态检查
	/// </summary>
	/// <returns><c>true</c>, if runing state was checked, <c>false</c> otherwise.</returns>
	private bool CheckRuningState ()
	{
		if (startPartol == false) {
			return false;
		}

		if (isPause == true) { 
			return false;
		}

		if (finished == true) {
			return false;
		}

		if (PathPointsList.Count <= 0) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// 重置巡逻状态
	/// </summary>
	public void ReSetThePatrol ()
	{ 
		// Requires at least one path point because it reads m_PathList[0]; StopPatrol checks the
		// count before calling it.
		transform.position = oriPosition;
		patrolIndex = 0;
		nextPathPoint = m_PathList [patrolIndex];
		m_stayTimer = 0;
		finished = false;
	}

	/// <summary>
	/// 检查配置
	/// </summary>
	/// <returns><c>true</c>, if can update was checked, <c>false</c> otherwise.</returns>
	private bool CheckCanUpdate ()
	{
		return true;
	}

	void FixedUpdate ()
	{ 
		if (CheckRuningState () == false)
			return;

		//两个坐标点的差的标准长度
		float distanceLengthOffseted = MoveSpeed * Time.fixedDeltaTime * (MoveSpeed * Time.fixedDeltaTime);
		// The target counts as reached when the squared x/y distance is within 1.01 times the
		// squared step; e.g. MoveSpeed 1 and a 0.02 s step give 0.0004, so arrival happens within
		// about 0.0201 units and the object snaps onto the point.
		if (((Vector2)(nextPathPoint - currentPathPoint)).sqrMagnitude - distanceLengthOffseted <= (distanceLengthOffseted * 0.01f)) {
			transform.position = nextPathPoint;

			//触发控制机关的回调
			if (m_stayTimer == 0)
				gameObject.GetComponent<PatrolComponentBase> ().OnReachPatrolPoint (patrolIndex);

			//只有一个点的时候直接结束
			if (patrolSize == 1) {
				// A single-point path ends after the first arrival; finished then stops
				// FixedUpdate until ReSetThePatrol clears it.
				finished = true;
				return;
			}
			//停留
			if (stayTimePerPoint <= 0) {
				SetNextPathPosition ();
			} else {
				// Time at the point accumulates here; since the arrival callback runs only while
				// the timer is 0, it fires once per stop.
				m_stayTimer += Time.fixedDeltaTime;
				if (m_stayTimer >= stayTimePerPoint) {
					SetNextPathPosition ();
					m_stayTimer = 0;
				}
			}
		}
		// Runs on every active step; while waiting at a point the normalized direction is zero, so
		// the object stays put.
		RoateAndMoveToPosition ();
	}

	private bool pingPong;

	private void RoateAndMoveToPosition ()
	{

		m_Direction = ((Vector2)nextPathPoint - (Vector2)currentPathPoint).normalized;
		transform.position += m_Direction * MoveSpeed * Time.fixedDeltaTime;
		// z is set equal to y after each move.
		transform.position = new Vector3 (transform.position.x, transform.position.y, transform.position.y);
	}

	private void SetNextPathPosition ()
	{ 
		//往下走一个路径点
		patrolIndex = GetNextIndex ();  

		nextPathPoint = m_PathList [patrolIndex]; 
	}

	private int GetNextIndex ()
	{
		int index = patrolIndex;
		if (isLoop == true) {
			++index;
			// Looping wraps around, e.g. index 2 of 3 points becomes 0.
			index %= patrolSize;
		} else {
			//判断角标越界
			if (index >= patrolSize - 1) {
				pingPong = false;
			} else if (index <= 0) {
				pingPong = true;
			}
			if (pingPong) {
				++index;
			} else {
				--index;
			}
		}

		return index;
	}
}
