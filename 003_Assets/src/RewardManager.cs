/*
 * Runs a full-screen dialog that offers the local player a choice of rewards and grants the chosen
 * one. Show fills each RewardItem with a weighted random RewardType and locks player control.
 * Update counts down autoPickTime and, at zero, picks a random item once. Confirm adds the chosen
 * reward as a component on the player and shows a hint, and Hide restores control. Team rewards
 * also call AddReward to grant a reward directly.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;

public class RewardManager : FullScreenDialogBase
{
    #region Public Properties
    public static RewardManager instance { get; set; }
    /// <summary>
    /// Seconds before an automatic pick.
    /// </summary>
    public float autoPickTime = 15;
    #endregion

    #region Public fileds
    public IndexToggleGroup toggleGroup;
    public Text timerLabel;

    #endregion

    #region Private fileds
    private List<RewardItem> m_RewardItems = new List<RewardItem>();

    private Transform m_RewardContent;//道具父对象

    private float m_Timer;//计时
    /// <summary>
    /// Keeps the automatic pick to once per Show. ResetTimer clears it.
    /// </summary>
    private bool m_IsSelected;//玩家已经选择过了
    #endregion

    private void Awake()
    {
        instance = this;
        m_RewardContent = toggleGroup.transform;
        // Confirm reads this list at the toggle group's selected index, so the list follows the
        // group's child order.
        for (int i = 0; i < m_RewardContent.childCount; ++i)
        {
            RewardItem rewardItem = m_RewardContent.GetChild(i).GetComponent<RewardItem>();
            m_RewardItems.Add(rewardItem);
        }
    }

    protected override void Update()
    {
        if (isShow)
        {
            if (m_Timer > 0)
            {
                m_Timer -= Time.deltaTime;
                // The custom format prints whole seconds in brackets; for example, 4.6 becomes
                // (5s).
                if (timerLabel != null)
                    timerLabel.text = m_Timer.ToString("(0s)");
            }
            else
            {
                m_Timer = 0;
                if (!m_IsSelected)
                {
                    AutoSelect();
                    m_IsSelected = true;
                }
            }
        }
    }

    public override void Show()
    {
        //加载奖励物品
        if (PlayerAction.self == null)
        {//没人在线
            // With no local player, the dialog is not shown at all.
            return;
        }
        base.Show();

        // Items take the rewards in their random order, so the list must hold at least as many
        // entries as there are items.
        List<RewardType> randomRewards = GetRandomRewards();
        for (int i = 0; i < m_RewardItems.Count; ++i)
        {
            m_RewardItems[i].rewardType = randomRewards[i];
        }
        toggleGroup.selectedIndex = 0;
        ResetTimer();
        PlayerAction.self.canControl = false;
    }

    public override void Hide()
    {
        base.Hide();
        if (PlayerAction.self == null)
        {//没人在线
            return;
        }
        PlayerAction.self.canControl = true;
    }

    public override void Confirm()
    {
        //本机，增加获得道具
        if (PlayerAction.self != null)
        {
            RewardType rewardType = m_RewardItems[toggleGroup.selectedIndex].rewardType;

            AddReward(PlayerAction.self, rewardType);

            // In multiplayer, the hint goes through GameManager with the player's netId. Otherwise
            // it is shown locally over the player.
            if (GameConfig.gameMode == GameMode.MultiPlaying)
            {
                GameManager.instance.ShowRewardHint(PlayerAction.self.netId, rewardType);
            }
            else
            {
                HUDManager.instance.ShowTextOnTarget(PlayerAction.self.transform, GetRewardHint(PlayerAction.self.name, rewardType));
            }
        }
        base.Confirm();
    }

    public string GetRewardHint(string playerName, RewardType rewardType)
    {
        return playerName + L10NManager.instance["ui_hint_choose"] + ":" + L10NManager.instance["reward_name_" + rewardType.ToString()] ;
    }

    //计时器触发，自动选择
    private void AutoSelect()
    {
        // Random.Range with integers excludes the upper bound, so this picks index 0, 1 or 2.
        toggleGroup.selectedIndex = UnityEngine.Random.Range(0, 0x3);
        Confirm();
    }

    public void ResetTimer()
    {
        m_Timer = autoPickTime;
        m_IsSelected = false;
    }

    /// <summary>
    /// 添加道具效果
    /// </summary>
    /// <param name="rewardType">道具类型</param>
    public SkillBase AddReward(PlayerAction player, RewardType rewardType)
    {
        // Reward classes are found by name; for example, RewardType.Accel resolves to
        // Reward_Accel. Every granted enum member therefore needs a class named Reward_ followed
        // by its name.
        string rewardName = "Reward_" + rewardType;
        Type type = Type.GetType(rewardName);
        RewardBase rewardBase = player.gameObject.GetComponent(type) as RewardBase;

        // A reward of the same type is stopped first. Being one-shot, it destroys itself and
        // undoes its effect in OnComplete, so the effect restarts instead of stacking.
        if (rewardBase != null)
        {
            rewardBase.StopSkill();
        }

        rewardBase = player.gameObject.AddComponent(type) as RewardBase;
        // Set right after AddComponent, before the new component's Start runs.
        rewardBase.isDisposible = true;
        return rewardBase;
    }

    /// <summary>
    /// 随机获取所有奖励类型
    /// 获取随机数
    /// </summary>
    /// <returns>返回奖励类型列表</returns>
    private List<RewardType> GetRandomRewards(int count = 3)
    {
        List<RewardType> m_ReturnList = new List<RewardType>();
        // A count of zero or less returns an empty list. A count larger than the number of enum
        // members throws.
        if (count <= 0)
        {
            return m_ReturnList;
        }
        Array allValues = Enum.GetValues(typeof(RewardType));
        if (count > allValues.Length)
            throw new IndexOutOfRangeException();

        //先过滤掉没有权重的
        List<RewardType> m_TempList = new List<RewardType>();
        for (int i = 0; i < allValues.Length; ++i)
        {
            RewardType t = (RewardType)allValues.GetValue(i);
            // Only enum members marked with RandomWeight take part.
            RandomWeightAttribute at = t.GetAttribute<RandomWeightAttribute>();
            if (at != null)
            {
                m_TempList.Add(t);
            }
        }
        //随机概率
        List<KeyValuePair<RewardType, int>> randomList = new List<KeyValuePair<RewardType, int>>();//随机数 - 枚举
        List<int> weightList = new List<int>();//存储权重
        int weightSum = 0;
        //计算总权重
        for (int i = 0; i < m_TempList.Count; ++i)
        {
            RandomWeightAttribute at = m_TempList[i].GetAttribute<RandomWeightAttribute>();
            // One is added, so a weight of 0 still gets a chance.
            int weight = at.weight + 1;
            weightSum += weight;
            weightList.Add(weight);
        }
        //摇点
        for(int i =0;i<m_TempList.Count;++i)
        {
            //得到摇点点数
            int point = weightList[i] + UnityEngine.Random.Range(0, weightSum);
            // Each point is the entry's weight plus a roll from 0 to weightSum-1. Weights 0 and 2
            // become 1 and 3 with a sum of 4, so the first scores 1 to 4 and the second 3 to 6,
            // and the heavier entry usually sorts first.
            randomList.Add(new KeyValuePair<RewardType,int>(m_TempList[i], point));
        }
        //排序
        randomList.Sort(new Comparison<KeyValuePair<RewardType, int>>(
            (v1,v2)=>{
                // Sorts in descending order, highest points first.
                return v2.Value.CompareTo(v1.Value);
            }
            ));

        //随机选出
        MapPackInfo mapPackInfo = MapPackInfo.CurrentMapPackInfo;
        for (int i = 0; i < randomList.Count && m_ReturnList.Count < count; i++)
        {
            // Casual-only rewards are skipped on an Elite map pack. The loop ends once count
            // entries are taken or the list runs out, so fewer than count can come back.
            if (mapPackInfo != null && randomList[i].Key.GetAttribute<CasualModeOnlyAttribute>() != null && mapPackInfo.packType == MapPackType.Elite)
                continue;
            m_ReturnList.Add(randomList[i].Key);
        }
        return m_ReturnList;
    }
}
