/*
 * Teleports a player whose "Head" collider enters the gate's runtime trigger to a linked target
 * component, and lets the map editor link, size, limit and save that link. In the editor, turning
 * on the link toggle stores this gate in the static LastSettingTransferGate; selecting another
 * gate or end then calls OnFinishSelectTarget, which stores the target, subscribes to its events
 * and draws a line to it. At play time Run enables the trigger and DoTransferToTarget moves the
 * player, counting uses against m_LimitUseTimes_Save, while Stop resets the count and shows the
 * line again.
 */
using System.Runtime.CompilerServices;
using System;
using UnityEngine.UI;
using UnityEngine;
using LitJson;

public class TransferGate : ComponentBase
{
    [SerializeField]
    private LineRenderer m_DirectionLineRenderer;

    public bool usable = true;

    private BoxCollider2D m_RuntimeTriggerCollider;
    private BoxCollider2D runtimeEffectCollider
    {
        get
        {
            if(m_RuntimeTriggerCollider == null)
            {
                m_RuntimeTriggerCollider = transform.Find("RuntimeTriggerCollider").GetComponent<BoxCollider2D>();
            }
            return m_RuntimeTriggerCollider;
        }
    }
    private CollisionChecker2D m_CC2D;
    /// <summary>
    /// The CollisionChecker2D sits on the same child as the trigger collider; Awake subscribes
    /// OnEnterEffect to its TriggerEnter2D event.
    /// </summary>
    public CollisionChecker2D cc2D{
        get{
            if(m_CC2D == null)
            {
                m_CC2D = runtimeEffectCollider.GetComponent<CollisionChecker2D>();
            }
            return m_CC2D;
        }
    }
    private bool m_TriggerWork = true;
    private ComponentBase m_TargetComponent;
    private int m_LimitUseTimes;
    /// <summary>
    /// Only colliders named "Head" pass, and only while m_TriggerWork is true, which
    /// ReSetTriggerState restores.
    /// </summary>
    public bool CheckEffectCondition(Collider2D other){
        if(m_TriggerWork == false)
            return false;
        
        if(other.name == "Head")
            return true;
        return false;
    }
    protected override void Awake()
    {
        base.Awake();

        cc2D.TriggerEnter2D += OnEnterEffect;
    }

    /// <summary>
    /// Sets the target directly and enables the trigger, without subscribing to the target's events
    /// or drawing the line as OnFinishSelectTarget does.
    /// </summary>
    public void LinkToEnd(ComponentBase end){
        runtimeEffectCollider.enabled = true;
        m_TargetComponent = end;
    }

    #region 大小变化
    /// <summary>
    /// Scales uniformly; the getter reads only the x scale, so it relies on all three axes having
    /// been set together through this setter.
    /// </summary>
    public float Size{
        get{
            return transform.localScale.x;
        }
        set{
            transform.localScale = new Vector3(value, value, value);
        }
    }
    #endregion

    #region 传送
    void OnEnterEffect(Collider2D other){
        if(CheckEffectCondition(other) == false)
            return;
        if(usable == false)
            return;
        // The root GameObject is moved, so the whole player hierarchy teleports rather than just
        // the Head child that touched the trigger.
        DoTransferToTarget(other.transform.root.gameObject);
    }

