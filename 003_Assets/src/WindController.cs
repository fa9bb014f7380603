using UnityEngine;

/// <summary>
/// Used to control wind zones effects on particles and weather system
/// </summary>
public class WindController : MonoBehaviour
{
    public static WindController instance { get; private set; }

    /// <summary>
    /// Referent to the Wind Zone component that controls wind system from the weather controller's prefab.
    /// </summary>
    [HideInInspector] public UnityEngine.WindZone WindZone;

    /// <summary>
    /// Referent to the area effector 2D that controls wind directional power that affects 2D Physics Push.
    /// </summary>
    public AreaEffector2D WindPowerEffector;

    /// <summary>
    /// Wind power. Range of [0, 1]
    /// </summary>
    public float Power;
    /// <summary>
    /// The direction of the wind on a circle of 360°, clockwise. 0 is directly to the right, and 90 is directly above.
    /// </summary>
    public float Anlge;

    void Awake()
    {
        instance = this;

        WindZone = GetComponentInChildren<UnityEngine.WindZone>();
    }

    /// <summary>
    /// Sets the wind power. Range of [0, 1].
    /// </summary>
    private void SetWindPower(float power)
    {
        WindZone.windMain = power;
        WindPowerEffector.forceMagnitude = power; //for 2D wind pushing
    }

    /// <summary>
    /// Sets the direction of the wind on a circle of 360°, clockwise. 0 is directly to the right, and 90 is directly above.
    /// </summary>
    private void SetWindDirection(float angle)
    {
        WindZone.transform.localEulerAngles = new Vector3(360 - angle, 90, 0);

        WindPowerEffector.forceAngle = angle; //for 2D wind pushing
    }

    void Update()
    {
        SetWindPower(Power);
        SetWindDirection(Anlge);
    }


    public void SetWind(float power, float angle)
    {
        Power = power;
        Anlge = angle;
    }

    /// <summary>
    /// 风力重置
    /// </summary>
    public void Reset()
    {
        Power = 0;
        Anlge = 0;
    }
}
