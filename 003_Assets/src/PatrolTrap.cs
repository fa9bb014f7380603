/*
 * Runs a timed trap: after Run, it waits StartDelay seconds and then ticks a counter every
 * TIMER_INVERTAL seconds, showing the effect object and enabling the damage collider for
 * ActiveTrapLastTime once each ActiveTrapCD wait has passed. Stop cancels the ticking and returns
 * the colliders, effect and sprite to their idle state, so Run and Stop are meant to alternate.
 * Settings are written to and read from JsonData on top of the base class's fields. Selecting the
 * trap builds four sliders once, and these write straight into the same settings.
 */
using LitJson;
using UnityEngine;

public class PatrolTrap : PatrolComponentBase
{
    /// <summary>
    /// Seconds counted since the last cycle reset, advanced only by Timer in fixed steps rather
    /// than by real frame time.
    /// </summary>
    private float timer;
    private const float TIMER_INVERTAL = 0.03f;
    private BoxCollider2D mRuntimeCollider;
    private BoxCollider2D mRuntimeDamageCollider;
    private GameObject m_EffectGO;

    public float ActiveTrapCD = 5.0f;
    public float ActiveTrapLastTime = 1;
    public float StartDelay = 0;

    /// <summary>
    /// Uniform scale: the getter reads only x, and the setter writes the value to all three axes so
    /// they stay equal.
    /// </summary>
    public float TrapSize
    {
        get { return transform.localScale.x; }
        set { transform.localScale = new Vector3(value, value, value); }
    }

    /// <summary>
    /// Looked up on first use and cached, so the child is searched for only once.
    /// </summary>
    private BoxCollider2D runtimeCollider
    {
        get
        {
            if (mRuntimeCollider == null)
            {
                mRuntimeCollider = transform.Find("RuntimeCollider").GetComponent<BoxCollider2D>();
            }

            return mRuntimeCollider;
        }
    }

    private BoxCollider2D runtimeDamageCollider
    {
        get
        {
            if (mRuntimeDamageCollider == null)
            {
                mRuntimeDamageCollider = transform.Find("RuntimeDamageCollider").GetComponent<BoxCollider2D>();
            }

            return mRuntimeDamageCollider;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Run, Stop and Timer all use these cached references, so Awake must have run before any
        // of them.
        m_EffectGO = transform.Find("TrapEffect").gameObject;
        m_EffectSpriteRenderer = m_EffectGO.GetComponent<SpriteRenderer>();
    }

    public override void Run()
    {
        base.Run();
        timer = 0.0f;
        // StartDelay is read only here, so a change made while the trap is running applies from
        // the next Run.
        InvokeRepeating("Timer", StartDelay, TIMER_INVERTAL);
        // The body collider stays on the whole time, while the damage collider waits for the first
        // active phase.
        runtimeCollider.enabled = true;
        runtimeDamageCollider.enabled = false;
        // Saved so that Stop can put back whatever sprite was showing when the run began.
        m_TmpSpr2 = m_EffectSpriteRenderer.sprite;
    }

    private void Timer()
    {
        // With the defaults (CD 5, last time 1), about 167 ticks pass before activation, and about
        // 34 more before the reset. Summing floats can shift these counts by one.
        timer += TIMER_INVERTAL;
        if (timer >= ActiveTrapCD)
        {
            m_EffectGO.SetActive(true);
            // Because this test is strict and the one above is not, damage is on while timer lies
            // between ActiveTrapCD and ActiveTrapCD plus ActiveTrapLastTime, bounds included.
            if (timer > (ActiveTrapLastTime + ActiveTrapCD))
            {
                m_EffectGO.SetActive(false);
                timer = 0.0f;
                runtimeDamageCollider.enabled = false;
            }
            else
            {
                runtimeDamageCollider.enabled = true;
            }
        }
    }

    public override void Stop()
    {
        base.Stop();
        // The name must match the one passed to InvokeRepeating, or the ticking goes on after
        // Stop.
        CancelInvoke("Timer");
        timer = 0.0f;
        runtimeCollider.enabled = false;
        m_EffectGO.SetActive(false);
        runtimeDamageCollider.enabled = false;
        m_EffectSpriteRenderer.sprite = m_TmpSpr2;
    }

    public override JsonData WriteToJsonData()
    {
        var baseJsonData = base.WriteToJsonData();

        // Values are stored as doubles, and ConfigWithJsonData casts them back in the same way.
        baseJsonData["TrapSize"] = (double)TrapSize;
        baseJsonData["ActiveTrapCD"] = (double)ActiveTrapCD;
        baseJsonData["ActiveTrapLastTime"] = (double)ActiveTrapLastTime;
        baseJsonData["StartDelay"] = (double)StartDelay;

        return baseJsonData;
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);

        // Each key except StartDelay must be present, and each holds a double, as WriteToJsonData
        // writes it.
        ActiveTrapCD = (float)((double)jsonData["ActiveTrapCD"]);
        if (jsonData.Contains("StartDelay"))
        {
            StartDelay = (float)((double)jsonData["StartDelay"]);
        }
        ActiveTrapLastTime = (float)((double)jsonData["ActiveTrapLastTime"]);
        // Assigned through the property so that the transform's scale is actually updated.
        TrapSize = (float)((double)jsonData["TrapSize"]);
    }

