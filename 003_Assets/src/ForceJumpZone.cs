/*
 * Launches players. When a player's head enters the runtime effect child collider, a
 * Buff_ForceJump is added that pushes the player toward the zone's current facing for
 * forceDistance over buffLastTime. In multiplayer play, only a running server reacts to entry; it
 * sends the player's net id as sync action 0, and OnSyncActionCallBack starts the same effect from
 * that id. While running with canAutoRotate set, FixedUpdate turns the zone clockwise every
 * autoChangeInterval seconds, after a warning phase in which the animation speeds up. Run records
 * the facing and Stop restores it. Distance, duration and size save to JSON and have lazily
 * created editor sliders.
 */
using LitJson;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class ForceJumpZone : ComponentBase
{
    private NetComponent m_NetComponent;

    private BoxCollider2D mRuntimeEffectCollider;

    public bool canAutoRotate = false;
    /// <summary>
    /// Length of the warning phase, in seconds, before each automatic turn.
    /// </summary>
    private float warningTime = 0.5f;
    public float autoChangeInterval = 4;
    public float forceDistance = 6.4f;
    public float buffLastTime = 2f;

    private Direction originDirection;

    private bool startRun;

    private float timer;

    private bool warningFlag;

    protected override void Awake()
    {
        base.Awake();
        // Awake, and ConfigWithJsonData later, both set the interval to 4, so any value assigned
        // to this public field beforehand is overwritten.
        autoChangeInterval = 4;
        m_NetComponent = GetComponent<NetComponent>();
    }

    /// <summary>
    /// Accepts only colliders named Head. During multiplayer play it returns false unless a server
    /// is active, so a pure client gets the effect only through the sync callback.
    /// </summary>
    bool CheckEffectCondition(Collider2D other)
    {
        if (other.name == "Head")
        {
            if (GameConfig.gameMode == GameMode.MultiPlaying)
            {
                return NetworkServer.active;
            }
            return true;
        }
        return false;
    }

    BoxCollider2D runtimeEffectCollider
    {
        get
        {
            // The child lookup and the event subscription happen once, because the collider is
            // cached after the first access from Run or Stop.
            if (mRuntimeEffectCollider == null)
            {
                mRuntimeEffectCollider = transform.Find("RuntimeEffectCollider").GetComponent<BoxCollider2D>();
                mRuntimeEffectCollider.gameObject.GetComponent<CollisionChecker2D>().TriggerEnter2D += OnEnterEffect;
            }
            return mRuntimeEffectCollider;
        }
    }

    public override void Run()
    {
        base.Run();
        runtimeEffectCollider.enabled = true;
        // Saving the facing here lets Stop undo any turns made by auto rotation during the run.
        originDirection = facingDirection;
        timer = 0;
        startRun = true;
        animator.SetFloat("WarningSpeed", 1);
    }

    public override void Stop()
    {
        base.Stop();
        runtimeEffectCollider.enabled = false;
        facingDirection = originDirection;
        animator.SetInteger("Forward", m_TempIndex);
        timer = 0;
        startRun = false;
        animator.SetFloat("WarningSpeed", 1);
    }

    public override JsonData WriteToJsonData()
    {
        JsonData json = base.WriteToJsonData();
        json["ForceDistance"] = (double)forceDistance;
        json["BuffLastTime"] = (double)buffLastTime;
        json["Size"] = (double)Size;
        return json;
    }

    public override void ConfigWithJsonData(JsonData jsonData)
    {
        base.ConfigWithJsonData(jsonData);
        // Both values must be stored as doubles, because these casts throw for other JSON types.
        forceDistance = (float)(double)jsonData["ForceDistance"];
        buffLastTime = (float)(double)jsonData["BuffLastTime"];
        autoChangeInterval = 4;
        // If reading Size throws, for example when the key is absent, the exception is swallowed
        // and the current scale is kept.
        try
        {
            Size = (float)(double)jsonData["Size"];
        }
        catch
        {

        }
    }

    void OnEnterEffect(Collider2D other)
    {
        if (CheckEffectCondition(other))
        {
            // Looks up the player on the collider's root; dead players and players whose main
            // collider is disabled are ignored.
            PlayerAction player = other.transform.root.GetComponent<PlayerAction>();
            if (player == null || player.isDead || !player.mainCollider.enabled)
            {
                return;
            }
            // The net id travels as a decimal string, and the callback parses it back into a
            // NetworkInstanceId.
            m_NetComponent.DoActionSync(0, player.netId.Value.ToString());
            // The coroutine is started by name so that StopCoroutine by name can cancel it; a new
            // entry replaces any effect still waiting.
            StopCoroutine("DoEffect");
            StartCoroutine("DoEffect", player);
        }
    }

    public override void OnSyncActionCallBack(int actionType, string parameters)
    {
        base.OnSyncActionCallBack(actionType, parameters);
        if (actionType == 0)
        {
            StopCoroutine("DoEffect");
            uint netNumber;
            // On a failed parse TryParse leaves netNumber at 0, and the effect starts only if the
            // lookup still finds a player.
            uint.TryParse(parameters, out netNumber);
            NetworkInstanceId netId = new NetworkInstanceId(netNumber);
            PlayerAction player = GameManager.instance.GetPlayerActionByNetId(netId);
            if (player != null)
            {
                StartCoroutine("DoEffect", player);
            }
        }
    }

    IEnumerator DoEffect(PlayerAction player)
    {
        // The buff is applied after the next fixed physics step, not during the trigger callback.
        yield return new WaitForFixedUpdate();
        if (isVisible)
        {
            // The spring sound plays only while the zone is visible.
            AudioManager.instance.Play2DSE(SE.spring);
        }
        Buff_ForceJump buff = (Buff_ForceJump)player.buffManager.AddBuff<Buff_ForceJump>();
        buff.m_ForceDistance = forceDistance;
        // Both duration fields start at buffLastTime, which is 2 seconds by default.
        buff.lastTime = buff.lastTimer = buffLastTime;
        // The direction is read when the buff is applied, so a turn during the wait above uses the
        // new facing.
        buff.m_ForceDirection = GetForwardVector();
        buff.OnDoEffect();
        animator.SetTrigger("Trigger");
    }

    public override bool isSelected
    {
        set
        {
            base.isSelected = value;
            // Reading each slider property creates that slider on first use.
            forceDistanceSlider.gameObject.SetActive(value);
            buffLastTimeSlider.gameObject.SetActive(value);
            sizeSlider.gameObject.SetActive(value);
        }
    }

    public override void ChangeFacingDirection(bool isClockwise)
    {
        base.ChangeFacingDirection(isClockwise);
    }

    /// <summary>
    /// Auto rotation needs both the canAutoRotate flag and a started run or switch-on.
    /// </summary>
    bool CheckCanUpdate()
    {
        if (!canAutoRotate)
        {
            return false;
        }
        if (!startRun)
        {
            return false;
        }
        return true;
    }

    private void FixedUpdate()
    {
        if (CheckCanUpdate())
        {
            // With interval 4 and warning 0.5: once timer passes 4, the warning speed is set to 8
            // once. At 4.5 or more, the speed goes back to 1, the timer resets and the zone turns
            // clockwise, so a turn comes about every 4.5 seconds.
            timer += Time.fixedDeltaTime;
            if (timer > autoChangeInterval)
            {
                if (timer < autoChangeInterval + warningTime)
                {
                    if (!warningFlag)
                    {
                        warningFlag = true;
                        animator.SetFloat("WarningSpeed", 8);
                    }
                }
                else
                {
                    animator.SetFloat("WarningSpeed", 1);
                    warningFlag = false;
                    timer = 0;
                    DoChangeFacing();
                }
            }
        }
    }

    private void DoChangeFacing()
    {
        ChangeFacingDirection(true);
    }


    private CustomSlider m_AutoChangeSlider;
    private CustomSlider autoChangeSlider
    {
        get
        {
            if (m_AutoChangeSlider == null)
            {
                m_AutoChangeSlider = CommonTools.CreateSlider("自动转向间隔", new Vector3(0, -75f), 0f, 5f, autoChangeInterval, customUiController.GetRectTransform());
                m_AutoChangeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_AutoChangeSlider.onValueChanged.AddListener((v) =>
                {
                    autoChangeInterval = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_AutoChangeSlider;
        }
    }
    private CustomSlider m_ForceDistanceSlider;
    private CustomSlider forceDistanceSlider
    {
        get
        {
            if (m_ForceDistanceSlider == null)
            {
                // Range 1.6 to 6.4, so the default 6.4 sits at the top of the slider.
                m_ForceDistanceSlider = CommonTools.CreateSlider("弹射距离", new Vector3(0, -75f), 1.6f, 6.4f, forceDistance, customUiController.GetRectTransform());
                m_ForceDistanceSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_ForceDistanceSlider.onValueChanged.AddListener((v) =>
                {
                    forceDistance = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_ForceDistanceSlider;
        }
    }
    private CustomSlider m_BuffLastTimeSlider;
    private CustomSlider buffLastTimeSlider
    {
        get
        {
            if (m_BuffLastTimeSlider == null)
            {
                // Duration range is 1 to 3 seconds.
                m_BuffLastTimeSlider = CommonTools.CreateSlider("效果持续时间", Vector3.zero, 1f, 3f, buffLastTime, customUiController.GetRectTransform());
                m_BuffLastTimeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_BuffLastTimeSlider.onValueChanged.AddListener((v) =>
                {
                    buffLastTime = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_BuffLastTimeSlider;
        }
    }

    /// <summary>
    /// Scale is always uniform; the getter reads only the x component.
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

    private CustomSlider m_SizeSlider;
    private CustomSlider sizeSlider
    {
        get
        {
            if (m_SizeSlider == null)
            {
                // Size range is 0.5 to 1.2.
                m_SizeSlider = CommonTools.CreateSlider("体积", new Vector3(0, -50f), 0.5f, 1.2f, Size, customUiController.GetRectTransform());
                m_SizeSlider.displayStyle = SliderDisplayStyle.Decimal;
                m_SizeSlider.onValueChanged.AddListener((v) =>
                {
                    Size = TelvaTix.GetSliderValueOnShow(v);
                });
            }
            return m_SizeSlider;
        }
    }

    public override Direction facingDirection
    {
        set
        {
            base.facingDirection = value;
            // The Forward animator parameter follows every facing change, including automatic
            // turns and Stop's restore.
            animator.SetInteger("Forward", m_TempIndex);
        }
    }

    public override void OnSwitchOn()
    {
        // Switching on also sets startRun, so auto rotation can begin without Run; switching off
        // halts it. Repeated calls return early.
        if (isSwitchOn)
        {
            return;
        }
        base.OnSwitchOn();
        startRun = true;
    }

    public override void OnSwitchOff()
    {
        if (!isSwitchOn)
        {
            return;
        }
        base.OnSwitchOff();
        startRun = false;
    }
}
