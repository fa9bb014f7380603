/*
 * Runs the multiplayer lobby on top of the UNET lobby manager. It chooses between a direct
 * connection and a local proxy based on the host's NAT type, and registers numbered message
 * handlers that drive game start and exit, rescues, scores and kicks. Entering a game loads the
 * play scene additively over the lobby UI, and leaving unloads it and restores that UI. Room state
 * is reported to the lobby service for online games, or stopped from broadcasting for LAN games.
 * Start must run before any room call, because it creates netLobbyManager. On the proxy path,
 * StartClientProxy must run before OnRecvPublicEP, because the first stores the room the second
 * connects to.
 */
using DallaRo.Network.Common.Models.Lobby;
using DallaRo.Network.Plugin.Lobby;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.Networking.Types;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Other scripts reach the active lobby manager through the static instance property, which each
/// enabled copy sets to itself.
/// </summary>
public class CAGameLobbyManager : AdvanceNetworkLobbyManager
{
    /// <summary>
    /// Stays null until OnEnable runs, and is overwritten by whichever copy is enabled last.
    /// </summary>
    public static CAGameLobbyManager instance { get; private set; }
    public PageSwitcher pageSwitcher;
    public bool isPlaying { get; set; }
    public bool isLANGame;
    /// <summary>
    /// When true, RemoveCurrentRoom may remove the room, and OnClientDisconnect skips all of its
    /// client-side handling.
    /// </summary>
    public bool isHost = false;
    //连接控制量
    public bool isStartHost = false;
    public bool isStartClient = false;
    //相机
    public Camera blurUICamera;
    public Canvas screenUICanvas;
    public GameObject[] needActivatingObjects;

    private GameObject m_GameManager;
    private GameObject m_ChatRoomManager;

    //服务端域名
    private static string LOBBY_API_URL { get { return GameConfig.configFile["LobbyApiUrl"]; } }
    //服务器IP
    private static string SERVER_PUBLIC_IP { get { return GameConfig.configFile["ServerPublicIP"]; } }
    //IP获取地址
    private const string PUBLIC_IP_GET_ADDRESS = "http://pv.sohu.com/cityjson?ie=utf-8";

    //房间
    [HideInInspector]
    public bool isProxy = false;
    /// <summary>
    /// Its roomID keys every lobby-service call made here, and ServerEnterGame sets its isPlaying
    /// flag.
    /// </summary>
    public GameRoomInfo hostGameRoomInfo = new GameRoomInfo();   //当游戏创建主机是有用
    /// <summary>
    /// Holds the target room only between StartClientProxy and OnRecvPublicEP, which clears it
    /// after use.
    /// </summary>
    private GameRoomInfo m_TempRoomInfo;
    /// <summary>
    /// Incremented once per rescue by the message 675 handler; the achievement unlocks once the
    /// count reaches 20, and nothing in this class resets it.
    /// </summary>
    public int tempSaveCount = 0;
    [HideInInspector]
    public List<PlayerGameScoreModel> playerScoreList = new List<PlayerGameScoreModel>();   //玩家成绩
    [HideInInspector]
    public List<PlayerGameScoreModel> playerTempScoreList = new List<PlayerGameScoreModel>();//玩家预计成绩
    [HideInInspector]
    public int realConnectionId = -1;//首次连接UNET服务器时，返回的连接ID
    //
    private bool m_KickedFlag;

    /// <summary>
    /// Created in Start, so the room update coroutines would run against null if called earlier.
    /// </summary>
    public static CANetLobbyManager netLobbyManager { get; private set; }

    /// <summary>
    /// Reads fixed index 3, so spawnPrefabs needs at least four entries or the getter throws.
    /// </summary>
    public GameObject scorePropPrefab
    {
        get
        {
            return spawnPrefabs[3];
        }
    }

    void OnEnable()
    {
        instance = this;
    }

