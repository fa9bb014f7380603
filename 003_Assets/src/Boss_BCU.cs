/*
 * Implements a destructible, patrolling control unit that the player disables by standing in it
 * and holding an interaction for two seconds. A child collision checker carries the player along
 * while the player's head is over the unit. The unit's own trigger callbacks keep the player's
 * picker aimed at it. OnPlayerInteractiveWork starts a timer that Update advances until
 * OnInteractiveComplete destroys the linked target component and reports to Boss_CCU.current. The
 * target link is saved as a component ID, resolved to an instance in LaterInit, and in map editing
 * drawn as a line that follows either end when it moves.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Boss_BCU : PatrolComponentBase
{
    /// <summary>
    /// The numeric values matter: for the corner types (1–4) the value is shown to the player as
    /// the unit's number, and Boss_CCU maps each corner to one of its four flags. Center is the
    /// final unit and stays locked until all four flags are set.
    /// </summary>
    public enum BCU_TYPE
    {
        Center = 0,
        LeftUpper = 1,
        RightUpper = 2,
        LeftBottom = 3,
        RightBottom = 4
    }
    public BCU_TYPE BcuType;
    [SerializeField]
    private CollisionChecker2D m_CC2D;
    private EdgeHelper m_Edge;
    private const float DESTROY_TIME = 2f;
    [SerializeField]
    private Slider m_Progressbar;
    /// <summary>
    /// Caches the linked factory's progress bar. The targetFactoryProgressbar getter fills it
    /// lazily, and Reset clears it.
    /// </summary>
    private Slider m_TargetFactoryProgressbar;
    private PlayerAction m_TempPlayer;
    /// <summary>
    /// Holds the seconds held so far, which Update compares against DESTROY_TIME.
    /// </summary>
    private float m_InteractiveTime;
    private PlayerPicker m_TempPicker;
    /// <summary>
    /// m_CanPress blocks restarting a hold that is already running. m_StartDestroy drives the timer
    /// in Update. m_IsDestroyed keeps a finished unit from being targeted or pressed again until
    /// Run.
    /// </summary>
    private bool m_CanPress = true;
    private bool m_IsDestroyed;
    private bool m_StartDestroy;
    private ComponentBase m_TargetComponent;
    /// <summary>
    /// Stores the serialized link to the target, where -1 means none. It is only used to find
    /// m_TargetComponent in LaterInit.
    /// </summary>
    public int targetComponentID = -1;
    public Slider targetFactoryProgressbar
    {
        // Resolves only when the target is a Boss_RobotFactory. For any other target, or none, it
        // returns null, so callers skip mirroring the progress.
        get
        {
            if (m_TargetFactoryProgressbar == null && m_TargetComponent != null && m_TargetComponent is Boss_RobotFactory)
            {
                m_TargetFactoryProgressbar = (m_TargetComponent as Boss_RobotFactory).progressbar;
            }

            return m_TargetFactoryProgressbar;
        }
    }
    protected override void Awake()
    {
        base.Awake();
        patrolSpeed = 0.5f;
        m_CC2D.TriggerEnter2D += new CollisionChecker2D.TriggerEvent2D(this.m_CC2D_TriggerEnter2D);
        m_CC2D.TriggerExit2D += new CollisionChecker2D.TriggerEvent2D(this.m_CC2D_TriggerExit2D);
        m_Edge = GetComponent<EdgeHelper>();
        // This listener is removed in OnDestroy. A player death aborts any hold in progress.
        Messenger.AddListener<PlayerAction>("PlayerDead", OnPlayerDead);
        m_Progressbar.gameObject.SetActive(false);
    }

    private void m_CC2D_TriggerEnter2D(Collider2D sender)
    {
        // When the Head collider enters, the player is parented to this transform so it moves with
        // the patrol, stops reacting to terrain and has its abyss check cancelled. The player is
        // stopped only if it was not already on a moving floor.
        if (sender.name == "Head")
        {
            PlayerAction componentInParent = sender.GetComponentInParent<PlayerAction>();
            componentInParent.CancelInvoke("AbyssDetect");
            componentInParent.transform.SetParent(base.transform);
            componentInParent.effectedByTerrain = false;
            componentInParent.wheelController.SetTrailActive(false);
            if (!componentInParent.isAlreadyOnMobileFloor)
            {
                componentInParent.Stop();
            }
        }
    }

    private void OnPlayerDead(PlayerAction player)
    {
        Abort();
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener<PlayerAction>("PlayerDead", OnPlayerDead);
    }
    private void m_CC2D_TriggerExit2D(Collider2D sender)
    {
        if (sender.name == "Head")
        {
            PlayerAction leavingPlayer = sender.GetComponentInParent<PlayerAction>();
            // The lambda assigns m_TempPlayer only when it runs 0.02 s later, and then
            // OnLeaveFloor undoes the changes made on enter.
            StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.02f, () => { m_TempPlayer = leavingPlayer; OnLeaveFloor(); }));
        }
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);
        // LitJson reads numbers that have a fraction as double, so the value is unboxed to double
        // before being narrowed to float.
        stayTimePerPoint = (float)(double)jsonData["stayTime"];
        // A file without TargetComponentID, or with a non-integer value, throws here. The
        // exception is caught, and targetComponentID keeps its current value, which is -1 for a
        // fresh unit.
        try
        {
            targetComponentID = (int)jsonData["TargetComponentID"];
        }
        catch (Exception)
        {

        }
    }
    public override JsonData WriteToJsonData()
    {
        JsonData data = base.WriteToJsonData();
        data["stayTime"] = stayTimePerPoint;
        // Saves the target's ID rather than a reference, or -1 when nothing is linked, which
        // LaterInit treats as no target.
        data["TargetComponentID"] = (m_TargetComponent != null) ? m_TargetComponent.GetComponentID() : -1;
        return data;
    }
    public override void LaterInit()
    {
        base.LaterInit();
        ///在LaterInit处初始化m_TargetComponent
        if (targetComponentID != -1)
        {
            // LaterInit runs once components are placed, so the saved ID can be matched against
            // MapCreater's list. If no component has that ID, m_TargetComponent stays null and
            // AttachEvent does nothing.
            foreach (ComponentBase tmp in MapCreater.instance.allPlacedComponents)
            {
                if (tmp.GetComponentID() == targetComponentID)
                {
                    m_TargetComponent = tmp;
                    break;
                }
            }
            AttachEvent();

            if (GameConfig.gameMode == GameMode.MapEditing)
            {
                ShowLineToTarget();
            }
        }
    }
    private void OnLeaveFloor()
    {
        // A player that has already landed on another moving floor keeps its new parent and
        // settings.
        if (m_TempPlayer.isAlreadyOnMobileFloor)
        {
            return;
        }
        m_TempPlayer.effectedByTerrain = true;
        m_TempPlayer.transform.SetParent(null);
        m_TempPlayer.wheelController.enabled = true;
        m_TempPlayer.wheelController.SetTrailActive(true);
    }
    public override void Run()
    {
        base.Run();
        // The link line is hidden during play; Stop shows it again in map editing.
        ShowLineToTarget(false);
        m_StartDestroy = false;
        m_CanPress = true;
        m_IsDestroyed = false;
        m_InteractiveTime = 0f;
    }
    public override void Stop()
    {
        base.Stop();
        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            ShowLineToTarget();
        }
        Reset();
    }
    private void Reset()
    {
        animator.SetTrigger("Reset");
        m_InteractiveTime = 0f;
        // Dropping the cached bar makes targetFactoryProgressbar look it up again on next use.
        m_TargetFactoryProgressbar = null;
    }

    private void OnInteractiveComplete()
    {
        // m_CanPress is left false here, so together with m_IsDestroyed the unit cannot be pressed
        // again until Run resets both.
        m_IsDestroyed = true;
        m_StartDestroy = false;
        animator.SetTrigger("Dead");
        m_InteractiveTime = 0f;
        if (m_TempPicker != null)
        {
            m_TempPicker.ClearTarget();
        }
        m_Progressbar.gameObject.SetActive(false);
        HUDManager.instance.ShowTextInScreenCenter(L10NManager.instance["story_gameinfo_2"]);

        // The target is tested with Unity's object-to-bool conversion, and a linked factory is
        // destroyed along with this unit.
        if (m_TargetComponent)
        {
            m_TargetComponent.Destroy();
        }
        if (Boss_CCU.current != null)
        {
            // Reporting the kill lets Boss_CCU set this corner's flag or, for Center, destroy
            // itself.
            Boss_CCU.current.OnBCU_Destroy(this);
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            ///Player触发并且没有摧毁
            if (m_IsDestroyed)
            {
                return;
            }
            PlayerPicker playerPicker = collision.GetComponent<PlayerPicker>();
            if (playerPicker != null)
            {
                m_TempPicker = playerPicker;
                // This runs every physics step while the player is inside, re-asserting this unit
                // as the picker's target and keeping the edge highlight on.
                playerPicker.ForceSetTarget(this);
                m_Edge.SetEdgeState(true);
            }
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            PlayerPicker playerPicker = collision.GetComponent<PlayerPicker>();
            if (playerPicker != null)
            {
                playerPicker.ClearTarget();
            }
            m_TempPicker = null;
            // Leaving cancels the hold, and the timer restarts from zero on the next press.
            Abort();
        }
    }
    private void Abort()
    {
        // Re-enables pressing and hides both bars but leaves m_InteractiveTime as it is.
        // OnPlayerInteractiveWork zeroes it before the next hold.
        m_CanPress = true;
        m_StartDestroy = false;
        m_Progressbar.gameObject.SetActive(false);
        if (targetFactoryProgressbar != null)
        {
            targetFactoryProgressbar.gameObject.SetActive(false);
        }
    }
    public override void OnPlayerInteractiveWork(PlayerPicker picker)
    {
        // The gate reads Boss_CCU's static flags, so it reflects every corner unit reported to the
        // running core; while it fails, no progress starts.
        if (BcuType == BCU_TYPE.Center)
        {
            ///中心BCU
            if (!Boss_CCU.GetFlags())
            {
                //还有其他BCU没摧毁
                HUDManager.instance.ShowTextInScreenCenter(L10NManager.instance["story_gameinfo_3"]);
                return;
            }
        }
        if (m_CanPress && !m_IsDestroyed)
        {
            m_CanPress = false;
            if (BcuType == BCU_TYPE.Center)
            {
                HUDManager.instance.ShowTextInScreenCenter(L10NManager.instance["story_gameinfo_4"]);
            }
            else
            {
                // The localized text is split around the unit number. For RightUpper the shown
                // text is parts[0] + "2" + parts[1]. With fewer than two parts no message appears,
                // but the hold still starts.
                string[] parts = CommonTools.GetL10NParts(L10NManager.instance["story_gameinfo_5"]);
                if (parts.Length > 1)
                {
                    HUDManager.instance.ShowTextInScreenCenter(parts[0] + (int)BcuType + parts[1]);
                }
            }
            m_Progressbar.gameObject.SetActive(true);
            if (targetFactoryProgressbar != null)
            {
                targetFactoryProgressbar.gameObject.SetActive(true);
            }
            m_InteractiveTime = 0f;
            m_StartDestroy = true;
        }
    }
    private void Update()
    {
        if (m_StartDestroy)
        {
            m_InteractiveTime += Time.deltaTime;
            // Progress is elapsed time over DESTROY_TIME: after 0.5 s the bar reads 0.25, and
            // after 1 s it reads 0.5. Completion fires on the first frame past 2 s.
            m_Progressbar.value = m_InteractiveTime / DESTROY_TIME;
            if (targetFactoryProgressbar != null)
            {
                // The same fraction is mirrored onto the linked factory's bar.
                targetFactoryProgressbar.value = m_Progressbar.value;
            }
            if (m_InteractiveTime > DESTROY_TIME)
            {
                OnInteractiveComplete();
            }
        }
    }

    #region 在编辑模式下的相关工具
    /// <summary>
    /// Mirrors AttachEvent and must run before m_TargetComponent is replaced, so the old target
    /// stops calling back into this unit.
    /// </summary>
    private void DeAttachEvent()
    {
        if (m_TargetComponent != null)
        {
            m_TargetComponent.OnEditorUpdatePositionEvent -= new OnUpdatePositionEventHandler(this.OnTargetUpdatePositionInEditor);
            // This unit's own position event is hooked as well, so the line redraws when either
            // end moves.
            OnEditorUpdatePositionEvent -= new OnUpdatePositionEventHandler(this.OnTargetUpdatePositionInEditor);
            m_TargetComponent.OnRemovedEvent -= new OnRemovedEventHandler(OnTargetRemoved);
        }
    }
    private void AttachEvent()
    {
        if (m_TargetComponent != null)
        {
            m_TargetComponent.OnEditorUpdatePositionEvent += new OnUpdatePositionEventHandler(this.OnTargetUpdatePositionInEditor);
            OnEditorUpdatePositionEvent += new OnUpdatePositionEventHandler(this.OnTargetUpdatePositionInEditor);
            m_TargetComponent.OnRemovedEvent += new OnRemovedEventHandler(OnTargetRemoved);
        }
    }
    private void OnTargetRemoved()
    {
        ShowLineToTarget(false);
        // Turning the toggle off runs its listener, which detaches the events and clears
        // m_TargetComponent.
        startChooseTargetToggle.isOn = false;
    }
    private void OnTargetUpdatePositionInEditor()
    {
        UpdateLineInfo();
    }

    private LineRenderer m_lineRenderer;
    private LineRenderer lineRenderer
    {
        get
        {
            if (m_lineRenderer == null)
            {
                // Finds the child named Line on first use.
                m_lineRenderer = transform.Find("Line").GetComponent<LineRenderer>();
            }
            return m_lineRenderer;
        }
    }
    private void ShowLineToTarget(bool show = true)
    {
        if (show && m_TargetComponent != null)
        {
            lineRenderer.enabled = true;
            lineRenderer.positionCount = 2;
            UpdateLineInfo();
        }
        else
        {
            lineRenderer.enabled = false;
        }
    }
    private void UpdateLineInfo()
    {
        if (m_TargetComponent == null)
        {
            return;
        }
        // Both ends are placed at z = -5, so the line keeps a fixed depth whatever the objects'
        // own z is.
        Vector3 currentPos = new Vector3(transform.position.x, transform.position.y, -5f);
        Vector3 targetPos = new Vector3(m_TargetComponent.transform.position.x, m_TargetComponent.transform.position.y, -5f);
        lineRenderer.SetPosition(0, currentPos);
        lineRenderer.SetPosition(1, targetPos);
    }

    #region UI
    private CustomToggle m_StartChooseTargetToggle;
    private CustomToggle startChooseTargetToggle
    {
        get
        {
            if (m_StartChooseTargetToggle == null)
            {
                // Created on first access, and starts on when a target is already linked. Turning
                // it on asks the selector window for a component, which comes back through
                // GetSelectComponent. Turning it off unlinks the target.
                m_StartChooseTargetToggle = CommonTools.CreateToggle("开始关联", new Vector3(0f, -75f, 0f), m_TargetComponent != null, customUiController.GetRectTransform());
                m_StartChooseTargetToggle.onValueChanged.AddListener((bool isOn) =>
                {
                    if (isOn)
                    {
                        ParameterSelecterWindow.instance.WaitForSelectComponent(this);
                    }
                    else
                    {
                        DeAttachEvent();
                        m_TargetComponent = null;
                        ShowLineToTarget(false);
                    }
                });
            }
            return m_StartChooseTargetToggle;
        }
    }

    private CustomSlider m_StayTimeSlider;
    private CustomSlider stayTimeSlider
    {
        get
        {
            if (m_StayTimeSlider == null)
            {
                // Edits stayTimePerPoint within 0 to 10, passing the value through
                // GetSliderValueOnShow before storing it.
                m_StayTimeSlider = CommonTools.CreateSlider("停留时间", m_Position_SliderOfPatrolSpeed, 0f, 10f, stayTimePerPoint, customUiController.GetRectTransform());
                m_StayTimeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_StayTimeSlider.onValueChanged.AddListener((float v) =>
                {
                    stayTimePerPoint = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_StayTimeSlider;
        }
    }
    public override bool isSelected
    {
        set
        {
            // The first selection creates the editor widgets through their lazy getters; after
            // that they are only shown or hidden.
            base.isSelected = value;
            stayTimeSlider.gameObject.SetActive(value);
            startChooseTargetToggle.gameObject.SetActive(value);
        }
    }
    public override void GetSelectComponent(ComponentBase component)
    {
        base.GetSelectComponent(component);
        OnFinishSelectTarget(component);
    }
    #endregion
    public void OnFinishSelectTarget(ComponentBase target)
    {
        // Detaching first stops handlers from stacking when a new target replaces an old one. The
        // line is then drawn to the new target.
        DeAttachEvent();
        m_TargetComponent = target;
        AttachEvent();
        ShowLineToTarget();
    }
    #endregion
}
