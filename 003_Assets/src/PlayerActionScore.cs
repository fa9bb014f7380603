/*
 * Keeps the host's per-connection score table in one static list. InitAllPlayers creates a fresh
 * row per open connection, SetPlayerAction links each row to its vehicle, and score JSON sent by a
 * client replaces its row by connection ID. AddExpToPlayers converts game score into map
 * experience. The Send methods push rows out over UNet, either one per player or the whole table
 * to everyone. Every lookup depends on InitAllPlayers having run for the current connections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class PlayerActionScore
{
    public int connectionId;
    /// <summary>
    /// Stays null until SetPlayerAction links the connection; FindScoreWithPlayer skips rows that
    /// are still null.
    /// </summary>
    public PlayerAction player;
    public PlayerGameScoreModel score;

    //保存玩家的得分情况。
    public static List<PlayerActionScore> allPlayersScores = new List<PlayerActionScore>();

    public static void InitAllPlayers()
    {
        // Clearing first means a repeated call discards every score and player link from the
        // previous round.
        allPlayersScores.Clear();
        foreach (var connection in NetworkServer.connections)
        {
            if (null != connection)
            {
                InitOnePlayerScore(connection);
            }
        }
    }

    private static void InitOnePlayerScore(NetworkConnection connection)
    {
        // Any exception while building a row is swallowed, which leaves that connection without an
        // entry in the table.
        try
        {
            PlayerActionScore one = new PlayerActionScore();
            if (null != connection)
                one.connectionId = connection.connectionId;
            one.score = new PlayerGameScoreModel()
            {
                accountName = String.Empty,
                completeMapCount = 0,
                firstArriveCount = 0,
                gameScore = 0,
                leftLifes = GameConfig.GetGameStartLifes(),
                level = 1,
                levelScore = 0,
                playerName = String.Empty,
                portraitPath = String.Empty,
                rescureCount = 0,
                mapExp = 0
            };
            allPlayersScores.Add(one);
        }
        catch
        {

        }

    }

    public static void UpdateOnePlayerScore(string scoreJson)
    {
        Debug.Log("接收到客户端的基本用户数据");
        Debug.Log(scoreJson);
        // The client's whole model replaces the stored one, and the match uses the connectionId
        // the client put in its own JSON. The refreshed table is then broadcast as a mid-game
        // update.
        PlayerGameScoreModel scoreModel = LitJson.JsonMapper.ToObject<PlayerGameScoreModel>(scoreJson);
        int connectionId = scoreModel.connectionId;
        foreach (var one in allPlayersScores)
        {
            if (one.connectionId == connectionId)
            {
                one.score = scoreModel;
            }
        }
        SendAllScoresForUi(false);
    }

    /// <summary>
    /// Host-Side
    /// </summary>
    /// <param name="connectionId"></param>
    /// <param name="player"></param>
    public static void SetPlayerAction(int connectionId, PlayerAction player)
    {
        Debug.Log("设置数据对应操作的车辆");
        foreach (var one in allPlayersScores)
        {
            if (one.connectionId == connectionId)
            {
                one.player = player;
            }
        }
    }

    public static PlayerAction FindPlayerActionWithConnectionId(int connectionId)
    {
        foreach (var one in allPlayersScores)
        {
            if (one.connectionId == connectionId)
            {
                return one.player;
            }
        }
        return null;
    }

    public static void AddExpToPlayers()
    {
        float multiply = 1.0f;
        // Difficulty level sets the multiplier: 0 gives 1.0, 1 gives 1.5, 2 gives 2.0, and any
        // other value keeps the default 1.0.
        switch (MapPackInfo.CurrentMapPackInfo.level)
        {
            case 0:
                multiply = 1.0f;
                break;
            case 1:
                multiply = 1.5f;
                break;
            case 2:
                multiply = 2.0f;
                break;
        }
        foreach (var one in allPlayersScores)
        {
            // Example at level 1: gameScore 30 adds 45 to mapExp. The int cast truncates, so
            // gameScore 3 adds 4 rather than 4.5.
            one.score.mapExp += (int)(one.score.gameScore*multiply);
        }
        if(GameManager.instance.currentGameState== GameManager.GamingState.GameLost)
        {
            foreach (var one in allPlayersScores)
            {
                // On a lost game the whole accumulated mapExp is halved with integer division, not
                // just the amount added now, e.g. 55 becomes 27.
                one.score.mapExp = one.score.mapExp / 2;
            }
        }
    }

    public static PlayerGameScoreModel FindScoreWithPlayer(PlayerAction player)
    {
        foreach (var one in allPlayersScores)
        {
            if (null != one.player)
            {
                if (one.player.netId.Equals(player.netId))
                {
                    return one.score;
                }
            }
        }
        return null;
    }

    public static PlayerGameScoreModel FindScoreWithConnectionId(int id)
    {
        foreach (var one in allPlayersScores)
        {
            if (one.connectionId == id)
            {
                return one.score;
            }
        }
        return null;
    }

    public static PlayerGameScoreModel GetMostRescureCountPlayer()
    {
        // The table must hold at least one row, since sortList[0] is read directly. Null is
        // returned when even the top count is zero. Ties keep list order, because LINQ orderby is
        // stable.
        List<PlayerActionScore> sortList = new List<PlayerActionScore>(from x in allPlayersScores orderby x.score.rescureCount descending select x);
        if (sortList[0].score.rescureCount > 0)
        {
            return sortList[0].score;
        }
        return null;
    }

    public static PlayerGameScoreModel GetMostFirstArrivePlayer()
    {
        List<PlayerActionScore> sortList = new List<PlayerActionScore>(from x in allPlayersScores orderby x.score.firstArriveCount descending select x);
        if (sortList[0].score.firstArriveCount > 0)
        {
            return sortList[0].score;
        }
        return null;
    }

    public static void AddPlayerScore(PlayerAction player, int add)
    {
        var scoreModel = FindScoreWithPlayer(player);
        // The player must already be linked to a row through SetPlayerAction, because the
        // looked-up model is dereferenced at once.
        scoreModel.gameScore += add;
        Debug.Log(player.playerName + "调整了游戏得分：" + add);
    }


    public static void SendScoreToAllPlayers()
    {
        // The host's shared values are copied into every row first, so each player receives the
        // synced completeMapCount.
        UpdateToServerBaseData();
        foreach (var one in allPlayersScores)
        {
            SendScoreToPlayer(one);
        }
    }


    public static void UpdateToServerBaseData()
    {
        
        Debug.Log("从主机信息中同步一些基本信息");
        PlayerGameScoreModel basePlayerScore = null;
        foreach (var one in allPlayersScores)
        {
            // The first row flagged isServerData is the source. Such a row must exist, because
            // basePlayerScore is read below with no fallback.
            if (one.score.isServerData)
            {
                basePlayerScore = one.score;
                break;
            }
        }

        foreach (var one in allPlayersScores)
        {
            one.score.completeMapCount = basePlayerScore.completeMapCount;
        }
    }


    public static void SendScoreToPlayer(PlayerActionScore playerActionScore)
    {
        // The row needs its PlayerAction set, because its playerName is logged here. The score
        // goes only to that row's connection, under message id 672.
        Debug.Log("Send Score To" + playerActionScore.player.playerName);
        NetworkServer.SendToClient(
            playerActionScore.connectionId,
            672,
            new GameMsg("PS", LitJson.JsonMapper.ToJson(playerActionScore.score)));
    }


    public static void SendAllScoresForUi(bool gameover = true)
    {
        List<PlayerGameScoreModel> list = new List<PlayerGameScoreModel>();
        foreach (var one in allPlayersScores)
        {
            list.Add(one.score);
        }
        // All rows go as one JSON array to every client on message id 669. The tag chosen below
        // tells clients whether the game is over.
        string json = LitJson.JsonMapper.ToJson(list);
        if (gameover)
        {
            NetworkServer.SendToAll(669, new GameMsg("GSL", json));
        }
        else
        {
            NetworkServer.SendToAll(669, new GameMsg("GTSL", json));
        }
        list.Clear();
        Debug.Log("主机发送所有的得分信息给所有客户端来显示");
    }

    public static void ApplyScoreModelDataToSelf(PlayerGameScoreModel localModel)
    {
        // Only extraScore is applied, and only when a local PlayerAction exists.
        if (PlayerAction.self)
        {
            PlayerAction.self.LocalSetExtraScore(localModel.extraScore);
        }
    }
}
