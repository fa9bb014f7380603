/*
 * Builds a two-post laser fence from this object, a partner post (m_Another) and a laser between
 * them. Setting distance moves the partner along the fence axis at 0.64 units per step and scales
 * the laser to half the distance. Setting isHor picks right or down as that axis and rotates the
 * laser. The laser is active only while switched on and not paused, and switch changes drive both
 * posts' animators. Distance and axis load from and save to JSON, and the editor slider and toggle
 * are created the first time selection changes.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

public class FenceRobot : PatrolComponentBase
{

    [SerializeField]
    private Transform m_Another;

    [SerializeField]
    private Transform m_Laser;

    private float m_Distance;

    private bool m_IsHor;

    private bool m_IsLaserOn;

    /// <summary>
    /// Starts as right, matching the isHor = true set in Awake.
    /// </summary>
    private Vector2 m_AnotherDirection = Vector3.right;
    private Animator m_ExAnimator;


    protected override void Awake()
    {
        base.Awake();
        // isHor is set first, and its setter reapplies the current distance (still 0). Then
        // distance = 1 puts the partner 0.64 units to the right and gives the laser an x scale of
        // 0.5.
        isHor = true;
        distance = 1f;
        m_ExAnimator = m_Another.GetComponent<Animator>();
    }

    public float distance
    {
        get
        {
            return m_Distance;
        }

        set
        {
            m_Distance = value;
            // Example: distance 3 on the horizontal axis puts the partner at (1.92, 0) and sets
            // the laser x scale to 1.5.
            m_Another.transform.localPosition = m_AnotherDirection * m_Distance * 0.64f;
            m_Laser.localScale = new Vector3(0.5f * m_Distance, 1f, 1f);
        }
    }

    public override bool isPause
    {
        set
        {
            base.isPause = value;
            // Both this setter and the isSwitchOn setter recompute the laser from the same two
            // fields, so the laser is on only when switched on and not paused.
            isLaserOn = (m_IsSwitchOn && !m_IsPause);
        }
    }

    public override bool isSwitchOn
    {
        set
        {
            base.isSwitchOn = value;
            isLaserOn = (m_IsSwitchOn && !m_IsPause);
        }
    }

    public bool isHor
    {
        get
        {
            return m_IsHor;
        }

        set
        {
            m_IsHor = value;
            m_AnotherDirection = m_IsHor ? Vector2.right : Vector2.down;
            m_Laser.eulerAngles = new Vector3(0, 0, m_IsHor ? 0 : -90);
            // Self-assignment reruns the distance setter, which moves the partner onto the new
            // axis at the same length; otherwise it would stay on the old axis.
            distance = distance;
        }
    }

    public bool isLaserOn
    {
        get
        {
            return m_IsLaserOn;
        }

        set
        {
            m_IsLaserOn = value;
            m_Laser.gameObject.SetActive(m_IsLaserOn);
        }
    }

    public override void OnSwitchOn()
    {
        // Repeated switch-on calls return early, so the Lasing animation is not restarted.
        if (isSwitchOn)
        {
            return;
        }
        base.OnSwitchOn();
        isLaserOn = true;
        animator.Play("Lasing");
        m_ExAnimator.Play("Lasing");
    }

    public override void OnSwitchOff()
    {
        if (!isSwitchOn)
        {
            return;
        }
        base.OnSwitchOff();
        // This reads isLaserOn before it is cleared below. A lit laser whose last trigger does not
        // need keeping plays Fall on both posts; every other case goes back to Idle.
        if (isLaserOn && !latestTrigger.needKeep)
        {
            animator.SetTrigger("Fall");
            m_ExAnimator.SetTrigger("Fall");
        }
        else
        {
            animator.Play("Idle");
            m_ExAnimator.Play("Idle");
        }
        isLaserOn = false;
    }

    public override void Stop()
    {
        base.Stop();
    }

    public override void ReStart()
    {
        base.ReStart();
        // ReStart turns the laser on directly, whatever the switch state.
        animator.enabled = true;
        RB2D.simulated = true;
        isLaserOn = true;
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);
        JsonData disJson = jsonData["distance"];

        // Distance may be stored as an int or a double; any other type leaves distance unchanged.
        // isHor is optional, and when it is missing the current axis is kept.
        if (disJson.IsInt)
        {
            distance = (int)jsonData["distance"];
        }
        else if (disJson.IsDouble)
        {
            distance = (float)(double)jsonData["distance"];
        }
        if (UnityExtendAPI.Contains(jsonData, "isHor"))
        {
            isHor = (bool)jsonData["isHor"];
        }
    }

    public override JsonData WriteToJsonData()
    {
        JsonData json = base.WriteToJsonData();
        // Written as a double, so a later load takes the IsDouble branch.
        json["distance"] = (double)distance;
        json["isHor"] = isHor;
        return json;
    }

    private CustomSlider m_DistanceSlider;
    private CustomSlider distanceSlider
    {
        get
        {
            if (m_DistanceSlider == null)
            {
                // Range 1 to 10 with decimals, parented under customUiController's rect.
                m_DistanceSlider = CommonTools.CreateSlider("长度", new Vector3(0, -50f), 1f, 10f, distance, customUiController.GetRectTransform());
                m_DistanceSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_DistanceSlider.wholeNumbers = false;
                m_DistanceSlider.onValueChanged.AddListener((v) =>
                {
                    distance = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_DistanceSlider;
        }
    }
    private CustomToggle m_IsHorToggle;
    private CustomToggle isHorToggle
    {
        get
        {
            if (m_IsHorToggle == null)
            {
                m_IsHorToggle = CommonTools.CreateToggle("水平方向", Vector3.zero, isHor, customUiController.GetRectTransform());
                m_IsHorToggle.onValueChanged.AddListener((isOn) =>
                {
                    isHor = isOn;
                });
            }
            return m_IsHorToggle;
        }
    }
    public override bool isSelected
    {
        get
        {
            return base.isSelected;
        }

        set
        {
            base.isSelected = value;
            // Reading these properties creates the controls the first time selection changes,
            // whether to selected or not.
            distanceSlider.gameObject.SetActive(m_IsSelected);
            isHorToggle.gameObject.SetActive(m_IsSelected);
        }
    }
}
