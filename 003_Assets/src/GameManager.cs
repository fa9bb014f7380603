/*
 * Runs a networked multiplayer session over a pack of maps, with the server deciding which map,
 * game state and score apply and clients following through synced fields and RPCs. The server
 * draws each map at random from leftMapNameList and publishes its name through the currentMapName
 * SyncVar. Every peer waits in ReCreateMap for that name, then builds the map. Player arrivals
 * adjust scores on the server and, on clients, start a five-second countdown in Update that fires
 * CompleteMap. PlayMapCompleteAction then settles win or continue and calls ReCreateMap again, so
 * the cycle repeats until the required map count is reached or every player is out of lives.
 * Methods that need to reach all peers call the RPC directly when the server is active and
 * otherwise go through a command on the local lobby player.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Networking;
using DG.Tweening;
using LitJson;
using CAcidServerCommon.DB;

/// <summary>
/// Signature for OnExitGameEvent, which ExitGame raises after the lobby manager has handled the
/// client exit.
/// </summary>
public delegate void OnExitGameEventHandler();

public class GameManager : NetworkBehaviour
{
    /// <summary>
    /// Events dispatched by OnMapEvent; the scoring branches only act where isServer is true, while
    /// the state and UI branches run on every peer that receives them.
    /// </summary>
    public enum MapEvent
    {
        GameStart, //游戏开始
        FirstArriveEnd,//第一个到达终点
        SecondArriveEnd,//第二个到达终点
        CompleteMap,//地图通过
        RescureOther,//有人救出其他人
        RescureSelf,//自己获救
        PlayerDead,//玩家死亡
        ArriveEnd, //到达终点
        GameWin,//游戏胜利
        GameOver //游戏失败

    }

    /// <summary>
    /// None acts as an "undecided" marker: the server sets it before re-evaluating after a map, and
    /// OnSyncGameState only raises its sync flag for the other values.
    /// </summary>
    public enum GamingState
    {
        GamePlaying,
        GameWin,
        GameLost,
        None
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null outside this component's lifetime.
    /// </summary>
    public static GameManager instance { get; private set; }
        
    /// <summary>
    /// Incremented once per second on the server by CountGameTimeSecond after the first map of a
    /// pack has loaded; the hook refreshes the score panels on clients.
    /// </summary>
    [SyncVar(hook = "UpdateTimerUI")]
    public int gameTimeSeconds = 0;//玩家通过地图用时时间（从第一个地图/游戏背景的通关时间为起点计时--单位秒/s）

    /// <summary>
    /// Waited once before the server replaces a sentinel value, both in ReCreateMap and in
    /// PlayMapCompleteAction, so the sentinel and the real value are assigned one send interval
    /// apart.
    /// </summary>
    private float m_NetSendInterval;
    /// <summary>
    /// Kept free of duplicates by AddPlayer; scoring loops and the all-dead check iterate it.
    /// </summary>
    public List<PlayerAction> allPlayers = new List<PlayerAction>();//当前游戏中的所有玩家

    public PlayerAction selfPlayer {  get; set; }
    /// <summary>
    /// Arrival count on the current map, reset to 0 by the server in ReCreateMap; ArriveEnd maps 1
    /// to FirstArriveEnd and 2 to SecondArriveEnd.
    /// </summary>
    [SyncVar]
    public int m_SuccessIndex;//已经到达的玩家索引
    /// <summary>
    /// Set on every client by RpcSetFirstPlayerSucceed; while it is true, Update counts m_Timer
    /// down to the CompleteMap event.
    /// </summary>
    public bool firstPlayerSucceed = false;
    float m_Timer = SUCCEED_COUNT_TIME;
    string m_finishedHint = string.Empty;
    public const float SUCCEED_COUNT_TIME = 5f;
    /// <summary>
    /// Stored by ReCreateMap and read later by AfterLoadingPageComplete, which runs from a
    /// broadcast and has no access to the coroutine's argument.
    /// </summary>
    public bool packFirstLoad;//关卡包首次加载

    /// <summary>
    /// Besides real map names this carries the sentinels "#start" (a map is being chosen) and
    /// "#end" (no map is left, so the pack is won).
    /// </summary>
    [SyncVar(hook = "OnMapNameChange")]
    public string currentMapName;
    /// <summary>
    /// Cleared at the start of each ReCreateMap and set by the hook only for a real name, so a
    /// later load cannot proceed on the previous map's value.
    /// </summary>
    bool m_HasSyncMapName = false;
    [SyncVar]
    public string currentMapPackGuid;
    /// <summary>
    /// Filled only on the server in Start, and each chosen name is removed from it; clients keep it
    /// empty.
    /// </summary>
    public List<string> leftMapNameList = new List<string>();//当前背景下还没走的地图
    public List<string> usedMapNameList = new List<string>();//当前背景下已经走过了的地图
    /// <summary>
    /// Cleared at the start of PlayMapCompleteAction and set by OnSyncGameState, which lets every
    /// peer wait for the server's verdict.
    /// </summary>
    bool m_IsSyncGameState = false;//是否已经同步了胜利/失败的状态
    [SyncVar(hook = "OnSyncGameState")]
    public GamingState currentGameState = GamingState.None;//当前背景下游戏状态

    /// <summary>
    /// Local player's score data, serialized with JsonMapper and sent as message 668 with the tags
    /// "SB" and "GTS".
    /// </summary>
    public PlayerGameScoreModel selfScoreModel = new PlayerGameScoreModel();

    public static event OnExitGameEventHandler OnExitGameEvent;

    /// <summary>
    /// Clearing here drops any entries before players register through AddPlayer.
    /// </summary>
    private void Awake()
    {
        instance = this;
        allPlayers.Clear();
    }

    /// <summary>
    /// The server takes the pack GUID and the full map list from the current pack, while a client
    /// rebuilds its pack info from the synced currentMapPackGuid.
    /// </summary>
    void Start()
    {
        m_NetSendInterval = GetNetworkSendInterval();
        m_finishedHint = L10NManager.instance["ui_label_stagecountdown"];
        RegisterMsgHandler();
        RegisterBroadcastMsg();
        leftMapNameList.Clear();
        if (NetworkServer.active)
        {
            currentMapPackGuid = MapPackInfo.CurrentMapPackInfo.GUID;
            leftMapNameList.AddRange(MapPackInfo.CurrentMapPackInfo.mapNameList);
        }
        else
        {
            //Client Need Init
            MapPackInfo.CurrentMapPackInfo = MapPackInfo.GetMapPackInfo(currentMapPackGuid);
            // A client takes the pack type from the host's room info rather than from its local
            // pack data.
            MapPackInfo.CurrentMapPackInfo.packType = (MapPackType)CAGameLobbyManager.instance.hostGameRoomInfo.mapPackType;
            GameRoomPage.instance.currentMapPackInfo = MapPackInfo.CurrentMapPackInfo;
            GameRoomPage.instance.UpdateMapPackUiShow();
        }
    }
    #region RPC

    /// <summary>
    /// Passing false re-arms the countdown at SUCCEED_COUNT_TIME; ReCreateMap sends this at the
    /// start of each map.
    /// </summary>
    [ClientRpc]
    public void RpcSetFirstPlayerSucceed(bool flag)
    {
        firstPlayerSucceed = flag;
        if (!flag)
        {
            m_Timer = SUCCEED_COUNT_TIME;
        }
    }

    #endregion

    /// <summary>
    /// A player that is already listed is ignored, so repeated registration is harmless.
    /// </summary>
    public void AddPlayer(PlayerAction player)
    {
        if (allPlayers.Contains(player) == true)
        {
            return;
        }
        allPlayers.Add(player);
    }

    public void RemovePlayer(PlayerAction player)
    {
        if (allPlayers.Contains(player) == true)
        {
            allPlayers.Remove(player);
        }
    }

    public void RemoveSelf()
    {
        RemovePlayer(selfPlayer);
        selfPlayer = null;
    }

    /// <summary>
    /// Static so that code holding no instance can end the session; subscribers run only after the
    /// lobby manager's client exit call.
    /// </summary>
    public static void ExitGame()
    {
        CAGameLobbyManager.instance.ClientExitGame();
        print("ExitGameEvent");
        if (OnExitGameEvent != null)
        {
            OnExitGameEvent();
        }
    }

    /// <summary>
    /// Linear search by network id; returns null when no listed player matches.
    /// </summary>
    public PlayerAction GetPlayerActionByNetId(NetworkInstanceId playerNetID)
    {
        foreach (var item in allPlayers)
        {
            if (item.netId == playerNetID)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Countdown example: m_Timer starts at 5 and shows "hint:5"; "F0" rounds, so 4.6 also shows 5.
    /// Once the timer drops to 0 or below, the tip hides and CompleteMap fires once. Because
    /// m_Timer then stays at or below 0, the event cannot fire again until
    /// RpcSetFirstPlayerSucceed(false) resets it.
    /// </summary>
    void Update()
    {
        if (firstPlayerSucceed)
        {
            if (m_Timer > 0)
            {
                m_Timer -= Time.deltaTime;
                TipDisplay.instance.Show(m_finishedHint + ":" + m_Timer.ToString("F0"));
                if (m_Timer <= 0)
                {
                    TipDisplay.instance.Hide();

                    OnMapEvent(MapEvent.CompleteMap);
                }
            }
        }
    }

    #region RPC

    /// <summary>
    /// true performs a full reset of the local player; false only revives the local player if dead.
    /// </summary>
    [ClientRpc]
    public void RpcRestartGame(bool reset)
    {
        if (reset)
        {
            ResetSelfPlayer();
        }
        else
        {
            if (selfPlayer != null)
            {
                if (selfPlayer.isDead)
                {
                    selfPlayer.SetIsDead(false);
                }
            }
        }
    }

    /// <summary>
    /// Moves the revive point to the lobby start position, restores control, brings the player back
    /// to life and restores the starting life count. A living player goes through
    /// OnPlayerDead(false) instead of SetIsDead.
    /// </summary>
    void ResetSelfPlayer()
    {
        if (selfPlayer != null)
        {
            selfPlayer.revivePos = CALobbyPlayer.self.GetStartPosition();
            selfPlayer.canControl = true;
            if (selfPlayer.isDead)
            {
                selfPlayer.SetIsDead(false);
            }
            else
            {
                selfPlayer.OnPlayerDead(false);
            }

            selfPlayer.SetLeftLifeSync(GameConfig.GetGameStartLifes());

            selfPlayer.isSucceed = false;
        }
    }

    /// <summary>
    /// The server broadcasts directly, while a client sends the request through its own lobby
    /// player's command.
    /// </summary>
    public void RestartGame(bool reset)
    {
        if (NetworkServer.active)
        {
            RpcRestartGame(reset);
        }
        else
        {
            CALobbyPlayer.self.CmdRestartGame(reset);
        }
    }

    /// <summary>
    /// Each receiving client adds the reward only to its own local PlayerAction.
    /// </summary>
    [ClientRpc]
    public void RpcAddRewardToAllPlayers(RewardType rewardType)
    {
        RewardManager.instance.AddReward(PlayerAction.self, rewardType);
    }

    public void AddRewardToAllPlayers(RewardType rewardType)
    {
        if (NetworkServer.active)
        {
            RpcAddRewardToAllPlayers(rewardType);
        }
        else
        {
            CALobbyPlayer.self.CmdAddRewardToAllPlayers(rewardType);
        }
    }

    /// <summary>
    /// Each client resolves the target by network id and shows the localized hint above that
    /// player's transform.
    /// </summary>
    [ClientRpc]
    public void RpcShowRewardHint(NetworkInstanceId targetNetId,RewardType rewardType)
    {
        var playerAction = GetPlayerActionByNetId(targetNetId);
        var rewardHint = RewardManager.instance.GetRewardHint(playerAction.playerName, rewardType);
        HUDManager.instance.ShowTextOnTarget(playerAction.transform, rewardHint);
    }

    public void ShowRewardHint(NetworkInstanceId targetNetId, RewardType rewardType)
    {
        if (NetworkServer.active)
        {
            RpcShowRewardHint(targetNetId, rewardType);
        }
        else
        {
            CALobbyPlayer.self.CmdShowRewardHint(targetNetId, rewardType);
        }
    }

    [ClientRpc]
    public void RpcShowCharacterSelector()
    {
        CharacterSelector.instance.Show();
    }
    #endregion
    #region Sync Val

    /// <summary>
    /// A UNet hook replaces the automatic field update, so the value must be assigned here by hand.
    /// </summary>
    public void OnMapNameChange(string name)
    {
        currentMapName = name;
        // Empty and "#start" do not count as a sync; "#end" does, which lets a waiting ReCreateMap
        // reach its win branch.
        if (!string.IsNullOrEmpty(currentMapName) && !currentMapName.Equals("#start"))
        {
            m_HasSyncMapName = true;
        }
        print("收到同步的地图文件名：" + currentMapName);
    }

    /// <summary>
    /// Driven by InvokeRepeating from AfterLoadingPageComplete and stopped with CancelInvoke on
    /// GameWin or GameOver.
    /// </summary>
    void CountGameTimeSecond()
    {
        gameTimeSeconds++;
    }

    /// <summary>
    /// Because the hook replaces the field update, a client outside GamePlaying keeps its previous
    /// gameTimeSeconds value.
    /// </summary>
    void UpdateTimerUI(int second)
    {
        if (currentGameState != GamingState.GamePlaying)
        {
            return;
        }

        gameTimeSeconds = second;

        if (GameScoreFormPanel.instance != null)
            GameScoreFormPanel.instance.ShowModelToPanel();

        if (GameScoreTempFormPanel.instance != null)
            GameScoreTempFormPanel.instance.ShowModelToPanel();
    }
    #endregion
    #region Create Map
    /// <summary>
    /// Winning needs either no maps left or enough used maps. Example: a pack of 6 maps needing 3
    /// is won after the third map, since usedMapNameList already holds 3 entries.
    /// </summary>
    public void CheckGameIsOverWhenCompleteMap()
    {
        int count = leftMapNameList.Count;

        if (count <= 0 || usedMapNameList.Count >= GameConfig.GetNeedCompleteMapCount())
        {
            currentGameState = GamingState.GameWin;
        }
        else
        {
            currentGameState = GamingState.GamePlaying;
        }
    }

    /// <summary>
    /// Shared by the first load and every later map: the server chooses, every peer waits for the
    /// synced name, then either wins on "#end" or builds the map.
    /// </summary>
    public IEnumerator ReCreateMap(bool firstLoad = false, System.Action callbackWin = null, System.Action callBackComplete = null)
    {
        // Reset before the server writes the new name, so the wait below only passes on a fresh
        // hook call.
        m_HasSyncMapName = false;
        packFirstLoad = firstLoad;
        if (GameScoreTempFormPanel.instance != null)
            GameScoreTempFormPanel.instance.m_controlActive = false;

        if (firstLoad)
        {
            //初始化自己的分数模型
            InitSelfScoreModel();
        }

        // The "#start" sentinel marks "choosing", and the real name or "#end" replaces it after
        // one send interval.
        if (isServer)
        {
            m_SuccessIndex = 0;
            currentMapName = "#start";//初始化
            var needCount = GameConfig.GetNeedCompleteMapCount();
            print("NeedCount:" + needCount);
            yield return new WaitForSeconds(m_NetSendInterval);
            int count = leftMapNameList.Count;
            if (count <= 0 || usedMapNameList.Count >= needCount)//已经没有地图了，胜利
            {
                currentMapName = "#end";//结束
            }
            else
            {
                // The int overload excludes its upper bound, so rand is 0 to count-1 and the index
                // is always valid.
                int rand = Random.Range(0, count);//随机使用一个地图
                string mapName = leftMapNameList[rand];
                currentMapName = mapName;
                leftMapNameList.Remove(mapName);
                print("GetMap:" + currentMapName);
            }
        }
        //Wait
        if (firstLoad)//首次加载，只关心字符串不为空就行了
        {
            // On the first load the hook flag is not relied on; any real name (including "#end")
            // ends the wait.
            yield return new WaitUntil(() => { return !string.IsNullOrEmpty(currentMapName) && !currentMapName.Equals("#start"); });
        }
        else
        {
            yield return new WaitUntil(() => { return m_HasSyncMapName; });
        }


        // "#end" can arrive before the server's GameWin state, so the win event waits for that
        // synced state first.
        if (currentMapName == "#end")
        {
            if (currentGameState != GamingState.GameWin)
            {
                yield return new WaitUntil(() => { return currentGameState ==GamingState.GameWin; });
            }
            OnMapEvent(MapEvent.GameWin);
        }
        else
        {
            // Every peer records the map here, and the server's CheckGameIsOverWhenCompleteMap
            // counts it after the map ends.
            usedMapNameList.Add(currentMapName);

            if (NetworkServer.active)
            {
                RpcSetFirstPlayerSucceed(false);
            }

            // The loading page may not exist yet when the name arrives, and the next lines use it.
            yield return new WaitUntil(() => { return LoadingPage.instance != null; });
            GameScoreTempFormPanel.instance.Hide();
            LoadingPage.instance.ReStart();
            // GameStart only fires on the first map, which sets GamePlaying and lets the server
            // reset everyone's scores.
            if (firstLoad)
            {
                OnMapEvent(MapEvent.GameStart);

            }

            // The local player's collider is switched off before the map build starts.
            if (selfPlayer)
            {
                selfPlayer.mainCollider.enabled = false;
            }
            // When the build completes, the callback runs ResetSelfPlayer, which puts the player
            // at the new start position.
            MapCreater.instance.InitMapWithJsonFile(MapPackInfo.FindMapPathByName(currentMapName), MapFileType.FileSystem, () => AfterCreateMapComplete());

        }

    }

    public void AfterCreateMapComplete()
    {
        ResetSelfPlayer();
    }

    /// <summary>
    /// Runs on the "AllLoadingCompleted" broadcast, after each map has loaded.
    /// </summary>
    public void AfterLoadingPageComplete()
    {
        GameScoreTempFormPanel.instance.m_controlActive = true;
        if (packFirstLoad)
        {
            //在这里向服务器发送自己的记分模型
            CAGameLobbyManager.instance.client.Send(668, new GameMsg("SB", JsonMapper.ToJson(selfScoreModel)));

            // Only on the first map of a pack: the local score model has just been sent, and the
            // server starts the one-second timer after an initial one-second delay.
            print("Start Game Time Counting");
            if (NetworkServer.active)
            {
                InvokeRepeating("CountGameTimeSecond", 1f, 1.0f); //开始计时
            }
        }
        LoadingPage.instance.isLoadingOver = true;
        if (selfPlayer != null)
        {
            selfPlayer.SetPlayerStateSync(PlayerState.Normal);
        }

        if (selfPlayer != null)
        {
            // A player who is not first sees the temporary score table for 3 seconds; otherwise
            // the reward manager is shown.
            if (!GameScoreTempFormPanel.instance.isSelf1st)
            {
                GameScoreTempFormPanel.instance.ShowTempTimes(3f);
            }
            else
            {
                RewardManager.instance.Show();
            }
        }



    }

    /// <summary>
    /// Assigns the field by hand as a UNet hook must; a None value never signals a finished sync.
    /// </summary>
    public void OnSyncGameState(GamingState state)
    {
        currentGameState = state;
        if (currentGameState != GamingState.None)
        {
            m_IsSyncGameState = true;
        }
    }
    #endregion
    #region Game State
    [ClientRpc]
    public void RpcGameEnd()
    {
        OnMapEvent(MapEvent.GameOver);
    }

    /// <summary>
    /// 告诉服务器同步本客户端的更改
    /// </summary>
    public void UpdateAllPlayersModel()
    {
        // The host broadcasts directly, while a pure client routes the update through its lobby
        // player's command.
        if (isServer)
        {
            RpcOnUpdatePlayersGameData();
        }
        else if (isClient)
        {
            CALobbyPlayer.self.CmdUpdateScoreModel();
        }
    }

    /// <summary>
    /// 服务器告诉所有客户端更新记分模型
    /// </summary>
    [ClientRpc]
    public void RpcOnUpdatePlayersGameData()
    {
        //在这里向服务器发送临时分数以更新显示
        SendTempScore();
    }
    #endregion

    /// <summary>
    /// Each receiving client sends its own current model, so the server gathers one update per
    /// client.
    /// </summary>
    public void SendTempScore()
    {
        string str = JsonMapper.ToJson(selfScoreModel);

        CAGameLobbyManager.instance.client.Send(668, new GameMsg("GTS", str));
    }

    /// <summary>
    /// Setting None first and waiting one interval makes the later result a change from None, so
    /// clients' hooks fire even when the state ends up the same as before the map.
    /// </summary>
    IEnumerator PlayMapCompleteAction()
    {
        m_IsSyncGameState = false;
        if (NetworkServer.active)
        {
            currentGameState = GamingState.None;//初始化
            yield return new WaitForSeconds(m_NetSendInterval);
            CheckGameIsOverWhenCompleteMap();

            //打印地图最多救人数的玩家
            var model = PlayerActionScore.GetMostRescureCountPlayer();
            // The player with the most rescues on this map gets 2 extra points; nothing is added
            // when no player qualifies.
            if (model != null)
            {
                model.gameScore += 2;
                print(model.playerName + "本关卡救人最多/额外加2分");
            }

            // Scores are sent here only when play continues; on a win, the GameWin branch sends
            // them.
            if (currentGameState == GamingState.GamePlaying)
            {
                PlayerActionScore.SendAllScoresForUi(false);
            }
        }

        // Every peer, the server included, waits for the synced verdict before showing the clear
        // or victory panel.
        yield return new WaitUntil(() => { return m_IsSyncGameState; });

        //显示晋级和胜利面板
        if (currentGameState == GamingState.GamePlaying)
        {
            GameResultUIAnimationController.instance.DoPlayClear();
            AudioManager.instance.Play2DSE(SE.clear);
        }
        else if (currentGameState == GamingState.GameWin)
        {
            GameResultUIAnimationController.instance.DoPlayVictory();
            AudioManager.instance.Play2DSE(SE.win);
        }

        MapCreater.instance.HadResetSyncNetComponentData = false;

        yield return new WaitForSeconds(2f);

        // Starts the next round, which either loads another map or, with "#end", fires GameWin.
        StartCoroutine(ReCreateMap());//每到达终点一次，重新创建一次地图
    }
    /// <summary>
    /// Local achievement checks after a win: pack type, a run without lost lives, and pack
    /// progress. Example: with 10 packs, 5 gained unlocks the half-way achievement and 10 gained
    /// unlocks the full one.
    /// </summary>
    void OnGameWin()
    {
        if (MapPackInfo.CurrentMapPackInfo.packType == MapPackType.Normal)
        {
            SteamConnector.UnlockAchievement(Achievement.ACH_DRIVING);
        }
        else
        {
            SteamConnector.UnlockAchievement(Achievement.ACH_TRUE_WAY);
        }

        // lifeCostCount is raised in RescureSelf and reset right after this check, so it covers
        // one pack run.
        if (PlayerAction.self.lifeCostCount == 0)
        {
            SteamConnector.UnlockAchievement(Achievement.ACH_SIMULATION_EXERCISE);
        }
        PlayerAction.self.lifeCostCount = 0;

        var allMapPack = MapFilePicker.GetAllMapPackCount();
        int singlePackCountGained, multiplePackCountGained;
        MapFilePicker.GetMapPackProgress(out singlePackCountGained, out multiplePackCountGained);
        if (Mathf.Approximately(singlePackCountGained, allMapPack * 0.5f))
        {
            SteamConnector.UnlockAchievement(Achievement.ACH_SNOWFOX_NOVA);
        }
        else if (singlePackCountGained == allMapPack)
        {
            SteamConnector.UnlockAchievement(Achievement.ACH_SNOWFOX_ELITE);
        }

        if (Mathf.Approximately(multiplePackCountGained, allMapPack * 0.5f))
        {
            SteamConnector.UnlockAchievement(Achievement.ACH_UNAFRAID_CHALLEGE);
        }
        else if (multiplePackCountGained == allMapPack)
        {
            SteamConnector.UnlockAchievement(Achievement.ACH_ENDLESS_WINTER);
        }
    }

    #region Chat Info
    [ClientRpc]
    public void RpcShowInfo(string msg, float time)
    {
        StoryInfoHint.instance.ShowMessage(msg, time, 0, 0.5f);
    }
    #endregion
    /// <summary>
    /// 地图事件响应
    /// </summary>
    /// <param name="mapEvent"></param>
    public void OnMapEvent(MapEvent mapEvent, GameObject triggerObj = null,bool isLocal = false)
    {
        // Events arrive from local triggers, from Update, from the reload coroutine and from RPCs;
        // no branch sends or checks for isLocal.
        switch (mapEvent)
        {
            // The first arrival earns 8 points and a first-arrival count. The second part of each
            // localized string becomes the tail of the chat and hint text, and is empty when the
            // string has one part.
            case MapEvent.FirstArriveEnd:
                if (isServer)
                {
                    var score = PlayerActionScore.FindScoreWithPlayer(triggerObj.GetComponent<PlayerAction>());
                    score.gameScore += 8;
                    score.firstArriveCount++;
                    string[] msgs = CommonTools.GetL10NParts(L10NManager.instance["ui_message_arrival"]);
                    string tail = string.Empty;
                    if (msgs.Length > 1)
                    {
                        tail = msgs[1];
                    }
                    ChatRoomManager.instance.Send(string.Empty, ChatType.Notification, CommonTools.GetHtmlColorString(score.playerName, ChatRoomManager.USER_NAME_COLOR) + tail);//在聊天记录中弹出消息

                    string[] infoMsgs = CommonTools.GetL10NParts(L10NManager.instance["ui_hint_arrival"]);
                    string tailSmall = string.Empty;
                    if (infoMsgs.Length > 1)
                    {
                        tailSmall = infoMsgs[1];
                    }
                    RpcShowInfo(score.playerName + " " + tailSmall, 2.0f);
                }
                break;
            // The second arrival earns 3 points; later arrivals get no placement bonus.
            case MapEvent.SecondArriveEnd:
                if (isServer)
                {
                    var score = PlayerActionScore.FindScoreWithPlayer(triggerObj.GetComponent<PlayerAction>());
                    score.gameScore += 3;
                }
                break;
            // Runs on every peer when its countdown ends: the local player becomes invincible and
            // loses control, so the map cannot change while the result is settled.
            case MapEvent.CompleteMap://完成地图
                if (selfPlayer != null)
                {
                    CAGameLobbyManager.instance.tempSaveCount = 0;
                    // The near-miss achievement needs the player to be within 1.92 units of the
                    // end point without having arrived.
                    if (!selfPlayer.isSucceed && EndPoint.current != null && Vector2.Distance(selfPlayer.transform.position, EndPoint.current.transform.position) <= 1.92f )
                    {
                        SteamConnector.UnlockAchievement(Achievement.ACH_ALMOST_REACH);
                    }
                    selfPlayer.SetPlayerStateSync(PlayerState.Invincible);
                    selfPlayer.canControl = false;
                    print("设置自身车辆无敌");
                }

                //给本关卡所有完成玩家发分数
                if (isServer)
                {
                    // Each player earns 2 points plus their remaining lives. Example: 3 lives left
                    // gives +5.
                    foreach (var player in allPlayers)
                    {
                        var score = PlayerActionScore.FindScoreWithPlayer(player);
                        score.gameScore += 2 + player.leftLifes;//通过本关2分+剩余生命
                        score.completeMapCount++;//通过本关卡数
                    }

                    // Extra points gathered during the map are banked into the score and then
                    // zeroed on the player, so they are counted once.
                    foreach (var player in allPlayers)
                    {
                        var score = PlayerActionScore.FindScoreWithPlayer(player);
                        score.gameScore += player.extraScore; //玩家额外加的分数结算入关卡分数
                        player.SetExtraScoreOnServerToClient(0);
                    }
                }
                print("地图通过");

                StartCoroutine(PlayMapCompleteAction());
                break;
            case MapEvent.RescureOther://拯救他人
                if (NetworkServer.active)
                {
                    var player = triggerObj.GetComponent<PlayerAction>();
                    var score = PlayerActionScore.FindScoreWithPlayer(player);
                    score.rescureCount++;

                    // Equality means the notice is sent only on the tenth rescue, not after it.
                    if (score.rescureCount == 10)
                    {
                        ChatRoomManager.instance.Send(string.Empty,ChatType.Notification,"玩家 " + CommonTools.GetHtmlColorString(score.playerName,ChatRoomManager.USER_NAME_COLOR) + " 单局救人达到10次，友善度max！");
                    }
                    print(player.playerName + "拯救他人");
                }

                break;
            // Uses selfPlayer without a null check; one life is taken as the cost of being
            // rescued.
            case MapEvent.RescureSelf://自身获救
                selfPlayer.SetIsDead(false);
                selfPlayer.SetLeftLifeSync(selfPlayer.leftLifes - 1);//生命数减1
                selfPlayer.lifeCostCount++;
                break;
            case MapEvent.PlayerDead://玩家死亡
                //检查是否所有玩家全部死亡，如果全部死亡，则失败
                if (isServer)
                {
                    // The game ends only when no player has lives left and all are dead.
                    if (CheckPlayersAllGameOver())
                    {
                        RpcGameEnd();
                    }
                }
                break;
            // Sets GamePlaying on each peer that fires it, which lets UpdateTimerUI start
            // refreshing.
            case MapEvent.GameStart:
                currentGameState = GamingState.GamePlaying;
                if (isServer)
                {
                    PlayerActionScore.InitAllPlayers();
                }
                break;
            // A loss clears the pack's recorded best time, and after a 2-second delay the server
            // stops the timer and sends experience and scores.
            case MapEvent.GameOver:
                SteamConnector.AddIntStat(Stat.MULTI_FAILURE_TIMES, 1);
                AudioManager.instance.Play2DSE(SE.gameover);
                GameScoreTempFormPanel.instance.m_controlActive = false;
                currentGameState = GamingState.GameLost;

                MapPackInfo.CurrentMapPackInfo.fastSceond = 0;

                GameResultUIAnimationController.instance.DoPlayLost();
                StartCoroutine(TelvaTix.DelayDoAction_Coroutine(2f,()=> {
                    if (isServer)
                    {
                        CancelInvoke("CountGameTimeSecond");//停止计时
                        PlayerActionScore.AddExpToPlayers();//将经验加给玩家
                        PlayerActionScore.SendScoreToAllPlayers();//发送分数模型
                        PlayerActionScore.SendAllScoresForUi(true);//显示分数UI
                    }
                }
                    
                ));
                break;
            case MapEvent.GameWin:
                print("Game Win");
                GameScoreTempFormPanel.instance.Hide();
                GameScoreTempFormPanel.instance.m_controlActive = false;
                currentGameState = GamingState.GameWin;
                MapPackInfo.CurrentMapPackInfo.completeTimes++;
                // Records the run time from the synced seconds counter as the pack's time.
                MapPackInfo.CurrentMapPackInfo.fastSceond = gameTimeSeconds;
                if (isServer)
                {
                    CancelInvoke("CountGameTimeSecond");//停止计时
                    //额外奖励，通关时间，救人次数满分，判断是第几个通关的
                    var playerScore = PlayerActionScore.GetMostFirstArrivePlayer();
                    if (playerScore != null)
                    {
                        playerScore.mapExp += 30;//额外的经验
                        playerScore.rewardList.Add(GameConfig.FAST_REWARD_STRING);//快速通关奖励
                    }
                    playerScore = PlayerActionScore.GetMostRescureCountPlayer();
                    if (playerScore != null)
                    {
                        playerScore.mapExp += 30;//额外的经验
                        playerScore.rewardList.Add(GameConfig.RESCUE_REWARD_STRING);//最多救人奖励
                    }

                    PlayerActionScore.AddExpToPlayers();//将经验加给玩家
                    PlayerActionScore.SendScoreToAllPlayers();//发送分数模型
                    PlayerActionScore.SendAllScoresForUi(true);//显示分数UI
                }
                OnGameWin();

                break;
            case MapEvent.ArriveEnd:
                if (isServer)
                {
                    // The index counts arrivals on this map, and the same value is sent to the
                    // arriving player as message 671.
                    m_SuccessIndex++;
                    if (m_SuccessIndex == 1)
                    {
                        OnMapEvent(MapEvent.FirstArriveEnd,triggerObj);
                    }
                    else if (m_SuccessIndex == 2)
                    {
                        OnMapEvent(MapEvent.SecondArriveEnd, triggerObj);
                    }
                    
                    var score = PlayerActionScore.FindScoreWithPlayer(triggerObj.GetComponent<PlayerAction>());
                    score.arriveCount++;
                    NetworkServer.SendToClientOfPlayer(triggerObj, 671, new UnityEngine.Networking.NetworkSystem.IntegerMessage(m_SuccessIndex));
                }

                break;
            default:
                Debug.LogError("错误的地图事件");
                break;
        }
    }
    #region 监听
    /// <summary>
    /// 注册广播事件
    /// </summary>
    public void RegisterBroadcastMsg()
    {
        // Both listeners are removed in OnDestroy.
        Messenger.AddListener("AllLoadingCompleted", AfterLoadingPageComplete);
        Messenger.AddListener<int>("LocalPlayerLifesChange", OnLocalPlayerLifeChange);
    }

    public void OnLocalPlayerLifeChange(int value)
    {
        selfScoreModel.leftLifes = value;
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener("AllLoadingCompleted", AfterLoadingPageComplete);
        Messenger.RemoveListener<int>("LocalPlayerLifesChange", OnLocalPlayerLifeChange);
        instance = null;
    }

    public void RegisterMsgHandler()
    {
        // Without a lobby manager no handler is registered, so message 671 goes unhandled.
        if (!CAGameLobbyManager.instance) return;

        CAGameLobbyManager.instance.client.RegisterHandler(671, (msg) =>
        {
            var num = msg.ReadMessage<UnityEngine.Networking.NetworkSystem.IntegerMessage>();
            int index = num.value;
            Debug.Log("来自消息的名次信息：第" + index + "名到达");

            // Only first place checks the extra-score (at least 10) and click-count (at most 20)
            // achievements, but the click count is reset for every place.
            if (index == 1)
            {
                if (PlayerAction.self.extraScore >= 10)
                {
                    SteamConnector.UnlockAchievement(Achievement.ACH_FULL_SCORE);
                }
                if (PlayerAction.self.clickCount <= 20)
                {
                    SteamConnector.UnlockAchievement(Achievement.ACH_SLOW_HAND);
                }
            }
            PlayerAction.self.clickCount = 0;
        });
    }
    #endregion

    #region 其他逻辑
    /// <summary>
    /// 这个方法仅仅基于选择角色前的积分
    /// </summary>
    public void AddScore(int value)
    {
        // Changes only the local model, then pushes it out through UpdateAllPlayersModel.
        selfScoreModel.gameScore += value;
        UpdateAllPlayersModel();
    }

    public void UploadScore()
    {
        // Returns at once when online mode is off, so no request is made.
        if (!GameConfig.enableOnline)
        {
            return;
        }

        print("上传玩家数据中...");
        var mapPackRequestHandle = new MapPackRequestSendHandle();
        mapPackRequestHandle.UpdatePlayerMapInfo((msg)=> {
            print("上传玩家完毕...");
            if (msg != null && msg.IsSuccess)
            {
                // After a successful upload, the pack's stored player info is refreshed and, when
                // logged in, so is the user's info.
                MapPackInfo.CurrentMapPackInfo.UpdateAllTypeUserPlayerInfo((int)MapPackInfo.CurrentMapPackInfo.packType);
                if (UserInfoManager.instance.hasLogin)
                {
                    UserInfoManager.instance.UpdateFromServer();
                }
            }
        });
    }

    public void InitSelfScoreModel()
    {
        var loginUser = UserInfoManager.instance.GetLoginUser();
        // Without a login user the model is left unchanged and only a message is printed.
        if (loginUser != null)
        {
            selfScoreModel.isServerData = isServer;
            selfScoreModel.connectionId = CAGameLobbyManager.instance.realConnectionId;
            selfScoreModel.accountName = loginUser.UserName;
            selfScoreModel.level = loginUser.Lv;
            selfScoreModel.gameScore = 0;//初始积分为0
            selfScoreModel.playerName = loginUser.PlayerName;
            selfScoreModel.levelScore = loginUser.LvScore;
            selfScoreModel.portraitPath = PlayerInfo.instance.playerHeadPortrait;
            selfScoreModel.firstArriveCount = 0;
            selfScoreModel.rescureCount = 0;
            selfScoreModel.leftLifes = GameConfig.GetGameStartLifes();
            selfScoreModel.rewardList.Clear();
            selfScoreModel.completeMapCount = 0;
        }
        else
        {
            print("No Login User");
        }
    }

    public int GetCurrentMapPackProgress()
    {
        // Percentage truncated to an int. Example: 3 completed maps of 8 gives 100*3/8 = 37.5,
        // which becomes 37.
        return (int)(100 * selfScoreModel.completeMapCount / (float)MapPackInfo.CurrentMapPackInfo.mapNameList.Count);
    }
    #endregion
    /// <summary>
    /// 抽离出一个方法，判断是否所有玩家都死亡了
    /// </summary>
    /// <returns></returns>
    public bool CheckPlayersAllGameOver()
    {
        // A player still counts as in play with lives left or while alive; an empty list returns
        // true.
        foreach (var player in allPlayers)
        {
            if (player.leftLifes > 0 || !player.isDead)
            {
                return false;
            }
        }
        return true;
    }
}
