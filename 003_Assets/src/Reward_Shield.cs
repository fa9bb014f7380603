/*
 * Passive reward that makes its player Immortal and plays the Shield animation until the reward is
 * stopped. Its Update ends the skill early if the player dies. On completion the animation stops
 * at once, but the Normal state returns 0.25 seconds later.
 */
using UnityEngine;

/// <summary>
/// 幻影：一定时间内（即是在枪口下，也不受位移技能影响）免疫与陨石，流沙之类的外界伤害
/// </summary>
public class Reward_Shield : RewardBase
{
    const float IMMORTAL_DURATION = 0.25f;

    private Reward_Shield()
    {
        m_SkillType = SkillType.Passive;
    }

    protected override void OnStart()
    {
        base.OnStart();
        targetPlayer.playerState = PlayerState.Immortal;//幻影状态
        targetPlayer.animator.SetBool("Shield", true);
    }

    protected override void Update()
    {
        if (targetPlayer.isDead)//玩家死亡，强制结束
        {
            StopSkill();
        }
        base.Update();
    }

    protected override void OnComplete()
    {
        base.OnComplete();
        targetPlayer.animator.SetBool("Shield", false);
        // The delay runs as a coroutine on the player, because this one-shot component is
        // destroyed when stopped and would take its own coroutine with it.
        targetPlayer.StartCoroutine(TelvaTix.DelayDoAction_Coroutine(IMMORTAL_DURATION, () =>
        {
            targetPlayer.playerState = PlayerState.Normal;
        }));
    }
}
