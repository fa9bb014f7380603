/*
 * Runs a robot factory that builds robots on Boss_CCU's broadcast orders and throws them into a
 * rectangular drop area. The pre-spawn message starts the build animation. The spawn message
 * instantiates a drop helper and the robot prefab for that type at CreatePoint, records the robot,
 * and has the helper throw it to a random point inside the LineRect area. Robots built during play
 * are removed on Stop, and in map editing the area is shown again for editing through two sliders
 * and a position toggle. The area's position and size are saved to and read from JSON.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Boss_RobotFactory : ComponentBase
{
    /// <summary>
    /// These values index CreateList in ConfirmCreateRobot. Boss_CCU assigns BossRobot to its own
    /// drop helper.
    /// </summary>
    public enum RobotType : short
    {
        BoomRobot,
        CannonRobot,
        PatrolRobot,
        RandomRobot,
        BossRobot
    }
    public GameObject DropHelperPrefab;
    public List<GameObject> CreateList;
    public Transform CreatePoint;
    /// <summary>
    /// Public so a linked Boss_BCU can show its hold progress here.
    /// </summary>
    public Slider progressbar;
    [SerializeField]
    private GameObject m_EffectGO;
    /// <summary>
    /// Holds the robots built this play, which Stop destroys.
    /// </summary>
    private List<ComponentBase> createdRobotList = new List<ComponentBase>();
    protected override void Awake()
    {
        base.Awake();
        // Every factory listens, so all live factories build on each order. The listeners are
        // removed in OnDestroy.
        Messenger.AddListener<RobotType>("StoryMode_RobotFactoryPreSpawn", PreparCreateRobot);
        Messenger.AddListener<RobotType>("StoryMode_RobotFactorySpawn", ConfirmCreateRobot);
        progressbar.gameObject.SetActive(false);
    }

    public override void Destroy()
    {
        base.Destroy();
        animator.SetTrigger("Dead");
        progressbar.gameObject.SetActive(false);
    }
    private void OnDestroy()
    {
        Messenger.RemoveListener<RobotType>("StoryMode_RobotFactoryPreSpawn", PreparCreateRobot);
        Messenger.RemoveListener<RobotType>("StoryMode_RobotFactorySpawn", ConfirmCreateRobot);
    }

    private void PreparCreateRobot(RobotType type)
    {
        // A destroyed factory ignores orders until ReStart, or Stop in map editing, clears
        // hasDestroyed.
        if (hasDestroyed)
        {
            return;
        }
        animator.SetTrigger("StartCreate");
        animator.SetFloat("RobotType", (short)type);
        SetEffectActive(false);
    }

    public void SetEffectActive(bool active)
    {
        m_EffectGO.SetActive(active);
    }

    private void ConfirmCreateRobot(RobotType type)
    {
        if (hasDestroyed)
        {
            return;
        }
        DropHelper helper = GameObject.Instantiate(DropHelperPrefab, CreatePoint.transform.position, Quaternion.identity, MapCreater.instance.componentLayer).GetComponent<DropHelper>();
        helper.createFactory = this;
        // The helper gets the drop area's bounds, centered on the LineRect and sized to its width
        // and height.
        helper.bounds = new Bounds(rectHelper.transform.position, new Vector3(rectHelper.Width, rectHelper.Height));

        helper.robotType = type;
        // CreateList must hold a prefab at every index the core can pick, 0 through 3.
        ComponentBase robot = GameObject.Instantiate(CreateList[(short)type], CreatePoint.transform.position, Quaternion.identity, MapCreater.instance.componentLayer).GetComponent<ComponentBase>();
        robot.isInComponentArea = true;
        TempObjPool.instance.AddTempObj(robot.gameObject);
        TempObjPool.instance.AddTempObj(helper.gameObject);

        LineRenderer[] renders = robot.GetComponentsInChildren<LineRenderer>();
        foreach (LineRenderer lr in renders)
        {
            lr.enabled = false;
        }
        robot.facingDirection = Direction.Down;
        ///把robot添加到list中，关卡结束时摧毁
        createdRobotList.Add(robot);

        ///设置helper
        helper.SetIn(robot);
        Vector3 targetPos = rectHelper.GetRandomPos();
        helper.DoStartThrow(targetPos);
    }
    public override void Run()
    {
        base.Run();
        createdRobotList.Clear();
        // The area outline is hidden during play and shown again by Stop in map editing.
        rectHelper.SetEnable(false);
    }
    public override void OnRemoved()
    {
        base.OnRemoved();
        // SetRectPosition moves rectHelper under the helper layer, so it is not a child here and
        // is destroyed separately.
        Destroy(rectHelper.gameObject);
    }
    public override void Stop()
    {
        base.Stop();
        foreach (ComponentBase robot in createdRobotList)
        {
            // Each robot is removed, stopped and destroyed, and then the list is emptied so the
            // next Run starts clean.
            robot.OnRemoved();
            robot.Stop();
            Destroy(robot.gameObject);
        }
        createdRobotList.Clear();
        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            // In map editing the factory is revived and its area is shown for editing.
            hasDestroyed = false;
            animator.SetTrigger("Reset");
            rectHelper.SetEnable(true);
        }
    }

    public override JsonData WriteToJsonData()
    {
        JsonData data = base.WriteToJsonData();
        // The position is stored as a JSON string nested in the object, and ConfigWithJsonData
        // parses it back.
        data["RectPos"] = JsonMapper.ToJson(new LitVector3(rectHelper.transform.position));
        data["RectWidth"] = rectHelper.Width;
        data["RectHeight"] = rectHelper.Height;
        return data;
    }
    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);
        SetRectPosition(JsonMapper.ToObject<LitVector3>((string)jsonData["RectPos"]).Parse());
        // Width and height come back as double and are narrowed to float. UpdateDraw then redraws
        // the area at the loaded size.
        RectWidth = (float)(double)jsonData["RectWidth"];
        RectHeight = (float)(double)jsonData["RectHeight"];
        rectHelper.UpdateDraw();
    }
    public override void ReStart()
    {
        base.ReStart();
        // Clearing a pending Dead trigger keeps it from firing after Reset.
        animator.ResetTrigger("Dead");
        animator.SetTrigger("Reset");
        hasDestroyed = false;
    }

    public float RectWidth
    {
        get
        {
            return rectHelper.Width;
        }
        set
        {
            rectHelper.Width = value;
        }
    }
    public float RectHeight
    {
        get
        {
            return rectHelper.Height;
        }
        set
        {
            rectHelper.Height = value;
        }
    }

    #region UI
    private CustomSlider m_RectHeightSlider;
    private CustomSlider RectHeightSlider
    {
        get
        {
            if (m_RectHeightSlider == null)
            {
                // Both size sliders span 1 to 10 and start from the current size.
                m_RectHeightSlider = CommonTools.CreateSlider("高", new Vector3(0f, -75f, 0f), 1f, 10f, RectHeight, customUiController.GetRectTransform());
                m_RectHeightSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_RectHeightSlider.onValueChanged.AddListener((float v) =>
                {
                    RectHeight = TelvaTix.GetSliderValueOnShow(v);
                });
            }

            return m_RectHeightSlider;
        }
    }
    private CustomSlider m_RectWidthSlider;
    private CustomSlider RectWidthSlider
    {
        get
        {
            if (m_RectWidthSlider == null)
            {
                m_RectWidthSlider = CommonTools.CreateSlider("宽", new Vector3(0f, -50f, 0f), 1f, 10f, RectWidth, customUiController.GetRectTransform());
                m_RectWidthSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_RectWidthSlider.onValueChanged.AddListener((float v) =>
                {
                    RectWidth = TelvaTix.GetSliderValueOnShow(v);
                });
            }

            return m_RectWidthSlider;
        }
    }
    private CustomToggle m_ChangeRectPosition;
    private CustomToggle ChangeRectPositionToggle
    {
        get
        {
            if (m_ChangeRectPosition == null)
            {
                m_ChangeRectPosition = CommonTools.CreateToggle("修改区域位置", new Vector3(0f, -100f, 0f), false, customUiController.GetRectTransform());
                m_ChangeRectPosition.onValueChanged.AddListener((bool isOn) =>
                {
                    // On asks the selector for a map position, which is answered through
                    // GetSelectPosition. Off cancels the request by passing null.
                    if (isOn)
                    {
                        ///开始选择位置
                        ParameterSelecterWindow.instance.WaitForSelectPosition(this);
                    }
                    else
                    {
                        ParameterSelecterWindow.instance.WaitForSelectPosition(null);
                    }
                });
            }
            return m_ChangeRectPosition;
        }
    }

    public override void GetSelectPosition(Vector3 position)
    {
        base.GetSelectPosition(position);
        SetRectPosition(position);
        // Turning the toggle off after a pick also clears the pending request through its
        // listener.
        ChangeRectPositionToggle.isOn = false;
    }
    public LineRect rectHelper;
    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
            RectHeightSlider.gameObject.SetActive(value);
            RectWidthSlider.gameObject.SetActive(value);
            ChangeRectPositionToggle.gameObject.SetActive(value);
        }
    }

    private void SetRectPosition(Vector3 position)
    {
        // The area is reparented under the helper layer and positioned in that layer's local
        // space, so the saved position is relative to it.
        rectHelper.transform.parent = MapCreater.instance.helperLayer;
        rectHelper.transform.localPosition = position;
        rectHelper.UpdateDraw();
    }
    #endregion
}
