/*
 * Implements a shell-firing trap. When the trap activates, it starts a prewarm animation and at
 * once calls Fire, which spawns a shell at the launch point using the current speed, distance,
 * auto-disappear and size values. Run overwrites the flight speed from the high-speed flag, so in
 * play that flag decides the speed, not the stored number. Settings load and save through LitJson
 * in ConfigWithJsonData and WriteToJsonData. Editor widgets are created lazily on the custom UI
 * controller, and their change listeners write straight into the same fields.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Events;

public class CannonRobot : Trap
{
    #region 调控参数 
    public GameObject shellPrefab;
    public Transform launchPoint;
    private Collider2D m_RuntimeCollider;
    private CustomSlider m_ShellFlySpeedSlider;
    public float shellFlySpeed = 0.7f;

    private CustomToggle m_HighSpeedShellToggle;

    private CustomSlider m_ShellFlyDistanceSlider;
    public bool highSpeed { get; set; }
    public float shellFlyDistance = 10;
    private CustomToggle m_ShellAutoDisappearToggle;
    public bool shellAutoDisappear = true;
    #endregion

    /// <summary>
    /// Found once by the child name "RuntimeCollider", then served from the cached field on later
    /// reads.
    /// </summary>
    private Collider2D runtimeCollider
    {
        get
        {
            if (m_RuntimeCollider == null)
            {
                m_RuntimeCollider = transform.Find("RuntimeCollider").GetComponent<Collider2D>();
            }
            return m_RuntimeCollider;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        lastTime = 0;
        // This assignment goes through the facingDirection override at the end of the class, so it
        // also writes the animator's FacingDirection parameter.
        facingDirection = Direction.Right;
    }

    protected override void OnTrapActive()
    {
        base.OnTrapActive();
        animator.SetTrigger("PrewarmFire");

        // Fires in the same call as the prewarm trigger; the shell does not wait for the animation
        // to finish.
        Fire();
    }

    public void Fire()
    {
        Shell.Create(gameObject, launchPoint, shellFlySpeed, shellFlyDistance, shellAutoDisappear, size);
        // The shot sound plays only while isVisible is true; the shell is spawned either way.
        if (isVisible)
        {
            AudioManager.instance.Play2DSEAtPoint(SE.shot, launchPoint.position);
        }
    }

    public override void Run()
    {
        base.Run();

        // Example: with highSpeed true the speed becomes 1.2, otherwise 0.6, whatever was loaded
        // or set on the slider before Run.
        shellFlySpeed = highSpeed ? 1.2f : 0.6f;

        animator.SetBool("IsRun", true);
        runtimeCollider.enabled = true;

    }

    public override void Stop()
    {
        base.Stop();
        animator.SetBool("IsRun", false);
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);

        if (UnityExtendAPI.Contains(jsonData, "shellFlySpeed"))
        {
            shellFlySpeed = (float)(double)jsonData["shellFlySpeed"];
            // Any stored speed of 1.2 or more turns high speed on, e.g. 1.2 gives true and 0.7
            // gives false, which Run then turns into 0.6.
            highSpeed = shellFlySpeed >= 1.2f ? true : false;
        }

        // Distance is reset to 10 on every load; it is not read from the data.
        shellFlyDistance = 10;

        if (UnityExtendAPI.Contains(jsonData, "shellAutoDisappear"))
        {
            shellAutoDisappear = (bool)jsonData["shellAutoDisappear"];
        }
        else
        {
            // With the key missing, shells default to disappearing on their own.
            shellAutoDisappear = true;
        }

        // Read after the speed-based guess, so an explicit highSpeed entry overrides the value
        // derived from shellFlySpeed.
        if (UnityExtendAPI.Contains(jsonData, "highSpeed"))
        {
            highSpeed = (bool)jsonData["highSpeed"];
        }
    }

    public override JsonData WriteToJsonData()
    {
        JsonData jsonData = base.WriteToJsonData();
        jsonData["shellAutoDisappear"] = shellAutoDisappear;
        jsonData["highSpeed"] = highSpeed;
        return jsonData;
    }

    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
            // The lasting-time slider stays hidden whether the trap is selected or not; only the
            // two toggles follow the selection state.
            trapLastTimeSlider.gameObject.SetActive(false);
            shellAutoDisappearToggle.gameObject.SetActive(value);
            highSpeedSheelToggle.gameObject.SetActive(value);
        }
    }

    protected override CustomSlider trapActiveCDSlider
    {
        get
        {
            if (mTrapActiveCDSlider == null)
            {
                // Built on first access, ranging 0.5 to 3 and starting at the current coolDown;
                // every change is written back into coolDown.
                mTrapActiveCDSlider = CommonTools.CreateSlider("激活间隔", new Vector3(0, -50f), 0.5f, 3,
                    coolDown, customUiController.GetRectTransform());
                mTrapActiveCDSlider.displayStyle = SliderDisplayStyle.Decimal;
                mTrapActiveCDSlider.onValueChanged.AddListener((v) =>
                {
                    coolDown = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return mTrapActiveCDSlider;
        }
    }

    protected CustomSlider shellFlySpeedSlider
    {
        get
        {
            if (m_ShellFlySpeedSlider == null)
            {
                m_ShellFlySpeedSlider = CommonTools.CreateSlider("炮弹飞行速度", new Vector3(0, -150f), TIMER_INVERTAL, 2,
                    shellFlySpeed, customUiController.GetRectTransform());
                m_ShellFlySpeedSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_ShellFlySpeedSlider.onValueChanged.AddListener((v) =>
                {
                    shellFlySpeed = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_ShellFlySpeedSlider;
        }
    }

    private CustomToggle highSpeedSheelToggle
    {
        get
        {
            if (m_HighSpeedShellToggle == null)
            {
                m_HighSpeedShellToggle = CommonTools.CreateToggle("高速子弹", new Vector3(0f, -185f),
                    highSpeed, customUiController.transform);
                // The toggle writes only the flag; the speed itself changes at the next Run.
                m_HighSpeedShellToggle.onValueChanged.AddListener((flag) =>
                {
                    highSpeed = flag;
                });
            }
            return m_HighSpeedShellToggle;
        }
    }
    protected CustomSlider shellFlyDistanceSlider
    {
        get
        {
            if (m_ShellFlyDistanceSlider == null)
            {
                m_ShellFlyDistanceSlider = CommonTools.CreateSlider("炮弹飞行距离", new Vector3(0, -150f), 1, 20,
                    shellFlyDistance, customUiController.GetRectTransform());
                m_ShellFlyDistanceSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_ShellFlyDistanceSlider.onValueChanged.AddListener((v) =>
                {
                    shellFlyDistance = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_ShellFlyDistanceSlider;
        }
    }

    private CustomToggle shellAutoDisappearToggle
    {
        get
        {
            if (m_ShellAutoDisappearToggle == null)
            {
                m_ShellAutoDisappearToggle = CommonTools.CreateToggle("自动销毁", new Vector3(0, -175), shellAutoDisappear,
                    customUiController.GetRectTransform());
                m_ShellAutoDisappearToggle.onValueChanged.AddListener((isOn) =>
                {
                    shellAutoDisappear = isOn;
                });
            }
            return m_ShellAutoDisappearToggle;
        }
    }

    public override Direction facingDirection
    {
        get
        {
            return base.facingDirection;
        }

        set
        {
            base.facingDirection = value;
            // Passes the enum's integer value to the animator, so the animator's direction states
            // must match the Direction numbering.
            animator.SetInteger("FacingDirection", (int)facingDirection);
        }
    }
}