    void DoTransferToTarget(GameObject transfer){
        // A saved limit of 0 means unlimited. With a limit of 3, the third transfer raises
        // m_LimitUseTimes to 3 and every later entry returns here until Stop resets the count.
        if(m_LimitUseTimes_Save > 0){
            if(m_LimitUseTimes >= m_LimitUseTimes_Save)
                return;
        }
        if(m_TargetComponent != null)
        {
            // Exact type match: when the target is another gate, its trigger is switched off for
            // one second so the arriving player is not sent straight back; CancelInvoke restarts
            // that second if transfers come in quick succession.
            if(m_TargetComponent.GetType() == typeof(TransferGate))
            {
                (m_TargetComponent as TransferGate).runtimeEffectCollider.enabled = false;
                CancelInvoke("ReOpenTransferGateCollider");
                Invoke("ReOpenTransferGateCollider", 1f);
            }
            m_LimitUseTimes++;
            Vector3 targetPos = m_TargetComponent.transform.position;
            transfer.transform.position = targetPos;
            // The arrival rotation is copied from the target's child at index 1, so target prefabs
            // need at least two children, with that one carrying the facing.
            transfer.transform.localEulerAngles = m_TargetComponent.transform.GetChild(1).localEulerAngles;
            // Raises the camera's tween speed so it jumps to the new position; the delayed action
            // sets it back to 5 after 0.2 s unless the player has died meanwhile.
            GameCamera.instance.maxTweenSpeed = 100f;
            if(isVisible){
                AudioManager.instance.Play2DSE(SE.portal);
            }

            PlayerAction player = transfer.GetComponent<PlayerAction>();
            if(player != null){
                player.animator.SetTrigger("DoReviveAction");
                // Control is withheld for 0.2 s while the revive animation plays, and is handed
                // back only if the player is still alive.
                player.canControl = false;
                StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.2f, ()=>{
                    if(player.isDead == false){
                        player.canControl = true;
                        GameCamera.instance.maxTweenSpeed = 5f;
                    }
                }));
            }
        }
    }
    void ReOpenTransferGateCollider(){
        (m_TargetComponent as TransferGate).runtimeEffectCollider.enabled = true;
    }
    #endregion

    #region Life Circle
    public override void Run ()
    {
        base.Run ();
        // Enables the play-time pieces and hides both the link line and the direction line, which
        // serve only as editing aids.
        runtimeEffectCollider.enabled = true;
        animator.enabled = true;
        ShowLineToTarget(false);
        m_DirectionLineRenderer.enabled = false;
    }
    public override void Stop ()
    {
        base.Stop ();
        runtimeEffectCollider.enabled = false;
        animator.enabled = false;
        // Clears the use count so each play session starts with the full limit, and redraws the
        // link line for editing.
        ReSetTriggerState();
        m_DirectionLineRenderer.enabled = true;
    }

    void ReSetTriggerState(){
        m_TriggerWork = true;
        m_LimitUseTimes = 0;
        ShowLineToTarget(true);
    }
    #endregion

    #region 保存和读取
    public override LitJson.JsonData WriteToJsonData ()
    {
        JsonData jsonData = base.WriteToJsonData ();
        jsonData["Size"] = this.Size;
        // -1 marks an unlinked gate, and ConfigWithJsonData skips the lookup for it.
        jsonData["TargetComponentID"] = m_TargetComponent != null ? m_TargetComponent.GetComponentID() : -1;
        jsonData["LimitUseTimes"] = m_LimitUseTimes_Save;

        return jsonData;
    }

    public override void ConfigWithJsonData (JsonData jsonData)
    {
        base.ConfigWithJsonData (jsonData);
        this.Size = (float)(double)jsonData["Size"];

        int id = (int)jsonData["TargetComponentID"];
        // The ID is resolved 0.1 s later by scanning MapCreater.instance.allPlacedComponents; if
        // no component has that ID the target is left unchanged, and AttachEvent still runs for
        // any target already held.
        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.1f, ()=>{
            if(id != -1)
            {
                foreach (var component in MapCreater.instance.allPlacedComponents)
                {
                    if(component.GetComponentID() == id)
                    {
                        m_TargetComponent = component;

                        break;
                    }
                }
                AttachEvent();
                if(GameConfig.gameMode == GameMode.MapEditing)
                    ShowLineToTarget(true);
            }
        }));

        // Data without LimitUseTimes, or with a value that is not an integer, falls back to 0,
        // which means unlimited.
        try
        {
            m_LimitUseTimes_Save = (int)jsonData["LimitUseTimes"];
        }
        catch(System.Exception)
        {
            m_LimitUseTimes_Save = 0;
        }
    }
    #endregion

    public void AutoSelectTargetGatePrefab(){
        ComponentPicker.instance.AutoPickComponent(targetGatePrefab);
    }


    #region 大小
    private CustomSlider m_SizeSlider;
    private CustomSlider sizeSlider{
        get{
            if(m_SizeSlider == null){
                m_SizeSlider = CommonTools.CreateSlider("体积", new Vector3(0, -50, 0), 1f, 10f, Size, customUiController.GetRectTransform());
                m_SizeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_SizeSlider.onValueChanged.AddListener((float v) =>
                {
                    Size = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_SizeSlider;
        }
    }
    #endregion

    #region 传送门到达点
    private LineRenderer m_LineRenderer;
    private CustomToggle m_StartChooseTargetToggle;
    public bool startChooseTarget{
        get{
            return startChooseTargetToggle.isOn;
        }
        set{
            startChooseTargetToggle.isOn = value;
        }
    }
    public override void OnSelectComponent ()
    {
        base.OnSelectComponent ();
        // When another gate is waiting for a target, selecting this one completes that link with
        // this gate as the target.
        if(LastSettingTransferGate != null && LastSettingTransferGate != this)
        {
            LastSettingTransferGate.OnFinishSelectTarget(this);
        }
    }

    public void OnFinishSelectTarget(ComponentBase target){
        // Clears the pending gate first, so selection mode ends even when this gate already has a
        // target and returns early.
        LastSettingTransferGate = null;

        if(m_TargetComponent != null)
            return;
        DeAttachEvent();
        m_TargetComponent = target;
        AttachEvent();

        ShowLineToTarget(true);
        // Links back: if the other gate has no target yet it stores this one, and its reciprocal
        // call here then returns early because this gate's target is already set.
        if (target.GetType().Equals(typeof(TransferGate)))
        {
            ((TransferGate)target).OnFinishSelectTarget(this);
        }
    }
    /// <summary>
    /// Must run before m_TargetComponent changes, since it unsubscribes from whatever target is
    /// currently held.
    /// </summary>
    void DeAttachEvent(){
        if(m_TargetComponent != null)
        {
            m_TargetComponent.OnEditorUpdatePositionEvent -= OnTargetUpdatePositionInEditor;
            OnEditorUpdatePositionEvent -= OnTargetUpdatePositionInEditor;
            m_TargetComponent.OnRemovedEvent -= OnTargetRemoved;
        }
    }
    void AttachEvent(){
        if(m_TargetComponent != null)
        {
            m_TargetComponent.OnEditorUpdatePositionEvent += OnTargetUpdatePositionInEditor;
            // Subscribes to both the target's and this gate's editor move events so the line
            // follows whichever end is dragged, and to the target's removal so the line can be
            // hidden.
            OnEditorUpdatePositionEvent += OnTargetUpdatePositionInEditor;
            m_TargetComponent.OnRemovedEvent += OnTargetRemoved;
        }
    }
    void OnTargetRemoved(){
        ShowLineToTarget(false);
        startChooseTargetToggle.isOn = false;
    }

    void OnTargetUpdatePositionInEditor(){
        UpdateLineInfo();
    }
    private LineRenderer lineRenderer{
        get{
            if(m_LineRenderer == null){
                m_LineRenderer = transform.Find("Line").GetComponent<LineRenderer>();
                // Reparented to the helper layer on first use so the line is not scaled or rotated
                // with the gate; for the same reason OnRemoved destroys it explicitly.
                m_LineRenderer.transform.parent = MapCreater.instance.helperLayer;
            }
            return m_LineRenderer;
        }
    }

    /// <summary>
    /// Three cases: showing with a target enables a two-point line and sets its ends, hiding always
    /// disables it, and showing without a target disables it too.
    /// </summary>
    void ShowLineToTarget(bool show = true){
        if(show && m_TargetComponent != null){
            lineRenderer.enabled = show;
            lineRenderer.positionCount = 2;

            UpdateLineInfo();
        }else if(show == false){
            lineRenderer.enabled = show;
        }else if(m_TargetComponent == null){
            lineRenderer.enabled = false;
        }
    }

    void UpdateLineInfo(){
        if(m_TargetComponent == null)
            return;
        Vector3 startPos = new Vector3(transform.position.x, transform.position.y, -5);
        Vector3 endPos = new Vector3(m_TargetComponent.transform.position.x, m_TargetComponent.transform.position.y, -5);
        lineRenderer.SetPosition(0, startPos);
        lineRenderer.SetPosition(1, endPos);
    }
    #endregion

    #region 到达点 UI
    CustomToggle startChooseTargetToggle{
        get{
            if(m_StartChooseTargetToggle == null){
                // Starts on when a target is already set. Turning it on makes this the pending
                // gate; turning it off drops the link, its event subscriptions and the line.
                m_StartChooseTargetToggle = CommonTools.CreateToggle("开始关联", new Vector3(0, -75, 0), m_TargetComponent != null, customUiController.GetRectTransform());
                m_StartChooseTargetToggle.onValueChanged.AddListener((bool isOn) =>
                {
                    if(isOn){
                        TransferGate.LastSettingTransferGate = this;
                    }else{
                        TransferGate.LastSettingTransferGate = null;
                        DeAttachEvent();
                        m_TargetComponent = null;

                        ShowLineToTarget(false);
                    }
                });
            }
            return m_StartChooseTargetToggle;
        }
    }
    #endregion

    #region 使用次数
    private int m_LimitUseTimes_Save;
    private CustomSlider m_LimitUseSlider;
    private CustomSlider limitUseSlider{
        get{
            if(m_LimitUseSlider == null){
                // Whole numbers from 0 to 10 edit the saved limit; 0 turns the limit off in
                // DoTransferToTarget.
                m_LimitUseSlider = CommonTools.CreateSlider("设置限制次数", new Vector3(0, -75, 0), 0f, 10f, m_LimitUseTimes_Save, customUiController.GetRectTransform());
                m_LimitUseSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_LimitUseSlider.wholeNumbers = true;
                m_LimitUseSlider.onValueChanged.AddListener((float v) =>
                {
                    m_LimitUseTimes_Save = (int)TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_LimitUseSlider;
        }
    }
    #endregion

    #region 选中
    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
            sizeSlider.gameObject.SetActive(value);
            limitUseSlider.gameObject.SetActive(value);
            startChooseTargetToggle.gameObject.SetActive(value);
        }
    }
    #endregion

    #region 删除组件
    public override void OnRemoved ()
    {
        base.OnRemoved ();
        DeAttachEvent();
        if(m_LineRenderer != null)
            Destroy(m_LineRenderer.gameObject);
    }
    #endregion

    #region 传送门另一个传送
    protected static GameObject m_TargetGatePrefab;
    public static TransferGate LastSettingTransferGate;
    public static GameObject targetGatePrefab{
        get{
            if(m_TargetGatePrefab == null){
                m_TargetGatePrefab = Resources.Load("Prefabs/Components/TransferGate_End") as GameObject;
            }
            return m_TargetGatePrefab;
        }
    }
    #endregion

    #region 作用方向
    public override Direction facingDirection
    {
        set
        {
            base.facingDirection = value;
            // Points the direction line using m_RotatingAngle after the base setter has run.
            m_DirectionLineRenderer.transform.rotation = Quaternion.Euler(new Vector3(0, 0, m_RotatingAngle));
        }
    }
    #endregion
}
