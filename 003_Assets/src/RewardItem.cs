/*
 * Builds a reward's description line by briefly attaching the reward's behaviour class, reading
 * from it whether it is a second skill, and then destroying it. Name and description text come
 * from localisation keys built from the reward type name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RewardItem : MonoBehaviour
{
    [SerializeField] private Text m_DescLabel;
    private RewardType m_RewardType;

    public RewardType rewardType
    {
        get { return m_RewardType; }
        set
        {
            m_RewardType = value;

            string type = m_RewardType.ToString();
            // The component class is found by name, for example a type named "Reward_" followed by
            // the enum member's name, so every RewardType needs a matching class.
            var reward = gameObject.AddComponent(Type.GetType("Reward_" + m_RewardType)) as RewardBase;
            // Second-skill rewards get the player's bound key in brackets appended to the name.
            var space = reward.skillType == SkillType.SecondSkill ? "(" + GameSettingsInfo.Current.secondSkillKey + ")" : string.Empty;
            var name = L10NManager.instance["reward_name_" + type] + space;
            var desc = L10NManager.instance["reward_desc_" + type] ;

            m_DescLabel.text = CommonTools.GetHtmlColorString(name, Color.yellow) + ":" + desc;
            // The component exists only to read skillType, so it is removed again; Destroy takes
            // effect at the end of the frame.
            Destroy(reward);
        }
    }
}
