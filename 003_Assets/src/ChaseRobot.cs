/*
 * Implements an enemy that waits where Run was called, chases a Player who enters its circular
 * watch trigger, and walks back home when the chase ends. While CheckCanUpdate allows, FixedUpdate
 * calls UpdateMovement to step toward the target or the origin and UpdateAnimator to snap the
 * heading to one of four directions. Every sixth step it also calls UpdateChaseState, which can
 * give up the chase through GetIntoChaseCD; that switches to Back and blocks new targets for a
 * cool-down. Stop snaps the robot home and resets its state. In the map editor, sliders edit size,
 * speed and ranges, and two line renderers draw the watch and maximum-chase circles.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.Events;

public class ChaseRobot : ComponentBase
{
    /// <summary>
    /// Stand waits at the origin, Chase follows m_Target, and Back returns to m_OriginPosition and
    /// becomes Stand on arrival.
    /// </summary>
    public enum ChaseState
    {
        //静止
        Stand,
        //追踪
        Chase,
        //返回
        Back
    }

    #region 调控参数
    private BoxCollider2D mRuntimeCollider;

    /// <summary>
    /// Giving-up distances: the chase ends when the target is farther than m_ChaseRange from the
    /// robot, or when the robot is farther than m_MaxChaseRange from its origin.
    /// </summary>
    public float m_ChaseRange = 5;
    public float m_MaxChaseRange = 6;

    private BoxCollider2D mRuntimeDamageCollider;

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

    /// <summary>
    /// Scales uniformly on all three axes and reads back from x, so it assumes the scale was set
    /// through this setter.
    /// </summary>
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
    /// Stored directly as the watch trigger's local radius, so its effect in the world grows with
    /// Size.
    /// </summary>
    public float m_WatchRange
    {
        get
        {
            return watchCollider.radius;
        }

        set
        {
            watchCollider.radius = value;
        }
    }


    /// <summary>
    /// Example: a radius of 2 at Size 1.5 gives a world watch range of 3.
    /// </summary>
    public float GetRealWatchRange()
    {
        return watchCollider.radius * Size;
    }

    /// <summary>
    /// Units per second; the chase-speed slider shows it as a multiple of 1.6.
    /// </summary>
    protected float m_ChaseSpeed = 1.6f;
    public float m_ReachDis = 0.05f;
    /// <summary>
    /// Seconds that m_CanChase stays false after a chase ends; while it is false, the watch trigger
    /// ignores players.
    /// </summary>
    private float m_ChaseCD = 2;
    private bool m_CanChase = true;
    /// <summary>
    /// 搜寻目标
    /// </summary>
    public UnityEngine.Transform m_Target;

    public PlayerAction m_TargetState;
    /// <summary>
    /// Recorded in Run; Back heads here and Stop teleports here.
    /// </summary>
    public Vector3 m_OriginPosition;

    /// <summary>
    /// Set by Run and cleared by Stop; CheckCanUpdate needs it, so nothing moves or retargets
    /// before Run.
    /// </summary>
    private bool m_StartRun;

    public CircleCollider2D m_WatchCollider;

    public CircleCollider2D watchCollider
    {
        get
        {
            // On first access this also subscribes the watch handler to the checker's enter and
            // stay events; the cached field keeps the subscription from repeating.
            if (m_WatchCollider == null)
            {
                Transform watchColliderTransform = transform.Find("Helper_WatchCollider");
                //监听watchcollider移动
                CollisionChecker2D collisionChecker = watchColliderTransform.GetComponent<CollisionChecker2D>();
                collisionChecker.TriggerEnter2D += WatchColliderOnTriggerEnter2D;
                // Stay is wired to the same handler, so a player already inside the circle is
                // picked up once the cool-down ends, without leaving and re-entering.
                collisionChecker.TriggerStay2D += WatchColliderOnTriggerEnter2D;
                m_WatchCollider = watchColliderTransform.GetComponent<CircleCollider2D>();
            }
            return m_WatchCollider;
        }
    }
    #endregion

    #region 动画参数
    /// <summary>
    /// Animator inputs, each forced to -1, 0 or 1 by UpdateAnimator.
    /// </summary>
    private float m_Xmovement;
    private float m_Ymovement;
    private Vector3 mTargetDirection;

    public ChaseState m_CurrentState = ChaseState.Stand;
    #endregion

    #region 编辑器参数
    private LineRenderer m_WatchLineRenderer;
    private LineRenderer watchLineRenderer
    {
        get
        {
            if (m_WatchLineRenderer == null)
            {
                m_WatchLineRenderer = watchCollider.gameObject.GetComponent<LineRenderer>();
            }
            return m_WatchLineRenderer;
        }
    }
    private LineRenderer m_MaxChaseLineRenderer;
    private LineRenderer maxChaseLineRenderer
    {
        get
        {
            if (m_MaxChaseLineRenderer == null)
            {
                m_MaxChaseLineRenderer = transform.Find("MaxChase").GetComponent<LineRenderer>();
            }
            return m_MaxChaseLineRenderer;
        }
    }
    /// <summary>
    /// 36 segments; the renderers hold 37 points because the last one repeats the first to close
    /// the circle.
    /// </summary>
    private const int LINE_POINT_COUNT = 36;
    #endregion

    /// <summary>
    /// 检测是否可以刷新 
    /// </summary>
    /// <returns></returns>
    private bool CheckCanUpdate()
    {
        // While the base layer plays the state named "Transition", movement, animation updates and
        // target pickup are all paused.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Transition"))
        {
            return false;
        }
        if (GameConfig.gameMode != GameMode.MultiPlaying)
        {
            return m_StartRun;
        }
        // In multiplayer, the network check must also pass.
        return TelvaTix.CheckCanRunNetAction() && m_StartRun;
    }

    /// <summary>
    /// UpdateChaseState runs on every sixth physics step counted here, not on every step.
    /// </summary>
    private int m_UpdateRate = 6;
    private int m_FixedStepCount;
    void FixedUpdate()
    {
        if (CheckCanUpdate())
        {
            UpdateMovement();
            UpdateAnimator();
            if (++m_FixedStepCount % m_UpdateRate == 0)
            {
                //此处 无法触发trigger事件 因为在FixupdateAimator里动态修改碰撞器层会进入不正确的事件
                UpdateChaseState();
            }
        }
    }

    void UpdateMovement()
    {
        if (m_CurrentState == ChaseState.Chase && m_Target != null)
        {
            // Goes through the m_TargetDirection setter, which zeroes z, so both the distance test
            // and the step are planar.
            m_TargetDirection = m_Target.position - transform.position;

            // Within m_ReachDis (0.05, so a squared distance under 0.0025) the robot stops moving
            // and stays in Chase.
            if (m_TargetDirection.sqrMagnitude < m_ReachDis * m_ReachDis)
            {
                //等待触碰player事件
            }
            else
            {
                // Moves a fixed length each step, e.g. 1.6 × 0.02 = 0.032 units with a 0.02 s
                // fixed step, regardless of how far away the target is.
                transform.position += m_TargetDirection.normalized * m_ChaseSpeed * Time.fixedDeltaTime;
            }
        }
        else if (m_CurrentState == ChaseState.Back)
        {
            m_TargetDirection = m_OriginPosition - transform.position;
            if (m_TargetDirection.sqrMagnitude < m_ReachDis * m_ReachDis)
            {
                // On arrival it snaps exactly onto the origin, so small overshoot does not build
                // up across chases.
                m_CurrentState = ChaseState.Stand;
                transform.position = m_OriginPosition;
            }
            else
            {
                transform.position += m_TargetDirection.normalized * m_ChaseSpeed * Time.fixedDeltaTime;
            }
        }
        else
        {

        }
    }

    private Vector3 m_TargetDirection
    {
        get
        {
            return mTargetDirection;
        }
        set
        {
            mTargetDirection = value;
            // Dropping z keeps a depth offset between target and robot out of the distance checks
            // and the movement direction.
            mTargetDirection.z = 0;
        }
    }

    void UpdateChaseState()
    {
        if (m_CurrentState == ChaseState.Chase)
        {
            // The chase ends on any of these: the target is gone, the robot is beyond
            // m_MaxChaseRange from home, the target is beyond m_ChaseRange (using the direction
            // last stored by UpdateMovement), or the target is dead or invincible. Example: with
            // the default 6 and the robot 7 units from home, 49 > 36, so it goes Back.
            float distSQ = (m_OriginPosition - transform.position).sqrMagnitude;
            //判断锁定目标是否消失  
            if (m_Target == null || distSQ > m_MaxChaseRange * m_MaxChaseRange ||
                m_TargetDirection.sqrMagnitude > (m_ChaseRange * m_ChaseRange) || m_TargetState.isDead ||
                m_TargetState.playerState == PlayerState.Invincible)
            {

                GetIntoChaseCD();
            }
        }
    }

    /// <summary>
    /// 进入追踪cd后会回到初始位置 
    /// 初始位置
    /// </summary>
    void GetIntoChaseCD()
    {
        // The m_CanChase guard keeps the cool-down from starting twice while one is already
        // running.
        if (m_CanChase)
        {
            if (m_CurrentState == ChaseState.Chase)
            {
                // Only a chasing robot is sent Back; a robot in any other state keeps its state.
                m_CurrentState = ChaseState.Back;
            }
            m_Target = null;
            m_TargetState = null;
            m_CanChase = false;
            // After m_ChaseCD seconds, chasing is allowed again; until then the watch handler
            // rejects every player.
            StartCoroutine(TelvaTix.DelayDoAction_Coroutine(m_ChaseCD, () =>
            {
                m_CanChase = true;
            }));
        }
    }

    void WatchColliderOnTriggerEnter2D(Collider2D other)
    {
        if (!CheckCanUpdate())
        {
            return;
        }
        //发现玩家 
        if (m_CanChase && other.CompareTag("Player") && m_Target == null &&
            (m_CurrentState == ChaseState.Stand || m_CurrentState == ChaseState.Back))
        {
            m_TargetState = other.GetComponent<PlayerAction>();
            // An invincible or PlayerAction-less collider is rejected before m_Target is set, so
            // the robot stays in its current state.
            if (m_TargetState == null || m_TargetState.playerState == PlayerState.Invincible)
            {
                return;
            }
            m_Target = other.transform;
            if (m_CurrentState == ChaseState.Stand)
            {
                // The Start trigger fires only when leaving Stand; resuming from Back skips it.
                animator.SetTrigger("Start");
            }
            m_CurrentState = ChaseState.Chase;
        }
    }

    void UpdateAnimator()
    {
        // Outside Chase and Back both inputs stay 0, which gives the animator its idle input.
        m_Xmovement = 0;
        m_Ymovement = 0;
        if (m_CurrentState == ChaseState.Chase || m_CurrentState == ChaseState.Back)
        {
            Vector3 Direction = GetCurrentDirection();
            // Adds 90 degrees to the angle TelvaTix reports for the direction, then turns the
            // result back into a unit vector.
            float angle = TelvaTix.GetTrue2DEulerAngles(Direction).z + 90;
            angle *= Mathf.Deg2Rad;
            m_Xmovement = Mathf.Cos(angle);
            m_Ymovement = Mathf.Sin(angle);
            // Snaps to the dominant axis. Example: at 30 degrees, cos is 0.87 and sin is 0.5, so X
            // becomes 1 and Y becomes 0; on an exact tie Y wins.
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

    Vector3 GetCurrentDirection()
    {
        if (m_CurrentState == ChaseState.Chase && m_Target != null)
        {
            return m_Target.position - transform.position;
        }
        else if (m_CurrentState == ChaseState.Back)
        {
            return m_OriginPosition - transform.position;
        }
        // In Stand the direction is zero.
        return Vector3.zero;
    }

    /// <summary>
    /// Both circles are centred on the robot's current position: the watch circle uses the scaled
    /// watch range, while the maximum-chase circle uses m_MaxChaseRange without scaling.
    /// </summary>
    void UpdateLineRenderer(bool first = false)
    {
        float originX = transform.position.x;
        float originY = transform.position.y;
        // Converts degrees to radians and takes 10 degrees per point, so 36 points cover a full
        // turn.
        float par = 0.017453292f * 10;
        float r = 0;
        watchLineRenderer.positionCount = LINE_POINT_COUNT + 1;
        float x = 0;
        float y = 0;
        float z = -5;

        //最后封口的索引
        float lastX = 0;
        float lastY = 0;

        //最后一个索引位置
        float lastMaxX = 0;
        float lastMaxY = 0;

        float maxX = 0;
        float maxY = 0;

        maxChaseLineRenderer.positionCount = LINE_POINT_COUNT + 1;
        for (int i = 0; i < LINE_POINT_COUNT; i++)
        {
            r = GetRealWatchRange();
            x = (float)(originX + Math.Cos(par * i) * r);
            y = (float)(originY + Math.Sin(par * i) * r);
            if (i == 0)
            {
                lastX = x;
                lastY = y;
            }
            watchLineRenderer.SetPosition(i, new Vector3(x, y, z));

            r = m_MaxChaseRange;
            maxX = (float)(originX + Math.Cos(par * i) * r);
            maxY = (float)(originY + Math.Sin(par * i) * r);
            if (i == 0)
            {
                lastMaxX = maxX;
                lastMaxY = maxY;
            }
            maxChaseLineRenderer.SetPosition(i, new Vector3(maxX, maxY, z));
        }
        // The extra point repeats the first one and closes each outline.
        watchLineRenderer.SetPosition(LINE_POINT_COUNT, new Vector3(lastX, lastY, z));
        maxChaseLineRenderer.SetPosition(LINE_POINT_COUNT, new Vector3(lastMaxX, lastMaxY, z));


        // Slider edits raise the maximum-chase slider to at least the real watch range, e.g. from
        // 2 up to 3 when the watch range becomes 3. Dragging passes first = true and leaves the
        // slider alone.
        if (!first)
        {
            maxChaseRangeSlider.value = Mathf.Max(maxChaseRangeSlider.value, GetRealWatchRange());
        }
    }



    /// <summary>
    /// 运行时bug:射线未碰到碰撞盒时候不会 触发onMouseUp和Update 只会触发OnMouseOver. 但是TAB模式接触到碰撞盒后 可以触发Update
    /// </summary>
    public override void Run()
    {
        base.Run();
        runtimeDamageCollider.enabled = true;
        //鼠标进入状态不属于EnditMapOnMouseDrag方法  所以手动设置runtimeCollider
        runtimeCollider.enabled = true;
        animator.enabled = true;
        // The origin is captured here, so moving the robot in the editor changes where it returns
        // to on the next run.
        m_OriginPosition = transform.position;

        m_StartRun = true;
        watchCollider.enabled = true;

        // The editor range circles are hidden during play.
        watchLineRenderer.enabled = false;
        maxChaseLineRenderer.enabled = false;
    }


    public override void Stop()
    {
        base.Stop();
        runtimeCollider.enabled = false;
        runtimeDamageCollider.enabled = false;
        // Teleports home and clears the state and target, so every run starts in Stand at the
        // origin.
        transform.position = m_OriginPosition;
        m_StartRun = false;
        m_CurrentState = ChaseState.Stand;
        m_Target = null;
        animator.enabled = false;
        watchCollider.enabled = false;
        // The circles come back only when editing a map that is not running.
        if (GameConfig.gameMode == GameMode.MapEditing && !MapCreater.instance.isRun)
        {
            watchLineRenderer.enabled = true;
            maxChaseLineRenderer.enabled = true;
        }
    }

    protected override void OnMouseDrag()
    {
        base.OnMouseDrag();
        // Redraws the circles while dragging so they follow the robot.
        UpdateLineRenderer(true);
    }

    public override JsonData WriteToJsonData()
    {
        var jsonData = base.WriteToJsonData();
        jsonData["Size"] = Size;
        jsonData["ChaseSpeed"] = m_ChaseSpeed;
        jsonData["MaxChaseRange"] = m_MaxChaseRange;
        jsonData["ChaseRange"] = m_ChaseRange;
        jsonData["WatchRange"] = m_WatchCollider.radius;
        return jsonData;
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);
        // Every key is read without a presence check, so saved data must contain all five values
        // written by WriteToJsonData.
        Size = (float)(double)jsonData["Size"];
        m_ChaseSpeed = (float)(double)jsonData["ChaseSpeed"];
        m_MaxChaseRange = (float)(double)jsonData["MaxChaseRange"];
        m_ChaseRange = (float)(double)jsonData["ChaseRange"];
        m_WatchRange = (float)(double)jsonData["WatchRange"];
    }

    #region 编辑器
    private CustomSlider mSizeSlider;
    private CustomSlider sizeSlider
    {
        get
        {
            if (mSizeSlider == null)
            {
                mSizeSlider = CommonTools.CreateSlider("体积", new Vector3(0, -50f), 1, 5,
                    Size, customUiController.GetRectTransform());
                mSizeSlider.displayStyle = SliderDisplayStyle.Decimal;
                mSizeSlider.onValueChanged.AddListener((v) =>
                {
                    Size = TelvaTix.GetSliderValueOnShow(v);
                    UpdateLineRenderer();
                });
            }
            return mSizeSlider;
        }
    }

    private CustomSlider mChaseSpeed;
    private CustomSlider chaseSpeedSlider
    {
        get
        {
            if (mChaseSpeed == null)
            {
                mChaseSpeed = CommonTools.CreateSlider("追踪速度", new Vector3(0, -75f), 0.2f,
                    2, m_ChaseSpeed / 1.6f, customUiController.GetRectTransform());
                mChaseSpeed.displayStyle = SliderDisplayStyle.Decimal;
                mChaseSpeed.onValueChanged.AddListener((v) =>
                {
                    m_ChaseSpeed = TelvaTix.GetSliderValueOnShow(v) * 1.6f;
                });
            }
            return mChaseSpeed;
        }
    }

    private CustomSlider mChaseRangeSlider;

    private CustomSlider chaseRangeSlider
    {
        get
        {
            if (mChaseRangeSlider == null)
            {
                mChaseRangeSlider = CommonTools.CreateSlider("持续追踪距离", new Vector3(0, -100f), 3, 20,
                    m_ChaseRange, customUiController.GetRectTransform());
                mChaseRangeSlider.displayStyle = SliderDisplayStyle.Decimal;
                mChaseRangeSlider.onValueChanged.AddListener((v) =>
                {
                    m_ChaseRange = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return mChaseRangeSlider;
        }
    }


    private CustomSlider mMaxChaseRangeSlider;

    private CustomSlider maxChaseRangeSlider
    {
        get
        {
            if (mMaxChaseRangeSlider == null)
            {
                // Changing this value also redraws the circles.
                mMaxChaseRangeSlider = CommonTools.CreateSlider("最大追踪距离", new Vector3(0, -125f), 1, 20,
                    m_MaxChaseRange, customUiController.GetRectTransform());
                mMaxChaseRangeSlider.displayStyle = SliderDisplayStyle.Decimal;
                mMaxChaseRangeSlider.onValueChanged.AddListener((v) =>
                {
                    m_MaxChaseRange = TelvaTix.GetSliderValueOnShow(v);
                    UpdateLineRenderer();
                });
            }
            return mMaxChaseRangeSlider;
        }
    }

    private CustomSlider mWatchRangeSlider;

    private CustomSlider watchRangeSlider
    {
        get
        {
            if (mWatchRangeSlider == null)
            {
                mWatchRangeSlider = CommonTools.CreateSlider("警戒半径", new Vector3(0, -150f), 0.5f, 4,
                    watchCollider.radius, customUiController.GetRectTransform());
                mWatchRangeSlider.displayStyle = SliderDisplayStyle.Decimal;
                mWatchRangeSlider.onValueChanged.AddListener((v) =>
                {
                    m_WatchRange = TelvaTix.GetSliderValueOnShow(v);
                    UpdateLineRenderer();
                });
            }
            return mWatchRangeSlider;
        }
    }

    public override bool isSelected
    {
        set
        {
            // All five editor sliders are shown or hidden together with the selection.
            base.isSelected = value;
            sizeSlider.gameObject.SetActive(value);
            chaseSpeedSlider.gameObject.SetActive(value);
            chaseRangeSlider.gameObject.SetActive(value);
            watchRangeSlider.gameObject.SetActive(value);
            maxChaseRangeSlider.gameObject.SetActive(value);
        }
    }
    #endregion
}
