/*
 * Passive reward that multiplies the player's run speed rate by 1.2 when it starts. SkillBase
 * never ticks passive timers, so the boost stays until StopSkill runs, for example on MapStop or
 * when the same reward is granted again.
 */
using UnityEngine;

/// <summary>
/// 疾速驾驶：增加20%整体加速度
/// </summary>
public class Reward_DriveFast : RewardBase {

    const float ACCEL_RATE = 1.2f;
    public Reward_DriveFast()
    {
        m_SkillType = SkillType.Passive;
    }

    protected override void OnStart()
    {
        base.OnStart();
        targetPlayer.totalRunSpeedRate *= ACCEL_RATE;
    }

    protected override void OnComplete()
    {
        base.OnComplete();
        targetPlayer.totalRunSpeedRate /= ACCEL_RATE;
    }
}
