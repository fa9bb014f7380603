/*
 * Drives a patrolling robot that explodes when a player enters its watch circle and can reappear
 * where it started. A FixedUpdate state machine moves it from Ready to TriggerBoom to WaitForSpwan
 * and back to Ready. Every transition goes through DoAction_Net, which either runs the action
 * locally or sends it through NetComponent so that OnSyncActionCallBack runs the same action. One
 * timer field is shared by both countdown states and is reset by each action. Run must be called
 * before anything updates, and Stop puts the robot back at the position Run recorded; in map
 * editing the two line renderers preview the watch and damage radii that the sliders edit.
 */
using System;
using LitJson;
using UnityEngine;


public class BoomRobot : PatrolComponentBase
{

    /// <summary>
    /// Seconds counted in TriggerBoom after the warning before the explosion happens.
    /// </summary>
    public float boomCountTime=1.2f;
    /// <summary>
    /// Seconds counted in WaitForSpwan before respawning; the respawn warning fires 0.5 s earlier.
    /// It is not written to JSON, and ConfigWithJsonData sets it back to 5.
    /// </summary>
    public float respawnTime=5f;
    private BoxCollider2D mRuntimeCollider;
    /// <summary>
    /// Set by Run from the current position; respawn and Stop move the robot back here.
    /// </summary>
    public Vector3 m_OriginPosition; //出生位置
    /// <summary>
    /// Set by Run and cleared by Stop; while false, neither the state machine nor the trigger
    /// handler does anything.
    /// </summary>
    private bool m_StartRun;

	private CircleCollider2D m_WatchCollider, m_DamageCollider=null;
    public BoomRobotState m_CurrentState;
    /// <summary>
    /// Shared by both countdown states; BoomWarningAction, BoomAction and RespwanAction each reset
    /// it to 0.
    /// </summary>
    float timer = 0;
    /// <summary>
    /// Makes TriggerBoom send BoomWarning exactly once before the count starts; BoomAction clears
    /// it.
    /// </summary>
    bool boomFlag = false; //爆炸预警标记
    float m_Xmovement;//X方向上的速度
    float m_Ymovement;
    /// <summary>
    /// Keeps the respawn warning from being sent on every tick during the last 0.5 s of the wait;
    /// it is cleared when the respawn is sent.
    /// </summary>
    bool respwanWarningFlag = false;
    /// <summary>
    /// Its GameObject also carries the watch CircleCollider2D and the CollisionChecker2D that
    /// reports who enters it.
    /// </summary>
    public LineRenderer watchLineRenderer;
    /// <summary>
    /// Its GameObject also carries the damage CircleCollider2D.
    /// </summary>
    public LineRenderer damRangeLineRenderer;
    /// <summary>
    /// Lazily found child "RuntimeCollider"; it is enabled while the robot runs and disabled while
    /// it is exploded or stopped.
    /// </summary>
    private BoxCollider2D runtimeCollider
    {
        get
        {
            if (mRuntimeCollider == null)
            {
                mRuntimeCollider = this.transform.Find("RuntimeCollider").GetComponent<BoxCollider2D>();
            }
            return mRuntimeCollider;
        }
    }
    /// <summary>
    /// Only the x scale is used to turn collider radii into world radii.
    /// </summary>
    public float Size
    {
        get
        {
            return this.transform.localScale.x;
        }
    }

    /// <summary>
    /// Radius in the collider's local units; in map editing, setting it redraws the red preview
    /// circle at the world radius.
    /// </summary>
    public float damRange
    {
        get
        {
            return damCollider.radius;
        }
        set
        {
            damCollider.radius = value;
            //更新编辑时的预览
            if (GameConfig.gameMode == GameMode.MapEditing )
            {
				UnityExtendAPI.DrawCircle(damRangeLineRenderer,Vector3.zero,GetRealDamRange(),Color.red,0.05f,180);
            }

        }
    }
    /// <summary>
    /// World radius; for example, radius 1 on a robot with x scale 1.5 gives 1.5.
    /// </summary>
    public float GetRealDamRange()
    {
        return damCollider.radius * Size;
    }

