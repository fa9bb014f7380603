/*
 * Keeps one SkillBase component on the character. Setting currentSkillType looks up a class named
 * "Skill_" plus the enum name, removes the current skill component, adds the new one and raises
 * the static OnPlayerSkillChanged event. If no class is found, the character is left with no
 * skill.
 */
using UnityEngine;

using System;

/// <summary>
/// 附加在角色身上进行技能的更换
/// </summary>
public class SkillManager : MonoBehaviour
{
    [SetProperty("currentSkillType")]
    [SerializeField]
    private SkillEnum m_CurrentSkillType;

    private SkillBase m_CurrentSkill;

    public static event Action<SkillEnum> OnPlayerSkillChanged;

    /// <summary>
    /// 当前技能
    /// </summary>
    public SkillEnum currentSkillType
    {
        get
        {
            return m_CurrentSkillType;
        }
        set
        {
            m_CurrentSkillType = value;

            // Type.GetType with a bare name searches the calling assembly and the core library; a
            // value named Small would resolve to Skill_Small.
            Type newType = Type.GetType("Skill_" + m_CurrentSkillType);

            // 从角色身上移除原来的技能
            RemoveLeagcySkill();

            if (newType != null) // 添加技能
            {
                m_CurrentSkill = AddSkill(newType);
            }
            else // 无技能
            {
                m_CurrentSkill = null;
            }

            if (OnPlayerSkillChanged != null)
            {
                OnPlayerSkillChanged(m_CurrentSkillType);
            }
        }
    }

    public SkillBase currentSkill
    {
        get
        {
            return m_CurrentSkill;
        }
    }

    public SkillBase AddSkill(Type type)
    {
        return gameObject.AddComponent(type) as SkillBase;
    }

    public SkillBase AddSkill<T>() where T : SkillBase
    {
        return (SkillBase)gameObject.AddComponent<T>();
    }

    public void RemoveSkill<T>() where T : SkillBase
    {
        Destroy(gameObject.GetComponent<T>());
    }

    private void RemoveLeagcySkill()
    {
        // 只适用单个技能,貌似还算好用
        SkillBase skill = GetComponent<SkillBase>();

        if (skill)
        {
            // In the editor the old component is removed at once, while Destroy only takes effect
            // at the end of the frame.
            if (Application.isEditor)
                DestroyImmediate(skill);
            else
                Destroy(skill);
        }
    }

    public T GetSkill<T>() where T : SkillBase
    {
        T t = GetComponent<T>();
        return t;
    }
}
