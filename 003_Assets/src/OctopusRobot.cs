/*
 * Trap that drops and lifts through the animator's IsDown flag: activation sets it, and
 * deactivation, pause and Stop clear it. Its trigger radius is kept in m_TriggerRadius and the
 * CircleCollider2D. In map editing, the radius is also drawn as a yellow circle on a LineRenderer.
 * Cooldown starts at 1.2 s, and lastTime is held at 1 s.
 */
using UnityEngine;


public class OctopusRobot : Trap
{
    [SerializeField]
    LineRenderer m_LineRenderer;

    [SerializeField]
    private CircleCollider2D m_TriggerCollider;

    [SerializeField]
    private CollisionChecker2D m_CC2D;

    float m_TriggerRadius = 0.64f;
    /// <summary>
    /// Setting the radius updates the collider immediately. The circle outline is redrawn only in
    /// map editing mode.
    /// </summary>
    public float triggerRadius
    {
        set
        {
            m_TriggerRadius = value;
            m_TriggerCollider.radius = m_TriggerRadius;
            if (GameConfig.gameMode == GameMode.MapEditing)
            {
                UnityExtendAPI.DrawCircle(m_LineRenderer, Vector3.zero, m_TriggerRadius, Color.yellow, 0.05f, 180);
            }
        }
        get
        {
            return m_TriggerRadius;
        }
    }

    CustomSlider m_TriggerRadiusSlider;

    protected override void Awake()
    {
        base.Awake();

        coolDown = 1.2f;
        lastTime = 1f;
    }

    public override void ConfigWithJsonData(LitJson.JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);

        // Overrides any loaded lastTime to keep it at 1 s.
        lastTime = 1f;
    }

    public override void Run()
    {
        base.Run();

    }

    public override void Stop()
    {
        base.Stop();
        // Deactivating on Stop clears IsDown, so the robot does not stay down after stopping.
        OnTrapDeactive();
    }

    protected override void OnTrapActive()
    {
        base.OnTrapActive();

        animator.SetBool("IsDown", true);
    }

    protected override void OnTrapDeactive()
    {
        base.OnTrapDeactive();

        animator.SetBool("IsDown", false);
    }

    protected override void OnTrapPause()
    {
        base.OnTrapPause();
        animator.SetBool("IsDown", false);
    }

    /// <summary>
    /// Plays the crash sound at the robot's position, but only while it is visible.
    /// </summary>
    void PlaySE()
    {
        if (isVisible)
        {
            AudioManager.instance.Play2DSEAtPoint(SE.crash, transform.position);
        }
    }

    CustomSlider triggerRadiusSlider
    {
        get
        {
            if (m_TriggerRadiusSlider == null)
            {
                // The slider is created on first use with a 0.5 to 4 range, starting at the
                // current radius. Changes go through triggerRadius, which updates both the
                // collider and the outline.
                m_TriggerRadiusSlider = CommonTools.CreateSlider("触发区域半径", new Vector3(0f, -150f, 0f),
                    0.5f, 4f, triggerRadius, customUiController.GetRectTransform());
                m_TriggerRadiusSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_TriggerRadiusSlider.onValueChanged.AddListener((v) =>
                 {
                     triggerRadius = TelvaTix.GetSliderValueOnShow(v);
                 });
            }
            return m_TriggerRadiusSlider;
        }
    }

    public override bool isSelected
    {
        set
        {
            base.isSelected = value;

            // The base last-time slider stays hidden, since lastTime is fixed for this trap.
            trapLastTimeSlider.gameObject.SetActive(false);
        }
    }
}