    /// <summary>
    /// Works like damRange but for the watch circle, which is drawn in yellow.
    /// </summary>
    public float watchRange
    {
        get
        {
            return watchCollider.radius;
        }
        set
        {
            watchCollider.radius = value;
            //更新编辑时的预览
            if (GameConfig.gameMode == GameMode.MapEditing)
            {
				UnityExtendAPI.DrawCircle(watchLineRenderer,Vector3.zero,GetRealWatchRange(),Color.yellow,0.05f,180);
            }

        }
    }
    public float GetRealWatchRange()
    {
        return watchCollider.radius * Size;
	}

	/// <summary>
	/// The first access also subscribes WatchColliderOnTriggerEnter2D to the checker. Because the
	/// collider is cached afterwards, the subscription happens once, and Awake's range assignment
	/// is what makes that first access.
	/// </summary>
	public CircleCollider2D watchCollider
	{
		get
		{
			if (m_WatchCollider == null)
			{
				var checker= watchLineRenderer.GetComponent<CollisionChecker2D>();
				checker.TriggerEnter2D+=WatchColliderOnTriggerEnter2D;
				m_WatchCollider = watchLineRenderer.GetComponent<CircleCollider2D>();
			}
			return m_WatchCollider;
		}
	}
	public CircleCollider2D damCollider
	{
		get
		{
			if (m_DamageCollider == null)
			{
				m_DamageCollider = damRangeLineRenderer.GetComponent<CircleCollider2D>();
			}
			return m_DamageCollider;
		}
	}

    /// <summary>
    /// In multiplayer playing mode the network check must pass as well; in every other mode only
    /// m_StartRun counts.
    /// </summary>
    private bool CheckCanUpdate()
    {
        if (GameConfig.gameMode == GameMode.MultiPlaying)
        {
            return TelvaTix.CheckCanRunNetAction() && m_StartRun;
        }
        else
        {
            return m_StartRun;
        }
    }

