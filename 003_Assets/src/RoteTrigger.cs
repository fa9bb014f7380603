/*
 * A floor trigger with an arrow. A player who enters its effect area is turned to face the arrow's
 * direction, and then the player's current move is stopped. When auto-rotation is on, FixedUpdate
 * counts time while the level runs; after each interval it plays a warning, and half a second
 * later it turns the arrow one step in the set direction. Both steps go through DoAction_Net,
 * which sends them over the network when IsNeedSync says so and otherwise runs them at once;
 * actions received from the network arrive in OnSyncActionCallBack. Run remembers the facing, and
 * Stop restores it.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;
using UnityEngine.UI;
using UnityEngine.Events;
public class RoteTrigger : PatrolComponentBase
{
    public float Size
    {
        get
        {
            return transform.localScale.x;
        }
        set
        {
            transform.localScale = new Vector3(value, value, value);
        }
    }

    /// <summary>
    /// Delay between the warning and the turn itself.
    /// </summary>
    float warningTime = 0.5f;
    public bool canAutoRotate;
    public float autoChangeInterval = 5f;
    public bool clockWise = true;
    [SerializeField]
    Transform m_Arrow;

    Direction originDirection;

    protected override void Awake()
    {
        base.Awake();

        // Set to 4 seconds here and again when loading JSON.
        autoChangeInterval = 4f;
    }

    BoxCollider2D mRuntimeEffectCollider;
    BoxCollider2D runtimeEffectCollider
    {
        get
        {
            if (mRuntimeEffectCollider == null)
            {
                // Found once from the "RuntimeEffectCollider" child; the handler is added only on
                // this first lookup, so it is subscribed just once.
                mRuntimeEffectCollider = transform.Find("RuntimeEffectCollider").GetComponent<BoxCollider2D>();

                mRuntimeEffectCollider.gameObject.GetComponent<CollisionChecker2D>().TriggerEnter2D += OnEnterEffect;
            }
            return mRuntimeEffectCollider;
        }
    }

    void OnEnterEffect(Collider2D other)
    {
        // Only the player's "Center" collider counts, and the player component is taken from the
        // root object.
        if (other.name == "Center")
        {
            var player = other.transform.root.GetComponent<PlayerAction>();

            // Players who are dead or have a force-jump buff pass through unaffected.
            if (player.isDead || player.buffManager.HasForceJumpBuff())
                return;

            // The player turns to the arrow's world rotation over 0.4 seconds, and only then is
            // the move stopped.
            player.transform.DORotate(m_Arrow.rotation.eulerAngles, 0.4f).OnComplete(() =>
            {
                player.StopMoveOrder();
            });
        }
    }

    bool CheckCanUpdate()
    {
        if (!canAutoRotate)
            return false;

        // In multiplayer the network check must also pass.
        if (GameConfig.gameMode != GameMode.MultiPlaying)
            return startRun;
        else
            return TelvaTix.CheckCanRunNetAction() && startRun;
    }

    float timer;
    bool startRun;
    bool warningFlag;
    void FixedUpdate()
    {
        if (!CheckCanUpdate())
            return;

        timer += Time.fixedDeltaTime;
        // With an interval of 4: once the timer passes 4.0 s the warning fires once, because
        // warningFlag blocks repeats on later steps. At 4.5 s the turn fires and the timer
        // restarts, so the arrow turns about every 4.5 s.
        if (timer > autoChangeInterval)
        {
            if (timer < autoChangeInterval + warningTime)
            {
                if (!warningFlag)
                {
                    warningFlag = true;
                    DoAction_Net(RoteTriggerActionType.ChangeWarning);
                }
            }
            else
            {
                warningFlag = false;

                timer = 0;
                DoAction_Net(RoteTriggerActionType.ChangeConfirm);
            }
        }

    }

    public override void Run()
    {
        base.Run();

        // Saved so that Stop can undo the turns made during play.
        originDirection = facingDirection;
        timer = 0;
        startRun = true;
        warningFlag = false;
        // The first access here also attaches the enter handler.
        runtimeEffectCollider.enabled = true;
    }

    public override void Stop()
    {
        base.Stop();

        facingDirection = originDirection;
        timer = 0;
        startRun = false;
        warningFlag = false;

        runtimeEffectCollider.enabled = false;

    }

    #region Json

    public override JsonData WriteToJsonData()
    {
        var jsonData = base.WriteToJsonData();

        jsonData["Size"] = Size;
        jsonData["ClockWise"] = clockWise;

        return jsonData;
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {

        base.ConfigWithJsonData(jsonData);

        Size = (float)(double)jsonData["Size"];

        // The interval is not read from JSON.
        autoChangeInterval = 4f;

        clockWise = (bool)jsonData["ClockWise"];
    }
    #endregion

    #region Editor

    CustomSlider m_SizeSlider;
    CustomSlider sizeSlider
    {
        get
        {
            if (m_SizeSlider == null)
            {
                m_SizeSlider = CommonTools.CreateSlider("体积", new Vector3(0, -50, 0), 1, 10, Size, customUiController.GetRectTransform());
                m_SizeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_SizeSlider.onValueChanged.AddListener(v =>
                {
                    Size = v.GetSliderValueOnShow();
                });
            }

            return m_SizeSlider;
        }
    }

    CustomSlider m_AutoChangeSlider;
    CustomSlider autoChangeSlider
    {
        get
        {
            if (m_AutoChangeSlider == null)
            {
                // Slider from 0 to 5 seconds.
                m_AutoChangeSlider = CommonTools.CreateSlider("自动转向间隔", new Vector3(0, -75, 0), 0, 5, autoChangeInterval, customUiController.GetRectTransform());
                m_AutoChangeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_AutoChangeSlider.onValueChanged.AddListener(v =>
                {
                    autoChangeInterval = v.GetSliderValueOnShow();
                });
            }

            return m_AutoChangeSlider;
        }
    }

    CustomToggle m_ClockWiseToggle;
    CustomToggle clockWiseToggle
    {
        get
        {
            if (m_ClockWiseToggle == null)
            {
                m_ClockWiseToggle = CommonTools.CreateToggle("顺时针", new Vector3(0, -100, 0), clockWise, customUiController.GetRectTransform());
                m_ClockWiseToggle.onValueChanged.AddListener((isOn) =>
                {
                    clockWise = isOn;
                });
            }

            return m_ClockWiseToggle;
        }
    }

    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
            sizeSlider.gameObject.SetActive(value);

            // The direction toggle shows only while the trigger is selected and auto-rotation is
            // on.
            var f = m_IsSelected && canAutoRotate;
            clockWiseToggle.gameObject.SetActive(f);
        }
    }

    #endregion

    public override Direction facingDirection
    {
        set
        {
            base.facingDirection = value;

            // The arrow's angle comes from m_RotatingAngle after the base setter has run.
            m_Arrow.rotation = Quaternion.Euler(new Vector3(0, 0, m_RotatingAngle));
        }
    }

    public void DoAction_Net(RoteTriggerActionType actionType, string parameters = null)
    {
        var isNeedSync = IsNeedSync();
        if (isNeedSync)
        {
            // On this path the action is only sent; nothing runs locally here.
            GetComponent<NetComponent>().DoActionSync((int)actionType, parameters);
        }
        else
        {
            switch (actionType)
            {
                case RoteTriggerActionType.ChangeWarning:
                    ChangeWarningAction();
                    break;
                case RoteTriggerActionType.ChangeConfirm:
                    ChangeConfirmAction();
                    break;
            }
        }

    }

    public override void OnSyncActionCallBack(int actionIndex, string parameters)
    {
        base.OnSyncActionCallBack(actionIndex, parameters);

        switch (actionIndex)
        {
            case (int)RoteTriggerActionType.ChangeWarning:
                ChangeWarningAction(parameters);
                break;
            case (int)RoteTriggerActionType.ChangeConfirm:
                ChangeConfirmAction(parameters);
                break;
        }
    }

    public void ChangeWarningAction(string indexParameters = null)
    {
        animator.SetTrigger("PreparChange");

        if (indexParameters == null)
            return;
    }

    public void ChangeConfirmAction(string indexParameters = null)
    {
        animator.SetBool("PreparChange", false);
        // Turns the facing one step in the configured direction.
        ChangeFacingDirection(clockWise);

        if (indexParameters == null)
            return;
    }


}
