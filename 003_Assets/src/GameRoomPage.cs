/*
 * Drives the room page a player sees after creating or joining a game: the lobby player list, the
 * ready and start buttons, and the map pack display. RegisterUIListeners publishes the static
 * instance and wires the buttons. Enable and Disable work as a pair, subscribing and unsubscribing
 * the network-state handler. Players enter and leave through AddLobbyPlayer and RemoveLobbyPlayer,
 * which on the host also keep hostGameRoomInfo.currentPlayerCount in step and push it to the lobby
 * manager for rooms that are not LAN games. Leaving by button or by network loss goes through
 * BackToPreviousPage, which switches page and stops the host or client in the switch callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using DallaRo.Network.Common.Utils;
using DallaRo.Network.Plugin.Lobby;

public class GameRoomPage : CAPageBase {
    [Header("玩家信息展示面板")]
    public PlayerInfoShowPanel playerInfoShowPanel;
    [Header("游戏大厅内玩家摆放容器")]
    public Transform lobbyPlayerContainer;
    [Header("准备按钮")]
    public Button readyButton;
    [Header("开始游戏按钮(房主专属)")]
    public Button startButton;
    [Header("返回按钮")]
    public Button backButton;
    [Header("地图名称显示标签")]
    public Text mapNameLabel;
    [Header("地图描述显示标签")]
    public Text mapDescLabel;
    [Header("提示显示")]
    public Text hintDisplay;


    [HideInInspector]
    public List<CALobbyPlayer> lobbyPlayers = new List<CALobbyPlayer>();

    [SerializeField]
    public MapFileInfo currentMapFile = new MapFileInfo();

    private System.Threading.Thread mHostListenThread;
    private System.Threading.Thread mClientRequestThread;

    public enum MapFileSyncState
    {
        None,
        Synching,
        SyncCompleted
    }

    /// <summary>
    /// Assigned in RegisterUIListeners, so it stays null until this page has registered its
    /// listeners; the LAN page calls Enable through it.
    /// </summary>
    public static GameRoomPage instance { get; private set; }

    // 当前地图包信息
    public MapPackInfo currentMapPackInfo { get; set; }

    private const int BUFFER_SIZE = 256;
    private const int MAX_STRING_LENGTH = 64;

    /// <summary>
    /// True when every entry has readyToBegin set, the host's own included; an empty list also
    /// gives true, because TrueForAll returns true for no elements.
    /// </summary>
    public bool isAllReady {
        get {
            return lobbyPlayers.TrueForAll(player => player.readyToBegin);
        }
    }

    //是否有非主机玩家已准备
    public bool hasPlayersReady {
        // Looks only at players that are not the host and reads isReady rather than readyToBegin;
        // the back button uses it to choose which warning the host sees.
        get {
            for (int i = 0; i < lobbyPlayers.Count; i++) {
                if (lobbyPlayers[i].isHost == false
                    && lobbyPlayers[i].isReady) {
                    return true;
                }
            }
            return false;
        }
    }

    public Text mapPackLevelLabel;
    public Text levelCountLabel;
    public Text packNameLabel;
    public Text packDesLabel;
    public Text packEliteLabel;
    public Text packEliteDescLabel;


    //根据连接id查找大厅玩家
    public CALobbyPlayer FindLobbyPlayerByConnId(int connId)
    {
        // Returns null when no player has a connection with this id.
        return lobbyPlayers.Find(player => player.connectionToClient.connectionId == connId);
    }

    //----------------Private-----------
    //注册UI事件监听
    protected override void RegisterUIListeners()
    {
        // Set here, so GameRoomPage.instance is only usable after this registration has run.
        instance = this;
        //“准备”按钮：添加点击事件，发送准备状态消息到服务端
        readyButton.onClick.AddListener(() => {
            var localPlayer = CALobbyPlayer.self;
            if (localPlayer != null)
            {
                // The flag is flipped first, then the matching message is sent and the label
                // switched. The label therefore names what the next click does: after becoming
                // ready it reads as the unready action.
                localPlayer.readyToBegin = !localPlayer.readyToBegin;
                if (localPlayer.readyToBegin)
                {
                    localPlayer.SendReadyToBeginMessage();
                    readyButton.GetComponentInChildren<Text>(true).text = L10NManager.instance["ui_button_unready"];
                }
                else
                {
                    localPlayer.SendNotReadyToBeginMessage();
                    readyButton.GetComponentInChildren<Text>(true).text = L10NManager.instance["ui_button_ready"];
                }
            }
        });

        //“返回”按钮：添加点击事件，跳转界面
        backButton.onClick.AddListener(() => {
            var title = L10NManager.instance["ui_button_exitroom"];
            //房主退房时，如果其他玩家已经有准备状态，则显示警告弹框
            if (CAGameLobbyManager.instance.isHost)
            {
                if (hasPlayersReady)
                {
                    MessageBox.ShowConfirm(title, L10NManager.instance["ui_hint_exitroom1"], () => {
                        BackToPreviousPage();
                        CAGameLobbyManager.instance.RemoveCurrentRoom(); //移除房间信息(各种情况下退出都会执行，包括互联网房间)
                    });
                }
                else
                {
                    MessageBox.ShowConfirm(title, L10NManager.instance["ui_hint_exitroom2"], () => {
                        BackToPreviousPage();
                        CAGameLobbyManager.instance.RemoveCurrentRoom(); //移除房间信息(各种情况下退出都会执行，包括互联网房间)
                    });
                }
            }
            else
            {
                var selfPlayer = CALobbyPlayer.self;
                if (selfPlayer != null)
                {
                    // A guest is asked to confirm only when it has readied up; otherwise, or with
                    // no local player, it leaves at once.
                    if (selfPlayer.readyToBegin)
                    {
                        MessageBox.ShowConfirm(title, L10NManager.instance["ui_hint_exitroom3"], () => {
                            BackToPreviousPage();
                        });
                    }
                    else
                    {
                        BackToPreviousPage();
                    }
                }
                else
                {
                    BackToPreviousPage();
                }
            }
        });

        //大厅容器内没单元格，更改样式会自动滚动到居中（好奇怪..)，所以加载完就清空掉别碰它。。
        lobbyPlayerContainer.RemoveChildren();

        //“开始游戏”按钮
        startButton.onClick.AddListener(() => {
            // Starting the game requires isAllReady; otherwise only a waiting tip is shown.
            if (isAllReady) {
                CAGameLobbyManager.instance.ServerEnterGame();
            } else {
                TipDisplay.instance.Show(L10NManager.instance["ui_hint_waitallready"], 1);
            }
        });

        //隐藏提示标签
        HideHint();
    }

    public void UpdateMapPackUiShow() {
        // Does nothing until currentMapPackInfo is set; the LAN page sets it before calling Enable
        // when hosting.
        if (currentMapPackInfo == null) { return; }
        mapPackLevelLabel.text = MapPackInfo.GetLevelString(currentMapPackInfo.level);
        levelCountLabel.text = currentMapPackInfo.mapNameList.Count.ToString();
        packDesLabel.text = currentMapPackInfo.displayDesc;
        packNameLabel.text = currentMapPackInfo.displayPackName;
        // Elite packs show the challenge-mode texts, and every other pack type shows the
        // casual-mode texts.
        if (currentMapPackInfo.packType == MapPackType.Elite) {
            packEliteLabel.text = L10NManager.instance["ui_button_ChallengeMode"];
            packEliteDescLabel.text = L10NManager.instance["ui_hint_ChallengeMode"];
        } else {
            packEliteLabel.text = L10NManager.instance["ui_button_CasualMode"];
            packEliteDescLabel.text = L10NManager.instance["ui_hint_CasualMode"];
        }
    }

    // 页面激活时调用
    public void Enable() {
        //局域网模式下Temple的大厅玩家介绍面板是不显示的，所以激活时需要显示
        (playerInfoShowPanel).gameObject.SetActive(true);
        //根据当前是否准备，更改“准备按钮”的文字
        var selfPlayer = CALobbyPlayer.self;
        // Uses Unity's object-to-bool check, so a missing or destroyed local player gets the
        // default ready label.
        if (selfPlayer) {
            readyButton.GetComponentInChildren<Text>(true).text = selfPlayer.readyToBegin ?
                    L10NManager.instance["ui_button_unready"] : L10NManager.instance["ui_button_ready"];
        } else {
            readyButton.GetComponentInChildren<Text>(true).text = L10NManager.instance["ui_button_ready"];
        }

        // Host and guest get opposite buttons: only the host can start, and only guests can toggle
        // ready.
        if (CAGameLobbyManager.instance != null)
        {
            //房主才有开始游戏的权限
            startButton.gameObject.SetActive(CAGameLobbyManager.instance.isHost);
            //房主没有准备按钮
            readyButton.gameObject.SetActive(!CAGameLobbyManager.instance.isHost);
        }

        // Each Enable adds the handler once more, so Disable has to run before the next Enable to
        // keep a single subscription.
        NetStateListener.OnNetStateChange += NetStateListener_OnNetStateChange;

        UpdateMapPackUiShow();
    }

    // 页面禁用时调用
    public void Disable() {
        (playerInfoShowPanel).gameObject.SetActive(false);

        NetStateListener.OnNetStateChange -= NetStateListener_OnNetStateChange;
    }

    private void ShowHint(string hint) {
        hintDisplay.gameObject.SetActive(true);
        hintDisplay.text = hint;
    }

    private void HideHint() {
        hintDisplay.gameObject.SetActive(false);
    }

    //网络状态改变回调方法
    private void NetStateListener_OnNetStateChange(NetworkReachability netState) {
        // Only a complete loss of reachability leaves the room; a change between carrier and local
        // network does not.
        if (netState == NetworkReachability.NotReachable) {
            BackToPreviousPage();
            MessageBox.ShowHint(L10NManager.instance["ui_hint_neterror"], L10NManager.instance["ui_hint_neterror"], null);
        }
    }

    //返回上一界面(大厅界面)
    public void BackToPreviousPage() {
        TipDisplay.instance.Hide();
        // The shutdown is passed as the page switcher's callback. It is skipped when the client is
        // no longer connected, so a second call stops nothing.
        CAGameLobbyManager.instance.pageSwitcher.SwitchToPreviousPage(() => {
            if (((NetworkManager)CAGameLobbyManager.instance).IsClientConnected()) {
                if (CAGameLobbyManager.instance.isHost) {
                    CAGameLobbyManager.instance.StopHost();
                    // When the host needed a proxy, the proxy client is also told to destroy the
                    // room after a delay of 0.5.
                    if (CAGameLobbyManager.instance.CheckHostNeedProxy())
                    {
                        UNetProxyClient.instance.SendDestroyMessageDelay(0.5f);
                    }
                }
                else
                {
                    CAGameLobbyManager.instance.StopClientAll();
                }
            }
        });
    }

    public void AddLobbyPlayer(CALobbyPlayer player) {
        //如果列表里已存在则强制不添加(很奇怪为什么会触发两次回调假象的添加)
        if (lobbyPlayers.Contains(player)) {
            return;
        }

        lobbyPlayers.Add(player);
        // Passing false keeps local layout values, so the container positions the player object.
        player.transform.SetParent(lobbyPlayerContainer, false);
        if (CAGameLobbyManager.instance.isHost) {
            // For example, with two players present the count goes from 2 to 3. LAN guests learn
            // it from the next broadcast of hostGameRoomInfo, while online rooms are updated
            // through the lobby manager.
            CAGameLobbyManager.instance.hostGameRoomInfo.currentPlayerCount++;
            if (!CAGameLobbyManager.instance.isLANGame) {
                CAGameLobbyManager.instance.UpdateCurrentRoomPlayerCount();
            }
        }
    }

    public void RemoveLobbyPlayer(CALobbyPlayer player) {
        // Removing a player that was never added changes nothing, so the count cannot drop for it.
        if (lobbyPlayers.Contains(player)) {
            lobbyPlayers.Remove(player);
            if (CAGameLobbyManager.instance.isHost) {
                CAGameLobbyManager.instance.hostGameRoomInfo.currentPlayerCount--;
                if (!CAGameLobbyManager.instance.isLANGame) {
                    CAGameLobbyManager.instance.UpdateCurrentRoomPlayerCount();
                }
            }
        }
    }
}