    /// <summary>
    /// Copies maxConnections into maxPlayers and enables punchthrough only when online play is
    /// enabled; relay is never used. The empty offlineScene means stopping the network loads no
    /// scene.
    /// </summary>
    public override void Start()
    {
        realConnectionId = -1;
        maxPlayers = maxConnections;
        if (GameConfig.enableOnline)
        {
            connectDirectly = true;
            connectPunchthrough = true;
            connectRelay = false;
        }
        else
        {
            connectDirectly = true;
            connectPunchthrough = false;
            connectRelay = false;
        }
        offlineScene = string.Empty;
        GameConfig.gameMode = GameMode.MultiPlaying;
        netLobbyManager = new CANetLobbyManager(LOBBY_API_URL, SERVER_PUBLIC_IP);
        GlobalObjectsController.OnApplicationQuitEvent += GlobalObjectsController_OnApplicationQuitEvent;
        if (LobbyChatClient.instance != null)
        {
            // Subscribes only if the chat client already exists; getExternalIP is overridden to do
            // nothing, so this event is the only source of externalIP.
            LobbyChatClient.instance.OnRecvPublicIP += instance_OnRecvPublicIP;
        }
        base.Start();
    }

    private void instance_OnRecvPublicIP(string obj)
    {
        // Sets the address and the done flag together, so anything waiting on the flag sees a
        // filled address.
        externalIP = obj;
        isDoneFetchingExternalIP = true;
        Debug.Log("公网IP设置完成");
    }

    private void GlobalObjectsController_OnApplicationQuitEvent()
    {
        RemoveCurrentRoom();
    }

    /// <summary>
    /// Yields immediately, so the base class never fetches the public address itself.
    /// </summary>
    public override IEnumerator getExternalIP()
    {
        yield break;
    }

    /// <summary>
    /// Hosts on loopback port 7777. When a proxy is needed, the proxy learns that port before
    /// hosting starts, then the room name and connection limit are passed on.
    /// </summary>
    public NetworkClient StartHostAll()
    {
        networkAddress = "127.0.0.1";
        networkPort = 7777;
        if (CheckHostNeedProxy())
        {
            UNetProxyClient.instance.SetTargetPort(networkPort);
        }
        return StartHostAll(hostGameRoomInfo.roomName, (uint)maxConnections, true, string.Empty, 0, 0, null);
    }

    public bool CheckHostNeedProxy()
    {
        if (isLANGame)
        {
            return false;
        }
        // LAN games never use the proxy; online hosts use it for symmetric, unknown or UDP-blocked
        // NAT, and connect directly for every other NAT type.
        if (NatTypeTester.natType == NatType.Symmetric || NatTypeTester.natType == NatType.NotObtain || NatTypeTester.natType == NatType.UdpBlocked)
        {
            //Host在$#&%之后都要使用中继服务器
            return true;
        }
        return false;
    }

    public void StartClient(GameRoomInfo roomInfo)
    {
        isProxy = false;
        networkAddress = "127.0.0.1";
        networkPort = 7777;
        if (isLANGame || roomInfo.externalIP == externalIP)
        {
            StartClientAll(roomInfo.externalIP, roomInfo.internalIP, roomInfo.guid, NetworkID.Invalid, string.Empty, string.Empty, null, string.Empty, 0, 0, false);
            return;
        }
        // The host's NAT type picks the route: cone types and unlisted values connect directly,
        // while the three proxy types match CheckHostNeedProxy.
        switch ((NatType)roomInfo.natType)
        {
            case NatType.FullCone:
            case NatType.RestrictedCone:
                StartClientAll(roomInfo.externalIP, roomInfo.internalIP, roomInfo.guid, NetworkID.Invalid, string.Empty, string.Empty, null, string.Empty, 0, 0, false);
                break;
            case NatType.NotObtain:
            case NatType.UdpBlocked:
            case NatType.Symmetric:
                StartClientProxy(roomInfo);
                break;
            default:
                StartClientAll(roomInfo.externalIP, roomInfo.internalIP, roomInfo.guid, NetworkID.Invalid, string.Empty, string.Empty, null, string.Empty, 0, 0, false);
                break;
        }
    }

    //Client使用穿透服务器
    public void StartClientProxy(GameRoomInfo roomInfo)
    {
        // Set before anything else so a later StopClientAll takes the proxy teardown path even if
        // the connection never completes.
        isProxy = true;
        UNetProxyClient.instance.SendBuildMessage();
        // One-shot callback: OnRecvPublicEP clears it after its first call, so a repeated endpoint
        // reply starts nothing twice.
        UNetProxyClient.instance.OnRecvPublicEPAction = OnRecvPublicEP;
        m_TempRoomInfo = roomInfo;
    }

