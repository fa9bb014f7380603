/*
 * Represents one row of the networked game lobby: each instance is a lobby player object whose
 * synced fields (portrait path, level, ping, name, host and ready flags, map loading progress) are
 * written on the server and pushed to clients, where SyncVar hooks redraw the row's labels and
 * button. On Start the local instance registers itself as self, reports its name and profile
 * through Commands and starts a repeating ping loop, while remote instances only redraw their
 * current state. The server also uses this object to spawn the in-game character at a seat-based
 * position and to forward chat, score, restart and reward requests from clients to the game
 * managers.
 */
using DallaRo.Network.Plugin;
using DallaRo.Network.Plugin.Lobby;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class CALobbyPlayer : AdvanceNetworkLobbyPlayer
{
    public Text readyStateLabel;
    public Text playerNameLabel;
    public Button headPotraitButton;
    public Text pingText;
    public Text levelText;
    public Button kickButton;

    [SyncVar(hook = "UpdateHeadPotrait")]
    public string headPotraitPath;
    [SyncVar(hook = "UpdateDesignation")]
    public string designationStr;
    [SyncVar(hook = "UpdateLevel")]
    public int levelInt;
    [SyncVar(hook = "UpdatePingText")]
    public int ping;

    /// <summary>
    /// Seconds between PingHost calls, used as the InvokeRepeating period in StartPing.
    /// </summary>
    private float m_PingInterval = 5.0f;

    /// <summary>
    /// Ensures the join announcement is considered at most once per instance, on the first name
    /// change; Start resets it.
    /// </summary>
    bool m_HasAnno = false;

    [SyncVar(hook = "OnNameChanged")]
    public string playerName;
    [SyncVar]
    public bool isHost;
    [SyncVar]
    public bool isReady;
    [SyncVar]
    public int mapInitProgress;

    /// <summary>
    /// Hides the base class's self; it is set only for the local player's instance in Start and
    /// cleared in OnDestroy.
    /// </summary>
    public static new CALobbyPlayer self { get; private set; }

    //上報ping值給Server
    [Command]
    public void CmdChangePing(int value)
    {
        // Runs on the server, so this SyncVar write reaches clients and fires UpdatePingText
        // there.
        this.ping = value;
    }

    /// <summary>
    /// Subscribed only for the local player; a platform name change goes through the same
    /// host-or-command path as any other rename.
    /// </summary>
    void SteamConnector_OnNameChanged(string obj)
    {
        ChangeNameAsyn(obj);
    }

    private void OnNameChanged(string value)
    {
        this.playerName = value;
        this.playerNameLabel.text = playerName;

        // Only the server posts the join hint, but the flag is set everywhere so later renames
        // never announce again.
        if (!m_HasAnno)
        {
            if (this.isServer)
            {
                string[] playerJoinString = CommonTools.GetL10NParts(L10NManager.instance["ui_message_playerjoinroom"]);
                if (playerJoinString.Length > 0)
                {
                    // The localized text is split into parts and the part at index 1 follows the
                    // colored player name.
                    string message = CommonTools.GetHtmlColorString(playerName, ChatRoomManager.USER_NAME_COLOR) + playerJoinString[1];
                    ChatRoomManager.instance.SendHintMsg(message);
                }
            }

            m_HasAnno = true;
        }
    }

    public void UpdateHeadPotrait(string path)
    {
        // The path is resolved with Resources.Load, so it must name a Sprite under a Resources
        // folder; it is loaded again on every change.
        this.headPotraitButton.GetComponent<Image>().sprite = Resources.Load<Sprite>(path);
    }

    public void UpdateDesignation(string str)
    {
    }

    public void UpdateLevel(int level)
    {
        // For example level 12 is shown as Lv.12.
        this.levelText.text = "Lv." + level;
    }

    /// <summary>
    /// 上報玩家頭像、稱號、等級
    /// </summary>
    [Command]
    public void CmdPlayerInfoShow(string headPortraitPath, string designation, int level)
    {
        // Runs on the server; these three SyncVar writes reach clients, whose hooks then redraw
        // portrait and level.
        this.headPotraitPath = headPortraitPath;
        this.designationStr = designation;
        this.levelInt = level;
    }

    [Command]
    public void CmdChangeName(string name)
    {
        this.playerName = name;
    }

    /// <summary>
    /// Only the local player's object renames itself; the host holds server authority and writes
    /// the SyncVar directly, while a remote client must ask the server through CmdChangeName.
    /// </summary>
    void ChangeNameAsyn(string name)
    {
        if (isLocalPlayer)
        {
            if (isServer)
            {
                this.playerName = name;
            }
            else
            {
                CmdChangeName(name);//将name上传给服务器
            }
        }
    }

    public override void OnClientReady(bool readyState)
    {
        base.OnClientReady(readyState);
        // Green marks ready and yellow marks not ready; isReady keeps the state so it can be
        // restored after a reconnect.
        readyStateLabel.color = readyState ? Color.green : Color.yellow;
        readyStateLabel.text = readyState ? L10NManager.instance["ui_label_readystate"] : L10NManager.instance["ui_label_unready"];

        this.isReady = readyState;
    }

    void Start()
    {
        m_HasAnno = false;
       
        // Registering first means lobbyPlayers.Count below includes this instance, so offline
        // without an account file the first player takes localUserNames[0], the second
        // localUserNames[1], and so on.
        GameRoomPage.instance.AddLobbyPlayer(this);

        if (!GameConfig.enableOnline)
        {
            if (string.IsNullOrEmpty(TelvaTix.ReadText(TelvaTix.ACCOUNT_FILE_PATH)))
            {
                ChangeNameAsyn(GameConfig.localUserNames[(GameRoomPage.instance.lobbyPlayers.Count - 1)]);
            }
            else
            {
                ChangeNameAsyn(GameConfig.testUser.PlayerName);
            }
        }

        if (isLocalPlayer)
        {
            self = this;

            SteamConnector.OnNameChanged += SteamConnector_OnNameChanged;

            this.isHost = CAGameLobbyManager.instance.isHost;

            if (isHost)
            {
                // The host marks itself ready at once and sends the ready message, so only guests
                // have to press ready.
                readyToBegin = true;
                SendReadyToBeginMessage();
                OnClientReady(true);
            }
            else
            {
                OnClientReady(isReady);//用在重連後還原準備狀態
            }

            if (GameConfig.enableOnline)
            {
                ChangeNameAsyn(PlayerInfo.instance.playerName);
            }

            //上報自己的頭像、稱號、等級
            CmdPlayerInfoShow(PlayerInfo.instance.playerHeadPortrait, PlayerInfo.instance.designation, PlayerInfo.instance.level);
            // The first ping sample is taken immediately, then every m_PingInterval seconds.
            StartPing();
        }
        else
        {
            OnClientReady(isReady);//用在剛進入遊戲房間時還原客戶端顯示準備狀態
        }

        // The kick button is wired only where the server runs, and hidden on the host's own row
        // and on every row for a pure client.
        if (NetworkServer.active)
        {
            kickButton.onClick.AddListener(() =>
            {
                MessageBox.ShowConfirm(L10NManager.instance["ui_label_kickplayer"], L10NManager.instance["ui_hint_kickplayer"], () =>
                {
                    // Kicks through the connection this lobby object belongs to, once the user
                    // confirms the dialog.
                    CAGameLobbyManager.instance.KickPlayer(this.connectionToClient);
                }, null);
            });

            if (isHost)
            {
                this.kickButton.gameObject.SetActive(false);
            }
            else
            {
                this.kickButton.gameObject.SetActive(true);
            }
        }
        else
        {
            this.kickButton.gameObject.SetActive(false);
        }

        // Hooks fire only on later changes, so each one is called once here to show values that
        // were already set before this row existed.
        UpdatePingText(ping);
        UpdateLevel(levelInt);
        UpdateDesignation(designationStr);
        UpdateHeadPotrait(headPotraitPath);

        this.playerNameLabel.text = playerName;
    }

    void OnDestroy()
    {
        SteamConnector.OnNameChanged -= SteamConnector_OnNameChanged;
        // Only the server posts the leave hint, with the player name wrapped in brackets.
        if (this.isServer)
        {
            string[] playerLeaveString = CommonTools.GetL10NParts(L10NManager.instance["ui_message_playerleaveroom"]);
            if (playerLeaveString.Length > 0)
            {
                string message = "[" + playerName + "] " + playerLeaveString[1];
                ChatRoomManager.instance.SendHintMsg(message);
            }
        }

        GameRoomPage.instance.RemoveLobbyPlayer(this);

        if (isLocalPlayer)
        {
            self = null;
        }
    }

    public void SpawnPlayer(int type)
    {
        // type is 1-based: values from 1 to the number of player prefabs are accepted, anything
        // else spawns nothing.
        if (type < 1 || type > PrefabRepertory.instance.playerPrefabs.Count())
        {
            return;
        }

        Vector2 startPosition = GetStartPosition();
        Quaternion startRotation = MapCreater.instance.startPointGameObject.transform.rotation;

        GameObject player = (GameObject)GameObject.Instantiate(PrefabRepertory.instance.playerPrefabs[type - 1], startPosition, startRotation);
        PlayerAction playerAction = player.GetComponent<PlayerAction>();
        playerAction.revivePos = startPosition;

        // Prefab number and character type are in a different order: 1 maps to 1, 2 to 3, 3 to 2
        // and 4 to 0.
        switch (type)
        {
            case 1:
                playerAction.SetCharacterType(1);
                break;
            case 2:
                playerAction.SetCharacterType(3);
                break;
            case 3:
                playerAction.SetCharacterType(2);
                break;   
            case 4:
                playerAction.SetCharacterType(0);
                break;
        }

        // Binds the new object as the player for this lobby entry's connection, using the count of
        // local players as the controller id.
        NetworkServer.AddPlayerForConnection(this.connectionToClient, player, (short)ClientScene.localPlayers.Count);

        if (isServer)
        {
            // Stores the PlayerAction under the connection id so scoring can look it up later.
            PlayerActionScore.SetPlayerAction(this.connectionToClient.connectionId, playerAction);
        }
    }

    public Vector2 GetStartPosition()
    {
        Transform startPointGameObjectTransform = MapCreater.instance.startPointGameObject.transform;
        Vector2 centerPosition = startPointGameObjectTransform.position;
        Vector2 startPosition = Vector2.zero;

        // The offset from the start point depends on the seat index in lobbyPlayers: index 0 gets
        // (-0.2, -0.1), index 1 gets (-0.7, 0.1), up to index 4; any other index, including -1 for
        // an unregistered player, returns Vector2.zero instead of a point near the start.
        switch (GameRoomPage.instance.lobbyPlayers.IndexOf(this))
        {
            case 0:
                startPosition = centerPosition + new Vector2(-0.2f, -0.1f);
                break;
            case 1:
                startPosition = centerPosition + new Vector2(-0.7f, 0.1f);
                break;
            case 2:
                startPosition = centerPosition + new Vector2(0.25f, 0.1f);
                break;
            case 3:
                startPosition = centerPosition + new Vector2(-0.7f, -0.5f);
                break;
            case 4:
                startPosition = centerPosition + new Vector2(0.25f, -0.5f);
                break;
        }

        return startPosition;
    }

    [Command]
    public void CmdSpawnPlayer(int type)
    {
        SpawnPlayer(type);
    }

    void Update()
    {
        // While the local player is in a running game whose map is no longer generating, its init
        // progress is reported every frame.
        if (isLocalPlayer)
        {
            if (MapCreater.instance != null)
            {
                if (CAGameLobbyManager.instance.isPlaying)//地圖生成初始化進度在生成遊戲物品並且已經生成玩家之後
                {
                    if (!MapCreater.instance.isRun)
                    {
                        SyncMapInitProgress(MapCreater.instance.mapInitProgress);
                    }
                }
            }
        }
    }

    [Command]
    public void CmdSyncMapInitProgress(int result)
    {
        this.mapInitProgress = result;
    }

    public void SyncMapInitProgress(int result)
    {
        // Same split as renaming: the server writes the SyncVar itself, a client sends
        // CmdSyncMapInitProgress.
        if (NetworkServer.active)
        {
            this.mapInitProgress = result;
        }
        else
        {
            CmdSyncMapInitProgress(result);
        }
    }

    void StartPing()
    {
        if (isLocalPlayer)
        {
            base.InvokeRepeating("PingHost", 0.0f, m_PingInterval);
        }
    }

    void PingHost()
    {
        // On the host, ping comes from UNetProxyClient in seconds and becomes milliseconds, so
        // 0.045 turns into 45; elsewhere the client's RTT is used and then sent to the server,
        // because only server-side SyncVar writes are synchronized.
        if(NetworkServer.active && isLocalPlayer)
        {
            ping = (int)(UNetProxyClient.instance.ping * 1000);
        }
        else
        {
            ping = CAGameLobbyManager.instance.client.GetRTT();
            CmdChangePing(this.ping);
        }
    }

    void UpdatePingText(int value)
    {
        pingText.text = CommonTools.GetPingString(value);
    }

    //=========================Command==========================
    [Command]
    public void CmdSendByServer(string sender, ChatType type, string msgBody)
    {
        // These Commands let a client route chat, score updates, restarts and rewards through the
        // server, which forwards them to the managers or their Rpc broadcasts.
        ChatRoomManager.instance.SendByServer(sender, type, msgBody);
    }

    //=========================Command==========================
    [Command]
    public void CmdUpdateScoreModel()
    {
        GameManager.instance.RpcOnUpdatePlayersGameData();
    }

    [Command]
    public void CmdRestartGame(bool reset)
    {
        GameManager.instance.RpcRestartGame(reset);
    }

    [Command]
    public void CmdAddRewardToAllPlayers(RewardType rewardType)
    {
        GameManager.instance.RpcAddRewardToAllPlayers(rewardType);
    }

    [Command]
    public void CmdAddRewardByNetId(NetworkInstanceId targetNetId, RewardType rewardType)
    {
        // The target is found on the server by network id, and the reward is granted there.
        PlayerAction playerAction = GameManager.instance.GetPlayerActionByNetId(targetNetId);
        RewardManager.instance.AddReward(playerAction, rewardType);
    }

    [Command]
    public void CmdShowRewardHint(NetworkInstanceId targetNetId, RewardType rewardType)
    {
        GameManager.instance.RpcShowRewardHint(targetNetId, rewardType);
    }
}
