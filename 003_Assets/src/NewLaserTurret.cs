/*
 * Laser trap whose beam is a SpriteRenderer stretched along x, driven by an animator whose layer 1
 * holds the lasing animation. laserLength maps to sprite width by a factor of 1.2, is saved as
 * "LaserLength" and is edited with a 1 to 10 slider. Activation sets PrewarmLasing and plays the
 * laser sound 0.2 s later. Deactivation and switch-off stop lasing when lastTime and coolDown are
 * both non-zero. Run and Stop switch the weight of layer 1 on and off.
 */
using UnityEngine;

using LitJson;


public class NewLaserTurret : Trap
{
    [SerializeField]
    SpriteRenderer m_Laser;
    /// <summary>
    /// Worked example: a length of 5 sets the sprite width to 6, and a width of 6 reads back as 5.
    /// The sprite height is left unchanged.
    /// </summary>
    public float laserLength
    {
        get
        {
            return m_Laser.size.x / 1.2f;
        }
        set
        {
            m_Laser.size = new Vector2(value * 1.2f, m_Laser.size.y);
        }
    }

    CustomSlider mLaserLengthSlider;

    protected override void Awake()
    {
        base.Awake();

        facingDirection = Direction.Right;
    }

    public SpriteRenderer laserSpriteRenderer
    {
        get
        {
            return m_Laser;
        }
    }

    public override Direction facingDirection
    {
        set
        {
            base.facingDirection = value;
            animator.SetInteger("FacingDirection", (int)facingDirection);
        }
    }

    void StartLasing()
    {
        // Restarts LasingLoop on animator layer 1 from its beginning.
        animator.Play("LasingLoop", 1, 0f);
    }

    void StopLasing()
    {
        animator.SetBool("PrewarmLasing", false);
        animator.Play("LasingStop", 1, 0f);
    }

    protected override void OnTrapActive()
    {
        base.OnTrapActive();

        animator.SetBool("PrewarmLasing", true);
        // PlaySE is invoked by name after 0.2 s, so the sound comes just after the prewarm starts.
        Invoke("PlaySE", 0.2f);
    }

    void PlaySE()
    {
        // No sound plays if lastTime or coolDown is zero, or if the turret is not visible.
        if (lastTime == 0 || coolDown == 0)
        {
            return;
        }
        if (isVisible)
        {
            AudioManager.instance.Play2DSEAtPoint(SE.laser, transform.position);
        }
    }

    protected override void OnTrapDeactive()
    {
        base.OnTrapDeactive();

        if (lastTime == 0 || coolDown == 0)
        {
            return;
        }
        StopLasing();
    }

    public override JsonData WriteToJsonData()
    {
        JsonData jsonData = base.WriteToJsonData();

        jsonData["LaserLength"] = (double)laserLength;

        return jsonData;
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);

        try
        {
            // A missing or non-double LaserLength throws into the empty catch, which leaves the
            // current length.
            laserLength = (float)(double)(jsonData["LaserLength"]);
        }
        catch
        {
        }

        // lastTime is fixed at 1.5 after loading, whatever the saved data held.
        lastTime = 1.5f;
    }

    CustomSlider laserLengthSlider
    {
        get
        {
            if (mLaserLengthSlider == null)
            {
                mLaserLengthSlider = CommonTools.CreateSlider("激光长度", new Vector3(0f, -150f, 0f),
                    1, 10f, laserLength, customUiController.GetRectTransform());
                mLaserLengthSlider.displayStyle = SliderDisplayStyle.Decimal;
                mLaserLengthSlider.onValueChanged.AddListener((float v) =>
                {
                    laserLength = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return mLaserLengthSlider;
        }
    }

    public override bool isSelected
    {
        set
        {
            base.isSelected = value;

            // Only the laser length slider shows for this trap. The base size and last-time
            // sliders stay hidden.
            trapSizeSlider.gameObject.SetActive(false);
            laserLengthSlider.gameObject.SetActive(value);
            trapLastTimeSlider.gameObject.SetActive(false);
        }
    }

    public override void OnSwitchOff()
    {
        base.OnSwitchOff();

        OnTrapDeactive();
    }

    public override void Run()
    {
        base.Run();
        animator.SetBool("IsRun", true);
        animator.SetBool("PrewarmLasing", false);
        // Layer 1 holds the LasingLoop and LasingStop states, so it gets full weight only while
        // running.
        animator.SetLayerWeight(1, 1f);
    }

    public override void Stop()
    {
        base.Stop();
        animator.SetBool("IsRun", false);
        animator.SetLayerWeight(1, 0f);
    }
}