    private void OnRecvPublicEP(string ip, int port)
    {
        UNetProxyClient.instance.SendTargetMessage(m_TempRoomInfo.externalIP, m_TempRoomInfo.externalPort);
        UNetProxyClient.instance.OnRecvPublicEPAction = null;
        m_TempRoomInfo = null;
        networkPort = UNetProxyClient.instance.localPort;
        StartClient();
    }

    public void StopClientProxy()
    {
        // Tears the client down by hand, mirroring StopClient, and also clears the three
        // connection attempts and the deferred connections.
        natHelper.StopPunchingThrough();
        OnStopClient();
        isNetworkActive = false;
        if (client != null)
        {
            client.Disconnect();
            client.Shutdown();
            client = null;
        }
        ClientScene.DestroyAllClientObjects();
        Type t = typeof(NetworkManager);
        // Calls a non-public instance method of NetworkManager by reflection; this relies on a
        // method of exactly this name existing, since GetMethod returns null otherwise.
        MethodInfo method = t.GetMethod("CleanupNetworkIdentities"
        , BindingFlags.NonPublic | BindingFlags.Instance);
        method.Invoke(NetworkManager.singleton, null);
        if (directClient != null && directClient.isConnected)
        {
            directClient.Disconnect();
            directClient.Shutdown();
        }
        if (punchthroughClient != null && punchthroughClient.isConnected)
        {
            punchthroughClient.Disconnect();
            punchthroughClient.Shutdown();
        }
        if (relayClient != null && relayClient.isConnected)
        {
            relayClient.Disconnect();
            relayClient.Shutdown();
        }
        // All three are nulled whether or not they were connected, so the next client start begins
        // from a clean state.
        directClient = punchthroughClient = relayClient = null;
        clientMsgHandlers.Clear();
        deferredConnections.Clear();
        hasEverConnected = false;
        // The proxy is told to drop its session half a second later rather than immediately.
        UNetProxyClient.instance.SendDestroyMessageDelay(0.5f);
    }

