/*
 * Serves as an arrival point that a TransferGate can link to, with editor controls for its size
 * and for the facing shown by its direction line. Run hides the direction line and Stop shows it,
 * so it appears only while editing. Selecting this end while a gate is waiting for a target
 * completes that gate's link to it.
 */
using System.Runtime.CompilerServices;
using System;
using UnityEngine.UI;
using UnityEngine;

public class TransferGateEnd : ComponentBase
{
    private BoxCollider2D mRuntimeTriggerCollider;
    private BoxCollider2D runtimeEffectCollider
    {
        get
        {
            if(mRuntimeTriggerCollider == null)
            {
                mRuntimeTriggerCollider = transform.Find("RuntimeTriggerCollider").GetComponent<BoxCollider2D>();
            }
            return mRuntimeTriggerCollider;
        }
    }

    #region 大小
    /// <summary>
    /// Uniform scale; the getter reads only the x axis.
    /// </summary>
    public float Size{
        get{
            return transform.localScale.x;
        }
        set{
            transform.localScale = new Vector3(value, value, value);
        }
    }
    [SerializeField]
    private LineRenderer m_LineRenderer;
    public override void Run ()
    {
        base.Run ();
        m_LineRenderer.enabled = false;
    }
    public override void Stop ()
    {
        base.Stop ();
        m_LineRenderer.enabled = true;
    }
    #endregion

    #region 传送门到达点
    public override void OnSelectComponent ()
    {
        base.OnSelectComponent ();
        //强制配置指向
        if(TransferGate.LastSettingTransferGate != null && TransferGate.LastSettingTransferGate != this)
        {
            TransferGate.LastSettingTransferGate.OnFinishSelectTarget(this);
        }
    }
    #endregion

    #region 大小 UI
    private CustomSlider m_SizeSlider;
    /// <summary>
    /// Built on first access under the custom UI, ranging from 1 to 10 and starting at the current
    /// Size.
    /// </summary>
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

    #region 选中
    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
            sizeSlider.gameObject.SetActive(value);
        }
    }
    #endregion

    #region 删除组件
    public override void OnRemoved ()
    {
        base.OnRemoved ();
    }
    #endregion

    #region 作用方向
    public override Direction facingDirection
    {
        set
        {
            base.facingDirection = value;
            // Applies the rotation as absolute euler angles, using m_RotatingAngle after the base
            // setter has run.
            m_LineRenderer.transform.eulerAngles = new Vector3(0, 0, m_RotatingAngle);
        }
    }

    /// <summary>
    /// Sets m_RotatingAngle and the line's rotation directly, without going through facingDirection
    /// or its base setter.
    /// </summary>
    public float angle
    {
        get{
            return m_RotatingAngle;
        }
        set{
            m_RotatingAngle = value;
            m_LineRenderer.transform.eulerAngles = new Vector3(0, 0, m_RotatingAngle);
        }
    }
    #endregion
}
