/*
 * A map component that turns player contact into switch signals for one linked target component.
 * At runtime a child "RuntimeTriggerCollider" reports enters and exits, players inside are tracked
 * in m_TriggerList, the press state is broadcast through NetComponent, and
 * SendMessageToTargetComponent switches the target and draws a line effect. Without needKeep the
 * zone fires once and then disables itself; with needKeep it keeps signalling until the last
 * player leaves. In the map editor it offers size, link and mode controls, saves the target as an
 * ID, and resolves that ID in LaterInit after every component exists.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using LitJson;
using DG.Tweening;
using UnityEngine.Events;

/// <summary>
/// 触发区组件
/// </summary>
public class TriggerZone : ComponentBase {

	ComponentBase m_TargetComponent;
	EffectBase lastEffect;
	[HideInInspector]
	public bool Triggered;
	/// <summary>
	/// Static, so it holds a single zone at a time: the one whose link toggle is on.
	/// OnFinishSelectTarget or switching the toggle off clears it.
	/// </summary>
	public static TriggerZone LastSettingTriggerZone;
	/// <summary>
	/// Players currently inside; OnEnterEffect checks Contains, so each object appears at most
	/// once.
	/// </summary>
	private List<GameObject> m_TriggerList = new List<GameObject>();
	/// <summary>
	/// For a one-shot zone this is cleared after the first signal reaches the target, which blocks
	/// both CheckEffectCondition and further signals until ReSetTriggerState re-arms it in Stop.
	/// </summary>
	private bool m_TriggerWork = true;
	public bool toSetTargetOnByTrigger = true;
	/// <summary>
	/// -1 means no link; it is filled by ConfigWithJsonData and turned into m_TargetComponent in
	/// LaterInit.
	/// </summary>
	private int targetComponentID = -1;

	public bool isDown
	{
		get;
		set;
	}

	/// <summary>
	/// 大小（只是缩放scale）
	/// </summary>
	public float Size
	{
		get
		{
			return transform.localScale.x;
		}
		set
		{
			// Scaling is uniform, and the getter reads only x.
			transform.localScale = new Vector3(value, value, value);
		}
	}
	
	BoxCollider2D mRuntimeTriggerCollider;
	/// <summary>
	/// 运行时的碰撞框
	/// </summary>
	private BoxCollider2D runtimeEffectCollider
	{
		get
		{
			// The enter and exit handlers are subscribed only on this first lookup, so the zone
			// receives no events until Run or Stop first reads this property.
			if (mRuntimeTriggerCollider == null) {
				mRuntimeTriggerCollider = transform.Find ("RuntimeTriggerCollider").GetComponent<BoxCollider2D> ();
				var rcc = mRuntimeTriggerCollider.gameObject.GetComponent<CollisionChecker2D> ();
				rcc.TriggerEnter2D += OnEnterEffect;
				rcc.TriggerExit2D += OnExitEffect;
			}
			return mRuntimeTriggerCollider;
		}
	}
	bool CheckEffectCondition(Collider2D other) {
		if (m_TriggerWork && other.CompareTag("Player")) {
			// In multiplayer only the server reacts to contact; clients receive the state through
			// OnSyncActionCallBack.
			if (GameConfig.gameMode == GameMode.MultiPlaying) {
				return NetworkServer.active;
			}else{
				return true;
			}
		}
		return false;
	}
	// 需要维持吗
	private bool m_NeedKeep = false;
	public bool needKeep {
		get {
			return m_NeedKeep;
		}
	}

	protected override void Awake ()
	{
		base.Awake ();
		m_NetComponent = GetComponent<NetComponent>();
	}

	/// <summary>
	/// 触发触发区触发区
	/// </summary>
	/// <param name="other">Other.</param>
	private void OnEnterEffect(Collider2D other)
	{
		if (CheckEffectCondition(other) && !m_TriggerList.Contains(other.gameObject)) {
			// 添加触发对象
			m_TriggerList.Add(other.gameObject);
			isDown = true;
			// Action type 0 carries the bool as text, so other peers replay the same signal.
			m_NetComponent.DoActionSync (0, true.ToString());
			SendMessageToTargetComponent(true);

			// Only one-shot zones set Triggered, the single value written by SaveStateToJson.
			if (!m_NeedKeep) {
				Triggered = true;
			}
		}
	}

	NetComponent m_NetComponent;
	public override void OnSyncActionCallBack (int actionType, string parameters)
	{
		base.OnSyncActionCallBack (actionType, parameters);
		if (actionType == 0) {
			bool enterTrigger;
			// If parsing fails, enterTrigger stays false and the message is treated as an exit.
			bool.TryParse (parameters, out enterTrigger);
			SendMessageToTargetComponent (enterTrigger);
		}
	}

	/// <summary>
	/// 玩家死的
	/// </summary>
	/// <param name="player">Player.</param>
	private void OnPlayerDeadEvent(PlayerAction player)
	{
		// Unlike an exit, a death clears isDown even while other players remain, sends nothing
		// over the network, and releases the target only for needKeep zones.
		if (m_TriggerList.Contains(player.gameObject)) {
			m_TriggerList.Remove(player.gameObject);
			isDown = false;
			if (m_TriggerList.Count <= 0 && m_NeedKeep) {
				SendMessageToTargetComponent(false);
			}
		}
	}

	void OnRetry() {
		// Outside multiplayer, a retry removes both local players from the zone in the same way as
		// a death.
		if (GameConfig.gameMode != GameMode.MultiPlaying && PlayerManager.instance != null) {
			if (PlayerManager.instance.secondaryPlayer != null) {
				GameObject secondary = PlayerManager.instance.secondaryPlayer.gameObject;
				if (m_TriggerList.Contains (secondary)) {
					m_TriggerList.Remove (secondary);
					isDown = false;
					if (m_TriggerList.Count <= 0 && m_NeedKeep) {
						SendMessageToTargetComponent (false);
					}
				}
			}
			if (PlayerManager.instance.primaryPlayer != null) {
				GameObject primary = PlayerManager.instance.primaryPlayer.gameObject;
				if (m_TriggerList.Contains (primary)) {
					m_TriggerList.Remove (primary);
					isDown = false;
					if (m_TriggerList.Count <= 0 && m_NeedKeep) {
						SendMessageToTargetComponent (false);
					}
				}
			}

		}
	}


	protected override void OnEnable ()
	{
		base.OnEnable();

        Messenger.AddListener<PlayerAction>("PlayerDead", OnPlayerDeadEvent);
		Messenger.AddListener("AllComponentRun", OnAllCompsRun);
		Messenger.AddListener (StoryEvent.Event_Retry.ToString (), OnRetry);
	}
	private void OnDisable()
	{
		Messenger.RemoveListener<PlayerAction>("PlayerDead", OnPlayerDeadEvent);
		Messenger.RemoveListener("AllComponentRun", OnAllCompsRun);
		Messenger.RemoveListener (StoryEvent.Event_Retry.ToString (), OnRetry);
    }
	/// <summary>
	/// When all components start, the target is put into the opposite state: OnSwitchOff if this
	/// zone switches it on, OnSwitchOn if it switches it off.
	/// </summary>
	private void OnAllCompsRun() {
		if (m_TargetComponent) {
			if (toSetTargetOnByTrigger) {
				m_TargetComponent.OnSwitchOff();
			}else{
				m_TargetComponent.OnSwitchOn();
			}
		}
    }

    /// <summary>
    /// 场景对象离开触发区触发区
    /// </summary>
    /// <param name="other">Other.</param>
    private void OnExitEffect(Collider2D other)
	{
		if (CheckEffectCondition(other)) {
			m_TriggerList.Remove(other.gameObject);
			// The release signal goes out only when the list is empty, so with two players inside,
			// the first one leaving sends nothing.
			if (m_TriggerList.Count <= 0) {
				isDown = false;
				m_NetComponent.DoActionSync (0, false.ToString());
				SendMessageToTargetComponent(false);
			}
		}
    }
    /// <summary>
    /// 向目标写入消息
    /// </summary>
    /// <param name="enterTrigger">If set to <c>true</c> enter trigger.</param>
    private void SendMessageToTargetComponent(bool enterTrigger) {
		// The animator and sound update even after m_TriggerWork is cleared, so a spent one-shot
		// zone still animates.
		animator.SetBool("IsTrigger", enterTrigger);
		if (enterTrigger && isVisible) {
			AudioManager.instance.Play2DSEAtPoint (SE.switch_on, new Vector2(transform.position.x, transform.position.y));
		}
		if (m_TriggerWork && m_TargetComponent != null) {
			if (!m_NeedKeep) {
				m_TriggerWork = false;
			}
			// Example: with toSetTargetOnByTrigger true, a press takes this branch and switches
			// the target on, and a release goes to the else branch and switches it off. With
			// false, the roles swap.
			if (enterTrigger == toSetTargetOnByTrigger) {

				m_TargetComponent.latestTrigger = this;
				// A release switches the target only when its IsAllTriggerUp() returns true; a
				// press switches it at once.
				if (!enterTrigger) {
					if (m_TargetComponent.IsAllTriggerUp())
						m_TargetComponent.OnSwitchOn ();
				}else {
					m_TargetComponent.OnSwitchOn ();
				}

				// needKeep zones reuse one line effect with a lifetime of 0 held in the field;
				// one-shot zones create a fresh effect with a lifetime of 1 for each signal.
				if (m_NeedKeep) {
					if (lastEffect == null) {
						// This local shadows the field; it is stored back into the field just
						// below.
						EffectLineLast lastEffect = (EffectLineLast)EffectManager.instance.CreateEffect ("Fx_InfoLineLast", false).SetToTarget(transform).SetLifeTime(0);
						lastEffect.TargetPosition = m_TargetComponent.transform.position;
						
						this.lastEffect = lastEffect;
					}
					// This branch runs when enterTrigger equals the setting, so here Birth is
					// reached on a press and Death on a release.
					if (toSetTargetOnByTrigger) {
						lastEffect.Birth ();
					}else {
						lastEffect.Death ();
					}

				}else {
					EffectLineLast lastEffect = (EffectLineLast)EffectManager.instance.CreateEffect ("Fx_InfoLineLast", false).SetToTarget(transform).SetLifeTime(1);
					lastEffect.TargetPosition = m_TargetComponent.transform.position;
					lastEffect.Birth ();
				}
				
			}else {

				m_TargetComponent.latestTrigger = this;
				if (!enterTrigger) {
					if (m_TargetComponent.IsAllTriggerUp())
						m_TargetComponent.OnSwitchOff ();
				}else {
					m_TargetComponent.OnSwitchOff ();
				}

				if (m_NeedKeep) {
					if (lastEffect == null) {
						EffectLineLast lastEffect = (EffectLineLast)EffectManager.instance.CreateEffect ("Fx_InfoLineLast", false).SetToTarget(transform).SetLifeTime(0);
						lastEffect.TargetPosition = m_TargetComponent.transform.position;
						
						this.lastEffect = lastEffect;
					}
					// Here enterTrigger differs from the setting, so Birth again follows a press
					// and Death a release; clearing the field makes the next press create a new
					// effect.
					if (!toSetTargetOnByTrigger) {
						lastEffect.Birth ();
					}else {
						lastEffect.Death ();
						lastEffect = null;
					}

				}else {
					EffectLineLast lastEffect = (EffectLineLast)EffectManager.instance.CreateEffect ("Fx_InfoLineLast", false).SetToTarget(transform).SetLifeTime(1);
					lastEffect.TargetPosition = m_TargetComponent.transform.position;
					lastEffect.Birth ();
				}
				
			}
		}
	}
	public override void Run ()
	{
		base.Run ();
		// At runtime the editor collider is swapped for the trigger collider, and reading
		// runtimeEffectCollider also wires the enter and exit events.
		mainCollider.enabled = false;
		runtimeEffectCollider.enabled = true;
		animator.enabled = true;
		ShowLineToTarget (false);
		// This subscription is added on every Run and removed in Stop, so the two calls must stay
		// paired.
		Messenger.AddListener (StoryEvent.Event_GameStart.ToString(), OnGameStart);
	}
	void OnGameStart() {
		if (lastEffect != null) {
			lastEffect.Death ();
			lastEffect = null;
		}
	}
	public override void Stop ()
	{
		base.Stop ();
		// The main collider comes back only in the map editor.
		if (GameConfig.gameMode == GameMode.MapEditing) {
			mainCollider.enabled = true;
		}
		runtimeEffectCollider.enabled = false;
		animator.enabled = false;
		ReSetTriggerState ();
		Messenger.RemoveListener (StoryEvent.Event_GameStart.ToString(), OnGameStart);
	}

	/// <summary>
	/// 重置触发器状态数据
	/// </summary>
	void ReSetTriggerState() {
		// Empties the player list, re-arms a one-shot zone, restores the editor line and kills any
		// lasting effect; Triggered is left as it is.
		m_TriggerList.Clear();
		m_TriggerWork = true;
		ShowLineToTarget (true);
		animator.SetBool ("IsTrigger", false);
		if (lastEffect != null) {
			lastEffect.Death ();
			lastEffect = null;
		}
    }
	/// <summary>
	/// 将该组件转换成json，用于数据保存
	/// </summary>
	/// <returns>The json data.</returns>
	public override JsonData WriteToJsonData ()
	{
		JsonData jd = base.WriteToJsonData();
		jd["Size"] = (double)Size;
		// The target is stored by ID, with -1 when none is linked, because references can't go
		// into JSON.
		jd["TargetComponentID"] = m_TargetComponent != null ? m_TargetComponent.GetComponentID () : -1;
		jd["NeedKeep"] = m_NeedKeep;
		jd["IsSetTargetOn"] = toSetTargetOnByTrigger;
		return jd;
	}
	/// <summary>
	/// 通过json数据配置组件初始化的数据
	/// </summary>
	/// <param name="jsonData">Json data.</param>
	public override void ConfigWithJsonData (JsonData jsonData)
	{
		base.ConfigWithJsonData (jsonData);
		// LitJson holds numbers as double, hence the double cast; these keys must match
		// WriteToJsonData.
		Size = (float)(double)jsonData["Size"];
		targetComponentID = (int)jsonData["TargetComponentID"];
		m_NeedKeep = (bool)jsonData["NeedKeep"];
		toSetTargetOnByTrigger = (bool)jsonData["IsSetTargetOn"];
	}
	/// <summary>
	/// 如果该组件需要关联到其他组件，请使用该方法进行后期初始化（即所有组件都创建完毕后的初始化工作）
	/// </summary>
	public override void LaterInit ()
	{
		base.LaterInit ();
		if (targetComponentID != -1) {
			// A linear scan; if no component matches and m_TargetComponent is null, AttachEvent
			// does nothing.
			foreach (ComponentBase cb in MapCreater.instance.allPlacedComponents) {
				if (cb.GetComponentID () == targetComponentID) {
					m_TargetComponent = cb;
					break;
				}
			}
			AttachEvent ();
			if (GameConfig.gameMode == GameMode.MapEditing) {
				ShowLineToTarget (true);
			}
		}
	}
	/// <summary>
	/// 将该组件转换成json，用于游戏保存
	/// </summary>
	/// <returns>The state to json.</returns>
	public override JsonData SaveStateToJson ()
	{
		JsonData jd = base.SaveStateToJson ();
		jd["Triggered"] = Triggered;
		return jd;
	}
	/// <summary>
	/// 通过json数据配置组件的状态数据
	/// </summary>
	/// <param name="jsonData">Json data.</param>
	public override void LoadSaveJsonData (JsonData jsonData)
	{
		base.LoadSaveJsonData (jsonData);
		Triggered = (bool)jsonData["Triggered"];
		// Restoring a triggered zone replays the press signal to the target.
		if (Triggered) {
			SendMessageToTargetComponent (true);
			isDown = true;
			animator.SetBool ("IsTrigger", true);
		}
	}

	#region 设置相关参数
	CustomSlider m_SizeSlider;
	/// <summary>
	/// Size 滑动条
	/// </summary>
	private CustomSlider sizeSlider {
		get {
			if (m_SizeSlider == null) {
				// The slider spans 1 to 10, starts at the current Size, and is created on first
				// access under the custom UI panel.
				m_SizeSlider = CommonTools.CreateSlider("体积", new Vector3(0, -50), 1, 10, Size, customUiController.GetRectTransform());
				m_SizeSlider.displayStyle = SliderDisplayStyle.Decimal;
				m_SizeSlider.onValueChanged.AddListener(delegate(float v) {
					Size = TelvaTix.GetSliderValueOnShow(v);
				});
			}
			return m_SizeSlider;
		}
	}
	/// <summary>
	/// 开始选择目标
	/// </summary>
	/// <value><c>true</c> if start choose target; otherwise, <c>false</c>.</value>
	public bool startChooseTarget {
		get {
			return startChooseTargetToggle.isOn;
		}
		set {
			startChooseTargetToggle.isOn = value;
		}
	}
	/// <summary>
	/// 完成了选择目标
	/// </summary>
	/// <param name="target">Target.</param>
	public void OnFinishSelectTarget(ComponentBase target) {
		// Order matters: the old target is detached before the new one is attached, so events are
		// never subscribed to both.
		TriggerZone.LastSettingTriggerZone = null;
		DeAttachEvent ();
		m_TargetComponent = target;
		AttachEvent ();
		ShowLineToTarget (true);
	}
	private void DeAttachEvent() {
		if (m_TargetComponent != null) {
			m_TargetComponent.OnEditorUpdatePositionEvent -= OnTargetUpdatePositionInEditor;
			// The zone's own position event is also hooked, so the line redraws in the editor when
			// either end moves.
			OnEditorUpdatePositionEvent -= OnTargetUpdatePositionInEditor;
			m_TargetComponent.OnRemovedEvent -= OnTargetRemoved;
			// These calls unregister this zone from the target or register it with the target,
			// keeping the target's list of zones in step with the subscribed events.
			m_TargetComponent.RemoveTriggerZone (this);
		}
	}

	private void AttachEvent() {
		if (m_TargetComponent != null) {
			m_TargetComponent.OnEditorUpdatePositionEvent += OnTargetUpdatePositionInEditor;
			OnEditorUpdatePositionEvent += OnTargetUpdatePositionInEditor;
			m_TargetComponent.OnRemovedEvent += OnTargetRemoved;
			m_TargetComponent.AddTriggerZone (this);
		}
	}

	private void OnTargetRemoved ()
	{
		ShowLineToTarget(false);
		startChooseTargetToggle.isOn = false;
	}

	private void OnTargetUpdatePositionInEditor() {
		UpdateLineInfo();
    }

	LineRenderer m_LineRenderer;
	LineRenderer lineRenderer {
		get {
			if (m_LineRenderer == null) {
				m_LineRenderer = transform.Find("Line").GetComponent<LineRenderer>();
				// The line is reparented to the helper layer, so the zone's scale and rotation
				// don't bend it; for the same reason OnRemoved must destroy it separately.
				m_LineRenderer.transform.parent = MapCreater.instance.helperLayer;
			}
			return m_LineRenderer;
		}
	}
	/// <summary>
	/// 显示对目标的一条线
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	void ShowLineToTarget(bool show = true) {
		// A call with show true but no target still ends with the line disabled, by the final
		// check.
		if (show && m_TargetComponent != null) {
			lineRenderer.enabled = show;
			lineRenderer.positionCount = 2;
			UpdateLineInfo ();
		}else if (!show) {
			lineRenderer.enabled = show;
		}
		if (m_TargetComponent == null) {
			lineRenderer.enabled = false;
		}
    }
	void UpdateLineInfo() {
		if (m_TargetComponent == null)
			return;
		// The line is redrawn only while the target is not running.
		if (m_TargetComponent.isRun)
			return;
		Vector3 firstPoint = new Vector3 (transform.position.x, transform.position.y, -5);
		Vector3 endPoint = new Vector3 (m_TargetComponent.transform.position.x, m_TargetComponent.transform.position.y, -5);
		lineRenderer.SetPosition (0, firstPoint);
		lineRenderer.SetPosition (1, endPoint);
	}
	/// <summary>
	/// 开始选择目标button面板
	/// </summary>
	CustomToggle m_StartChooseTargetToggle;
	private CustomToggle startChooseTargetToggle {
		get {
			if (m_StartChooseTargetToggle == null) {
				// The toggle starts on when a target is already linked.
				m_StartChooseTargetToggle = CommonTools.CreateToggle("开始关联", new Vector3(0, -75), m_TargetComponent != null, customUiController.GetRectTransform());
				m_StartChooseTargetToggle.onValueChanged.AddListener(delegate(bool isOn) {
					if (isOn) {
						TriggerZone.LastSettingTriggerZone = this;
					}else {
						TriggerZone.LastSettingTriggerZone = null;
						// Turning the toggle off unlinks the target completely, not just the line.
						DeAttachEvent ();
						m_TargetComponent = null;
						ShowLineToTarget (false);
					}
				});
			}
			return m_StartChooseTargetToggle;
		}
	}
	/// <summary>
	/// 该触发区是用来触发目标开始运行还是停止运行
	/// </summary>
	CustomToggle m_SetTargetOnToggle;
	private CustomToggle setTargetOnToggle {
		get {
			if (m_SetTargetOnToggle == null) {
				m_SetTargetOnToggle = CommonTools.CreateToggle("关联启动", new Vector3(0, -100), toSetTargetOnByTrigger, customUiController.GetRectTransform());
				m_SetTargetOnToggle.onValueChanged.AddListener(delegate(bool isOn) {
					// Changing this takes effect on the next signal and is saved under
					// IsSetTargetOn.
					toSetTargetOnByTrigger = isOn;
				});
			}
			return m_SetTargetOnToggle;
		}
	}
	/// <summary>
	/// 该触发区是否需要持续给目标信号
	/// </summary>
	CustomToggle m_NeedKeepToggle;
	private CustomToggle needKeepToggle {
		get {
			if (m_NeedKeepToggle == null) {
				m_NeedKeepToggle = CommonTools.CreateToggle("需要维持", new Vector3(0, -125), m_NeedKeep, customUiController.GetRectTransform());
				m_NeedKeepToggle.onValueChanged.AddListener(delegate(bool isOn) {
					m_NeedKeep = isOn;
				});
			}
			return m_NeedKeepToggle;
		}
	}

	public override bool isSelected {
		set {
			base.isSelected = value;
			// The first selection creates the four controls lazily through their properties.
			if (m_IsSelected) {
				sizeSlider.gameObject.SetActive(true);
				startChooseTargetToggle.gameObject.SetActive(true);
				setTargetOnToggle.gameObject.SetActive(true);
				needKeepToggle.gameObject.SetActive(true);
			}else {
				sizeSlider.gameObject.SetActive(false);
				startChooseTargetToggle.gameObject.SetActive(false);
				setTargetOnToggle.gameObject.SetActive(false);
				needKeepToggle.gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// 当该组件从地图中移除时被执行
	/// </summary>
	public override void OnRemoved ()
	{
		base.OnRemoved ();
		DeAttachEvent ();
		// The line is no longer a child of this zone, so it has to be destroyed here explicitly.
		if (m_LineRenderer != null) {
			Destroy (m_LineRenderer.gameObject);
		}
	}
	public override Direction facingDirection {
		set {
			base.facingDirection = value;
			// Rotation about z is taken from m_RotatingAngle after the base setter has run.
			transform.rotation = Quaternion.Euler (new Vector3(0, 0, m_RotatingAngle));
		}
	}
	#endregion

}
