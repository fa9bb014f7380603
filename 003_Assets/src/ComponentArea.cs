/*
 * Gathers the map components that enter a resizable trigger region and starts, pauses or resets
 * them together. Components on the component layer are claimed on trigger enter unless another
 * holder has already claimed them. While editing a stopped map, leaving the trigger releases them.
 * When the game-start message fires, members are reset and then run or paused according to the
 * region's visibility, and later camera visibility changes toggle them again. In map editing the
 * region registers with ComponentPicker, and Stop restores its editor look and adds a kinematic
 * Rigidbody2D.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ComponentArea : ComponentBase {
    [SerializeField]
    private Rigidbody2D m_R2D;
    [SerializeField]
    private Color m_InitColor;
    private List<ComponentBase> m_Components = new List<ComponentBase>();
    /// <summary>
    /// Kept so PauseComps can cancel a run that is still waiting on its 0.2 second delay.
    /// </summary>
    private Coroutine m_RunCoroutine;

    /// <summary>
    /// Size is the transform's local scale, and both setters rebuild the scale with z = 0.
    /// </summary>
    public float width {
        get { return transform.localScale.x; }
        set { transform.localScale = new Vector2(value, transform.localScale.y); }
    }
    public float height {
        get { return transform.localScale.y; }
        set { transform.localScale = new Vector3(transform.localScale.x, value); }
    }

    private void Start() {
        m_R2D = GetComponent<Rigidbody2D>();
        m_Components.Clear();
        if(GameConfig.gameMode == GameMode.MapEditing && ComponentPicker.instance != null) {
            ComponentPicker.instance.AddComponentArea(this);
        }
        Messenger.AddListener(StoryEvent.Event_GameStart.ToString(), AfterMapRun);
        m_InitColor = spriteRenderer.color;
    }
    /// <summary>
    /// 地图重置之后执行的方法
    /// </summary>
    private void AfterMapRun() {
        // Resets first, so every member starts from its reset position and paused; then only a
        // visible region starts them.
        ResetComps();
        if (isVisible) {
            RunComps();
        }
        else {
            PauseComps();
        }
        // The rigidbody is dropped while the map runs; Stop adds a new one in map editing.
        Destroy(m_R2D);
    }
    /// <summary>
    /// 运行所有物体
    /// </summary>
    public void RunComps() {
        // isRun comes from the base class; while the region is not running, nothing is started.
        if (!isRun) {
            return;
        }
        // Members resume after 0.2 seconds, and the handle is stored so a pause during the delay
        // cancels the run.
        m_RunCoroutine = StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.2f, () => {
            foreach (var item in m_Components) {
                if(item != null) {
                    item.isPause = false;
                    // Exceptions from a missing animator are swallowed, so the remaining members
                    // still resume.
                    try {
                        item.animator.enabled = true;
                    }
                    catch {

                    }
                    if (item.RB2D != null) {
                        item.RB2D.simulated = true;
                    }
                }
            }
        })); 
    }
    /// <summary>
    /// 暂停所有物体
    /// </summary>
    public void PauseComps() {
        if (!isRun) {
            return;
        }
        if (m_RunCoroutine != null) {
            StopCoroutine(m_RunCoroutine);
            m_RunCoroutine = null;
        }
        foreach (var item in m_Components) {
            if (item != null) {
                item.isPause = true;
                try {
                    item.animator.enabled = false;
                }
                catch {

                }
                if (item.RB2D != null) {
                    item.RB2D.simulated = false;
                }
            }
        }
    }
    /// <summary>
    /// 重置所有物体
    /// </summary>
    public void ResetComps() {
        foreach (var item in m_Components) {
            if (item != null) {
                item.ResetPos();
                item.isPause = true;
            }
        }
    }

    public override void Run() {
        base.Run();
        mainCollider.enabled = true;
        // Drawn on the Ground layer at order -10 while running; in story mode it is also made
        // fully transparent, so only its collider acts.
        spriteRenderer.sortingLayerName = "Ground";
        spriteRenderer.sortingOrder = -10;
        if (GameConfig.gameMode == GameMode.StoryMode) {
            spriteRenderer.color = Color.clear;
        }
    }
    /// <summary>
    /// 编辑器停止运行地图则自动调用这个方法
    /// </summary>
    public override void Stop() {
        base.Stop();
        spriteRenderer.enabled = true;
        if (GameConfig.gameMode == GameMode.MapEditing) {
            bool bo = ComponentPicker.instance.isComponentAreasActive;
            // In map editing the look follows the picker's areas-active flag: Default layer at
            // order 10 when shown, Ground at -10 otherwise.
            spriteRenderer.sortingLayerName = bo ? "Default" : "Ground";
            spriteRenderer.sortingOrder = bo ? 10 : -10;
            
            m_R2D = gameObject.AddComponent<Rigidbody2D>();
            // Kinematic, so physics does not move the added body.
            m_R2D.bodyType = RigidbodyType2D.Kinematic;
            m_R2D.simulated = true;
            
            spriteRenderer.color = m_InitColor;
        }
    }
    private CustomSlider m_WidthSlider;
    private CustomSlider widthSlider {
        get {
            if (m_WidthSlider == null) {
                // Created on first access with a 0.32..64 range, starting at the current width;
                // slider values pass through GetSliderValueOnShow before they become the width.
                m_WidthSlider = CommonTools.CreateSlider("长", Vector3.zero, 0.32f, 64f, width, customUiController.transform);
                m_WidthSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_WidthSlider.onValueChanged.AddListener((value) => {
                    width = TelvaTix.GetSliderValueOnShow(value);
                });
            }
            return m_WidthSlider;
        }
    }
    private CustomSlider m_HeightSlider;
    private CustomSlider heightSlider {
        get {
            if (m_HeightSlider == null) {
                m_HeightSlider = CommonTools.CreateSlider("宽", Vector3.zero, 0.32f, 64f, height, customUiController.transform);
                m_HeightSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_HeightSlider.onValueChanged.AddListener((value) => {
                    height = TelvaTix.GetSliderValueOnShow(value);
                });
            }
            return m_HeightSlider;
        }
    }
    public override void ConfigWithJsonData(LitJson.JsonData jsonData) {
        base.ConfigWithJsonData(jsonData);
        // LitJson holds these numbers as double, so they are cast through double to float.
        width = (float)(double)jsonData["width"];
        height = (float)(double)jsonData["height"];
    }

    public override LitJson.JsonData WriteToJsonData() {
        LitJson.JsonData jsonData = base.WriteToJsonData();
        jsonData["width"] = (double)width;
        jsonData["height"] = (double)height;
        return jsonData;
    }
    public override bool isSelected {
        set {
            base.isSelected = value;
            // Reading the slider properties here creates the sliders on the first selection.
            heightSlider.gameObject.SetActive(value);
            widthSlider.gameObject.SetActive(value);
            // On deselect the picker's current areas-active state is applied again.
            if (!m_IsSelected) {//当主动取消选择的时候
                ComponentPicker.instance.SetComponentAreasActive(ComponentPicker.instance.isComponentAreasActive);
            }
        }
    }

    private void OnDestroy() {
        if (GameConfig.gameMode == GameMode.MapEditing) {
            ComponentPicker.instance.RemoveComponentArea(this);
            // Members are released so another area or manager can claim them.
            foreach (var item in m_Components) {
                if (item != null) {
                    item.isInComponentArea = false;
                }
            }
        }
        // Unsubscribing keeps the game-start message from reaching a destroyed region.
        Messenger.RemoveListener(StoryEvent.Event_GameStart.ToString(), AfterMapRun);
    }
    private void OnTriggerEnter2D(Collider2D other) {
        //只有被绑定的物体才会加入到此域的管理
        if(other.gameObject.layer == MapCreater.componentLayerIndex) {
            ComponentBase cb = other.GetComponent<ComponentBase>();
            if(cb == null) {
                return;
            }
            // Components that are already claimed are skipped, and other areas or managers are
            // skipped too.
            if (cb.isInComponentArea) return;
            if (cb is ComponentArea || cb is ComponentManager) {
                return;
            }
            if(!m_Components.Contains(cb)) {
                cb.isInComponentArea = true;
                m_Components.Add(cb);
            }    
        }
    }
    private void OnTriggerExit2D(Collider2D other) {
        //只有被绑定的物体才会加入到此域的管理
        if(GameConfig.gameMode == GameMode.MapEditing && !MapCreater.instance.isRun) {
            if (other.gameObject.layer == MapCreater.componentLayerIndex) {
                ComponentBase cb = other.GetComponent<ComponentBase>();
                if (cb == null) {
                    return;
                }
                if (cb is ComponentArea || cb is ComponentManager) {
                    return;
                }
                if (m_Components.Contains(cb)) {
                    cb.isInComponentArea = false;
                    m_Components.Remove(cb);
                }
            }
        }
    }
    /// <summary>
    /// Members pause when the region leaves the camera's view and run again when it returns.
    /// </summary>
    protected override void OnBecameInvisible() {
        PauseComps();
    }
    protected override void OnBecameVisible() {
        RunComps();
    }
}