    public override void OnStartClient(NetworkClient lobbyClient)
    {
        base.OnStartClient(lobbyClient);
        Debug.Log("OnStartClient");

        // Clearing the kick flag for each new client keeps an earlier kick from changing how the
        // next disconnect is handled.
        isStartClient = true;
        m_KickedFlag = false;

        //add local GameManager and ChatRoomManager if isServer
        if (NetworkServer.active)
        {
            m_GameManager = Instantiate(PrefabRepertory.instance.gameManager);
            NetworkServer.Spawn(m_GameManager);
            m_ChatRoomManager = Instantiate(PrefabRepertory.instance.chatRoomManager);
            NetworkServer.Spawn(m_ChatRoomManager);
        }

        //RegisterClienteMessages
        //GameMsg
        lobbyClient.RegisterHandler((short)674, msg =>
        {
            IntegerMessage connectionIdMsg = msg.ReadMessage<IntegerMessage>();
            realConnectionId = connectionIdMsg.value;
        });
        // The message body picks the action: enter the game, exit it, or start the map once every
        // player has finished loading.
        lobbyClient.RegisterHandler((short)666, msg =>
        {
            GameMsg gameStartMsg = msg.ReadMessage<GameMsg>();
            string body = gameStartMsg.body;
            if (body == "EnG")
            {
                ClientEnterGame();
            }
            else if (body == "ExG")
            {
                ClientExitGame();
            }
            else if (body == "ALC")
            {
                LoadingPage.instance.RunMap();
                Messenger.Broadcast("AllLoadingCompleted");
            }
        });

        // Acts only while the local player is dead. If the localized text splits into fewer than
        // two parts, no hint is shown, but the player is still revived and counted.
        lobbyClient.RegisterHandler((short)670, msg =>
        {
            if (PlayerAction.self.isDead)
            {
                StringMessage content = msg.ReadMessage<StringMessage>();
                string playerName = content.value;
                SteamConnector.AddIntStat(Stat.RESCURED_TIMES, 1);
                string[] parts = CommonTools.GetL10NParts(L10NManager.instance["ui_hint_beenrescued"]);
                if (parts.Length > 1)
                {
                    HUDManager.instance.ShowTextInScreenCenter(parts[0] + " " + playerName + " " + parts[1]);
                }
                PlayerAction.self.SetIsDead(false);
                if (PlayerAction.self.codRecorder == CauseOfDeath.Abyss)
                {
                    SteamConnector.UnlockAchievement(Achievement.ACH_ALMOST_DEAD);
                }
            }
        });

        // Received by the rescuer.
        lobbyClient.RegisterHandler((short)675, msg =>
        {
            StringMessage content = msg.ReadMessage<StringMessage>();
            string rescueInfo = content.value;
            SteamConnector.AddIntStat(Stat.RESCURE_OTHER_TIMES, 1);
            tempSaveCount += 1;
            if (tempSaveCount >= 20)
            {
                SteamConnector.UnlockAchievement(Achievement.ACH_MEDIC);
            }
            string rescuedName = string.Empty;
            string rescuedCOD = string.Empty;
            //playerName, 姓名, timeCost, cod
            string[] parts = rescueInfo.Split('#');
            int length = parts.Length;
            if (length >= 2)
            {
                rescuedCOD = parts[parts.Length - 1];
                for (int i = 0; i < length - 1; i++)
                {
                    rescuedName += parts[i];
                }
            }
            HUDManager.instance.ShowTextInScreenCenter(L10NManager.instance["ui_hint_rescue"] + " " + rescuedName);
            if (rescuedCOD == CauseOfDeath.Abyss.ToString())
            {
                SteamConnector.UnlockAchievement(Achievement.ACH_SAVE_FROM_ABYSS);
            }
        });

        // Registered on the server side: clients report one player's score with body SB or GTS,
        // and the server merges it. The registration repeats each time a client starts, replacing
        // the previous handler.
        NetworkServer.RegisterHandler((short)668, msg =>
        {
            GameMsg playerScoreMsg = msg.ReadMessage<GameMsg>();
            string body = playerScoreMsg.body;
            string jsonPacket = playerScoreMsg.json;
            if (body.Equals("SB") || body.Equals("GTS"))
            {
                PlayerActionScore.UpdateOnePlayerScore(jsonPacket);
            }
        });

        lobbyClient.RegisterHandler((short)669, msg =>
        {
            GameMsg playerScoreMsg = msg.ReadMessage<GameMsg>();
            string body = playerScoreMsg.body;
            if (body.Equals("GSL"))
            {
                string jsonPacket = playerScoreMsg.json;
                // GSL only fills the score form, and the list is a local, so the field of the same
                // name stays unchanged.
                List<PlayerGameScoreModel> playerScoreList = JsonMapper.ToObject<List<PlayerGameScoreModel>>(jsonPacket);
                Debug.Log("ClientReceiveScoreMsg");
                GameScoreFormPanel.instance.LoadPlayerGameInfos(playerScoreList);
            }
            else if (body.Equals("GTSL"))
            {
                string jsonPacket = playerScoreMsg.json;
                List<PlayerGameScoreModel> playerScoreList = JsonMapper.ToObject<List<PlayerGameScoreModel>>(jsonPacket);
                // GTSL copies the local player's entry into its own state when one is found, then
                // gives the full list to both score panels.
                PlayerGameScoreModel localPlayerScoreModel = PlayerGameScoreModel.FindLocalScoreModel(playerScoreList);
                if (localPlayerScoreModel != null)
                {
                    PlayerActionScore.ApplyScoreModelDataToSelf(localPlayerScoreModel);
                }
                GameScoreFormPanel.instance.SetPlayerGameInfoModels(playerScoreList);
                GameScoreTempFormPanel.instance.SetPlayerGameInfoModels(playerScoreList);
                Debug.Log("玩家数据更新");
            }
        });


        lobbyClient.RegisterHandler((short)672, msg =>
        {
            GameMsg playerScoreMsg = msg.ReadMessage<GameMsg>();
            string body = playerScoreMsg.body;
            string jsonPacket = playerScoreMsg.json;
            if (body.Equals("PS"))
            {
                Debug.Log("更新本地成绩为从服务器发回的成绩");
                // Overwrites the local score model with the server's copy.
                GameManager.instance.selfScoreModel = JsonMapper.ToObject<PlayerGameScoreModel>(jsonPacket);
            }
        });
    }

    public override void OnStopClient()
    {
        base.OnStopClient();
        Debug.Log("OnStopClient");

        isStartClient = false;
    }

    public override void OnMultiClientConnect(NetworkConnection conn)
    {
        base.OnMultiClientConnect(conn);
    }