    private SpriteRenderer m_EffectSpriteRenderer;
    private Sprite m_TmpSpr2;

    private CustomSlider mTrapActiveCD;
    private CustomSlider mTrapLastTimeSlider;
    private CustomSlider mTrapStartDelayTimeSlider;
    private CustomSlider mTrapSizeSlider;

    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
            if (m_IsSelected)
            {
                // Create the Slider
                if (mTrapActiveCD == null)
                {
                    // Each slider is created only on the first selection, under
                    // customUiController's rect, with 25-unit vertical steps that stack them.
                    // Later selections only show them again.
                    mTrapActiveCD = CommonTools.CreateSlider("陷阱激活间隔", new Vector3(0, -50, 0), 0, 3, ActiveTrapCD, customUiController.GetRectTransform());
                    mTrapActiveCD.displayStyle = SliderDisplayStyle.Decimal;
                    mTrapActiveCD.onValueChanged.AddListener((float v) => { ActiveTrapCD = TelvaTix.GetSliderValueOnShow(v); });
                }

                if (mTrapLastTimeSlider == null)
                {
                    mTrapLastTimeSlider = CommonTools.CreateSlider("陷阱持续时间", new Vector3(0, -75, 0), 1, 5, ActiveTrapLastTime, customUiController.GetRectTransform());
                    mTrapLastTimeSlider.displayStyle = SliderDisplayStyle.Decimal;
                    mTrapLastTimeSlider.onValueChanged.AddListener((float v) => { ActiveTrapLastTime = TelvaTix.GetSliderValueOnShow(v); });
                }

                if (mTrapStartDelayTimeSlider == null)
                {
                    mTrapStartDelayTimeSlider = CommonTools.CreateSlider("陷阱初始化延迟", new Vector3(0, -100, 0), 0, 5, StartDelay, customUiController.GetRectTransform());
                    mTrapStartDelayTimeSlider.displayStyle = SliderDisplayStyle.Decimal;
                    mTrapStartDelayTimeSlider.onValueChanged.AddListener((float v) => { StartDelay = TelvaTix.GetSliderValueOnShow(v); });
                }

                if (mTrapSizeSlider == null)
                {
                    mTrapSizeSlider = CommonTools.CreateSlider("陷阱体积", new Vector3(0, -125, 0), 1, 10, TrapSize, customUiController.GetRectTransform());
                    mTrapSizeSlider.displayStyle = SliderDisplayStyle.Decimal;
                    mTrapSizeSlider.onValueChanged.AddListener((float v) => { TrapSize = TelvaTix.GetSliderValueOnShow(v); });
                }

                // Runs on every selection, including the one that has just created the sliders.
                mTrapActiveCD.gameObject.SetActive(true);
                mTrapLastTimeSlider.gameObject.SetActive(true);
                mTrapStartDelayTimeSlider.gameObject.SetActive(true);
                mTrapSizeSlider.gameObject.SetActive(true);
            }
            else
            {
                // Hide the Slider
                if (mTrapActiveCD != null)
                {
                    // The null checks let deselection happen before any selection has created the
                    // sliders.
                    mTrapActiveCD.gameObject.SetActive(false);
                }

                if (mTrapLastTimeSlider != null)
                {
                    mTrapLastTimeSlider.gameObject.SetActive(false);
                }

                if (mTrapStartDelayTimeSlider != null)
                {
                    mTrapStartDelayTimeSlider.gameObject.SetActive(false);
                }

                if (mTrapSizeSlider != null)
                {
                    mTrapSizeSlider.gameObject.SetActive(false);
                }
            }
        }
    }
}
