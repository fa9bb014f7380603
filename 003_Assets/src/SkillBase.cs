/*
 * A base component for abilities that are ready when `isCoolDown` is true. Each `Update` it checks
 * the skill input, or a one-frame flag set by another device, and if the owning `PlayerAction` is
 * alive and focused it calls `StartSkill`. `StartSkill` arms the cooldown and duration timers
 * together, and later frames count both down, calling the virtual hooks until the skill is ready
 * again or `StopSkill` ends it. Passive skills start once in `Start`, and `Update` skips them
 * entirely, so their timers never tick. One-shot skills listen for the second skill input and
 * remove themselves when their duration ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillBase : MonoBehaviour
{
    /// <summary>
    /// 技能类型
    /// </summary>
    protected SkillType m_SkillType;

    /// <summary>
    /// 技能类型
    /// </summary>
    public SkillType skillType
    {
        get
        {
            return m_SkillType;
        }
    }

    /// <summary>
    /// 技能音效
    /// </summary>
    protected SE SESkill;

    /// <summary>
    /// 技能名称
    /// </summary>
    public string skillName;

    /// <summary>
    /// 技能冷却时间
    /// </summary>
    public float coolDown;

    /// <summary>
    /// 是否在冷却中
    /// </summary>
    public bool isCoolDown = true;

    /// <summary>
    /// 是否是持续性技能
    /// </summary>
    public bool isLasted { get; private set; }

    /// <summary>
    /// 是否通过其他器件触发
    /// </summary>
    private bool m_OtherTrigger;

    /// <summary>
    /// 持续时间
    /// </summary>
    public float duration;

    /// <summary>
    /// 选中的玩家
    /// </summary>
    protected PlayerAction m_TargetPlayer;
    /// <summary>
    /// 选中的玩家
    /// </summary>
    protected PlayerAction targetPlayer
    {
        get
        {
            if (m_TargetPlayer == null)
            {
                // Looks up the `PlayerAction` on the same GameObject on first use. If there is
                // none, the lookup runs again on every read.
                m_TargetPlayer = GetComponent<PlayerAction>();
            }
            return m_TargetPlayer;
        }
    }

    /// <summary>
    /// 一次性技能
    /// </summary>
    public bool isDisposible { get; set; }

    #region 冷却时间相关

    /// <summary>
    /// 冷却时间计时
    /// </summary>
    public float coolDownTimer;

    /// <summary>
    /// 持续时间计时
    /// </summary>
    public float durationTimer;

    /// <summary>
    /// 开始技能时回调
    /// </summary>
    public System.Action onStartCallback;

    /// <summary>
    /// 技能完成时回调
    /// </summary>
    public System.Action onCoolDownCallback;

    /// <summary>
    /// 设置通过其他器件触发技能
    /// </summary>
    public void SetOtherTrigger()
    {
        m_OtherTrigger = true;
        // The flag is cleared after the frame has rendered, so only an `Update` that runs later in
        // this same frame sees it.
        StartCoroutine(ResetOtherTrigger());
    }

    /// <summary>
    /// 重置其他器件触发标识
    /// </summary>
    IEnumerator ResetOtherTrigger()
    {
        yield return new WaitForEndOfFrame();
        m_OtherTrigger = false;
    }

    protected virtual void Start()
    {
        if (skillType == SkillType.Passive)
        {
            StartSkill();
        }
    }

    protected virtual void Update()
    {
        // Without a player, no input is read and neither timer advances.
        if (!targetPlayer)
        {
            return;
        }
        //被动类技能不执行
        if (skillType == SkillType.Passive)
        {
            return;
        }

        //执行按键入力指令
        if (isCoolDown &&
            !targetPlayer.isDead &&
            targetPlayer.isFocus)
        {
            //仅仅本地玩家按键入力
            if (targetPlayer.isLocalPlayer == false &&
                GameConfig.gameMode == GameMode.MultiPlaying)
            {
                return;
            }
            // One-shot skills answer the second skill input, and all others answer the main skill
            // input.
            if(isDisposible)
            {
                if (PlayerActionInputManager.instance.IsInputSecondSkillOrder() ||
                m_OtherTrigger)
                {
                    StartSkill();
                }
            }
            else
            {
                if (PlayerActionInputManager.instance.IsInputSkillOrder() ||
                m_OtherTrigger)
                {
                    StartSkill();
                }
            }
        }

        if (!isCoolDown)
        {
            OnCoolDownRunning();
            // For example, with `coolDown` at 2 and 60 frames per second, about 120 frames pass
            // before readiness.
            coolDownTimer -= Time.deltaTime;

            if (coolDownTimer <= 0)
            {
                coolDownTimer = 0;
                OnCoolDown();

                // This is set after `OnCoolDown`, so the hook and its callback still see the skill
                // as not ready.
                isCoolDown = true;
            }
        }

        //持续时间
        if (isLasted)
        {
            OnRunning();
            durationTimer -= Time.deltaTime;

            if (durationTimer <= 0)
            {
                // `Destroy` on a one-shot skill is deferred to the end of the frame, so the next
                // line still runs.
                StopSkill();

                isLasted = false;
            }
        }
    }

    public void StartSkill()
    {
        // Both timers start at the same moment. With a cooldown of 5 and a duration of 3, the
        // skill is ready 2 seconds after its effect ends.
        isCoolDown = false;
        isLasted = true;

        coolDownTimer = coolDown;
        durationTimer = duration;

        OnStart();
    }

    public void StopSkill()
    {
        durationTimer = 0;

        OnComplete();

        if (isDisposible)
        {
            // This removes only this component, and its `OnDestroy` then runs `OnRemove`.
            Destroy(this);
        }
    }

    protected virtual void OnStart()
    {
        print(targetPlayer.playerName + "使用了" + skillName + "技能");
        AudioManager.instance.Play2DSE(SESkill);
        if (onStartCallback != null)
        {
            onStartCallback();
            // Cleared after the call, so each assigned callback fires once and must be set again
            // before the next activation.
            onStartCallback = null;
        }
    }

    protected virtual void OnRunning()
    {

    }

    protected virtual void OnComplete()
    {

    }

    protected virtual void OnCoolDownRunning()
    {

    }

    protected virtual void OnCoolDown()
    {
        if (onCoolDownCallback != null)
        {
            onCoolDownCallback();
            // Same one-time rule as the start callback: it fires once, then must be assigned
            // again.
            onCoolDownCallback = null;
        }
    }


    /// <summary>
    /// 技能脚本移除时回调。
    /// 不管“Destroy()”或者“DestroyImmediate()”执行
    /// 都会被立刻调用！
    /// </summary>
    protected virtual void OnRemove()
    {

    }

    private void OnDestroy()
    {
        // Forwards the engine's destroy message to the overridable `OnRemove` hook.
        OnRemove();
    }
    #endregion
}