    public override void OnClientConnect(NetworkConnection conn)
    {
        base.OnClientConnect(conn);
        // Registered per connection after the base connect, so kick messages arriving on this
        // connection reach KickedMessageHandler.
        conn.RegisterHandler((short)673, KickedMessageHandler);
    }

    public override void OnLobbyServerConnect(NetworkConnection conn)
    {
        base.OnLobbyServerConnect(conn);
        // Tells each new connection its own id, which the client stores in realConnectionId.
        NetworkServer.SendToClient(conn.connectionId, (short)674, new IntegerMessage(conn.connectionId));
    }

    public override void OnLobbyServerDisconnect(NetworkConnection conn)
    {
        base.OnLobbyServerDisconnect(conn);

    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        base.OnClientDisconnect(conn);
        // Hosts skip this. A kicked client goes back a page and stops; after a win or loss it
        // stops silently; otherwise a dialog appears, after which the client leaves the game scene
        // if playing or goes back a page and stops.
        if (!isHost)
        {
            if (!m_KickedFlag)
            {
                if(GameManager.instance != null && (GameManager.instance.currentGameState == GameManager.GamingState.GameWin
                    || GameManager.instance.currentGameState == GameManager.GamingState.GameLost))
                {
                    //游戏结束后再退出不弹框
                    StopClientAll();
                }
                else
                {
                    MessageBox.ShowHint(L10NManager.instance["ui_label_hint"], L10NManager.instance["ui_hint_disconnectfromhost"], () =>
                    {
                        if (isPlaying)
                        {
                            ClientExitGame();
                        }
                        else
                        {
                            pageSwitcher.SwitchToPreviousPage(() =>
                            {
                                StopClientAll();
                            });
                        }
                    });
                }
            }
            else
            {
                pageSwitcher.SwitchToPreviousPage(() =>
                {
                    StopClientAll();
                });

            }

        }
    }

    public void StopClientAll()
    {
        // Picks the teardown matching how the client connected, then clears isProxy for the next
        // connection.
        if (isProxy)
        {
            StopClientProxy();
        }
        else
        {
            StopClient();
        }
        isProxy = false;
    }

    public override void OnLobbyClientExit()
    {
        base.OnLobbyClientExit();
        Debug.Log("OnLobbyClientExit");
    }

    public override void OnClientError(NetworkConnection conn, int errorCode)
    {
        base.OnClientError(conn, errorCode);
    }

    public override void OnLobbyServerPlayersReady()
    {

    }

    public override void OnLobbyStartHost()
    {
        Debug.Log("OnLobbyStartHost");
        isStartHost = true;
    }

    public override void OnLobbyStopHost()
    {
        Debug.Log("OnLobbyStopHost");
        // Marks clients not ready before the room is removed from the lobby.
        NetworkServer.SetAllClientsNotReady();
        RemoveCurrentRoom();

        isStartHost = false;
    }

    public override void OnLobbyClientEnter()
    {
        base.OnLobbyClientEnter();
    }
    #region Server Only

    /// <summary>
    /// Spawns scene objects, announces the start in chat, and broadcasts the enter body on 666. The
    /// host's own client gets it too and loads the play scene. Online rooms are then marked with
    /// state 1.
    /// </summary>
    public void ServerEnterGame()
    {
        NetworkServer.SpawnObjects();
        GameMsg gameStartMsg = new GameMsg("EnG");
        ChatRoomManager.instance.SendHintMsg(L10NManager.instance["ui_message_gamestart"]);
        NetworkServer.SendToAll((short)666, gameStartMsg);

        hostGameRoomInfo.isPlaying = true;
        if (!isLANGame) StartCoroutine(netLobbyManager.UpdateRoomState(hostGameRoomInfo.roomID, 1));
    }

    #endregion

    #region Client Only

