/*
 * Base class for reward items. Every reward is one-shot, so it removes itself when stopped, and
 * each stops on the MapStop message. Active rewards show the ShowRewardEffect animation from Start
 * until they are triggered.
 */
using UnityEngine;

/// <summary>
/// 开场奖励道具
/// </summary>
public class RewardBase : SkillBase
{
    public RewardBase()
    {
        
    }

    protected override void Start()
    {
        // Makes SkillBase trigger this reward on the second skill input instead of the main one,
        // and destroy it when it stops.
        isDisposible = true;
        base.Start();
        //add a listener
        Messenger.AddListener("MapStop", StopSkill);

        if (m_SkillType == SkillType.Active)
        {
            targetPlayer.animator.SetBool("ShowRewardEffect", true);
        }
        else
        {
            targetPlayer.animator.SetBool("ShowRewardEffect", false);
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        if (m_SkillType == SkillType.Active)
        {
            targetPlayer.animator.SetBool("ShowRewardEffect", false);
        }
    }

    protected override void OnRemove()
    {
        // SkillBase calls this from OnDestroy, so the MapStop listener is removed once the reward
        // is gone.
        base.OnRemove();
        //remove the listener
        Messenger.RemoveListener("MapStop", StopSkill);
    }
}
