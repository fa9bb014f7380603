/*
 * Shield skill with duration 1 and coolDown 10. The player becomes Immortal with the Shield
 * animation, StopSkill is called if the player is dead, and Normal state returns only after
 * IMMORTAL_DURATION once it completes.
 */
using UnityEngine;
public class Skill_Shield_II : SkillBase
{
    // skill shield 
    private const float IMMORTAL_DURATION = 0.25f;

    private void Awake()
    {
        coolDown = 10f;
        duration = 1f;

    }

    protected override void OnStart()
    {
        base.OnStart();

        targetPlayer.playerState = PlayerState.Immortal;
        targetPlayer.animator.SetBool("Shield", true);

    }

    protected override void Update()
    {
        if (targetPlayer.isDead)
        {
            StopSkill();
        }

        base.Update();
    }

    protected override void OnComplete()
    {
        base.OnComplete();

        targetPlayer.animator.SetBool("Shield", false);

        // Started on the player, so the delayed reset still runs if this skill component is
        // removed first.
        targetPlayer.StartCoroutine(TelvaTix.DelayDoAction_Coroutine(IMMORTAL_DURATION, () =>
        {
            targetPlayer.playerState = PlayerState.Normal;
        }));
    }
}
