/*
 * A lazily created singleton holding the local player's id, name, title, portrait path and level,
 * with getters that substitute defaults for empty values. isOnLineType decides where data comes
 * from: the logged-in server user, or the "PlayerInfo" table of a local SQLite database.
 * LoadPlayerInfo reads first and inserts a row only when the read reports nothing. SavePlayerInfo
 * refreshes isOnLineType from login state, then either passes the data to UserInfoManager or
 * updates the local row with id 0; the callback runs in both cases.
 */
using UnityEngine;
using Mono.Data.Sqlite;
using CAcidServerCommon.Model;
using CAcidServerCommon.DB;

/// <summary>
/// 玩家信息
/// </summary>
public class PlayerInfo
{
    /// <summary>
    /// These are static fields rather than constants, so they can be changed at run time.
    /// </summary>
    public static string DEFAULT_PLAYERNAME = "玩家A";
    public static string DEFAULT_DESIGNATION = "无称号";
    public static string DEFAULT_HEADPORTRAIT = "PlayerInfo/HeadPortraits/DefaultPortrait";

    private static PlayerInfo m_Instance;

    private int m_Id = 0;
    private string m_PlayerName;
    private int m_Level = 1;
    private string m_PlayerHeadPortrait;
    private string m_Designation;
    public bool isOnLineType = false;

    public static PlayerInfo instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new PlayerInfo();
            }
            return m_Instance;
        }
    }

    public int id
    {
        get
        {
            return m_Id;
        }
        set
        {
            m_Id = value;
        }
    }

    public string playerName
    {
        get
        {
            // An empty name is replaced by the default and stored back, so later reads skip the
            // check.
            if (string.IsNullOrEmpty(m_PlayerName))
            {
                m_PlayerName = DEFAULT_PLAYERNAME;
            }
            return m_PlayerName;
        }
        set
        {
            if (m_PlayerName != value)
            {
                m_PlayerName = value;
            }
        }
    }

    public string playerHeadPortrait
    {
        get
        {
            if (string.IsNullOrEmpty(m_PlayerHeadPortrait))
            {
                m_PlayerHeadPortrait = DEFAULT_HEADPORTRAIT;
            }
            return m_PlayerHeadPortrait;
        }
        set
        {
            if (m_PlayerHeadPortrait != value)
            {
                m_PlayerHeadPortrait = value;
            }
        }
    }

    public string designation
    {
        get
        {
            if (string.IsNullOrEmpty(m_Designation))
            {
                m_Designation = DEFAULT_DESIGNATION;
            }
            return m_Designation;
        }
        set
        {
            if (m_Designation != value)
            {
                m_Designation = value;
            }
        }
    }

    public int level
    {
        get
        {
            return m_Level;
        }
        set
        {
            m_Level = value;
        }
    }

    /// <summary>
    /// 添加玩家信息
    /// </summary>
    public void AddPlayerInfo()
    {
        try
        {
            // SqliteException is logged and swallowed, while other exception types propagate.
            SqliteConnector.DBPlayerInfo.InsertValues("PlayerInfo", ToStringArray());
        }
        catch (SqliteException _e)
        {
            Debug.Log(_e.Message);
        }
    }

    /// <summary>
    /// 加载玩家信息
    /// </summary>
    public void LoadPlayerInfo()
    {
        // In online mode without a login, GetPlayerInfo returns false, so a local row is inserted
        // here too.
        if (!GetPlayerInfo())
        {
            AddPlayerInfo();
        }
    }

    private string[] ToStringArray()
    {
        // Column order matches the indices GetPlayerInfo reads back: 0 id, 1 name, 2 designation,
        // 3 portrait, 4 level. The id is always "0", and level + string.Empty turns 1 into "1".
        return new string[] {
            "0",
            playerName,
            designation,
            playerHeadPortrait,
            level + string.Empty
        };
    }

    /// <summary>
    /// 保存玩家信息（联网的情况下玩家信息在服务器上）
    /// </summary>
    public void SavePlayerInfo(System.Action<ReturnMessage> callBack = null)
    {
        //UI界面直接更新所有数据 在这里更新数据库
        isOnLineType = UserInfoManager.instance.hasLogin;
        if (isOnLineType)
        {
            // The callback runs when UserInfoManager replies, not before this method returns.
            UserInfoManager.instance.SetUserInfoUsePlayerInfo(delegate (ReturnMessage message)
            {
                if (callBack != null)
                {
                    callBack.Invoke(message);
                }
            });
        }
        else
        {
            // Updates only the row whose id equals "0", the id AddPlayerInfo always writes.
            SqliteConnector.DBPlayerInfo.UpdateValues("PlayerInfo", new string[] { "name", "designation", "headportrait", "level" },
                new string[] { playerName, designation, playerHeadPortrait, level.ToString() }, "id", "=", "0");
            Debug.Log("SAVE");
            if (callBack != null) callBack.Invoke(new ReturnMessage() { IsSuccess = true });
        }
    }

    public void SetInfo(User user)
    {
        id = user.ID;
        level = user.Lv;
        playerName = user.PlayerName;
        playerHeadPortrait = user.HeadPortrait;
        designation = user.Designation;
        // The mode is taken from GameConfig.enableOnline here, not from login state as in
        // SavePlayerInfo.
        isOnLineType = GameConfig.enableOnline;
    }

    /// <summary>
    /// 获得玩家信息
    /// </summary>
    public bool GetPlayerInfo()
    {
        // isOnLineType starts false, so reads go to SQLite until SetInfo or SavePlayerInfo changes
        // it.
        if (isOnLineType)
        {
            if (UserInfoManager.instance.hasLogin)
            {
                User user = UserInfoManager.instance.GetLoginUser();
                SetInfo(user);
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            SqliteDataReader FullTable = SqliteConnector.DBPlayerInfo.ReadFullTable("PlayerInfo");
            // Only the first row is read, and the return value reports whether any row existed,
            // even if reading its columns failed.
            bool notNull = FullTable.HasRows;
            if (notNull)
            {
                try
                {
                    FullTable.Read();
                    int _id = FullTable.GetInt32(0);
                    string _designation = FullTable.GetString(2);
                    string _portrait = FullTable.GetString(3);
                    int _level = FullTable.GetInt32(4);

                    playerName = FullTable.GetString(1);
                    designation = _designation;
                    playerHeadPortrait = _portrait;
                    level = _level;
                    id = _id;
                }
                catch (SqliteException _e)
                {
                    Debug.Log(_e.Message);
                }
            }
            FullTable.Close();
            return notNull;
        }
    }
}
