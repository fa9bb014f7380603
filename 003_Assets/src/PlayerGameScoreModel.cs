/*
 * Serializable per-player record for one match, linking a network connection id to profile
 * details, score breakdown, lives and reward names; a static helper picks the local player's
 * record by the lobby manager's connection id.
 */
using System;
using System.Collections.Generic;

//游戏数据结构存储部分

/// <summary>
/// 单局游戏分数model
/// </summary>
[Serializable]
public class PlayerGameScoreModel
{

    /// <summary>
    /// -1 marks a record not yet bound to a connection.
    /// </summary>
    public int connectionId = -1;

    public string accountName;

    public bool isServerData;

    public string playerName;

    public string portraitPath;

    public int level = 1;


    /// <summary>
    /// 总得分数
    /// </summary>
    public int gameScore;

    /// <summary>
    /// 关卡获得的分数 (不包含额外)
    /// </summary>
    public int levelScore;

    /// <summary>
    /// 经验
    /// </summary>
    public int mapExp;

    /// <summary>
    /// 救援兔子数量
    /// </summary>
    public int rescureCount;

    /// <summary>
    /// 所有达成的目标数
    /// </summary>
    public int arriveCount;

    /// <summary>
    /// 首发达成数
    /// </summary>
    public int firstArriveCount;

    /// <summary>
    /// 剩余生命
    /// </summary>
    public int leftLifes;

    /// <summary>
    /// 完成的地图数量
    /// </summary>
    public int completeMapCount;

    /// <summary>
    /// 额外奖励的积分
    /// </summary>
    public int extraScore;

    /// <summary>
    /// 奖杯奖励List
    /// </summary>
    public List<string> rewardList = new List<string>();

    public PlayerGameScoreModel()
    { }
    /// <summary>
    /// Copies only name, portrait path and level, leaving all score fields unchanged.
    /// </summary>
    public void SetPlayerInfo(PlayerInfo playerInfo)
    {
        playerName = playerInfo.playerName;
        portraitPath = playerInfo.playerHeadPortrait;
        level = playerInfo.level;
    }

    public static PlayerGameScoreModel FindLocalScoreModel(List<PlayerGameScoreModel> list)
    {
        // List.Find returns the first match, so with duplicate connection ids only the earliest
        // record comes back, and null if none match.
        PlayerGameScoreModel localModel = list.Find(model => 
        {
            return model.connectionId == CAGameLobbyManager.instance.realConnectionId;
        });
        return localModel;
    }
}