    public void ClientEnterGame()
    {
        // The callback is set before switching, so it runs once the play scene is active: it hides
        // the lobby objects, canvas and blur camera, then rebuilds the map.
        SceneSwitcher.instance.newSceneActiveCallback = () =>
        {
            //cancel camera rendering
            foreach (GameObject go in needActivatingObjects)
            {
                go.SetActive(false);
            }
            isPlaying = true;
            screenUICanvas.enabled = false;
            blurUICamera.enabled = false;
            OnPlaySceneWasLoaded();
        };
        SceneSwitcher.instance.SwitchToSceneName(playScene, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Order matters: unlock the cursor, go back a page, and remove the GameManager before the
    /// unload. Network shutdown and UI restore wait for the unload callback.
    /// </summary>
    public void ClientExitGame()
    {
        //隐藏UI，使光标可显示
        if (CursorController.instance != null)
        {
            CursorController.instance.cursorLockMode = CursorLockMode.None;
        }
        pageSwitcher.SwitchToPreviousPage();
        if (GameManager.instance != null)
        {
            GameManager.instance.RemoveSelf();
        }
        SceneSwitcher.instance.UnloadAddtiveScene(playScene, () =>
        {
            MapCreater.instance.Stop();
            isPlaying = false;
            // The host stops hosting and, if it hosted through the proxy, asks the proxy to drop
            // its session; a plain client uses StopClientAll instead.
            if (NetworkServer.active)
            {
                NetworkServer.SetAllClientsNotReady();
                StopHost();
                if (instance.CheckHostNeedProxy())
                {
                    UNetProxyClient.instance.SendDestroyMessageDelay(0.5f);
                }
            }
            else
            {
                StopClientAll();
            }
            foreach (GameObject go in needActivatingObjects)
            {
                go.SetActive(true);
            }
            screenUICanvas.enabled = true;
            blurUICamera.enabled = true;
            AudioManager.instance.PlayBGM(BGM.EW1_part3, true, 1f, 0.25f);
        });
    }

    void OnPlaySceneWasLoaded()
    {
        // Runs the map rebuild as a coroutine on this object, passing true.
        StartCoroutine(GameManager.instance.ReCreateMap(true));
    }

    //合并后不走预制体这条路直接在场景中生成就行
    //多余
    [Obsolete]
    public void SpawnAllPlayers()
    {
        // On the host, each occupied lobby slot's connection gets a new game player at the start
        // point, keeping only x and y of the spawn position.
        if (NetworkServer.active)
        {
            Transform spawnPoint = MapCreater.instance.startPointGameObject.transform;
            for (int i = 0; i < lobbySlots.Length; ++i)
            {
                CALobbyPlayer item = lobbySlots[i] as CALobbyPlayer;
                if (item != null)
                {
                    NetworkIdentity playerIdentity = item.GetComponent<NetworkIdentity>();
                    Vector2 spawnPosition = new Vector2(spawnPoint.position.x, spawnPoint.position.y);
                    Quaternion spawnRotation = spawnPoint.rotation;
                    GameObject go = Instantiate(gamePlayerPrefab, spawnPosition, spawnRotation);
                    NetworkServer.ReplacePlayerForConnection(playerIdentity.connectionToClient, go, item.playerControllerId);
                }
            }
        }
    }

    #endregion

    //Server only
    public void UpdateCurrentRoomPlayerCount()
    {
        // Pushes the room's stored player count to the lobby service.
        StartCoroutine(netLobbyManager.UpdateRoomPlayerCount(hostGameRoomInfo.roomID, hostGameRoomInfo.currentPlayerCount));
    }
    //Server Only
    public void UpdateCurrentRoomPing(int ping)
    {
        // Stores the ping locally before sending it, so hostGameRoomInfo stays in step with what
        // was reported.
        hostGameRoomInfo.ping = ping;
        StartCoroutine(netLobbyManager.UpdateRoomPing(hostGameRoomInfo.roomID, hostGameRoomInfo.ping));
    }
    public void RemoveCurrentRoom()
    {
        //只能让host移除
        if (instance != null && isHost)
        {
            if (!isLANGame)
            {
                StartCoroutine(netLobbyManager.RemoveRoom(hostGameRoomInfo.roomID));
            }
            else
            {
                LANGamePage.instance.StopSendRoomInfo();
            }
            Debug.Log("移除当前房间");
        }
    }

    public void KickPlayer(NetworkConnection conn)
    {
        // Sends an empty kick message on 673, handled by KickedMessageHandler on that client.
        conn.Send((short)673, new KickMsg());
    }

    //KickMessage
    public void KickedMessageHandler(NetworkMessage netMsg)
    {
        // Set first so the disconnect that follows takes the kicked branch in OnClientDisconnect
        // instead of showing the disconnect dialog.
        m_KickedFlag = true;
        TipDisplay.instance.Show(L10NManager.instance["ui_hint_beenkicked"]);
        pageSwitcher.SwitchToPreviousPage(() =>
        {
            StopClientAll();
        });
    }
}
