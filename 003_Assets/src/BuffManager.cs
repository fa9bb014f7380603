/*
 * Keeps at most one buff per exact type for a player and ages them each frame. AddBuff removes any
 * existing buff of that type, then runs Awake and OnAdd on the new one; the caller applies it with
 * OnDoEffect. Update decrements the timers, calls OnLast and removes expired buffs through
 * OnRemove.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 挂在玩家根节点上，管理玩家身上的所有Buff。同一类型的Buff只保留最新添加的一个
/// </summary>
public class BuffManager : MonoBehaviour
{
    private List<BuffBase> m_Buffs = new List<BuffBase>();
    private PlayerAction m_PlayerAction;

    void Awake()
    {
        m_PlayerAction = GetComponent<PlayerAction>();
    }

    public BuffBase AddBuff<T>() where T : BuffBase, new()
    {
        // Exact type match: a Buff_Slow does not replace a Buff_SpeedUp, though it derives from
        // it.
        BuffBase oldBuff = m_Buffs.Find(b => b.GetType() == typeof(T));
        if (oldBuff != null)
        {
            RemoveBuff(oldBuff);
        }

        T buff = new T();
        buff.playerAction = m_PlayerAction;
        buff.Awake();
        buff.OnAdd();
        m_Buffs.Add(buff);
        return buff;
    }

    public bool HasForceJumpBuff()
    {
        return m_Buffs.Exists(b => b is Buff_ForceJump);
    }

    public bool HasInvincibleBuff()
    {
        return m_Buffs.Exists(b => b.buffEffect == BuffEffect.WithInvincible);
    }

    public void RemoveAllBuff()
    {
        while (m_Buffs.Count > 0)
        {
            RemoveBuff(m_Buffs[0]);
        }
    }

    void RemoveBuff(BuffBase buff)
    {
        m_Buffs.Remove(buff);
        buff.OnRemove();
    }

    void Update()
    {
        // Runs backwards, so removing index i doesn't skip the next buff.
        for (int i = m_Buffs.Count - 1; i >= 0; i--)
        {
            BuffBase buff = m_Buffs[i];
            buff.lastTimer -= Time.deltaTime;
            buff.OnLast();
            if (buff.lastTimer <= 0)
            {
                RemoveBuff(buff);
            }
        }
    }
}
