/*
 * Tracks the mouse each frame as a world position, moves a UI block cursor onto the hovered
 * terrain grid, and raises right-button down, up and hold events carrying that position. Other
 * code reaches it through the static instance. That code sets currentHoverTerrainGrid and
 * blockCursorState to steer the cursor and subscribes to the click events. Cursor locking goes
 * through cursorLockMode whenever the application loses or regains focus, or is paused or resumed.
 * The lock chosen depends on whether MapCreater.instance reports it is running.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 游标的点击监听类，单例
/// </summary>
public class CursorController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it is null before any instance wakes and refers to the most recently woken
	/// one if several exist.
	/// </summary>
	public static CursorController instance{ get; private set; }

	public Text locationLabel;

	[SerializeField]
	private Image m_BlockCursor;
	[SerializeField]
	private Animator m_PosCursorAnimator;

	public Vector2 cursorSize {
		get{ return m_BlockCursor.rectTransform.sizeDelta; }
		set{ m_BlockCursor.rectTransform.sizeDelta = value; }
	}

	//地块游标的状态，决定游标的匹配方式
	public BlockCursorState blockCursorState;

	public Transform currentHoverTerrainGrid{ get; set; } 

	public ComponentBase currentHoverComponent{ get; set; } 

	public bool isBlockCurorShow {
		get{ return m_BlockCursor.enabled; }
		set{ m_BlockCursor.enabled = value; }
	}

	public Vector3 currentWorldPos = new Vector3 ();

	/// <summary>
	/// 当前游标的堆朔位置
	/// </summary>
	/// <value>The current pos.</value>
	public Vector3 currentCursorPos {
		get{ return m_BlockCursor.transform.position; }
		set{ m_BlockCursor.transform.position = value; }
	}

	public delegate void ClickEvent (Vector3 worldPos);

	public event ClickEvent OnRightDown;

	public event ClickEvent OnRightUp;

	public event ClickEvent OnRightHold;

	private float halfImgLen;

	void Awake ()
	{
		instance = this;
	}

	void Start ()
	{  
		isBlockCurorShow = false;
	}

	void Update ()
	{
		// Runs before the button checks so each event receives this frame's world position.
		updateCursorStatus ();

		// The three checks are independent, so more than one event can fire in the same frame.
		if (Input.GetMouseButtonDown (1)) {
			if (OnRightDown != null)
				OnRightDown (currentWorldPos);
		} 
		if (Input.GetMouseButtonUp (1)) {
			if (OnRightUp != null)
				OnRightUp (currentWorldPos);
		}
		if (Input.GetMouseButton (1)) {
			if (OnRightHold != null)
				OnRightHold (currentWorldPos);
		}
	}

	public Vector3 lastClickPos{ get; set; }

	CursorLockMode m_CursorLockMode;

	public CursorLockMode cursorLockMode {
		get{ return m_CursorLockMode; }
		set {
			m_CursorLockMode = value;
			// In the editor only the stored value changes; Cursor.lockState is set only in a
			// player build.
			if (Application.isEditor)
				return;
			Cursor.lockState = m_CursorLockMode;
		}
	}

	public void ShowPosIconOneShot ()
	{
		m_PosCursorAnimator.transform.position = currentWorldPos;
		m_PosCursorAnimator.SetTrigger ("Click");
	}

	private void updateCursorStatus ()
	{
		currentWorldPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		if (locationLabel != null)
			locationLabel.text = "(" + currentWorldPos.x.ToString ("F2") + "," + currentWorldPos.y.ToString ("F2") + ")";

		// Stops here when nothing is hovered, the pointer is over a UI element, or the block
		// cursor is hidden, leaving the block cursor where it was; the world position and label
		// above are still refreshed.
		if (currentHoverTerrainGrid == null)
			return;
		if (EventSystem.current.IsPointerOverGameObject () || !isBlockCurorShow) {
			return;
		} 
		switch (blockCursorState) {   
		case BlockCursorState.Single:
			currentCursorPos = currentHoverTerrainGrid.position;
			break;
		case BlockCursorState.Quad:
			halfImgLen = 50;

			// Picks the mouse's quadrant relative to the grid centre on x and z, and offsets the
			// cursor by halfImgLen on both axes with y at 0; e.g. a grid at (100,0,100) with the
			// mouse at x 120, z 80 gives (150,0,50).
			if (currentWorldPos.x <= currentHoverTerrainGrid.transform.position.x && currentWorldPos.z <= currentHoverTerrainGrid.transform.position.z)
				currentCursorPos = new Vector3 (currentHoverTerrainGrid.transform.position.x - halfImgLen, 0, currentHoverTerrainGrid.transform.position.z - halfImgLen);
			else if (currentWorldPos.x > currentHoverTerrainGrid.transform.position.x && currentWorldPos.z <= currentHoverTerrainGrid.transform.position.z)
				currentCursorPos = new Vector3 (currentHoverTerrainGrid.transform.position.x + halfImgLen, 0, currentHoverTerrainGrid.transform.position.z - halfImgLen);
			else if (currentWorldPos.x <= currentHoverTerrainGrid.transform.position.x && currentWorldPos.z > currentHoverTerrainGrid.transform.position.z)
				currentCursorPos = new Vector3 (currentHoverTerrainGrid.transform.position.x - halfImgLen, 0, currentHoverTerrainGrid.transform.position.z + halfImgLen);
			else if (currentWorldPos.x > currentHoverTerrainGrid.transform.position.x && currentWorldPos.z > currentHoverTerrainGrid.transform.position.z)
				currentCursorPos = new Vector3 (currentHoverTerrainGrid.transform.position.x + halfImgLen, 0, currentHoverTerrainGrid.transform.position.z + halfImgLen);
			
			break; 
		}
	}

	/// <summary>
	/// 当应用失去焦点
	/// </summary>
	/// <param name="focus">If set to <c>true</c> focus.</param>
	void OnApplicationFocus (bool focus)
	{
		if (!focus) {
			cursorLockMode = CursorLockMode.None;
		} else {
			// Regaining focus or resuming locks the cursor only while the map is running.
			if (MapCreater.instance.isRun)
				cursorLockMode = CursorLockMode.Locked;
			else
				cursorLockMode = CursorLockMode.None;
		}
	}

	/// <summary>
	/// 当应用暂停
	/// </summary>
	/// <param name="pause">If set to <c>true</c> pause.</param>
	void OnApplicationPause (bool pause)
	{
		if (pause) {
			cursorLockMode = CursorLockMode.None;
		} else {
			if (MapCreater.instance.isRun)
				cursorLockMode = CursorLockMode.Locked;
			else
				cursorLockMode = CursorLockMode.None;
		}
	}
}
