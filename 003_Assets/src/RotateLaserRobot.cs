/*
 * Turns a laser around the robot at a steady rate while the level runs and scrolls an effect
 * texture along the beam. FixedUpdate advances both while the robot is running, not paused and
 * switched on. Stop returns the beam to its starting angle. In multiplayer the active server sends
 * its current angle every five seconds, and receivers snap to it in OnSyncActionCallBack. Length,
 * speed, direction and start angle are saved to JSON and edited with editor controls.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using System.Globalization;

public class RotateLaserRobot : ComponentBase
{
    [SerializeField]
    SpriteRenderer m_Laser;
    /// <summary>
    /// Parent of the laser sprite; rotating it turns the whole beam. It is assigned in Awake, so
    /// initAngle cannot be set before Awake runs.
    /// </summary>
    Transform m_LaserHeader;
    [SerializeField]
    SpriteRenderer m_LaserFX;
    /// <summary>
    /// Material instance belonging to this object, taken in Awake and destroyed in OnDestroy.
    /// </summary>
    Material m_LaserFXMtrl;

    NetComponent m_NetComponent;

    public static bool hasRunFX = false;
    /// <summary>
    /// Sets the beam height, the effect scale at 0.8 of the length and the scroll speed at half the
    /// length; a length of 4 gives an effect scale of 3.2 and a scroll speed of 2 per second.
    /// </summary>
    public float laserLength
    {
        get { return m_LaserLength; }
        set
        {
            m_LaserLength = value;

            float length = m_LaserLength;

            m_Laser.size = new Vector2(m_Laser.size.x, length);
            m_LaserFX.transform.localScale = new Vector3(1, length * 0.8f, 1);

            m_ScrollSpeed = m_LaserLength * 0.5f;
        }
    }

    float m_ScrollSpeed = 1f;
    float m_LaserLength;

    public bool isClockwise { get; set; }
    public float rotateSpeed { get; set; }
    int m_InitAngle;
    public int initAngle
    {
        get
        {
            return m_InitAngle;
        }
        set
        {
            m_InitAngle = value;

            // The angle is negated so that larger values turn clockwise; 90 gives a z rotation of
            // -90.
            m_LaserHeader.eulerAngles = new Vector3(0, 0, -m_InitAngle);
        }
    }


    float m_Offset;
    float m_RotateDirectionFlag;
    float m_RotationZ;

    protected override void Awake()
    {

        base.Awake();

        // Reading .material makes a copy, so offset changes affect only this robot's effect.
        m_LaserFXMtrl = m_LaserFX.material;

        m_NetComponent = GetComponent<NetComponent>();

        // The length setter touches only the sprites, so it can run before m_LaserHeader is
        // assigned on the next line.
        laserLength = 1f;
        m_LaserHeader = m_Laser.transform.parent;

        rotateSpeed = 1f;
        isClockwise = true;
    }

    void FixedUpdate()
    {

        if (!CheckCanRotate())
            return;

        // The offset keeps decreasing, which scrolls the texture along the beam at m_ScrollSpeed.
        m_Offset -= Time.fixedDeltaTime * m_ScrollSpeed;

        m_LaserFXMtrl.mainTextureOffset = new Vector2(0, m_Offset);

        // The beam turns 36 × rotateSpeed degrees per second, so speed 1 makes a full turn in 10
        // seconds and speed 5 in 2 seconds; the flag sets the direction.
        m_RotationZ = m_RotateDirectionFlag * (36 * rotateSpeed) * Time.fixedDeltaTime;
        m_LaserHeader.eulerAngles += new Vector3(0, 0, m_RotationZ);
    }

    public override void Run()
    {
        base.Run();

        // The texture tiles once per unit of length along the beam.
        m_LaserFXMtrl.mainTextureScale = new Vector2(1, laserLength);

        // In Unity a positive z rotation turns counter-clockwise, so clockwise uses -1.
        m_RotateDirectionFlag = isClockwise ? -1 : 1;

        if (GameConfig.gameMode == GameMode.MultiPlaying && NetworkServer.active)
        {
            // The first sync comes after 5 seconds, then one every 5 seconds.
            InvokeRepeating("SyncRotation", 5, 5);
        }
    }

    void SyncRotation()
    {
        // The angle is sent only while the beam is rotating, so a paused beam sends nothing.
        if (CheckCanRotate())
            m_NetComponent.DoActionSync((int)RotateLaserRobotActionType.SyncRotation, m_LaserHeader.eulerAngles.z.ToString(CultureInfo.InvariantCulture));
    }

    public override void Stop()
    {
        base.Stop();

        // Assigning initAngle to itself runs the setter again, which puts the beam back at its
        // starting angle after play.
        initAngle = initAngle;

        if (GameConfig.gameMode == GameMode.MultiPlaying && NetworkServer.active)
        {
            CancelInvoke("SyncRotation");
        }
    }


    #region Json

    public override JsonData WriteToJsonData()
    {
        var jsonData = base.WriteToJsonData();

        jsonData["laserLength"] = laserLength;

        jsonData["rotateSpeed"] = rotateSpeed;
        jsonData["isClockwise"] = isClockwise;

        jsonData["initAngle"] = initAngle;

        return jsonData;
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);

        laserLength = (float)(double)jsonData["laserLength"];
        rotateSpeed = (float)(double)jsonData["rotateSpeed"];
        isClockwise = (bool)jsonData["isClockwise"];

        // If the key is absent, the current initAngle is kept.
        if (jsonData.Contains("initAngle"))
            initAngle = (int)jsonData["initAngle"];
    }
    #endregion

    #region Editor

    CustomSlider m_LaserLengthSlider;
    CustomSlider laserLengthSlider
    {
        get
        {
            if (m_LaserLengthSlider == null)
            {
                // Length slider, from 1 to 5.
                m_LaserLengthSlider = CommonTools.CreateSlider("激光长度", new Vector3(0, -100, 0), 1, 5f, laserLength, customUiController.GetRectTransform());
                m_LaserLengthSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_LaserLengthSlider.onValueChanged.AddListener(v =>
                {
                    laserLength = v.GetSliderValueOnShow();
                });
            }

            return m_LaserLengthSlider;
        }
    }

    CustomSlider m_RotateSpeedSlider;
    CustomSlider rotateSpeedSlider
    {
        get
        {
            if (m_RotateSpeedSlider == null)
            {
                // Speed slider, from 1 to 5.
                m_RotateSpeedSlider = CommonTools.CreateSlider("转速", new Vector3(0, -125, 0), 1, 5f, rotateSpeed, customUiController.GetRectTransform());
                m_RotateSpeedSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_RotateSpeedSlider.onValueChanged.AddListener(v =>
                {
                    rotateSpeed = v.GetSliderValueOnShow();
                });
            }

            return m_RotateSpeedSlider;
        }
    }

    CustomSlider m_InitAngleSlider;
    CustomSlider initAngleSlider
    {
        get
        {
            if (m_InitAngleSlider == null)
            {
                // Start angle slider, from 0 to 360 in whole degrees.
                m_InitAngleSlider = CommonTools.CreateSlider("初始角度", new Vector3(0, -150, 0), 0, 360, initAngle, customUiController.GetRectTransform());
                m_InitAngleSlider.wholeNumbers = true;
                m_InitAngleSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_InitAngleSlider.onValueChanged.AddListener(v =>
                {
                    initAngle = (int)v.GetSliderValueOnShow();
                });
            }

            return m_InitAngleSlider;
        }
    }

    CustomToggle m_IsClockwiseToggle;
    public CustomToggle isClockwiseToggle
    {
        get
        {
            if (m_IsClockwiseToggle == null)
            {
                m_IsClockwiseToggle = CommonTools.CreateToggle("顺时针", new Vector3(0, -180, 0), isClockwise, customUiController.transform);

                m_IsClockwiseToggle.onValueChanged.AddListener((flag) =>
                {
                    isClockwise = flag;
                });
            }

            return m_IsClockwiseToggle;
        }
    }

    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
            // Reading each control here creates it on first use.
            laserLengthSlider.gameObject.SetActive(m_IsSelected);

            rotateSpeedSlider.gameObject.SetActive(m_IsSelected);
            isClockwiseToggle.gameObject.SetActive(m_IsSelected);

            initAngleSlider.gameObject.SetActive(m_IsSelected);
        }
    }
    #endregion

    private void OnDestroy()
    {
        Destroy(m_LaserFXMtrl);
    }

    bool CheckCanRotate()
    {
        return isRun && !isPause && isSwitchOn;
    }

    public override void OnSyncActionCallBack(int actionType, string parameters)
    {
        base.OnSyncActionCallBack(actionType, parameters);

        // Every received action is read as an absolute z angle and applied whatever the run state.
        m_LaserHeader.eulerAngles = new Vector3(0, 0, float.Parse(parameters, CultureInfo.InvariantCulture));

    }
}
