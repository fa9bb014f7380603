/*
 * Wraps Steamworks stats and friends calls. Achievements and int stats are set through
 * SteamUserStats, and each write is stored right away with StoreStats. A persona-change callback
 * raises OnNameChanged with the current persona name whenever a name change is reported. The enum
 * overloads pass the enum member's name as the Steam API name.
 */
using System;
using System.Security.Cryptography;
using Steamworks;
using UnityEngine;


/// <summary>
/// 负责与 Steam 服务器通信
/// </summary>
public class SteamConnector : MonoBehaviour {
    public enum InitUserResult {
        Succeed,
        SteamNotWork,
        ServerError
    }


    public string currentGameLanguage {
        get;
        private set;
    }

    //事件
    public static event Action<string> OnNameChanged;


    Callback<PersonaStateChange_t> m_PersonaStateChange;

    void Awake() {
        // Kept in a field so the callback object stays alive, and registered, for this component's
        // lifetime.
        m_PersonaStateChange = Callback<PersonaStateChange_t>.Create(OnStateChanged);
    }

    // Use this for initialization
    void Start() {
        GlobalObjectsController.OnApplicationFirstRunEvent += GlobalObjectsController_OnApplicationFirstRunEvent;
    }

    void GlobalObjectsController_OnApplicationFirstRunEvent() {
    }


    /// <summary>
    /// 当用户状态进行改变时被调用，这个是唯一能够做到用户名改变同时进行反映的东西...
    /// </summary>
    /// <param name="response"></param>
    void OnStateChanged(PersonaStateChange_t response) {
        EPersonaChange flags = (EPersonaChange)response.m_nChangeFlags;
        // Changes whose flags do not include the name change are ignored.
        if ((flags & EPersonaChange.k_EPersonaChangeName) == 0) {
            return;
        }
        string newName = SteamFriends.GetPersonaName();
        print(response.m_ulSteamID + "->NameChanged->" + newName);
        if (OnNameChanged != null) {
            OnNameChanged(newName);
        }
    }

    /// <summary>
    /// 获取Steam用户ID
    /// 保证在 SteamManager.Awake 被调用后正常的运行，因为需要那边提供账户参数
    /// </summary>
    public static string GetSteamID() {
        return SteamUser.GetSteamID().ToString();
    }

    /// <summary>
    /// 不安全的东西，当命名之类的发生改变的时候禁用了链接
    /// </summary>
    /// <param name="callback"></param>
    public static void InitUserInfoFromSteam(Action<InitUserResult> callback) {
        return;
    }

    #region 统计和成就

    public static void UnlockAchievement(string achievementName) {
        SteamUserStats.SetAchievement(achievementName);
        SubmitChanges();
    }

    public static void UnlockAchievement(Achievement achievement) {
        SteamConnector.UnlockAchievement(achievement.ToString());
    }

    public static void AddIntStat(string statName, int addValue) {
        // Adds by reading the current value and writing the sum. The write also stores the stats
        // at once.
        SetIntStat(statName, GetIntStat(statName) + addValue);
    }

    public static void AddIntStat(Stat stat, int addValue) {
        SteamConnector.AddIntStat(stat.ToString(), addValue);
        return;
    }

    public static void SetIntStat(string statName, int value) {
        SteamUserStats.SetStat(statName, value);
        SubmitChanges();
    }

    public static void SetIntStat(Stat stat, int value) {
        SteamConnector.SetIntStat(stat.ToString(), value);
        return;
    }

    public static int GetIntStat(string statName) {
        int value = 0;
        SteamUserStats.GetStat(statName, out value);
        return value;
    }

    public static int GetIntStat(Stat stat) {
        return SteamConnector.GetIntStat(stat.ToString());
    }

    public static void ResetAllAchievements() {
        // The true argument resets achievements as well as stats.
        SteamUserStats.ResetAllStats(true);
        SubmitChanges();

    }

    public static bool SubmitChanges() {
        // Returns the result of StoreStats. The setters above call it after every change and
        // ignore what it returns.
        return SteamUserStats.StoreStats();
    }

    #endregion
}
