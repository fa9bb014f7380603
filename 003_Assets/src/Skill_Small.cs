/*
 * Size-toggle skill: each use flips between small and normal, sets the IsSmall and State animator
 * values, and fires the Small or Large trigger.
 */
using UnityEngine;
public class Skill_Small : SkillBase
{
    // skill small 
    private bool m_IsSmall;
    private const float DEBUFF_RATE = 1.3f;
    private void Awake()
    {
        coolDown = 10f;
        SESkill = SE.transform;
    }
    protected override void OnStart()
    {
        base.OnStart();

        m_IsSmall = !m_IsSmall;
        targetPlayer.animator.SetBool("IsSmall", m_IsSmall);

        if (m_IsSmall)
        {
            // The small form runs faster, so an initRunSpeed of 5 becomes 6.5; the else branch
            // restores initRunSpeed exactly.
            targetPlayer.commonRunSpeed = targetPlayer.initRunSpeed * DEBUFF_RATE;
            targetPlayer.animator.SetFloat("State", 1f);

            targetPlayer.animator.SetTrigger("Small");
        }
        else
        {
            targetPlayer.commonRunSpeed = targetPlayer.initRunSpeed;
            targetPlayer.animator.SetFloat("State", 0);

            targetPlayer.animator.SetTrigger("Large");

        }
    }
}
