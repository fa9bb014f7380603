/*
 * A switch-driven wall whose collider is enabled only while the map is running. Run enables the
 * collider and marks the switch off without animating; OnSwitchOn and OnSwitchOff fire the Down
 * and Up animator triggers with a door sound, and canThrough turns the collider into a trigger so
 * objects pass through it. The size is edited with a slider and saved under "Size".
 */
using System.Runtime.CompilerServices;
using System;
using UnityEngine.UI;
using UnityEngine;
using LitJson;

public class TriggerWall : ComponentBase
{
    private BoxCollider2D mRuntimeCollider;
    private BoxCollider2D runtimeCollider{
        get{
            if(mRuntimeCollider == null)
                mRuntimeCollider = transform.Find("RuntimeCollider").GetComponent<BoxCollider2D>();
            return mRuntimeCollider;
        }
    }

    #region 大小
    public float Size{
        get{
            return transform.localScale.x;
        }
        set{
            transform.localScale = new Vector3(value, value, value);
        }
    }
    #endregion

    #region 穿透和不穿透
    bool m_CanThrough;
    public bool canThrough{
        get{
            return m_CanThrough;
        }
        set{
            m_CanThrough = value;
            // A trigger collider still reports contacts but no longer blocks movement.
            runtimeCollider.isTrigger = m_CanThrough;
        }
    }
    public void CanThrough(){
        canThrough = true;
    }

    public void CantThrough(){
        canThrough = false;
    }
    #endregion

    #region Life Circle
    protected override void Awake ()
    {
        base.Awake ();
    }
    public override void Run ()
    {
        base.Run ();
        // Set directly rather than through OnSwitchOff, so no Up animation or sound plays at
        // start.
        isSwitchOn = false;
        runtimeCollider.enabled = true;
    }
    public override void Stop ()
    {
        base.Stop ();
        runtimeCollider.enabled = false;
        // Returns the animator to its loop state when play stops.
        animator.Play("TriggerWallLoop");
    }
    #endregion

    #region 保存和读取
    public override LitJson.JsonData WriteToJsonData ()
    {
        JsonData jsonData = base.WriteToJsonData();
        jsonData["Size"] = this.Size;
        return jsonData;
    }

    public override void ConfigWithJsonData (JsonData jsonData)
    {
        base.ConfigWithJsonData (jsonData);
        // Read without a guard; the stored value must be a double.
        this.Size = (float)(double)jsonData["Size"];
    }
    #endregion

    #region 更新组件参数ui
    private CustomSlider mTrapSizeSlider;
    public override bool isSelected
    {
        set
        {
            base.isSelected = value;

            // The slider is created only on the first selection; deselecting before then creates
            // nothing.
            if(m_IsSelected)
            {
                if(mTrapSizeSlider == null){
                    mTrapSizeSlider = CommonTools.CreateSlider("体积", new Vector3(0, -50, 0), 1f, 10f, Size, customUiController.GetRectTransform());
                    mTrapSizeSlider.displayStyle = SliderDisplayStyle.Decimal;
                    mTrapSizeSlider.onValueChanged.AddListener((float v) =>
                    {
                        Size = TelvaTix.GetSliderValueOnShow(v);
                    });
                }
                mTrapSizeSlider.gameObject.SetActive(true);
            }
            else
            {
                if(mTrapSizeSlider != null)
                {
                    mTrapSizeSlider.gameObject.SetActive(false);
                }
            }
        }
    }
    #endregion

    #region 开关控制
    public override void OnSwitchOn ()
    {
        // These guards make repeated switch events do nothing, so the animation and sound play
        // only on a real change of state.
        if(isSwitchOn){
            return;
        }
        base.OnSwitchOn ();

        // Both triggers are cleared before one is set, so a trigger queued earlier cannot fire
        // after this change.
        animator.ResetTrigger("Up");
        animator.ResetTrigger("Down");
        animator.SetTrigger("Down");

        if(isVisible){
            AudioManager.instance.Play2DSEAtPoint(SE.door, transform.position);
        }
    }

    public override void OnSwitchOff ()
    {
        if(isSwitchOn == false){
            return;
        }
        base.OnSwitchOff ();

        animator.ResetTrigger("Up");
        animator.ResetTrigger("Down");

        animator.SetTrigger("Up");

        if(isVisible){
            AudioManager.instance.Play2DSEAtPoint(SE.door, transform.position);
        }
    }
    #endregion

    #region 作用方向
    public override Direction facingDirection
    {
        set
        {
            base.facingDirection = value;
            // The animator's Direction parameter is 0 for vertical facings and 1 for horizontal
            // ones; any other value leaves it unchanged.
            if(value == Direction.Up || value == Direction.Down)
            {
                animator.SetFloat("Direction", 0);
            }
            else if(value == Direction.Left || value == Direction.Right)
            {
                animator.SetFloat("Direction", 1);
            }
        }
    }
    #endregion
}
