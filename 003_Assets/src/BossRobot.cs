/*
 * Runs a map-placed boss robot that guards a spot, chases players who enter a circular watch area
 * and charges at them in telegraphed rushes. It also plays its death cutscene, saves and loads its
 * settings, and shows map-editor controls. While CheckCanUpdate allows, each FixedUpdate advances
 * the state machine in UpdateChaseState, moves the body in UpdateMovement and points the animator
 * in UpdateAnimator, and all three read the shared m_TargetDirection. Watch trigger events fill
 * WatchPlayesList and pass each newly seen living player to GetNewEnemyInRange, which starts a
 * chase if no target is held. Run must come before any updating because it records the guard
 * position and sets m_StartRun, and Stop puts the boss back for editing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class BossRobot : ComponentBase
{
    /// <summary>
    /// Stand idles at the guard spot, Rush charges in a direction locked during aiming, ChaseTarget
    /// follows CurrentTarget between rushes, and BackToGuard walks back to m_OriginPosition.
    /// </summary>
    public enum BossRobotState
    {
        Stand,
        Rush,
        ChaseTarget,
        BackToGuard
    }

    /// <summary>
    /// Found once by child name and cached in mRuntimeCollider; Run and Stop switch it together
    /// with the damage collider.
    /// </summary>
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
    /// Trigger relay on the body; Awake subscribes to it so anything on the dead-effects layer that
    /// touches the boss is destroyed.
    /// </summary>
    public CollisionChecker2D cc2D;
    private Collider2D mRuntimeCollider;
    private Collider2D mRuntimeDamageCollider;

    /// <summary>
    /// Set by GetNewEnemyInRange and cleared when entering Stand or BackToGuard; Rush keeps it so
    /// aiming can follow it.
    /// </summary>
    public PlayerAction CurrentTarget;
    /// <summary>
    /// Captured by Run and restored by Stop; BackToGuard walks here and snaps onto it on arrival.
    /// </summary>
    public Vector3 m_OriginPosition;

    /// <summary>
    /// Length in seconds of the moving part of a rush, which starts after the 1.5 s aiming phase
    /// set up in StartRush.
    /// </summary>
    public float m_RushTime = 2;
    public float m_ChaseSpeed = 1;
    public float m_ReachDis = 0.05f;
    /// <summary>
    /// Base cooldown between rushes; RushEndAndGetIntoRushCd adds 3 s to it after a real rush.
    /// </summary>
    public float m_RushCD = 1.2f;
    /// <summary>
    /// Cleared when a rush ends and set again by a delayed coroutine; ChaseTarget starts a rush
    /// only while it is true.
    /// </summary>
    private bool m_CanRush = true;
    /// <summary>
    /// Total distance one rush covers, spread over its time by speedCureve; also used as the
    /// warning line's length.
    /// </summary>
    public float rushDistance = 6.4f;
    /// <summary>
    /// The rise of this curve between two samples becomes the distance moved in that step, so with
    /// the default ease from 0 to 1 a full rush covers about rushDistance.
    /// </summary>
    public AnimationCurve speedCureve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    /// <summary>
    /// Checked by CheckCanUpdate in every mode; set by Run, cleared by Stop, by the death sequence
    /// and for 2 s after each rush.
    /// </summary>
    private bool m_StartRun;

    private CircleCollider2D m_WatchCollider;

    public List<PlayerAction> WatchPlayesList = new List<PlayerAction>();
    /// <summary>
    /// Records whether the watch collider has been re-armed since the CCU began working; cleared
    /// whenever the CCU stops.
    /// </summary>
    private bool m_Init;
    private bool m_SelfWatch = true;
    /// <summary>
    /// Makes the rush-start colour, size and sound fire once per rush.
    /// </summary>
    private bool m_HasRushed;
    /// <summary>
    /// While true, the warning line and the rush direction follow the target.
    /// </summary>
    private bool m_IsAim;
    /// <summary>
    /// Distance to move this fixed step during a rush, not a per-second speed.
    /// </summary>
    private float currentRushSpeed;
    private Vector3 mTargetDirection;
    /// <summary>
    /// Time relative to the start of rush movement: StartRush sets it to -1.5, so it is negative
    /// during aiming and passes 0 when movement begins.
    /// </summary>
    private float rushTimer;
    private BossEffectLine m_BossEffectLine;
    /// <summary>
    /// Curve input (rushTimer / m_RushTime) and the current and previous outputs; their difference
    /// sets each rush step.
    /// </summary>
    private float m_Curevev_X;
    private float m_Curevev_Y;
    private float m_Curevev_Y_Last;
    public BossRobotState CurrentState = BossRobotState.Stand;
    /// <summary>
    /// Animator direction, snapped by UpdateAnimator to -1, 0 or 1 on each axis.
    /// </summary>
    private float m_Xmovement;
    private float m_Ymovement;

    /// <summary>
    /// Draws the watch radius in the map editor, and its object carries the watch CircleCollider2D
    /// and its trigger relay.
    /// </summary>
    public LineRenderer watchLineRenderer;

    /// <summary>
    /// Scale is read from x alone and multiplies the collider radius to give the world watch range.
    /// </summary>
    public float Size
    {
        get { return transform.localScale.x; }
    }

    /// <summary>
    /// Local radius of the watch collider; setting it in map editing also redraws the yellow circle
    /// at the scaled size, e.g. radius 4 at scale 1.5 draws a circle of 6.
    /// </summary>
    public float m_WatchRange
    {
        get { return watchCollider.radius; }
        set
        {
            watchCollider.radius = value;
            if (GameConfig.gameMode == GameMode.MapEditing)
            {
                watchLineRenderer.DrawCircle(Vector3.zero, GetRealWatchRange(), Color.yellow, 0.05f, 180);
            }
        }
    }

    public float GetRealWatchRange()
    {
        // Converts the local radius to world units, e.g. 3.2 × scale 2 = 6.4.
        return watchCollider.radius*Size;
    }
    
    

    #region Unity消息接口

    /// Unity Awake
    protected override void Awake()
    {
        base.Awake();
        cc2D.TriggerEnter2D += cc2D_TriggerEnter2D;
        // Removed again in OnDestroy so that a destroyed boss gets no more BCU messages.
        Messenger.AddListener<Boss_BCU.BCU_TYPE>("StoryMode_BCU_Destroyed", OnBCUDestroyed);
    }

    private void cc2D_TriggerEnter2D(Collider2D sender)
    {
        // Anything on the dead-effects layer that touches the body has its owning component
        // destroyed.
        if (sender.gameObject.layer == PlayerAction.deadEffectsLayerIndex)
        {
            ComponentBase com = sender.GetComponentInParent<ComponentBase>();
            if (com != null)
            {
                com.Destroy();
            }
        }
    }


    private void OnDestroy()
    {
        Messenger.RemoveListener<Boss_BCU.BCU_TYPE>("StoryMode_BCU_Destroyed", OnBCUDestroyed);
    }

    #endregion
    #region 公有方法

    /// <summary>
    /// 警戒区域
    /// </summary>
    public CircleCollider2D watchCollider
    {
        get
        {
            // Built on first access, and this is also where the watch trigger handlers get
            // attached, so reading watchCollider anywhere wires them up.
            if (m_WatchCollider == null)
            {
                CollisionChecker2D cc2D = watchLineRenderer.GetComponent<CollisionChecker2D>();
                cc2D.TriggerEnter2D += WatchColliderOnTriggerEnter2D;
                cc2D.TriggerExit2D += WatchColliderOnTriggerExit2D;
                m_WatchCollider = watchLineRenderer.GetComponent<CircleCollider2D>();
            }
            return m_WatchCollider;
        }
    }

    /// <summary>
    /// With sync the action is sent out by index through NetComponent; without it the matching
    /// action runs at once on this client.
    /// </summary>
    public void DoAction_Net(BossRobotActionType actionType, string parameters = null)
    {
        bool sync = IsNeedSync();
        if (sync)
        {
            GetComponent<NetComponent>().DoActionSync((int)actionType, parameters);
        }
        else
        {
            switch (actionType)
            {
                case BossRobotActionType.StartRush:
                    StartRushAction(m_TargetDirection);
                    break;
                case BossRobotActionType.Rest:
                    RestAction();
                    break;
            }

        }
    }

    /// <summary>
    /// Receives a networked action by index and runs the same action that DoAction_Net would run
    /// locally.
    /// </summary>
    public override void OnSyncActionCallBack(int actionIndex, string parameters)
    {
        base.OnSyncActionCallBack(actionIndex, parameters);
        switch (((BossRobotActionType)actionIndex))
        {
            case BossRobotActionType.StartRush:
                // The parameters carry the direction as the JSON text written in StartRush.
                StartRushAction(Vector2.zero, parameters);

                break;
            case BossRobotActionType.Rest:
                RestAction();
                break;
        }
    }

    #region 动作

    public void StartRushAction(Vector2 direction, string directionParameters = null)
    {
        animator.SetTrigger("StartRush");
    }

    public void RestAction()
    {
    }

    #endregion

    #endregion
    #region 私有方法

    /// <summary>
    /// Decides whether the boss may act this frame; it also re-arms the watch collider once each
    /// time the CCU starts working.
    /// </summary>
    private bool CheckCanUpdate()
    {
        if (Boss_CCU.current != null)
        {

            if (Boss_CCU.current.StartWorking)
            {
                if (!m_Init)
                {
                    // Switching the collider off and on makes Unity raise enter events again for
                    // players already inside, so players standing in range when the CCU starts are
                    // noticed.
                    watchCollider.enabled = false;
                    watchCollider.enabled = true;
                    m_Init = true;
                }
            }
            else
            {
                m_Init = false;
            }

            if (GameConfig.gameMode != GameMode.MultiPlaying)
            {
                // Single-player modes need the run flag, a working CCU and a boss that is not
                // destroyed.
                return m_StartRun &&
                       Boss_CCU.current.StartWorking && !hasDestroyed;
            }
            else
            {
                // In multiplayer the network check replaces the CCU and destroyed checks.
                return TelvaTix.CheckCanRunNetAction() && m_StartRun;
            }
        }
        else
        {
            return false;
        }
    }

    private void FixedUpdate()
    {
        // The order matters: the state update may start or end a rush and set the direction before
        // movement and animation read them.
        if (CheckCanUpdate())
        {
            UpdateChaseState();
            UpdateMovement();
            UpdateAnimator();

            // Handles the rush warning line only while it is still alive and active.
            if (m_BossEffectLine != null && m_BossEffectLine.gameObject.activeSelf)
            {
                if (m_IsAim)
                {
                    // Aiming re-points both the rush direction and the line at the target every
                    // step.
                    m_TargetDirection = (CurrentTarget.transform.position - transform.position);

                    m_BossEffectLine.SetFacingDirection(TelvaTix.GetTrue2DEulerAngles(m_TargetDirection).z);
                    // Aiming stops at -0.5, so the last half second of warning keeps a fixed
                    // direction.
                    if (rushTimer >= -0.5f)
                    {
                        m_IsAim = false;
                    }
                }

                // At 0 the warning turns into the rush look and sound, once per rush.
                if (rushTimer >= 0 && !m_HasRushed)
                {
                    m_HasRushed = true;
                    m_BossEffectLine.SetColor(m_BossEffectLine.rushColor);
                    m_BossEffectLine.SetSize(m_BossEffectLine.RushSize);
                    AudioManager.instance.Play2DSEAtPoint(SE.rush, transform.position);
                }
            }
        }
    }

    private void UpdateMovement()
    {
        // Chase step per fixed update, e.g. speed 0.6 with a 0.02 s step moves 0.6 × 1.6 × 0.02 =
        // 0.0192 units.
        float moveSpeed = m_ChaseSpeed*1.6f * Time.fixedDeltaTime;
        bool needMove = false;
        switch (CurrentState)
        {
            case BossRobotState.Stand:
                return;
            case BossRobotState.Rush:
                needMove = true;
                UpdateRushSpeed();
                // A rush step is already a distance, so no time factor is applied.
                moveSpeed =  currentRushSpeed;

                break;
            case BossRobotState.ChaseTarget:
                needMove = true;
                break;
            case BossRobotState.BackToGuard:
                needMove = true;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        if (needMove)
        {
            transform.position += m_TargetDirection.normalized *
                                                          moveSpeed;
            // z copies y, so depth follows vertical position.
            transform.position = new Vector3(transform.position.x,transform.position.y,transform.position.y);
        }
    }

    /// <summary>
    /// Flattened to the XY plane on every set, so the normalizing and the angle math ignore z
    /// differences from the y-based depth.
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
    /// Starts the aiming phase of a rush at the current target and sends it over the network.
    /// </summary>
    private void StartRush()
    {
        // This also zeroes rushTimer, so the -1.5 below must come after it.
        ResetCurveParameter();

        m_IsAim = true;
        m_HasRushed = false;
        rushTimer = -1.5f;
        ChangeState(BossRobotState.Rush);
        m_TargetDirection = CurrentTarget.transform.position - transform.position;
        UpdateAnimator();
        // The warning line follows the boss and lives 2.5 s, which covers the 1.5 s of aiming plus
        // early movement.
        m_BossEffectLine =
            (BossEffectLine)EffectManager.instance.CreateEffect("Fx_BossRushLine", false)
                .SetLifeTime(2.5f)
                .SetToTarget(transform);
        m_BossEffectLine.LineLength = rushDistance;
        m_BossEffectLine.Birth();
        AudioManager.instance.Play2DSE(SE.BOSSwarning);

        // The direction is sent as a JSON-encoded vector in the action parameters.
        DoAction_Net(BossRobotActionType.StartRush, LitJson.JsonMapper.ToJson(new LitVector3(m_TargetDirection)));
        
    }

    /// <summary>
    /// Clears the timer and curve samples so the next rush's first step measures its rise from 0.
    /// </summary>
    private void ResetCurveParameter()
    {
        rushTimer = 0;

        m_Curevev_Y_Last = 0;
        m_Curevev_Y = 0;
        m_Curevev_X = 0;
    }

    private void SetToRestState()
    {
        ChangeState(BossRobotState.Stand);
    }

    /// <summary>
    /// Sets the state and the animator flags it needs; Stand and BackToGuard also drop the target.
    /// </summary>
    private void ChangeState(BossRobotState state)
    {
        CurrentState = state;
        switch (state)
        {
            case BossRobotState.Stand:

                animator.SetBool("Walk", false);
                CurrentTarget = null;

                break;
            case BossRobotState.ChaseTarget:
                animator.SetBool("Walk", true);

                break;
            case BossRobotState.BackToGuard:

                animator.SetBool("Walk", true);
                CurrentTarget = null;
                // Clearing and re-arming the watch list lets players still inside re-enter and
                // restart a chase on the way back.
                ReSetWatchList();

                break;
            case BossRobotState.Rush:

                animator.SetBool("Walk", false);
                // Rush also clears RushEnd so the end trigger from the last rush does not carry
                // over.
                animator.SetTrigger("StartRush");
                animator.SetBool("RushEnd", false);

                break;
        }
    }

    /// <summary>
    /// Advances the state machine once per fixed step; the movement itself is done later in
    /// UpdateMovement.
    /// </summary>
    private void UpdateChaseState()
    {
        switch (CurrentState)
        {
            case BossRobotState.Stand:
                break;
            case BossRobotState.Rush:

                #region 冲刺

                // The timer runs from -1.5, so a rush lasts 1.5 s plus m_RushTime, e.g. 3.5 s with
                // the default 2.
                rushTimer += Time.fixedDeltaTime;
                if (rushTimer > m_RushTime)
                {
                    RushEndAndGetIntoRushCd();
                }

                #endregion

                break;
            case BossRobotState.ChaseTarget:

                #region 追踪玩家

                // If the target is gone the last direction is kept.
                m_TargetDirection = CurrentTarget ? CurrentTarget.transform.position - transform.position : m_TargetDirection;
                // Squared distances are compared against 1.5 times the world watch range, e.g.
                // range 4 gives a limit of 6, so 36 in squared units.
                bool tooFar = (m_TargetDirection).sqrMagnitude >= GetRealWatchRange() * GetRealWatchRange() * 1.5f * 1.5f;

                if (CurrentTarget &&
                    !CurrentTarget.isDead &&
                    CurrentTarget.playerState == PlayerState.Normal &&
                    !tooFar
                    )
                {
                    // Without a rush ready the boss simply walks toward the target in
                    // UpdateMovement.
                    if (m_CanRush)
                    {
                        StartRush();
                    }
                }
                else
                {
                    ChangeState(BossRobotState.BackToGuard);
                }

                #endregion

                break;
            case BossRobotState.BackToGuard:

                #region 返回守卫区域

                // Both the movement direction and the arrival test use the offset to the guard
                // spot.
                m_TargetDirection = m_OriginPosition - transform.position;
                if (m_TargetDirection.sqrMagnitude <
                    m_ReachDis * m_ReachDis)
                {
                    SetToRestState();
                    // Snapping removes whatever is left inside m_ReachDis.
                    transform.position = m_OriginPosition;
                }

                #endregion

                break;
        }
    }

    /// <summary>
    /// Sets this step's rush distance from the curve rise; it gives 0 while rushTimer is not
    /// positive.
    /// </summary>
    private void UpdateRushSpeed()
    {
        if (rushTimer <= 0)
        {
            currentRushSpeed = 0;
            return;
        }

        // E.g. rushTimer 1.0 with m_RushTime 2 gives X = 0.5, where the default ease returns 0.5.
        m_Curevev_X = rushTimer/m_RushTime;
        // Once X passes 1, currentRushSpeed keeps its previous value.
        if (m_Curevev_X <= 1)
        {
            m_Curevev_Y_Last = m_Curevev_Y;
            m_Curevev_Y = speedCureve.Evaluate(m_Curevev_X);
            // E.g. curve values 0.49 then 0.5 with rushDistance 6.4 move 0.064 units; the sum over
            // the rush adds up to about rushDistance times the curve's total rise.
            currentRushSpeed = rushDistance * (m_Curevev_Y - m_Curevev_Y_Last);
        }
    }

    /// <summary>
    /// Ends a rush or delays the first one: it goes back to chasing and disables rushing for a
    /// time. It does nothing while a cooldown is already running.
    /// </summary>
    private void RushEndAndGetIntoRushCd(bool inToRest = true)
    {
        if (m_CanRush)
        {
            animator.SetTrigger("RushEnd");
            ChangeState(BossRobotState.ChaseTarget);
            // After a real rush the cooldown is m_RushCD + 3, e.g. 1.2 + 3 = 4.2 s; on first
            // sighting it is m_RushCD alone.
            float rushDelay = 3;
            if (!inToRest)
            {
                rushDelay = 0;
            }

            m_CanRush = false;
            StartCoroutine(TelvaTix.DelayDoAction_Coroutine(m_RushCD + rushDelay,
                () => { m_CanRush = true; }));
            if (inToRest)
            {
                // After a rush the whole update pauses for 2 s and resumes only if the component
                // is still running then.
                m_StartRun = false;
                StartCoroutine(TelvaTix.DelayDoAction_Coroutine(2,
                    () =>
                    {
                        if (isRun)
                        {
                            m_StartRun = true;
                        }
                    }));
            }
        }
    }

    private void FixWatchList()
    {
        // Drops dead players so the count used by GetNewEnemyInRange reflects living ones.
        WatchPlayesList.RemoveAll(p => p.isDead);
    }

    private void ReSetWatchList()
    {
        // Re-enabling the collider raises enter events again for players still inside, which
        // rebuilds the list.
        WatchPlayesList.Clear();
        watchCollider.enabled = false;
        watchCollider.enabled = true;
    }

    /// <summary>
    /// Called after a player has been added to the list; it takes that player as target only when
    /// none is held.
    /// </summary>
    private void GetNewEnemyInRange(PlayerAction player)
    {
        FixWatchList();
        // Counted after dead players are removed; 1 means the new player is the only one being
        // watched.
        bool isFirst = WatchPlayesList.Count == 1;

        bool isCurrentTargetNotNull = !CurrentTarget;

        if (isCurrentTargetNotNull)
        {
            CurrentTarget = player;
            ChangeState(BossRobotState.ChaseTarget);

            // On the first sighting the cooldown runs before the first rush can start.
            if (isFirst)
            {
                RushEndAndGetIntoRushCd(false);
            }
        }
    }

    #endregion

    /// <summary>
    /// Adds each living player that enters the watch area once, ignoring events while the boss may
    /// not act.
    /// </summary>
    private void WatchColliderOnTriggerEnter2D(Collider2D other)
    {
        if (!CheckCanUpdate())
        {
            return;
        }

        if (!other.CompareTag("Player"))
        {
            return;
        }

        PlayerAction player = other.GetComponent<PlayerAction>();
        if (player == null)
        {
            return;
        }
        if (player.isDead)
        {
            return;
        }

        // Duplicate enter events for a player already listed are ignored.
        if (!WatchPlayesList.Contains(player))
        {
            WatchPlayesList.Add(player);
            GetNewEnemyInRange(player);
        }
    }

    /// <summary>
    /// Removes a player leaving the watch area; CurrentTarget is left as it is, and ChaseTarget
    /// drops it on range.
    /// </summary>
    private void WatchColliderOnTriggerExit2D(Collider2D other)
    {

        if (!CheckCanUpdate())
        {
            return;
        }

        // Colliders without PlayerAction give null here, which Contains does not find.
        PlayerAction player = other.GetComponent<PlayerAction>();

        if (WatchPlayesList.Contains(player))
        {
            WatchPlayesList.Remove(player);
        }
    }

    private Vector3 GetCurrentDirection()
    {
        return (m_TargetDirection).normalized;
    }

    /// <summary>
    /// Snaps the facing to one of four directions: whichever of cos and sin has the larger
    /// magnitude wins and becomes ±1.
    /// </summary>
    private void UpdateAnimator()
    {
        m_Xmovement = 0;
        m_Ymovement = -1;

        Vector3 dir = GetCurrentDirection();

        float angle = dir.GetAngleByEulerAngle();
        angle *= Mathf.Deg2Rad;
        m_Xmovement = Mathf.Cos(angle);
        m_Ymovement = Mathf.Sin(angle);

        if ((Mathf.Abs(m_Xmovement) > Mathf.Abs(m_Ymovement)))
        {
            m_Xmovement = m_Xmovement > 0 ? 1 : -1;
            m_Ymovement = 0;
        }
        else
        {
            m_Ymovement = m_Ymovement > 0 ? 1 : -1;
            m_Xmovement = 0;
        }
        animator.SetFloat("XMovement",m_Xmovement);
        animator.SetFloat("YMovement",m_Ymovement);
    }
    #region 基类接口

    /// <summary>
    /// Prepares the boss for play: it resets the watch list and rush state, turns on the colliders
    /// and animator, and records the guard spot.
    /// </summary>
    public override void Run()
    {
        base.Run();
        WatchPlayesList.Clear();
        ResetCurveParameter();

        runtimeDamageCollider.enabled = true;
        runtimeCollider.enabled = true;

        animator.enabled = true;
        m_OriginPosition = transform.position;
        m_StartRun = true;
        // A boss without its own watch area detaches the watch object to its parent so the area
        // stays where it was placed.
        if (!selfWatch)
        {
            watchCollider.transform.parent = transform.parent;
        }
        else
        {
            watchCollider.transform.parent = transform;
            watchCollider.transform.localPosition = Vector3.zero;
        }

        watchCollider.enabled = true;
        // The editor range circle is hidden during play.
        watchLineRenderer.enabled = false;
    }

    private void OnBCUDestroyed(Boss_BCU.BCU_TYPE type)
    {
        // The death sequence plays only when the Center unit is destroyed.
        if (type == Boss_BCU.BCU_TYPE.Center)
        {
            StartCoroutine(OnBossDead());
        }
    }

    /// <summary>
    /// Death cutscene: it locks input and the players, moves the boss below the CCU behind a black
    /// screen, shakes it, plays explosions, destroys pooled objects, and in story mode loads the
    /// next scene.
    /// </summary>
    IEnumerator OnBossDead()
    {
        // The base Destroy runs first, and the coroutine continues with the rest of the sequence
        // after it.
        Destroy();
        if (PlayerAction.self.characterId != 1)
        {
            PlayerManager.instance.SwitchPlayer();
        }

        // Freezing physics, input and triggers stops any further chasing or damage during the
        // cutscene.
        RB2D.simulated = false;
        PlayerActionInputManager.instance.allInput = false;
        if (PlayerManager.instance != null)
        {
            PlayerManager.instance.SetInvisible(true);
        }

        m_StartRun = false;

        cc2D.targetCollider2D.enabled = false;
        watchCollider.enabled = false;
        yield return new WaitForSeconds(2);
        BlackScreen.instance.SetScreenBlack(true);
        yield return new WaitForSeconds(1);
        // The cast to Vector2 drops the CCU's z.
        Vector3 ccuPos = (Vector2) Boss_CCU.current.transform.position;
        // The boss is placed three times 0.64 below the CCU, and the player is sent one 0.64 step
        // further down.
        Vector3 endPos = ccuPos + Vector3.down * 0.64f * 3;
        transform.position = endPos;
        m_TargetDirection = Vector3.down;
        UpdateAnimator();
        if (PlayerManager.instance != null)
        {
            PlayerManager.instance.primaryPlayer.OrderToMove(endPos + Vector3.down * 0.64f, true, false);
        }
        
        yield return new WaitForSeconds(0.5f);
        BlackScreen.instance.SetScreenBlack(false);
        transform.DOShakePosition(2, 0.02f, 20, 90, false, false);
        yield return new WaitForSeconds(2);
        EffectBase effect1 =EffectManager.instance.CreateEffect("Fx_Boom", true);
        effect1.transform.position = new Vector3(transform.position.x - 0.3f, transform.position.y+0.3f);
        yield return new WaitForSeconds(0.5f);
        EffectBase effect2 = EffectManager.instance.CreateEffect("Fx_Boom", true);
        effect2.transform.position = new Vector3(transform.position.x + 0.2f, transform.position.y);
        yield return new WaitForSeconds(2);
        m_TargetDirection = ccuPos-endPos;
        UpdateAnimator();
        Vector3 endPos2 = ccuPos + Vector3.down * 0.64f * 0.6f;
        transform.DOMove(endPos2,0.7f);
        yield return new WaitForSeconds(0.4f);
        //蹦炸出现
        AudioManager.instance.Play2DSE(SE.LargeBomb);
        // The camera is locked while shaking; when the first shake ends, every active pooled
        // component is destroyed before a longer 7 s shake that unlocks the camera when done.
        GameCamera.instance.transform.DOShakePosition(0.3f, 0.1f, 20, 90, false, false).OnStart(() => { GameCamera.instance.canMove = false; })
            .OnComplete(() =>
            {
                TempObjPool.instance.ForEach(go =>
                {
                    if (go != null && go.activeSelf)
                    {
                        ComponentBase comp = go.GetComponent<ComponentBase>();
                        if (comp != null)
                        {
                            comp.Destroy();
                        }
                    }
                });
                GameCamera.instance.transform.DOShakePosition(7, 0.3f, 10, 90, false, false).OnStart(()=>{GameCamera.instance.canMove = false;}).OnComplete(()=>{GameCamera.instance.canMove = true;});
            });
        yield return new WaitForSeconds(2);
        BoomEffect.instance.Show();
        yield return new WaitForSeconds(5);
        // In story mode the next scene loads behind a black screen, and input comes back in the
        // load callback.
        if (GameConfig.gameMode == GameMode.StoryMode)
        {
            BlackScreen.instance.SetScreenBlack(true);
            StoryMapManager.instance.LoadNextScene(2f, () =>
            {
                BlackScreen.instance.SetScreenBlack(false);
                PlayerActionInputManager.instance.allInput = true;
            }, true);
        }
    }

    /// <summary>
    /// Returns to the editable state: it clears animator flags, rush and watch data, puts the boss
    /// back at the guard spot in Stand, and turns off play colliders.
    /// </summary>
    public override void Stop()
    {
        base.Stop();
        animator.SetBool("Walk", false);
        animator.SetBool("StartRush", false);
        animator.SetBool("RushEnd", false);
        WatchPlayesList.Clear();
        ResetCurveParameter();
        runtimeCollider.enabled = false;
        runtimeDamageCollider.enabled = false;
        transform.position = m_OriginPosition;
        m_StartRun = false;
        // Stand also clears CurrentTarget.
        ChangeState(BossRobotState.Stand);

        animator.enabled = false;
        watchCollider.enabled = false;

        // The range circle shows again only while the map editor is not running the map.
        if (GameConfig.gameMode == GameMode.MapEditing && !MapCreater.instance.isRun)
        {
            watchLineRenderer.enabled = true;
        }

        // The watch object is re-parented under the boss at its centre, undoing the detaching done
        // by Run.
        watchCollider.transform.parent = transform;
        watchCollider.transform.localPosition = Vector3.zero;
    }

    public override void OnRemoved()
    {
        base.OnRemoved();
        // A detached watch object is not a child of the boss, so it has to be destroyed on its
        // own.
        if (!selfWatch)
        {
            Destroy(watchCollider.gameObject);
        }
    }

    #region 数据部分

    /// <summary>
    /// Saves the tuning values, and for a detached watch area its world position as a nested JSON
    /// string.
    /// </summary>
    public override LitJson.JsonData WriteToJsonData()
    {
        LitJson.JsonData jsonData = base.WriteToJsonData();

        jsonData["ChaseSpeed"] = m_ChaseSpeed;
        jsonData["RushDistance"] = rushDistance;
        jsonData["RushTime"] = m_RushTime;
        jsonData["RushCD"] = m_RushCD;
        jsonData["WatchRange"] = watchCollider.radius;

        jsonData["SelfWatch"] = selfWatch;
        if (!selfWatch)
        {
            jsonData["WatchPos"] = LitJson.JsonMapper.ToJson(new LitVector3(watchCollider.transform.position));
        }

        return jsonData;
    }
    /// <summary>
    /// Loads the values written by WriteToJsonData; LitJson returns numbers as double, hence the
    /// double-then-float casts.
    /// </summary>
    public override void ConfigWithJsonData(LitJson.JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);

        m_ChaseSpeed = (float)(double)jsonData["ChaseSpeed"];
        m_ChaseSpeed = 0.6f;
        m_RushTime = (float) (double) jsonData["RushTime"];
        rushDistance = (float)(double)jsonData["RushDistance"];
        m_RushCD = (float)(double)jsonData["RushCD"];
        // This goes through the m_WatchRange setter, which redraws the range circle in map
        // editing.
        m_WatchRange = (float)(double)jsonData["WatchRange"];
        selfWatch = (bool)jsonData["SelfWatch"];
        if (!selfWatch)
        {
            // A detached watch area is placed on the map's helper layer at its saved world
            // position.
            watchCollider.transform.parent = MapCreater.instance.helperLayer;
            watchCollider.transform.position =
                LitJson.JsonMapper.ToObject<LitVector3>((string)jsonData["WatchPos"]).Parse();
        }
    }

    #endregion

    #endregion

    #region 编辑器

    CustomToggle m_SelfWatchToggle;

    //自身警戒区域
    public bool selfWatch
    {
        get { return m_SelfWatch; }
        set
        { m_SelfWatch = value; }
    }

    /// <summary>
    /// Created on first use under the custom UI panel, and its listener writes the toggle state
    /// into selfWatch.
    /// </summary>
    private CustomToggle selfWatchToggle
    {
        get
        {
            if (m_SelfWatchToggle == null)
            {
                m_SelfWatchToggle = CommonTools.CreateToggle("自身警戒区域",
                    new Vector3(0, -100),
                    selfWatch,
                    customUiController.GetRectTransform());
                m_SelfWatchToggle.onValueChanged.AddListener((bool isOn) => { selfWatch = isOn; });
            }

            return m_SelfWatchToggle;
        }
    }

    CustomSlider mChaseSpeed;

    /// <summary>
    /// Created on first use with range 0.2 to 2; the listener stores the shown value, not the raw
    /// slider value.
    /// </summary>
    private CustomSlider chaseSpeedSlider
    {
        get
        {
            if (mChaseSpeed == null)
            {
                mChaseSpeed = CommonTools.CreateSlider("追踪速度",
                    new Vector3(0, -75),
                    0.2f,
                    2f,
                    m_ChaseSpeed,
                    customUiController.GetRectTransform());
                mChaseSpeed.displayStyle = SliderDisplayStyle.Decimal;

                mChaseSpeed.onValueChanged.AddListener((float v) =>
                {
                    m_ChaseSpeed = TelvaTix.GetSliderValueOnShow(v);
                });
            }

            return mChaseSpeed;
        }
    }

    CustomSlider mRushTimeSlider;

    /// <summary>
    /// Created on first use with range 1 to 5 seconds; the listener stores the shown value in
    /// m_RushTime.
    /// </summary>
    private CustomSlider rushTimeSlider
    {
        get
        {
            if (mRushTimeSlider == null)
            {
                mRushTimeSlider = CommonTools.CreateSlider("冲刺持续时间",
                    new Vector3(0, -100),
                    1, 5,
                    m_RushTime,
                    customUiController.GetRectTransform());
                mRushTimeSlider.displayStyle = SliderDisplayStyle.Decimal;

                mRushTimeSlider.onValueChanged.AddListener((float v) =>
                {
                    m_RushTime = TelvaTix.GetSliderValueOnShow(v);
                });
            }

            return mRushTimeSlider;
        }
    }

    CustomSlider mRushCDSlider;

    /// <summary>
    /// Created on first use with range 0 to 3 seconds; the listener stores the shown value in
    /// m_RushCD.
    /// </summary>
    private CustomSlider rushCDSlider
    {
        get
        {
            if (mRushCDSlider == null)
            {
                mRushCDSlider = CommonTools.CreateSlider("冲刺间隔时间",
                    new Vector3(0, -100),
                    0, 3,
                    m_RushCD,
                    customUiController.GetRectTransform());
                mRushCDSlider.displayStyle = SliderDisplayStyle.Decimal;

                mRushCDSlider.onValueChanged.AddListener((float v) =>
                {
                    m_RushCD = TelvaTix.GetSliderValueOnShow(v);
                });
            }

            return mRushCDSlider;
        }
    }

    CustomSlider mRushDistanceSlider;

    /// <summary>
    /// Created on first use with range 3.2 to 9.6; the listener stores the shown value in
    /// rushDistance.
    /// </summary>
    private CustomSlider rushDistanceSlider
    {
        get
        {
            if (mRushDistanceSlider == null)
            {
                mRushDistanceSlider = CommonTools.CreateSlider("冲刺距离",
                    new Vector3(0, -100),
                    3.2f, 9.6f,
                    rushDistance,
                    customUiController.GetRectTransform());
                mRushDistanceSlider.displayStyle = SliderDisplayStyle.Decimal;

                mRushDistanceSlider.onValueChanged.AddListener((float v) =>
                    {
                        rushDistance = TelvaTix.GetSliderValueOnShow(v);
                    }
                );
            }

            return mRushDistanceSlider;
        }
    }

    CustomSlider mWatchRangeSlider;

    /// <summary>
    /// Created on first use with range 3.2 to 6.4, starting from the current radius; it draws the
    /// circle once, and later changes redraw it through m_WatchRange.
    /// </summary>
    private CustomSlider watchRangeSlider
    {
        get
        {
            if (mWatchRangeSlider == null)
            {
                mWatchRangeSlider = CommonTools.CreateSlider("警戒半径",
                    new Vector3(0, -150),
                    3.2f, 6.4f,
                    watchCollider.radius,
                    customUiController.GetRectTransform());
                mWatchRangeSlider.displayStyle = SliderDisplayStyle.Decimal;

                watchLineRenderer.DrawCircle(Vector3.zero, GetRealWatchRange(), Color.yellow, 0.05f, 180);
                mWatchRangeSlider.onValueChanged.AddListener((float v) =>
                    {
                        m_WatchRange = TelvaTix.GetSliderValueOnShow(v);
                    }
                );
            }

            return mWatchRangeSlider;
        }
    }

    /// <summary>
    /// Selecting or deselecting the boss shows or hides its editor controls, creating them on first
    /// access.
    /// </summary>
    public override bool isSelected
    {
        set
        {
            base.isSelected = value;

            selfWatchToggle.gameObject.SetActive(value);
            rushTimeSlider.gameObject.SetActive(value);
            rushDistanceSlider.gameObject.SetActive(value);
            rushCDSlider.gameObject.SetActive(value);
            watchRangeSlider.gameObject.SetActive(value);
        }
    }

    #endregion
}
