/*
 * Gathers map components in a resizable trigger region, as ComponentArea does, but its members
 * follow the region's switch rather than camera visibility. Components on the component layer are
 * claimed on trigger enter unless already claimed or themselves regions. They are released on exit
 * only while editing a stopped map. Nothing is started or stopped until the game-start message
 * sets m_LoadCompleted; after that, switching on runs each member after 0.2 seconds and switching
 * off stops them at once. The region hides its sprite while running and registers with
 * ComponentPicker in map editing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ComponentManager : ComponentBase {
    /// <summary>
    /// Stays false until the game-start message, and RunComps and StopComps do nothing before then.
    /// </summary>
    private bool m_LoadCompleted;
    private List<ComponentBase> m_Components = new List<ComponentBase>();

    public float width {
        // Size is the transform's local scale, and both setters rebuild the scale with z = 0.
        get { return transform.localScale.x; }
        set { transform.localScale = new Vector2(value, transform.localScale.y); }
    }
    public float height {
        get { return transform.localScale.y; }
        set { transform.localScale = new Vector3(transform.localScale.x, value); }
    }

    private void Start() {
        m_Components.Clear();
        Messenger.AddListener(StoryEvent.Event_GameStart.ToString(), AfterMapRun);
        m_LoadCompleted = false;
        if (GameConfig.gameMode == GameMode.MapEditing && ComponentPicker.instance != null) {
            ComponentPicker.instance.AddComponentArea(this);
        }
    }
    private void AfterMapRun() {
        m_LoadCompleted = true;
        // Members start in the state that matches the switch at game start.
        if(isSwitchOn) {
            RunComps();
        }
        else {
            StopComps();
        }
    }
    private void RunComps() {
        if (!m_LoadCompleted) {
            return;
        }
        // After 0.2 seconds each member gets its animator and physics enabled, has Run called and
        // has isPause cleared.
        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.2f, () => {
            foreach (var item in m_Components) {
                if (item != null) {
                    // Exceptions from a missing animator are swallowed, so the remaining members
                    // still start.
                    try {
                        item.animator.enabled = true;
                    }
                    catch {

                    }
                    if (item.RB2D != null) {
                        item.RB2D.simulated = true;
                    }
                    item.Run();
                    item.isPause = false;
                }
            }
        }));
    }

    private void StopComps() {
        if (!m_LoadCompleted) {
            return;
        }
        // Stops members at once, turning animator and physics off and then calling Stop on each;
        // isPause is left unchanged here.
        foreach (var item in m_Components) {
            if (item != null) {
                try {
                    item.animator.enabled = false;
                }
                catch {

                }
                if (item.RB2D != null) {
                    item.RB2D.simulated = false;
                }
                item.Stop();
            }
        }
    }

    public override void Run() {
        base.Run();
        mainCollider.enabled = true;
        // While running, the region is invisible but its collider stays on.
        spriteRenderer.enabled = false;
    }
    /// <summary>
    /// 编辑器停止运行地图则自动调用这个方法
    /// </summary>
    public override void Stop() {
        base.Stop();
        spriteRenderer.enabled = true;
        if (GameConfig.gameMode == GameMode.MapEditing) {
            bool bo = ComponentPicker.instance.isComponentAreasActive;
            // In map editing both the sprite and the collider follow the picker's areas-active
            // flag, and the object is re-enabled.
            spriteRenderer.enabled = bo;
            mainCollider.enabled = bo;
            gameObject.SetActive(true);           
        }
    }
    private CustomSlider m_WidthSlider;
    private CustomSlider widthSlider {
        get {
            if (m_WidthSlider == null) {
                // Created on first access with a 0.32..64 range; slider values pass through
                // GetSliderValueOnShow before they become the width.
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
        // Numbers are read as double, the LitJson numeric type, and then narrowed to float.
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
            // Deselecting applies the picker's current areas-active state again.
            if (!m_IsSelected) {//当主动取消选择的时候
                ComponentPicker.instance.SetComponentAreasActive(ComponentPicker.instance.isComponentAreasActive);
            }
        }
    }

    private void OnDestroy() {
        if (GameConfig.gameMode == GameMode.MapEditing) {
            ComponentPicker.instance.RemoveComponentArea(this);
            // Released members can then be claimed by another area or manager.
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
        if (other.gameObject.layer == MapCreater.componentLayerIndex) {
            ComponentBase cb = other.GetComponent<ComponentBase>();
            if (cb == null) {
                return;
            }
            // Components that are already claimed are skipped, and other regions are skipped too.
            if (cb.isInComponentArea) return;
            if (cb is ComponentArea || cb is ComponentManager) {
                return;
            }
            if (!m_Components.Contains(cb)) {
                cb.isInComponentArea = true;
                m_Components.Add(cb);
            }
        }
    }

    public override void OnSwitchOn() {
        // Acts only on a change of state; switching on again while already on does nothing.
        if (isSwitchOn) {
            return;
        }
        base.OnSwitchOn();
        RunComps();
    }

    public override void OnSwitchOff() {
        // Switching off is likewise ignored when the switch is already off.
        if (!isSwitchOn) {
            return;
        }
        base.OnSwitchOff();
        StopComps();
    }

    private void OnTriggerExit2D(Collider2D other) {
        //只有被绑定的物体才会加入到此域的管理
        if (GameConfig.gameMode == GameMode.MapEditing && !MapCreater.instance.isRun) {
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
}