    /// <summary>
    /// canRespawn defaults to true before any JSON is applied. Assigning both radii to 1 also
    /// caches both colliders, hooks the watch trigger and, in edit mode, draws both previews.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        canRespawn = true;
        damRange = watchRange = 1;//会顺便初始化半径预览
        damRangeLineRenderer.enabled = false;//伤害预览范围必须默认为false


    }
   
    /// <summary>
    /// Physics-rate tick, so both countdowns advance by Time.fixedDeltaTime.
    /// </summary>
    void FixedUpdate()
    {
        if(CheckCanUpdate())
        UpdateStateAndAnimator();
    }

	/// <summary>
	/// Starts the boom sequence only from Ready, only while running, and only for a Player-tagged
	/// collider whose PlayerAction is alive and not invincible; anything else is ignored. The
	/// handler only changes the state, and the next FixedUpdate acts on it.
	/// </summary>
	private void WatchColliderOnTriggerEnter2D(Collider2D other)
	{
		if (!CheckCanUpdate())
		{
			return;
		}
		if (!other.CompareTag("Player")){
			return;
		}
		var pa=other.GetComponent<PlayerAction>();
		if(pa==null || pa.isDead){
			return;
		}


		if (m_CurrentState == BoomRobotState.Ready)
		{
			PlayerAction playerAction = other.GetComponent<PlayerAction>();
			if (playerAction == null || playerAction.playerState == PlayerState.Invincible)
			{
				return;
			}
			m_CurrentState = BoomRobotState.TriggerBoom;

		}

	}


   
    #region 网络处理
    /// <summary>
    /// When IsNeedSync is true, nothing runs here: the action index is sent and the action runs
    /// when OnSyncActionCallBack receives it. Otherwise the matching action runs immediately.
    /// parameters is only forwarded to the network.
    /// </summary>
    public void DoAction_Net(BoomRobotActionType actionType, string parameters = null)
    {
        
        var _NetSync = IsNeedSync();
        if (_NetSync)
        {
            GetComponent<NetComponent>().DoActionSync((int)actionType, parameters);
        }
        else
        {
            switch (actionType)
            {
                case BoomRobotActionType.Boom:
                    BoomAction();
                    break;

                case BoomRobotActionType.RespwanWarning:
                    RespwanWarningAction();
                    break;

                case BoomRobotActionType.BoomWarning:
                    BoomWarningAction();
                    break;
                case BoomRobotActionType.Respwan:
                    RespwanAction();
                    break;
            }
        }
    }

    /// <summary>
    /// Casts the received index back to BoomRobotActionType and runs the same action as the local
    /// branch of DoAction_Net.
    /// </summary>
    public override void OnSyncActionCallBack(int actionIndex, string parameters)
    {
        base.OnSyncActionCallBack(actionIndex, parameters);

        switch ((BoomRobotActionType)actionIndex)
        {
            case BoomRobotActionType.Boom:
                BoomAction();
                break;

            case BoomRobotActionType.RespwanWarning:
                RespwanWarningAction();
                break;

            case BoomRobotActionType.BoomWarning:
                BoomWarningAction();
                break;
            case BoomRobotActionType.Respwan:
                RespwanAction();
                break;
        }

    }

    /// <summary>
    /// Returns the robot to Ready with its watch and body colliders on. The patrol restarts paused
    /// and resumes after 0.5 s only if the robot is still Ready, so a player who enters during that
    /// half second keeps it stopped.
    /// </summary>
    private void RespwanAction()
    {
        animator.SetTrigger("ReSpwan");
        timer = 0;

        m_CurrentState = BoomRobotState.Ready;
      
            //启动碰撞器
            watchCollider.enabled = true;
            runtimeCollider.enabled = true;
            //复活并重新开始

        if (m_patrolPathSet)
        {
				
				m_patrolPathSet.ReStartPatrol();
            m_patrolPathSet.isPause = true;
            StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.5f, () =>
            {

                if(m_CurrentState == BoomRobotState.Ready)
                    m_patrolPathSet.isPause = false;
            }));
        }

    }

    /// <summary>
    /// Only plays the effect; the caller in UpdateStateAndAnimator moves the robot and sets the
    /// flag.
    /// </summary>
    public void RespwanWarningAction()
    {
        //复活预警效果
        EffectManager.instance.CreateEffect("Fx_Robot_Reborn", true).SetToTarget(transform);
    }

    /// <summary>
    /// Zeroing both movement floats stops the walk animation. The effect is scaled by the world
    /// damage radius so it matches the blast area, and resetting timer starts the boomCountTime
    /// count.
    /// </summary>
    public void BoomWarningAction()
    {
        animator.SetFloat("XMovement", 0);
        animator.SetFloat("YMovement", 0);
        animator.SetTrigger("TriggerBoom");
        if (m_patrolPathSet)
        {
            m_patrolPathSet.isPause = true;//触发预警要暂定巡逻
        }
        timer = 0;

        //触发特效效果预警
        EffectManager.instance.CreateEffect("Fx_Robot_Warning", true).SetToTarget(this.transform).SetScale(GetRealDamRange());
    }

    /// <summary>
    /// Opens the damage collider for a 0.2 s window, turns off the watch and body colliders and
    /// moves to WaitForSpwan. The delayed close is skipped only when the game is in map editing and
    /// m_StartRun has been cleared.
    /// </summary>
    public void BoomAction()
    {
        EffectManager.instance.CreateEffect("Fx_Robot_Boom", true).SetToTarget(transform);
        animator.SetBool("ReSpwan", false);
        damCollider.enabled = true;//启动碰撞器
        watchCollider.enabled = false;
        runtimeCollider.enabled = false;
        timer = 0;
        boomFlag = false;
        m_CurrentState = BoomRobotState.WaitForSpwan;

        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.2f, () =>
        {
            if (m_StartRun || GameConfig.gameMode != GameMode.MapEditing  )
            {
                damCollider.enabled = false;//关闭碰撞器
            }

        }));
    }

    #endregion

    /// <summary>
    /// Saved to and loaded from JSON; when false, the robot stays in WaitForSpwan after exploding
    /// and its timer stops.
    /// </summary>
    public bool canRespawn
    {
        get;
        set;
    }

    private void UpdateStateAndAnimator()
    {
        //更新状态
        if (m_CurrentState == BoomRobotState.WaitForSpwan)
        {
            if (!canRespawn)
            {
                return;
            }
            timer += Time.fixedDeltaTime;
            // Example with respawnTime 5: once timer passes 4.5, the robot is moved to
            // m_OriginPosition and the warning is sent once; once it passes 5, the robot is moved
            // again and Respwan is sent.
            if (timer > respawnTime)
            {
                this.transform.position = m_OriginPosition;
                respwanWarningFlag = false;
               
                DoAction_Net(BoomRobotActionType.Respwan);
            }
            else if (timer > respawnTime - 0.5 && !respwanWarningFlag)
            {
                this.transform.position = m_OriginPosition;
                respwanWarningFlag = true;

                DoAction_Net(BoomRobotActionType.RespwanWarning);
            }
        }
        else if (m_CurrentState == BoomRobotState.TriggerBoom)
        {
            
            // The first tick in this state sends the warning, whose action resets timer. Later
            // ticks count toward boomCountTime, which is 1.2 s by default, or about 60 ticks at a
            // 0.02 s fixed step.
            if (!boomFlag)
            {
                boomFlag = true;
               
                DoAction_Net(BoomRobotActionType.BoomWarning);
            }
            else
            {
                timer += Time.fixedDeltaTime;
                if (timer > boomCountTime)
                {
                   

                    DoAction_Net(BoomRobotActionType.Boom);
                }
            }
          
        }
        else
        {
            //更新动画参数
         
            m_Xmovement = 0;
            m_Ymovement = 0;
            // The direction is read only from a patrol that exists, is not paused and has points;
            // otherwise both parameters stay 0.
            if (m_patrolPathSet != null && !m_patrolPathSet.isPause && m_patrolPathSet.PathPointsList.Count > 0)
            {
                Vector3 v = m_patrolPathSet.m_Direction;
				// Adds 90 degrees to the z angle from GetTrue2DEulerAngles and converts it to
				// radians, so cos and sin give a unit vector.
				float angle=TelvaTix.GetTrue2DEulerAngles(v).z + 90;
                angle *= Mathf.PI / 180.0f;
                m_Xmovement = Mathf.Cos(angle);
                m_Ymovement = Mathf.Sin(angle);
                // Snaps to the dominant axis so the animator gets one of four directions; for
                // example, cos 0.8 and sin -0.6 give X 1 and Y 0. When the magnitudes are equal,
                // the Y axis wins.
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
    }

 
    /// <summary>
    /// Records the current position as the origin, enables the body and watch colliders, hides both
    /// previews and enters Ready. PatorlCount passes the number of patrol points to the animator.
    /// </summary>
    public override void Run ()
    {
		base.Run ();

        //碰撞器
		runtimeCollider.enabled=true;
		animator.enabled=true;
        animator.SetBool("ReStart",false);
        m_OriginPosition = this.transform.position;
        m_StartRun = true;

        damCollider.enabled = false;
        watchCollider.enabled = true;

        watchLineRenderer.enabled = false;
        damRangeLineRenderer.enabled = false;

        if (m_patrolPathSet)
        {
            m_patrolPathSet.ReStartPatrol();
            animator.SetFloat("PatorlCount", m_patrolPathSet.PathPointsList.Count);
        }

        m_CurrentState = BoomRobotState.Ready;
  
	}


    /// <summary>
    /// Moves the robot back to m_OriginPosition with all three colliders off. The previews come
    /// back only in map editing while the map isn't running, and the ReStart trigger is set before
    /// the animator is disabled.
    /// </summary>
    public override void Stop ()
    {
		base.Stop ();

		runtimeCollider.enabled=false;
        this.transform.position = m_OriginPosition;
        m_StartRun =false;
        m_CurrentState = BoomRobotState.Ready;
        watchCollider.enabled = false;
        damCollider.enabled = false;
        if (GameConfig.gameMode == GameMode.MapEditing && !MapCreater.instance.isRun)
        {
         
            watchLineRenderer.enabled =true;
            damRangeLineRenderer.enabled=true;
        }
        m_CurrentState = BoomRobotState.Ready;

        animator.SetTrigger("ReStart");
		animator.enabled = false; 
	}

    protected override void OnMouseDrag()
    {
        base.OnMouseDrag();
        
    }

	/// <summary>
	/// Ready patrols and watches, TriggerBoom counts down to the explosion, and WaitForSpwan counts
	/// down to the respawn.
	/// </summary>
	public enum BoomRobotState
	{
		Ready,
		TriggerBoom,
		WaitForSpwan
	}

    /// <summary>
    /// 数据序列化输出
    /// </summary>
    /// <returns></returns>
    public override JsonData WriteToJsonData()
    {
        // Only canRespawn is added to the base data; the radii and respawnTime are not written.
        JsonData mObjEntiy = base.WriteToJsonData();
        mObjEntiy["canRespawn"] = canRespawn;

        return mObjEntiy;
    }

    /// <summary>
    /// 数据反序列化输入
    /// </summary>
    /// <param name="jsonData"></param>
    public override void ConfigWithJsonData(JsonData jsonData)
    {
        // respawnTime is reset to 5 on every load, and canRespawn keeps its current value when the
        // key is absent.
        base.ConfigWithJsonData(jsonData);

        respawnTime = 5f;
       
        if (UnityExtendAPI.Contains(jsonData, "canRespawn"))
        {
            canRespawn = (bool)jsonData["canRespawn"];
        }
    }

    /// <summary>
    /// These editor controls are created lazily on first property access and stacked at y -50,
    /// -100, -150 and -200 under customUiController.
    /// </summary>
    CustomToggle m_CanRespawnToggle;
    CustomSlider m_RespawnTimeSlider, m_DamageRangeSlider, mWatchRangeSlider;
    CustomToggle canRespawnToggle
    {
        get
        {
            if (m_CanRespawnToggle == null)
            {
                m_CanRespawnToggle = CommonTools.CreateToggle("是否重生", new Vector3(0, -200, 0), canRespawn, customUiController.transform);
				m_CanRespawnToggle.onValueChanged.AddListener((flag) => {
					canRespawn=flag;
				});
            }
            return m_CanRespawnToggle;
        }
    }
    CustomSlider respawnTimeSlider
    {
        get
        {
            if (m_RespawnTimeSlider == null)
            {
                // Ranges from 0 to 30 seconds; each value passes through GetSliderValueOnShow
                // before it is stored.
                m_RespawnTimeSlider = CommonTools.CreateSlider("复活间隔", new Vector3(0, -50, 0), 0, 30, respawnTime, customUiController.GetRectTransform());
                m_RespawnTimeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_RespawnTimeSlider.onValueChanged.AddListener((v) =>
                {
                    respawnTime=TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_RespawnTimeSlider;
        }
    }
    CustomSlider damageRangeSlider
    {
        get
        {
            if (m_DamageRangeSlider == null)
            {
                // Ranges from 0.5 to 4 in collider-local radius. The preview drawn here uses
                // radius times Size, and setting damRange redraws it in map editing.
                m_DamageRangeSlider = CommonTools.CreateSlider("伤害范围", new Vector3(0, -100, 0), 0.5f, 4, damCollider.radius, customUiController.GetRectTransform());
                m_DamageRangeSlider.displayStyle = SliderDisplayStyle.Decimal;
				UnityExtendAPI.DrawCircle(damRangeLineRenderer,Vector3.zero,GetRealDamRange(),Color.red,0.05f,180);
                m_DamageRangeSlider.onValueChanged.AddListener((v) =>
                {
                    damRange=TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_DamageRangeSlider;
        }
    }
    CustomSlider watchRangeSlider
    {
        get
        {
            if (mWatchRangeSlider == null)
            {
                // Has the same range and conversion as the damage slider but sets watchRange.
                mWatchRangeSlider = CommonTools.CreateSlider("警戒半径", new Vector3(0, -150, 0), 0.5f, 4, watchCollider.radius, customUiController.GetRectTransform());
                mWatchRangeSlider.displayStyle = SliderDisplayStyle.Decimal;
				UnityExtendAPI.DrawCircle(watchLineRenderer,Vector3.zero,GetRealWatchRange(),Color.yellow,0.05f,180);
                mWatchRangeSlider.onValueChanged.AddListener((v) =>
                {
                    watchRange=TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return mWatchRangeSlider;
        }
    }
    /// <summary>
    /// Setting it creates the respawn toggle on first use and shows the toggle only while the robot
    /// is selected.
    /// </summary>
    public override bool isSelected
    {
        get
        {

            return base.isSelected;
        }
        set
        {
            base.isSelected = value;
            canRespawnToggle.gameObject.SetActive(m_IsSelected);
        }
    }
}
