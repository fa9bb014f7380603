/*
 * Pushes the player by writing force and direction onto PlayerAction when applied, and zeroes both
 * on removal. AddBuff removes the old buff first, so it cannot zero the new buff's values.
 */
using UnityEngine;

/// <summary>
/// 强制移动：持续期间沿 m_ForceDirection 以 m_ForcePower 推动玩家，移除时停止
/// </summary>
public class Buff_ForceMove : BuffBase
{
    public float m_ForcePower = 0;
    public Vector2 m_ForceDirection = Vector2.zero;

    public Buff_ForceMove()
    {
        m_BuffName = "强制移动";
    }

    public override void OnDoEffect()
    {
        base.OnDoEffect();
        playerAction.forcePower = m_ForcePower;
        playerAction.forcePowerDirection = m_ForceDirection;
    }

    public override void OnRemove()
    {
        playerAction.forcePower = 0;
        playerAction.forcePowerDirection = Vector2.zero;
        base.OnRemove();
    }
}
