/*
 * Places a zone that, while running, gives any collider named "Head" a forced-move buff pushing it
 * along the zone's up axis. Run and Stop switch the child trigger collider on and off. The trigger
 * lazily wires its enter event to OnEnterEffect. Push strength, buff duration and uniform scale
 * are copied into each new buff, saved to and read from JSON, and edited through sliders. The
 * sliders are built the first time the zone's selection state is set.
 */
using UnityEngine;
using LitJson;
using Steamworks;
using System;
using UnityEngine.Events;

public class ForceRushZone : ComponentBase
{
    #region variants
    /// <summary>
    /// Copied into each buff when a head enters, so a change affects only heads that enter later.
    /// </summary>
    public float forcePower = 50f;
    public float buffLastTime = 1f;

    BoxCollider2D mRuntimeEffectCollider;
    #endregion

    #region methods
    #region properties
    public float Size
    {
        set
        {
            transform.localScale = new Vector3(value, value, value);
        }
        get
        {
            return transform.localScale.x;
        }
    }
    /// <summary>
    /// The lookup and event subscription run only while the cache is null, so OnEnterEffect is
    /// attached once, on first access.
    /// </summary>
    BoxCollider2D runtimeEffectCollider
    {
        get
        {
            if (mRuntimeEffectCollider == null)
            {
                mRuntimeEffectCollider = transform.Find("RuntimeEffectCollider").GetComponent<BoxCollider2D>();
                mRuntimeEffectCollider.gameObject.GetComponent<CollisionChecker2D>().TriggerEnter2D += OnEnterEffect;
            }
            return mRuntimeEffectCollider;
        }
    }

    #endregion

    /// <summary>
    /// The buff manager is taken from the root of the entering collider's hierarchy.
    /// </summary>
    void OnEnterEffect(Collider2D other)
    {
        if (other.name == "Head")
        {
            var mBuffManager = other.transform.root.GetComponent<BuffManager>();
            var mBuff = (Buff_ForceMove)mBuffManager.AddBuff<Buff_ForceMove>();
            mBuff.m_ForcePower = forcePower;
            // Both duration fields start at the same value, e.g. 1 second for the default
            // buffLastTime.
            mBuff.lastTime = mBuff.lastTimer = buffLastTime;
            // transform.up is read at entry time, so the zone's current rotation sets the push
            // direction.
            mBuff.m_ForceDirection = transform.up;
            mBuff.OnDoEffect();
        }
    }
    public override void Run()
    {
        base.Run();
        // The first Run or Stop also triggers the lazy subscription above.
        runtimeEffectCollider.enabled = true;
    }
    public override void Stop()
    {
        base.Stop();
        runtimeEffectCollider.enabled = false;
    }

    public override JsonData WriteToJsonData()
    {
        JsonData jsonData;

        jsonData= base.WriteToJsonData();
        // Only the x scale is stored, since Size always sets all three axes to one value.
        jsonData["Size"] = Size;
        jsonData["ForcePower"]= forcePower;
        jsonData["BuffLastTime"] = buffLastTime;

        return jsonData;
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);
        // JSON numbers are read as double and then narrowed to float.
        Size =(float)(double) jsonData["Size"];
        forcePower = (float)(double)jsonData["ForcePower"];
        buffLastTime = (float)(double)jsonData["BuffLastTime"];
    }

    #region UI
    CustomSlider m_SizeSlider;
    CustomSlider sizeSlider
    {
        get
        {
            if (m_SizeSlider == null)
            {
                // Slider range is 1 to 10, starting from the current Size.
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

    CustomSlider m_ForcePowerSlider;
    CustomSlider forcePowerSlider
    {
        get
        {
            if (m_ForcePowerSlider == null)
            {
                m_ForcePowerSlider = CommonTools.CreateSlider("附加动力", new Vector3(0, -75, 0), 10f, 80f, forcePower, customUiController.GetRectTransform());
                m_ForcePowerSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_ForcePowerSlider.onValueChanged.AddListener((float v) =>
                {
                    forcePower = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_ForcePowerSlider;
        }
    }
    CustomSlider m_BuffLastTimeSlider;
    CustomSlider buffLastTimeSlider
    {
        get
        {
            if (m_BuffLastTimeSlider == null)
            {
                m_BuffLastTimeSlider = CommonTools.CreateSlider("效果持续时间", Vector3.zero, 0.5f, 3f, this.buffLastTime, customUiController.GetRectTransform());
                m_BuffLastTimeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_BuffLastTimeSlider.onValueChanged.AddListener((float v) =>
                {
                    buffLastTime = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_BuffLastTimeSlider;
        }
    }
    /// <summary>
    /// The first assignment here builds all three sliders, and each one then shows or hides with
    /// the selection.
    /// </summary>
    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
            sizeSlider.gameObject.SetActive(value);
            forcePowerSlider.gameObject.SetActive(value);
            buffLastTimeSlider.gameObject.SetActive(value);
        }
    }

    public override Direction facingDirection
    {
        set
        {
            base.facingDirection = value;
            // Runs after the base setter, so the new rotation also redirects transform.up for
            // pushes.
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, m_RotatingAngle));
        }
    }
    #endregion

    #endregion
}
