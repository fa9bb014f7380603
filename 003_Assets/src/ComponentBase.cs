/*
 * Base behaviour for every map component, serving both the map editor and play. In editing mode
 * the mouse handlers pass clicks to ComponentPicker or the parameter selection window, drag the
 * selected component and keep its z in step with y; facing turns in quarter steps. Run stores the
 * start position that Stop and ReStart return to, while switch, pause and trigger-zone state steer
 * behaviour during play. IDs are unique among MapCreater's placed components. IDs, position and
 * facing are written to and read from LitJson data, and IsNeedSync marks components to synchronise
 * in multiplayer.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 地图组件基类：编辑器中的放置、选中、拖动、转向，运行状态，开关，Json存取与联网同步
/// </summary>
public class ComponentBase : MonoBehaviour, IJsonConverter, IParametersSelectRequester, IComponentBehaviour
{
    #region 组件ID
    /// <summary>
    /// -1 means no ID yet; the value is saved with the object but hidden in the Inspector.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private int m_ComponentID = -1;

    /// <summary>
    /// 组件ID，未分配时自动分配一个地图内唯一的ID
    /// </summary>
    public int GetComponentID()
    {
        // IDs are assigned lazily, so MapCreater.instance must exist the first time one is needed.
        if (m_ComponentID == -1)
        {
            FixComponmentID();
        }
        return m_ComponentID;
    }

    /// <summary>
    /// 修正组件ID：未分配或与其他已放置组件重复时，取所有已放置组件中最大的ID加一
    /// </summary>
    public void FixComponmentID()
    {
        int maxID = 0;
        bool isRepeated = false;
        foreach (ComponentBase cb in MapCreater.instance.allPlacedComponents)
        {
            // Skipping itself keeps its own ID from counting as a repeat; destroyed entries
            // compare equal to null and are skipped.
            if (cb == null || cb == this)
            {
                continue;
            }
            maxID = Mathf.Max(maxID, cb.m_ComponentID);
            if (cb.m_ComponentID == m_ComponentID)
            {
                isRepeated = true;
            }
        }
        // Example: others hold 3 and 7, so an ID of 3 becomes 8 and an ID of 5 stays. Only this
        // component is renumbered; the other holder of 3 keeps it. With no other components the
        // first ID is 1.
        if (m_ComponentID == -1 || isRepeated)
        {
            m_ComponentID = maxID + 1;
        }
    }
    #endregion

    #region 场景部件
    [HideInInspector]
    public int initialZOrder;
    /// <summary>
    /// The setter also writes sortingOrder, so it needs a SpriteRenderer on the object; the getter
    /// reads only this field.
    /// </summary>
    private int m_ZOrder;
    /// <summary>
    /// 精灵的绘制顺序
    /// </summary>
    public int ZOrder
    {
        get { return m_ZOrder; }
        set
        {
            m_ZOrder = value;
            spriteRenderer.sortingOrder = m_ZOrder;
        }
    }

    [HideInInspector]
    public bool isAdornment;

    private SpriteRenderer m_SpriteRenderer;
    public SpriteRenderer spriteRenderer
    {
        get
        {
            // Unity's == reports destroyed components as null, so the cache refetches after
            // destruction; when no such component exists, GetComponent runs on every access. The
            // other cached getters below work the same way.
            if (m_SpriteRenderer == null)
            {
                m_SpriteRenderer = GetComponent<SpriteRenderer>();
            }
            return m_SpriteRenderer;
        }
    }

    private Collider2D m_MainCollider;
    /// <summary>
    /// 编辑器中用于鼠标选中的碰撞盒
    /// </summary>
    public Collider2D mainCollider
    {
        get
        {
            if (m_MainCollider == null)
            {
                m_MainCollider = GetComponent<Collider2D>();
            }
            return m_MainCollider;
        }
    }

    private Animator m_Animator;
    public Animator animator
    {
        get
        {
            if (m_Animator == null)
            {
                m_Animator = GetComponent<Animator>();
            }
            return m_Animator;
        }
    }

    private Rigidbody2D m_RB2D;
    public Rigidbody2D RB2D
    {
        get
        {
            if (m_RB2D == null)
            {
                m_RB2D = GetComponent<Rigidbody2D>();
            }
            return m_RB2D;
        }
    }

    private ActionGroup m_SelfActionGroup;
    /// <summary>
    /// 组件上挂的动作组，没有则为null
    /// </summary>
    public ActionGroup SelfActionGroup
    {
        get
        {
            if (m_SelfActionGroup == null)
            {
                m_SelfActionGroup = GetComponent<ActionGroup>();
            }
            return m_SelfActionGroup;
        }
    }
    #endregion

    #region 运行状态
    protected bool m_IsRun;
    public bool isRun
    {
        get { return m_IsRun; }
    }

    public bool isVisible
    {
        get { return spriteRenderer != null && spriteRenderer.isVisible; }
    }

    protected bool m_IsPause;
    public virtual bool isPause
    {
        get { return m_IsPause; }
        set { m_IsPause = value; }
    }

    /// <summary>
    /// On by default, and Run turns it back on.
    /// </summary>
    protected bool m_IsSwitchOn = true;
    public virtual bool isSwitchOn
    {
        get { return m_IsSwitchOn; }
        set { m_IsSwitchOn = value; }
    }

    /// <summary>
    /// 是否已被摧毁（被BOSS等击毁）
    /// </summary>
    public bool hasDestroyed { get; protected set; }

    /// <summary>
    /// 是否已归属于某个组件域
    /// </summary>
    [HideInInspector]
    public bool isInComponentArea;

    /// <summary>
    /// Zero until Run first stores the start position.
    /// </summary>
    private Vector3 m_InitialPosition;

    protected virtual void Awake()
    {
    }

    protected virtual void OnEnable()
    {
    }

    public virtual void LaterInit()
    {
    }

    /// <summary>
    /// 地图开始运行，记录初始位置
    /// </summary>
    public virtual void Run()
    {
        // Switch and pause go through the virtual properties, so subclass overrides react when a
        // run starts.
        m_IsRun = true;
        m_InitialPosition = transform.position;
        isSwitchOn = true;
        isPause = false;
    }

    /// <summary>
    /// 地图停止运行，回到运行前的位置
    /// </summary>
    public virtual void Stop()
    {
        // The position is restored only after a Run, so a Stop before any run can't move the
        // component to the unset zero position.
        if (m_IsRun)
        {
            m_IsRun = false;
            ResetPos();
        }
        // The draw order always returns to initialZOrder, whether or not the component was
        // running.
        if (ZOrder != initialZOrder)
        {
            ZOrder = initialZOrder;
        }
    }

    /// <summary>
    /// 重新开始：停止后再运行
    /// </summary>
    public virtual void ReStart()
    {
        // Stop comes first so Run records the restored start position, not the position reached
        // during play.
        Stop();
        Run();
    }

    /// <summary>
    /// 回到运行开始时的位置
    /// </summary>
    public void ResetPos()
    {
        transform.position = m_InitialPosition;
    }

    /// <summary>
    /// Only raises the flag; the one-argument Destroy call in OnRemoved still resolves to
    /// Object.Destroy.
    /// </summary>
    public virtual void Destroy()
    {
        hasDestroyed = true;
    }

    public virtual void OnSwitchOn()
    {
        isSwitchOn = true;
    }

    public virtual void OnSwitchOff()
    {
        isSwitchOn = false;
    }

    protected virtual void OnBecameVisible()
    {
    }

    protected virtual void OnBecameInvisible()
    {
    }

    [HideInInspector]
    public bool hasWinAnimation;

    public virtual void OnWinAnimationBegin()
    {
    }
    #endregion

    #region 放置与移除
    public event OnUpdatePositionEventHandler OnEditorUpdatePositionEvent;
    public event OnRemovedEventHandler OnRemovedEvent;

    public virtual void OnPlaced()
    {
        ForceUpdatePosition();
    }

    public virtual void OnRemoved()
    {
        if (OnRemovedEvent != null)
        {
            OnRemovedEvent();
        }
        // Reads the field, not customUiController, so removal never creates a container just to
        // destroy it.
        if (m_CustomUiController != null)
        {
            Destroy(m_CustomUiController.gameObject);
        }
        // Clears the hover only if it points here, leaving another component's hover intact.
        if (CursorController.instance != null && CursorController.instance.currentHoverComponent == this)
        {
            CursorController.instance.currentHoverComponent = null;
        }
    }

    /// <summary>
    /// 位置改变后调用：Z值随Y值（越靠下越靠前），并通知关联的组件
    /// </summary>
    public void ForceUpdatePosition()
    {
        Vector3 pos = transform.position;
        // Depth follows height: y = -3 gives z = -3 and y = 2 gives z = 2. Listeners run after the
        // new position is set.
        transform.position = new Vector3(pos.x, pos.y, pos.y);
        if (OnEditorUpdatePositionEvent != null)
        {
            OnEditorUpdatePositionEvent();
        }
    }

    public Vector2 GetScreenPos()
    {
        // The Vector2 conversion drops the screen point's depth; Camera.main must exist.
        return Camera.main.WorldToScreenPoint(transform.position);
    }
    #endregion

    #region 朝向
    /// <summary>
    /// 顺时针排列的朝向，m_TempIndex为当前朝向在其中的序号
    /// </summary>
    static readonly Direction[] k_ClockwiseDirections = { Direction.Up, Direction.Right, Direction.Down, Direction.Left };

    /// <summary>
    /// Up matches m_TempIndex 0 and angle 0, which hold before the setter ever runs.
    /// </summary>
    protected Direction m_FacingDirection = Direction.Up;
    protected float m_RotatingAngle;
    protected int m_TempIndex;

    /// <summary>
    /// 是否在编辑面板显示旋转按钮
    /// </summary>
    public bool ShowRoteButtons = true;

    /// <summary>
    /// 朝向，同时更新旋转角度（朝上为0，顺时针每步-90度）
    /// </summary>
    public virtual Direction facingDirection
    {
        get { return m_FacingDirection; }
        set
        {
            m_FacingDirection = value;
            // Angles run Up 0, Right -90, Down -180, Left -270. A value outside the four gives
            // index -1 and angle 90.
            m_TempIndex = Array.IndexOf(k_ClockwiseDirections, m_FacingDirection);
            m_RotatingAngle = -90f * m_TempIndex;
        }
    }

    public virtual void ChangeFacingDirection(bool isClockwise)
    {
        // Adding 3 steps back one place without a negative remainder: counter-clockwise from Up
        // (0) gives 3, Left, and clockwise from Left gives 0, Up. From index -1 the steps land on
        // Up or Down.
        int index = (m_TempIndex + (isClockwise ? 1 : 3)) % 4;
        facingDirection = k_ClockwiseDirections[index];
    }

    public Vector3 GetForwardVector()
    {
        switch (facingDirection)
        {
            case Direction.Down:
                return Vector3.down;
            case Direction.Left:
                return Vector3.left;
            case Direction.Right:
                return Vector3.right;
            // Up and any other value face upward.
            default:
                return Vector3.up;
        }
    }
    #endregion

    #region 编辑器中的选中与拖动
    protected bool m_IsSelected;
    public virtual bool isSelected
    {
        get { return m_IsSelected; }
        set
        {
            m_IsSelected = value;
            // The flag is stored in every mode, but the edit panels react only while a map is
            // being edited.
            if (GameConfig.gameMode != GameMode.MapEditing)
            {
                return;
            }
            if (m_IsSelected)
            {
                if (ComponentEditPanel.instance != null)
                {
                    ComponentEditPanel.instance.Show(this);
                }
                if (SelfActionGroup != null && ActionGroupEditPanel.instance != null)
                {
                    ActionGroupEditPanel.instance.CurrentEditActionGroup = SelfActionGroup;
                    ActionGroupEditPanel.instance.Show();
                }
            }
            else if (SelfActionGroup != null && ActionGroupEditPanel.instance != null
                && ActionGroupEditPanel.instance.CurrentEditActionGroup == SelfActionGroup)
            {
                // Hides the action group panel only when it still shows this component's group, so
                // deselecting doesn't close a panel another component opened.
                ActionGroupEditPanel.instance.Hide();
            }
        }
    }

    [HideInInspector]
    public bool isMultipleSelected;

    private CustomUIController m_CustomUiController;
    /// <summary>
    /// 组件参数控件的容器（挂在组件编辑面板下）
    /// </summary>
    public CustomUIController customUiController
    {
        get
        {
            if (m_CustomUiController == null)
            {
                m_CustomUiController = CommonTools.CreateCustomUiController();
            }
            return m_CustomUiController;
        }
    }

    /// <summary>
    /// 被选中后调用：完成触发区的目标关联
    /// </summary>
    public virtual void OnSelectComponent()
    {
        // A trigger zone waiting for a target links to the next component selected, unless that
        // component is the zone itself.
        if (TriggerZone.LastSettingTriggerZone != null && TriggerZone.LastSettingTriggerZone != this)
        {
            TriggerZone.LastSettingTriggerZone.OnFinishSelectTarget(this);
        }
    }

    private Vector3 m_DragOffset;

    bool CanEditWithMouse()
    {
        // Mouse editing stops while the map runs inside the editor.
        return GameConfig.gameMode == GameMode.MapEditing && !MapCreater.instance.isRun;
    }

    void OnMouseEnter()
    {
        CursorController.instance.currentHoverComponent = this;
    }

    void OnMouseExit()
    {
        if (CursorController.instance.currentHoverComponent == this)
        {
            CursorController.instance.currentHoverComponent = null;
        }
    }

    void OnMouseDown()
    {
        // Clicks landing on UI are ignored.
        if (!CanEditWithMouse() || EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        //参数选择窗口在等待选择时，点击只作为选择结果
        if (ParameterSelecterWindow.instance != null && ParameterSelecterWindow.instance.isWaiting)
        {
            ParameterSelecterWindow.instance.SelectComponent(this);
            return;
        }
        ComponentPicker picker = ComponentPicker.instance;
        // While the picker reports a picked component, clicks here do nothing.
        if (picker.hasCompPicked)
        {
            return;
        }
        if (picker.editMode == ComponentEditMode.MultipleTranslate)
        {
            // In multi-translate mode, Ctrl-clicking a selected component removes it and any other
            // click adds it; no single selection happens.
            if (isMultipleSelected && picker.isControlDown)
            {
                picker.RemoveMultipleSelectedComponent(this);
            }
            else
            {
                picker.AddMultipleSelectedComponent(this);
            }
            return;
        }
        // The offset is taken before selecting so dragging keeps the grab point; e.g. a component
        // at x = 2 clicked at x = 1.5 keeps +0.5. Its z is later replaced by ForceUpdatePosition.
        m_DragOffset = transform.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);
        picker.SelectComponent(this);
        OnSelectComponent();
    }

    protected virtual void OnMouseDrag()
    {
        // Only a component whose isSelected is true follows the mouse.
        if (!m_IsSelected || !CanEditWithMouse())
        {
            return;
        }
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition) + m_DragOffset;
        if (GameCamera.instance.IsOpenFixComponentPosition())
        {
            // Adjusted by ComponentPicker.FixPosition when the camera's position fixing is on.
            pos = ComponentPicker.FixPosition(pos);
        }
        transform.position = pos;
        ForceUpdatePosition();
    }
    #endregion

    #region 触发区关联
    /// <summary>
    /// 最近一次改变本组件开关的触发区
    /// </summary>
    [HideInInspector]
    public TriggerZone latestTrigger;

    private List<TriggerZone> m_TriggerZones = new List<TriggerZone>();

    public void AddTriggerZone(TriggerZone triggerZone)
    {
        // No duplicates, so one Remove call fully unlinks a zone.
        if (!m_TriggerZones.Contains(triggerZone))
        {
            m_TriggerZones.Add(triggerZone);
        }
    }

    public void RemoveTriggerZone(TriggerZone triggerZone)
    {
        m_TriggerZones.Remove(triggerZone);
    }

    /// <summary>
    /// 关联到本组件的触发区是否都已抬起
    /// </summary>
    public bool IsAllTriggerUp()
    {
        // Destroyed or null zones count as up, and with no zones the result is true.
        return m_TriggerZones.TrueForAll(trigger => trigger == null || !trigger.isDown);
    }
    #endregion

    #region 玩家交互
    public bool isInteractiveable;
    private bool m_IsInteractiving;

    public virtual bool CheckInteractiveCondition(PlayerAction player)
    {
        // The base allows interaction in every case.
        return true;
    }

    public bool IsInteractiving()
    {
        return m_IsInteractiving;
    }

    public virtual void OnPlayerInteractiveWork(PlayerPicker picker)
    {
        m_IsInteractiving = true;
    }

    public virtual void OnPlayerInteractiveOver(PlayerPicker picker)
    {
        m_IsInteractiving = false;
    }
    #endregion

    #region 联网
    /// <summary>
    /// 挂有NetComponent的组件在联网模式下由服务器生成并同步
    /// </summary>
    public bool isNetComponent
    {
        // Looked up on every access, not cached.
        get { return GetComponent<NetComponent>() != null; }
    }

    /// <summary>
    /// 是否需要同步：联网模式下的网络组件才需要同步
    /// </summary>
    public bool IsNeedSync()
    {
        // Any mode but MultiPlaying returns false, even with a NetComponent attached.
        return GameConfig.gameMode == GameMode.MultiPlaying && isNetComponent;
    }

    /// <summary>
    /// NetComponent.DoActionSync 在每一端回调
    /// </summary>
    public virtual void OnSyncActionCallBack(int actionIndex, string parameters)
    {
    }
    #endregion

    #region 参数选择
    public virtual void GetSelectPosition(Vector3 position)
    {
    }

    public virtual void GetSelectComponent(ComponentBase component)
    {
    }
    #endregion

    #region Json
    public virtual JsonData WriteToJsonData()
    {
        JsonData jsonData = new JsonData();
        jsonData["name"] = name;
        // Calling GetComponentID may assign an ID while saving.
        jsonData["ComponentID"] = GetComponentID();
        // Position is stored as a nested JSON string, which ConfigWithJsonData reads back with
        // ToObject.
        jsonData["Position"] = JsonMapper.ToJson(new LitVector3(transform.position));
        jsonData["FacingDirection"] = (int)facingDirection;
        return jsonData;
    }

    public virtual void ConfigWithJsonData(JsonData jsonData)
    {
        // The stored ID is taken as is, without FixComponmentID's repeat check; the name key
        // written by WriteToJsonData is not read here.
        m_ComponentID = (int)jsonData["ComponentID"];
        transform.position = JsonMapper.ToObject<LitVector3>((string)jsonData["Position"]).Parse();
        // Set through the property so the turn index and angle match the loaded facing.
        facingDirection = (Direction)(int)jsonData["FacingDirection"];
    }

    /// <summary>
    /// 需要在游戏存档中保存状态
    /// </summary>
    public bool needSaveState;

    public virtual JsonData SaveStateToJson()
    {
        JsonData jsonData = new JsonData();
        // The base state holds only the ID, and the base LoadSaveJsonData reads nothing.
        jsonData["ComponentID"] = GetComponentID();
        return jsonData;
    }

    public virtual void LoadSaveJsonData(JsonData jsonData)
    {
    }
    #endregion
}
