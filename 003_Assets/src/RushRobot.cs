/*
 * A map enemy that stands at its origin until a living player enters its circular watch trigger.
 * It then plays a transition animation and dashes toward that player along a speed curve. After
 * each dash it either walks toward a watched player or heads home, and waits out a cooldown that
 * clears its target and re-arms the watch trigger. Once home it plays a de-transition back to
 * Stand. FixedUpdate runs the state machine, then movement, then animator parameters, but only
 * after Run has set m_StartRun and, in multiplayer, when network actions are allowed. Dash-start
 * and transform actions go through DoAction_Net, which either syncs them through NetComponent or
 * runs them locally.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class RushRobot : ComponentBase
{
    /// <summary>
    /// Filled lazily by runtimeCollider; a child named RuntimeCollider must exist, otherwise
    /// GetComponent is called on a null Transform and throws.
    /// </summary>
    private Collider2D mRuntimeCollider;
    private Collider2D mRuntimeDamageCollider;

    /// <summary>
    /// Normal loop: Stand, Transition, Rush, then Walk or Back, then DeTransition, then Stand
    /// again. A player entering the trigger during Walk or Back jumps straight back to Rush.
    /// </summary>
    public enum RushRobotState
    {
        Stand,
        Rush,
        Walk,
        Back,
        DeTransition,
        Transition,
    }

    private Collider2D runtimeCollider
    {
        get
        {
            if (mRuntimeCollider == null)
            {
                mRuntimeCollider = transform.Find("RuntimeCollider").GetComponent<Collider2D>();
            }
            return mRuntimeCollider;
        }
    }

    private Collider2D runtimeDamageCollider
    {
        get
        {
            if (mRuntimeDamageCollider == null)
            {
                mRuntimeDamageCollider = transform.Find("RuntimeDamageCollider").GetComponent<Collider2D>();
            }
            return mRuntimeDamageCollider;
        }
    }

    /// <summary>
    /// 冲刺目标
    /// </summary>
    public PlayerAction m_TargetState;

    /// <summary>
    /// Captured in Run and restored in Stop; the Back state steers here and snaps onto it once
    /// within m_ReachDis.
    /// </summary>
    public Vector3 m_OriginPosition;

    /// <summary>
    /// Awake overwrites this with 1. It is both the Rush time limit and the divisor that maps
    /// rushTimer onto the curve's 0..1 x range.
    /// </summary>
    [HideInInspector]
    public float rushTime = 2f;
    //冲刺持续时间

    [HideInInspector]
    public float chaseSpeed = 0.3f;

    /// <summary>
    /// Compared against squared distances, so 0.05 means arrival within 0.0025 squared units.
    /// </summary>
    public float m_ReachDis = 0.05f;

    /// <summary>
    /// Delay handed to the cooldown coroutine in GetIntoRushCD before chasing is allowed again.
    /// </summary>
    public float m_RushCD = 1.2f; //冲刺间隔

    /// <summary>
    /// Living PlayerAction colliders inside the watch trigger, without duplicates; entries leave on
    /// trigger exit and the list is cleared in Run and Stop.
    /// </summary>
    public List<PlayerAction> watchPlayesList = new List<PlayerAction>(); //当前警戒区域中的Players

    /// <summary>
    /// Set by Run and cleared by Stop; CheckCanUpdate blocks every update and trigger handler while
    /// it is false.
    /// </summary>
    private bool m_StartRun;

    [SerializeField] private GameObject m_WatchObject;

    private CircleCollider2D m_WatchCollider;

    //发现玩家时，会进入冲刺状态；

    private bool m_CanChase = true;

    /// <summary>
    /// Displacement for one fixed step, not a per-second speed: UpdateMovement adds it without
    /// multiplying by delta time.
    /// </summary>
    private float currentRushSpeed;

    private Vector3 mTargetDirection;
    private float rushTimer;

    /// <summary>
    /// The setter drops z so movement, normalisation and the animator angle all stay in the 2D
    /// plane.
    /// </summary>
    private Vector3 m_TargetDirection
    {
        get { return mTargetDirection; }
        set
        {
            mTargetDirection = value;
            mTargetDirection.z = 0;
        }
    }

    /// <summary>
    /// Awake sets this to 3.6. It also sets the length of the dash line effect in StartRushAction.
    /// </summary>
    [HideInInspector]
    public float rushDistance = 6.4f; //冲刺总距离;

    /// <summary>
    /// Each step moves by rushDistance times the change in this curve's value, starting from zero.
    /// The steps therefore add up to rushDistance times the last sampled value.
    /// </summary>
    public AnimationCurve speedCureve = AnimationCurve.EaseInOut(0, 1, 1, 0);

    public Vector3 GetTargetDirection()
    {
        return m_TargetDirection;
    }


    /// <summary>
    /// Requires m_TargetState to be set. The dash direction is fixed here, because the Rush case
    /// never re-aims.
    /// </summary>
    private void StartRush()
    {
        ResetCurveParameter();
        // The negative start gives a short wind-up: UpdateRushSpeed returns 0 until the timer
        // passes 0. With rushTime 1, Rush therefore lasts about 1.2 s of fixed steps before
        // GetIntoRushCD.
        rushTimer = -0.2f;

        m_CurrentState = RushRobotState.Rush;

        m_TargetDirection = m_TargetState.transform.position - transform.position;
        // The direction is sent as JSON so synced copies can draw the dash line facing the same
        // way.
        DoAction_Net(RushRobotActionType.StartRush,
            JsonMapper.ToJson(new LitVector3(m_TargetDirection)));
    }

    /// <summary>
    /// Lets the DeTransition and Transition cases first see the animator enter a named state and
    /// then see it leave. The trigger alone does not switch the animator state on the same step.
    /// </summary>
    private bool checkChangeFlag;
    private float m_Curevev_X;
    private float m_Curevev_Y;
    private float m_Curevev_Y_Last;
    private RushRobotState m_CurrentState;

    private void ResetCurveParameter()
    {
        m_Curevev_Y_Last = 0;
        m_Curevev_Y = 0;
        m_Curevev_X = 0;
    }

    /// <summary>
    /// Clearing the target matters: the trigger-enter handler ignores new players while
    /// m_TargetState is not null.
    /// </summary>
    private void SetToStopState()
    {
        DoAction_Net(RushRobotActionType.Transform);
        m_CurrentState = RushRobotState.DeTransition;
        this.animator.SetTrigger("End");
        m_TargetState = null;
    }

    private void UpdateChaseState()
    {
        switch (m_CurrentState)
        {
            case RushRobotState.Stand:
                break;
            case RushRobotState.DeTransition:
                // First wait until ToStand is playing; without this phase the "not ToStand" test
                // would pass at once, before the animator had switched.
                if (!checkChangeFlag)
                {
                    checkChangeFlag = animator.GetCurrentAnimatorStateInfo(0).IsName("ToStand");
                }

                if (checkChangeFlag)
                {
                    if (!animator.GetCurrentAnimatorStateInfo(0).IsName("ToStand"))
                    {
                        checkChangeFlag = false;
                        m_CurrentState = RushRobotState.Stand;
                        // Toggling the watch collider lets players already inside be reported as
                        // entering again, so a robot reaching Stand can react to them immediately.
                        if (watchCollider.enabled)
                        {
                            watchCollider.enabled = false;
                            watchCollider.enabled = true;
                        }
                    }
                }

                break;
            case RushRobotState.Transition:

                if (!checkChangeFlag)
                {
                    checkChangeFlag = animator.GetCurrentAnimatorStateInfo(0).IsName("Transition");
                }

                if (checkChangeFlag)
                {
                    if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Transition"))
                    {
                        checkChangeFlag = false;
                        // If every watched player has left during the animation, the robot goes
                        // back to Stand instead of rushing.
                        if (watchPlayesList.Count > 0)
                        {
                            StartRush();
                        }
                        else
                        {
                            SetToStopState();
                        }
                    }
                }

                break;
            case RushRobotState.Rush:

                // Fixed delta is used because this runs from FixedUpdate.
                rushTimer += Time.fixedDeltaTime;
                if (rushTimer > rushTime)
                {
                    // If cooldown is still active, GetIntoRushCD does nothing and the robot stays
                    // in Rush.
                    GetIntoRushCD();
                }

                break;
            case RushRobotState.Walk:
                // Walk re-aims every step. Reaching the target only sends the robot home; it does
                // not start another dash.
                m_TargetDirection = m_TargetState.transform.position - transform.position;
                if (m_TargetDirection.sqrMagnitude < m_ReachDis * m_ReachDis)
                {
                    m_CurrentState = RushRobotState.Back;
                }

                break;
            case RushRobotState.Back:
                m_TargetDirection = m_OriginPosition - transform.position;
                if (m_TargetDirection.sqrMagnitude < m_ReachDis * m_ReachDis)
                {
                    // Stop state is set first and the position snapped afterwards, so the last
                    // leftover distance of up to m_ReachDis is removed.
                    SetToStopState();
                    transform.position = m_OriginPosition;
                }

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void UpdateRushSpeed()
    {
        // Covers the wind-up window from StartRush's negative timer.
        if (rushTimer <= 0)
        {
            currentRushSpeed = 0;
            return;
        }

        // Example: rushTime 1 and rushTimer 0.5 give x = 0.5. If the curve was 0.2 at the previous
        // step and is 0.5 now, the robot moves rushDistance × 0.3 this step.
        m_Curevev_X = rushTimer / rushTime;
        // Beyond x = 1 the curve is not sampled and currentRushSpeed keeps the previous step's
        // value.
        if (m_Curevev_X <= 1)
        {
            m_Curevev_Y_Last = m_Curevev_Y;
            m_Curevev_Y = speedCureve.Evaluate(m_Curevev_X);

            currentRushSpeed = rushDistance * (m_Curevev_Y - m_Curevev_Y_Last);
        }
    }

    /// <summary>
    /// Picks the next state after a dash. It keeps the current target if still watched, otherwise
    /// takes the first non-dead watched player. With a target it walks; with none it heads home.
    /// </summary>
    private void GetIntoRushCD()
    {
        if (m_CanChase)
        {
            var haveTarg = false;
            // Contains is safe for a null target and simply returns false.
            if (watchPlayesList.Contains(m_TargetState))
            {
                haveTarg = true;
            }
            else
            {
                //目标不在视野
                foreach (var watchPlaye in watchPlayesList)
                {
                    if (watchPlaye.isDead)
                    {
                        continue;
                    }

                    m_TargetState = watchPlaye;
                    haveTarg = true;

                    break;
                }
            }

            if (haveTarg)
            {
                m_CurrentState = RushRobotState.Walk;
            }
            else
            {
                m_CurrentState = RushRobotState.Back;
            }


            // This flag also blocks new chases from the trigger-enter handler until the callback
            // below runs.
            m_CanChase = false;
            // The callback (m_RushCD is the delay argument) allows chasing again, turns a
            // still-walking robot homeward and drops the target. It then toggles the watch
            // collider so players already inside are detected afresh.
            StartCoroutine(TelvaTix.DelayDoAction_Coroutine(m_RushCD, () =>
            {
                m_CanChase = true;
                if (m_CurrentState == RushRobotState.Walk)
                {
                    m_CurrentState = RushRobotState.Back;
                }

                m_TargetState = null;
                watchCollider.enabled = false;
                watchCollider.enabled = true;
            }));
        }
    }

    /// <summary>
    /// State is updated before movement, so a state change made in this step already decides how
    /// far the robot moves.
    /// </summary>
    private void FixedUpdate()
    {
        if (CheckCanUpdate())
        {
            UpdateChaseState();
            UpdateMovement();
            UpdateAnimator();
        }
    }

    private bool CheckCanUpdate()
    {
        if (GameConfig.gameMode == GameMode.MultiPlaying)
        {
            return TelvaTix.CheckCanRunNetAction() && m_StartRun;
        }

        return m_StartRun;
    }

    private void UpdateMovement()
    {
        // Walk and Back speed, e.g. chaseSpeed 0.3 with Unity's default 0.02 s fixed step gives
        // 0.3 × 1.6 × 0.02 = 0.0096 units per step.
        var movepos = chaseSpeed * 1.6F * Time.fixedDeltaTime;
        switch (m_CurrentState)
        {
            case RushRobotState.Stand:
                return;
            case RushRobotState.DeTransition:
                return;
            case RushRobotState.Transition:
                return;
            case RushRobotState.Rush:
                UpdateRushSpeed();
                movepos = currentRushSpeed;
                break;
            case RushRobotState.Walk:
                break;
            case RushRobotState.Back:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // A zero direction normalises to zero in Unity, so the robot stays put instead of
        // producing NaN.
        transform.position += m_TargetDirection.normalized * movepos;
    }

    private Vector3 GetCurrentDirection()
    {
        return m_TargetDirection.normalized;
    }

    private float m_Xmovement;
    private float m_Ymovement;

    /// <summary>
    /// Turns the movement direction into one of four axis-aligned blend values; zero for both means
    /// idle.
    /// </summary>
    private void UpdateAnimator()
    {
        m_Xmovement = 0;
        m_Ymovement = 0;
        if (m_CurrentState == RushRobotState.Rush || m_CurrentState == RushRobotState.Back ||
            m_CurrentState == RushRobotState.Walk)
        {
            var direction = GetCurrentDirection();
            // The result is treated as degrees, hence the Deg2Rad conversion.
            var angle = TelvaTix.GetAngleByEulerAngle(direction);
            angle *= Mathf.Deg2Rad;

            m_Xmovement = Mathf.Cos(angle);
            m_Ymovement = Mathf.Sin(angle);


            // Example: at 30°, cos is 0.87 and sin is 0.5, so X becomes 1 and Y becomes 0. An
            // exact 45° tie falls into the vertical branch.
            if (Mathf.Abs(m_Xmovement) > Mathf.Abs(m_Ymovement))
            {
                m_Xmovement = m_Xmovement > 0 ? 1 : -1;
                m_Ymovement = 0;
            }
            else
            {
                m_Ymovement = m_Ymovement > 0 ? 1 : -1;
                m_Xmovement = 0;
            }
        }


        animator.SetFloat("XMovement", m_Xmovement);
        animator.SetFloat("YMovement", m_Ymovement);
    }

    /// <summary>
    /// Every living PlayerAction collider is recorded first, even when no chase starts. A chase
    /// needs the Player tag, an expired cooldown, no current target and a state other than
    /// Transition.
    /// </summary>
    private void WatchColliderOnTriggerEnter2D(Collider2D other)
    {
        if (!CheckCanUpdate())
        {
            return;
        }

        var playerAction = other.GetComponent<PlayerAction>();

        if (playerAction == null)
        {
            return;
        }

        if (playerAction.isDead)
        {
            return;
        }

        if (!watchPlayesList.Contains(playerAction)) watchPlayesList.Add(playerAction);

        // The tag is checked only after the list add, so untagged PlayerAction colliders still
        // count as watched.
        if (!m_CanChase ||
            other.CompareTag("Player") == false ||
            m_TargetState != null)
        {
            return;
        }

        if (m_CurrentState == RushRobotState.Transition)
        {
            return;
        }


        // From Stand the robot waits for the transition animation before rushing. The blend values
        // make it face up during that animation.
        if (m_CurrentState == RushRobotState.Stand)
        {
            m_CurrentState = RushRobotState.Transition;
            animator.SetTrigger("Start");

            animator.SetFloat("XMovement", 0);
            animator.SetFloat("YMovement", 1);

            m_TargetState = playerAction;
        }
        else if (m_CurrentState == RushRobotState.Back || m_CurrentState == RushRobotState.Walk)
        {
            // Invincible players are listed but never become a new target from Walk or Back.
            if (playerAction.playerState == PlayerState.Invincible)
            {
                return;
            }
            m_TargetState = playerAction;

            var stop = watchPlayesList.Count <= 0;
            if (stop)
            {
                GetIntoRushCD();
            }
            else
            {
                StartRush();
            }
        }
    }

    /// <summary>
    /// A non-player collider gives null here, which Contains rejects, so the list is left as is.
    /// </summary>
    private void WatchColliderOnTriggerExit2D(Collider2D other)
    {
        if (!CheckCanUpdate())
        {
            return;
        }

        var playerAction = other.GetComponent<PlayerAction>();

        if (watchPlayesList.Contains(playerAction)) watchPlayesList.Remove(playerAction);
    }


    /// <summary>
    /// Tuning values here replace inspector values. The first watchCollider access also subscribes
    /// the trigger handlers.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        watchRange = 3.2f;
        rushDistance = 3.6f;
        rushTime = 1;
        chaseSpeed = 0.3f;

        watchCollider.transform.parent = transform;
        watchCollider.transform.localPosition=Vector3.zero;
    }

    /// <summary>
    /// Only x scale is read, so the watch range is scaled uniformly.
    /// </summary>
    public float Size
    {
        get { return transform.localScale.x; }
    }

    /// <summary>
    /// Local collider radius. GetRealWatchRange multiplies it by Size, e.g. 3.2 at scale 2 is 6.4
    /// world units.
    /// </summary>
    public float watchRange
    {
        get { return watchCollider.radius; }
        set
        {
            watchCollider.radius = value;
            if (GameConfig.gameMode == GameMode.MapEditing)
            {
                UnityExtendAPI.DrawCircle(watchLineRenderer, Vector3.zero, GetRealWatchRange(), Color.yellow, 0.05f);
            }
        }
    }

    public float GetRealWatchRange()
    {
        return watchCollider.radius * Size;
    }

    /// <summary>
    /// The handlers are subscribed only when the cache is empty, so each watch object gets them
    /// once.
    /// </summary>
    public CircleCollider2D watchCollider
    {
        get
        {
            if (m_WatchCollider == null)
            {
                m_WatchCollider = m_WatchObject.GetComponent<CircleCollider2D>();

                var t = m_WatchObject.GetComponent<CollisionChecker2D>();
                t.TriggerEnter2D += WatchColliderOnTriggerEnter2D;
                t.TriggerExit2D += WatchColliderOnTriggerExit2D;
            }

            return m_WatchCollider;
        }
    }


    /// <summary>
    /// With sync, only the action index and parameters are sent through NetComponent; without it
    /// the matching action runs directly. Transform maps to TransofrmAction, which has an empty
    /// body.
    /// </summary>
    public void DoAction_Net(RushRobotActionType actionType, string parameters = null)
    {
        var needSync = IsNeedSync();
        if (needSync)
        {
            GetComponent<NetComponent>().DoActionSync((int) (actionType), parameters);
        }
        else
        {
            switch (actionType)
            {
                case RushRobotActionType.StartRush:

                    StartRushAction();

                    break;
                case RushRobotActionType.Transform:
                    TransofrmAction();
                    break;
            }
        }
    }

    public override void OnSyncActionCallBack(int actionIndex, string parameters)
    {
        base.OnSyncActionCallBack(actionIndex, parameters);
        switch ((RushRobotActionType) actionIndex)
        {
            case RushRobotActionType.StartRush:
                StartRushAction(parameters);
                break;

            case RushRobotActionType.Transform:
                TransofrmAction();
                break;
        }
    }

    /// <summary>
    /// With sync, the direction comes from the JSON parameter; without it, the local
    /// m_TargetDirection is used. Either way a 0.5 s dash line of length rushDistance and the rush
    /// sound play here.
    /// </summary>
    public void StartRushAction(string directionParameters = null)
    {
        Vector3 targetDirection;
        if (IsNeedSync())
        {
            targetDirection = JsonMapper.ToObject<LitVector3>(directionParameters).Parse();
        }
        else
        {
            targetDirection = m_TargetDirection;
        }

        var line = (EffectLine) EffectManager.instance.CreateEffect("Fx_RushLine").SetLifeTime(0.5F).SetToTarget(this.transform)
            .SetFacingDirection(TelvaTix.GetTrue2DEulerAngles(targetDirection).z);
        line.LineLength = rushDistance;

        AudioManager.instance.Play2DSEAtPoint(SE.rush, transform.position);
    }

    public void TransofrmAction()
    {
    }

    /// <summary>
    /// Resets the list and curve, enables colliders and the animator, records the origin and starts
    /// updates. m_CurrentState is not reset here; Stop leaves it at Stand.
    /// </summary>
    public override void Run()
    {
        base.Run();
        watchPlayesList.Clear();
        ResetCurveParameter();

        runtimeDamageCollider.enabled = true;

        runtimeCollider.enabled = true;

        animator.enabled = true;
        m_OriginPosition = transform.position;
        m_StartRun = true;
        watchCollider.enabled = true;

        // When the watch area should not follow the robot, it is moved under the robot's parent so
        // it stays where the robot started.
        if (!selfWatch)
        {
            watchCollider.transform.parent = transform.parent;
        }
        else
        {
            watchCollider.transform.parent = transform;
            watchCollider.transform.localPosition = Vector3.zero;
        }

        // The IsAngry animator flag mirrors selfWatch.
        animator.SetBool("IsAngry",selfWatch);
        watchLineRenderer.enabled = false;
    }

    /// <summary>
    /// Returns the robot to its start: origin position, Stand state and animation, pending triggers
    /// cleared. The watch object is attached back under the robot.
    /// </summary>
    public override void Stop()
    {
        base.Stop();
        watchPlayesList.Clear();
        ResetCurveParameter();

        runtimeCollider.enabled = false;
        runtimeDamageCollider.enabled = false;

        transform.position = m_OriginPosition;
        m_StartRun = false;
        m_CurrentState = RushRobotState.Stand;

        animator.ResetTrigger("End");
        animator.ResetTrigger("Start");
        animator.Play("Stand");

        watchCollider.enabled = false;

        // The range circle is shown again only while editing and the map is not running.
        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            if (!MapCreater.instance.isRun)
            {
                watchLineRenderer.enabled = true;
            }
        }
        watchCollider.transform.parent = transform;
        watchCollider.transform.localPosition=Vector3.zero;
    }

    public override void OnRemoved()
    {
        base.OnRemoved();
        // A non-following watch object lives under the robot's parent, so it is destroyed
        // explicitly.
        if (!selfWatch)
        {
            GameObject.Destroy(watchCollider.gameObject);
        }

    }

    /// <summary>
    /// Adds chase speed, dash cooldown and the follow flag to the base data.
    /// </summary>
    public override LitJson.JsonData WriteToJsonData()
    {
        var jd = base.WriteToJsonData();
        jd["ChaseSpeed"] = chaseSpeed;
        jd["RushCD"] = m_RushCD;
        jd["SelfWatch"] = selfWatch;
        return jd;
    }


    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);

        chaseSpeed = 0.3F;
        // Reading RushCD as double relies on the JSON number having been parsed as a double.
        m_RushCD = (float) (double) jsonData["RushCD"];

        selfWatch = (bool) jsonData["SelfWatch"];
    }

    /// <summary>
    /// True keeps the watch area attached to the robot; Run reads it to decide where the watch
    /// object is parented.
    /// </summary>
    public bool selfWatch
    {
        get { return m_SelfWatch; }
        set { m_SelfWatch = value; }
    }

    private bool m_SelfWatch = true;

    private CustomToggle m_SelfWatchToggle = null;

    /// <summary>
    /// Editor toggle made on first access; changing it writes straight back to selfWatch.
    /// </summary>
    private CustomToggle selfWatchToggle
    {
        get
        {
            if (m_SelfWatchToggle == null)
            {
                m_SelfWatchToggle = CommonTools.CreateToggle(
                    "警戒区域跟随",
                    new Vector3(0, -100, 0),
                    selfWatch,
                    customUiController.GetRectTransform());
                m_SelfWatchToggle.onValueChanged.AddListener((bool isOn) =>
                {
                    selfWatch = isOn;
                });
            }

            return m_SelfWatchToggle;
        }
    }


    private CustomSlider mChaseSpeed = null;

    private CustomSlider chaseSpeedSlider
    {
        get
        {
            if (mChaseSpeed == null)
            {
                mChaseSpeed = CommonTools.CreateSlider(
                    "追踪速度",
                    new Vector3(0, -75, 0),
                    0.2f,
                    2.0f,
                    chaseSpeed,
                    customUiController.GetRectTransform());
                mChaseSpeed.displayStyle = SliderDisplayStyle.Decimal;
                // The range is 0.2 to 2.0, and the value goes through GetSliderValueOnShow before
                // it is stored.
                mChaseSpeed.onValueChanged.AddListener((float v) => { chaseSpeed = TelvaTix.GetSliderValueOnShow(v); });
            }

            return mChaseSpeed;
        }
    }

    private CustomSlider mRushTimeSlider = null;

    private CustomSlider rushTimeSlider
    {
        get
        {
            if (mRushTimeSlider == null)
            {
                mRushTimeSlider = CommonTools.CreateSlider(
                    "冲刺持续时间",
                    new Vector3(0, -100, 0),
                    1f,
                    5f,
                    rushTime,
                    customUiController.GetRectTransform());
                mRushTimeSlider.displayStyle = SliderDisplayStyle.Decimal;
                mRushTimeSlider.onValueChanged.AddListener((float v) => { rushTime = TelvaTix.GetSliderValueOnShow(v); });
            }

            return mRushTimeSlider;
        }
    }

    private CustomSlider mRushCDSlider = null;

    private CustomSlider rushCDSlider
    {
        get
        {
            if (mRushCDSlider == null)
            {
                mRushCDSlider = CommonTools.CreateSlider(
                    "冲刺间隔时间",
                    new Vector3(0, -100, 0),
                    0.0f,
                    3.0f,
                    m_RushCD,
                    customUiController.GetRectTransform());
                mRushCDSlider.displayStyle = SliderDisplayStyle.Decimal;
                mRushCDSlider.onValueChanged.AddListener((float v) => { m_RushCD = TelvaTix.GetSliderValueOnShow(v); });
            }

            return mRushCDSlider;
        }
    }

    private CustomSlider mRushDistanceSlider = null;

    private CustomSlider rushDistanceSlider
    {
        get
        {
            if (mRushDistanceSlider == null)
            {
                mRushDistanceSlider = CommonTools.CreateSlider(
                    "冲刺距离",
                    new Vector3(0, -100, 0),
                    3.2f,
                    9.6f,
                    rushDistance,
                    customUiController.GetRectTransform());
                mRushDistanceSlider.displayStyle = SliderDisplayStyle.Decimal;
                mRushDistanceSlider.onValueChanged.AddListener((float v) => { rushDistance = TelvaTix.GetSliderValueOnShow(v); });
            }

            return mRushDistanceSlider;
        }
    }

    private CustomSlider mWatchRangeSlider = null;

    private CustomSlider watchRangeSlider
    {
        get
        {
            if (mWatchRangeSlider == null)
            {
                mWatchRangeSlider = CommonTools.CreateSlider(
                    "警戒半径",
                    new Vector3(0, -150, 0),
                    3.2f,
                    6.4f,
                    watchCollider.radius,
                    customUiController.GetRectTransform());
      
             mWatchRangeSlider.displayStyle = SliderDisplayStyle.Decimal;
                // Draws the circle once at creation; later slider changes go through the
                // watchRange setter, which redraws only in map-editing mode.
                UnityExtendAPI.DrawCircle(watchLineRenderer, Vector3.zero, GetRealWatchRange(), Color.yellow, 0.05f);
                mWatchRangeSlider.onValueChanged.AddListener((float v) =>
                {
                    watchRange = TelvaTix.GetSliderValueOnShow(v);
                });
            }

            return mWatchRangeSlider;
        }
    }


    /// <summary>
    /// Only the follow toggle and the cooldown slider follow selection; the first selection creates
    /// them.
    /// </summary>
    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
            selfWatchToggle.gameObject.SetActive(value);
            rushCDSlider.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Outline of the watch range, hidden while running.
    /// </summary>
    public LineRenderer watchLineRenderer;
}
