/*
 * Runs the LAN lobby page: it finds rooms on the local network by UDP broadcast, lists them, and
 * lets the player host or join one. After starting the host, a hosting instance broadcasts its
 * serialized hostGameRoomInfo to port 8888 once a second. Every instance listens on that port in a
 * thread-pool callback that adds or replaces rooms by internal IP. Update on the main thread drops
 * rooms whose message counter has not moved within reserveInterval. A repeating refresh copies the
 * room list into pooled toggle items. m_GameRoomInfos also serves as the lock that guards the list
 * and both counter dictionaries across these threads.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using DallaRo.Network.Common.Models.Lobby;
using DallaRo.Network.Common.Utils;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Events;

public class LANGamePage : CAPageBase {
    public static LANGamePage instance { get; private set; }

    [Header("刷新列表按钮")]
    public Button refreshListButton;
    [Header("加入游戏按钮")]
    public Button joinGameButton;
    [Header("自动刷新开关(脚本中没有使用该属性:自动刷新设置于OnEnable和OnDisable方法中'禁用时关闭刷新，启用时打开刷新')")]
    public Toggle autoRefreshSwitch;
    [Header("没有游戏标签")]
    public GameObject noneGameLabel;
    [Header("游戏房间信息输入框")]
    public GameRoomInfoInput gameRoomInfoInput;
    [Header("游戏房间切换项")]
    public GameObject gameRoomToggleItemPrefab;
    [Header("游戏房间容器")]
    public Transform gameRoomContainer;
    [Header("窗口")]
    [SerializeField]
    private RectTransform m_Window;

    //可用游戏房间列表
    private List<GameRoomInfo> m_GameRoomInfos = new List<GameRoomInfo>();
    //房间项池
    private List<GameObject> m_GameRoomItemPool = new List<GameObject>();
    //组件
    private FollowedMouseUI m_FMUI;
    private ToggleGroup m_ToggleGroup;

    // 局域网游戏广播连接
    private UdpClient m_UdpSendClient;
    private UdpClient m_UdpRecvClient;
    private const int BROADCAST_PORT = 8888;
    private IPEndPoint BROADCAST_EP = new IPEndPoint(IPAddress.Broadcast, BROADCAST_PORT);

    [Header("自动刷新时间间隔")]
    public float refreshInterval = 2f;
    [Header("房间超时时间间隔")]
    public float reserveInterval = 3f;

    private float m_Timer = 0f;
    /// <summary>
    /// Holds a counter per room IP that grows with every received broadcast. m_TmpDic keeps the
    /// value seen at the previous Update check, so an unchanged pair means no message arrived in
    /// between.
    /// </summary>
    private Dictionary<string, int> m_GameRoomMsgCounter = new Dictionary<string, int>();
    private Dictionary<string, int> m_TmpDic = new Dictionary<string, int>();

    public ToggleGroup toggleGroup {
        get {
            // Fetched from the room container on first use and cached.
            return m_ToggleGroup ?? (m_ToggleGroup = gameRoomContainer.GetComponent<ToggleGroup>());
        }
    }

    public bool autoRefresh {
        get {
            return autoRefreshSwitch.isOn;
        }
        set {
            if (value) {
                // A non-positive interval is replaced by 0.02 before InvokeRepeating uses it. The
                // IsInvoking check keeps repeated enables from stacking refresh schedules.
                if (refreshInterval <= 0) {
                    refreshInterval = 0.02f;
                }
                if (!IsInvoking("RefreshGameRoomList")) {
                    InvokeRepeating("RefreshGameRoomList", 0, refreshInterval);
                }
            } else {
                CancelInvoke("RefreshGameRoomList");
            }
        }
    }

    protected override void RegisterUIListeners() {
        instance = this;
        // The sockets are opened before the first BeginReceive; if opening fails the error is only
        // logged and receiving never starts.
        InitUdp();
        if (m_UdpRecvClient != null) {
            m_UdpRecvClient.BeginReceive(RecvCallback, null);
        }

        m_FMUI = m_Window.GetComponent<FollowedMouseUI>();
        //首次建房
        //游戏房间底部的信息框确实控件的事件被响应，开始初始化~、
        gameRoomInfoInput.SetOnCreatedAction((gameRoomInfo) => { //CreateGame（回调的一部分）
                                                                //局域网功能必须在本机联网的情况下进行
            if (NetworkUtil.GetNetStatus() == NetworkReachability.NotReachable) {
                MessageBox.ShowHint("网络异常", "您当前的网络环境无法创建局域网游戏，可能原因有:\n　　1.网络电缆异常\n　　2.网络被禁用\n　　3.WLAN模块未启用（笔记本电脑）\n\n请检查后再尝试创建局域网游戏~", null);
                return;
            }
            //有相同房间名则提示，无相同房间名则创建
            lock (m_GameRoomInfos) {
                foreach (var room in m_GameRoomInfos) {
                    if (gameRoomInfo.roomName == room.roomName) {
                        MessageBox.ShowHint("提示", "该房间名已被使用，请更换一个房间名~", null);
                        return;
                    }
                }
            }
            // Page index 2 is the room page; it gets the title and the picked map before the
            // switch.
            GameRoomPage gameRoomPage = (GameRoomPage)CAGameLobbyManager.instance.pageSwitcher.GetPageAtIndex(2);
            gameRoomPage.title = gameRoomInfo.roomName;
            gameRoomPage.currentMapFile = gameRoomInfoInput.mapFilePicker.currentMapFileInfo;
            gameRoomPage.currentMapPackInfo = gameRoomInfoInput.mapFilePicker.currentMapPackInfo;
            MapPackInfo.CurrentMapPackInfo = gameRoomInfoInput.mapFilePicker.currentMapPackInfo;
            gameRoomInfo.mapPackLevel = MapPackInfo.CurrentMapPackInfo.level;
            gameRoomInfo.mapPackName = MapPackInfo.CurrentMapPackInfo.displayPackName;
            gameRoomInfo.mapPackType = (int)MapPackInfo.CurrentMapPackInfo.packType;

            // The manager is flagged as a LAN host before Enable, so the room page shows the start
            // button and hides the ready button.
            CAGameLobbyManager.instance.isHost = true;
            CAGameLobbyManager.instance.isLANGame = true;
            CAGameLobbyManager.instance.hostGameRoomInfo = gameRoomInfo;
            GameRoomPage.instance.Enable();
            CAGameLobbyManager.instance.pageSwitcher.SwitchToIndex(2, () => {
                gameRoomInfoInput.cancelButton.onClick.Invoke(); //重置创建房间输入框的属性
                CAGameLobbyManager.instance.networkAddress = "127.0.0.1";
                CAGameLobbyManager.instance.networkPort = 7777;
                CAGameLobbyManager.instance.StartHost();

                CancelInvoke("SendRoomInfo");
                InvokeRepeating("SendRoomInfo", 0, 1);
            });
        });


        //房间列表刷新按钮（游戏房间按钮）
        refreshListButton.onClick.AddListener(() => {
            //真实的刷新代码
            RefreshGameRoomList();
        });

        //“加入游戏”按钮：监听点击事件
        joinGameButton.onClick.AddListener(() => {
            JoinRoom();
        });
    }

    /// <summary>
    /// 初始化UDP连接
    /// </summary>
    private void InitUdp() {
        try {
            if (m_UdpSendClient == null) {
                // Port 0 lets the system pick a free sending port. The receiver binds the
                // broadcast port on all interfaces, and if that bind throws, the catch below logs
                // it.
                m_UdpSendClient = new UdpClient(0);
            }
            if (m_UdpRecvClient == null) {
                m_UdpRecvClient = new UdpClient(new IPEndPoint(IPAddress.Any, BROADCAST_PORT));
            }
        } catch (Exception e) {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// 发送局域网房间信息
    /// </summary>
    private void SendRoomInfo() {
        // Serializes hostGameRoomInfo as it stands at each call, so player-count changes reach
        // listeners within about a second.
        var infoBytes = FormatterHelper.Serialize(CAGameLobbyManager.instance.hostGameRoomInfo);
        m_UdpSendClient.Send(infoBytes, infoBytes.Length, BROADCAST_EP);
    }

    /// <summary>
    /// 停止发送局域网广播
    /// </summary>
    public void StopSendRoomInfo() {
        CancelInvoke("SendRoomInfo");
    }

    private void RecvCallback(IAsyncResult result) {
        IPEndPoint remotePoint = new IPEndPoint(IPAddress.Any, 0);
        var recvClient = m_UdpRecvClient;
        // OnDestroy clears the field before closing the socket, so a callback that arrives after
        // shutdown returns here without calling EndReceive.
        if (recvClient == null) return; //已关闭（OnDestroy先置空再关闭）
        var infoBytes = recvClient.EndReceive(result, ref remotePoint);
        object obj = FormatterHelper.Deserialize(infoBytes);
        //不是房间信息的数据包也要继续接收
        GameRoomInfo roomInfo = obj as GameRoomInfo;

        // Packets that are not a GameRoomInfo, or that carry this machine's own internal IP, are
        // not listed, but listening continues below in either case.
        if (roomInfo != null && roomInfo.internalIP != CAGameLobbyManager.instance.hostGameRoomInfo.internalIP) {
            //接收回调在线程池中执行，与主线程的 Update 和刷新互斥
            lock (m_GameRoomInfos) {
                // The first message from an IP sets both counters to 0; later ones increment it.
                // The counter wraps from 1000 back to 0, so a counter at 999 becomes 0.
                if (!m_GameRoomMsgCounter.ContainsKey(roomInfo.internalIP)) {
                    m_GameRoomMsgCounter.Add(roomInfo.internalIP, 0);
                    m_TmpDic.Add(roomInfo.internalIP, 0);
                } else {
                    m_GameRoomMsgCounter[roomInfo.internalIP]++;
                    if (m_GameRoomMsgCounter[roomInfo.internalIP] > 999) {
                        m_GameRoomMsgCounter[roomInfo.internalIP] = 0;
                    }
                }
                // Rooms are keyed by internal IP, and a newer broadcast replaces the old entry in
                // place, which keeps the list order stable.
                GameRoomInfo oldRoomInfo = CheckGameRoomByIP(roomInfo.internalIP);
                if (oldRoomInfo == null) {
                    m_GameRoomInfos.Add(roomInfo);
                } else {
                    m_GameRoomInfos[m_GameRoomInfos.IndexOf(oldRoomInfo)] = roomInfo;
                }
            }
        }

        // Re-arming the receive keeps the loop going; each callback handles one datagram.
        m_UdpRecvClient.BeginReceive(RecvCallback, null);
    }

    /// <summary>
    /// 使窗口模糊，启用时调用
    /// </summary>
    public void BlurWindow() {
        BlurUIContainer.instance.Add(m_Window);
        if (m_FMUI != null) {
            m_FMUI.enabled = false;
        }
    }

    /// <summary>
    /// 设置窗口清晰，禁用时调用
    /// </summary>
    public void ResetWindow() {
        //和BlurWindow内的代码组成一个跳动类型的动画效果。。
        BlurUIContainer.instance.Remove(m_Window);
        if (m_FMUI != null) {
            m_FMUI.enabled = true;
        }
    }

    //------------Private--------------------
    //”是“按钮的事件系统组件是开启的，所以一开始页面加载就执行了以下方法~
    private void Start() {
        //滚动条内的房间清空(房间信息的两个示例还是保留着，页面可重复使用)
        gameRoomContainer.RemoveChildren();
        //初始生成房间列表条目(不用做边界判断，游戏房间数量很少)
        while (gameRoomContainer.childCount < 5) {
            CreateGameRoomToggleItem();
        }
    }

    //-----类体2 public--------------------
    //加入房间
    public void JoinRoom() {
        // Needs one active toggle: Update disables the join button while none is on, and a double
        // click calls this only on a selected item.
        var toggles = new List<Toggle>();
        toggles.AddRange(toggleGroup.ActiveToggles());
        var info = toggles[0].GetComponent<GameRoomToggleItem>().model;
        // Full or running rooms are refused based on the last broadcast received for that room.
        if (info.currentPlayerCount >= info.maxPlayerCapacity) {
            MessageBox.ShowHint("提示", "这个房间已达人数上限了，无法加入哦~", null);
            return;
        }
        if (info.isPlaying) {
            MessageBox.ShowHint("提示", "这个房间已经在游戏中了，无法加入哦~", null);
            return;
        }
        // The manager is pointed at the room's internal IP on port 7777, the port the host side
        // listens on.
        CAGameLobbyManager.instance.hostGameRoomInfo = info;
        CAGameLobbyManager.instance.networkAddress = info.internalIP;
        CAGameLobbyManager.instance.networkPort = 7777;
        CAGameLobbyManager.instance.pageSwitcher.GetPageAtIndex(2).title = info.roomName;
        CAGameLobbyManager.instance.isHost = false;
        CAGameLobbyManager.instance.isLANGame = true;
        CommonTools.LoadMapPackData(false);
        if (info.needPassword) {
            // The entered text is compared with info.password; on a mismatch the player stays on
            // this page and no client is started.
            InputBox.ShowSingleWithOutSubTitle("请输入密码", string.Empty, string.Empty, true, pwd => {
                if (pwd != info.password) {
                    MessageBox.ShowHint("提示", "密码不正确~", null);
                    return;
                }
                GameRoomPage.instance.Enable();
                CAGameLobbyManager.instance.pageSwitcher.SwitchToIndex(2, () => {
                    //加入对应局域网的房间
                    CAGameLobbyManager.instance.StartClient();
                });
            });
        } else {
            GameRoomPage.instance.Enable();
            CAGameLobbyManager.instance.pageSwitcher.SwitchToIndex(2, () => {
                //加入对应局域网的房间
                CAGameLobbyManager.instance.StartClient();
            });
        }
    }

    public GameRoomInfo CheckGameRoomByIP(string internalIP) {
        foreach (var roomInfo in m_GameRoomInfos) {
            if (roomInfo.internalIP == internalIP) {
                return roomInfo;
            }
        }
        return null;
    }

    //----类体3 Unity callback-----------
    private void OnEnable() {
        //autoRefresh只是为了让自动刷新开关与程序联动
        autoRefresh = true;
    }

    private void OnDisable() {
        autoRefresh = false;
    }

    private void Update() {
        // Every reserveInterval seconds, each known IP is checked, and if its counter still equals
        // the stored value, no broadcast arrived and its room is removed. For example, with an
        // interval of 3 and one broadcast a second, a live room's counter moves by about 3 between
        // checks. The IP keys stay in both dictionaries, so a returning host resumes counting.
        m_Timer += Time.deltaTime;
        if (m_Timer > reserveInterval) {
            lock (m_GameRoomInfos) {
                foreach (var key in m_GameRoomMsgCounter.Keys) {
                    if (m_GameRoomMsgCounter[key] == m_TmpDic[key]) {
                        //根据其IP清除过时房间
                        foreach (var room in m_GameRoomInfos) {
                            if (room.internalIP == key) {
                                m_GameRoomInfos.Remove(room);
                                break;
                            }
                        }
                    }
                    m_TmpDic[key] = m_GameRoomMsgCounter[key];
                }
            }
            m_Timer = 0;
        }


        //不能选中就禁用
        joinGameButton.interactable = toggleGroup.AnyTogglesOn();

    }

    private void RefreshGameRoomList() {
        // All pooled items are hidden, then the first Count items are shown and reassigned in list
        // order. The pool grows only when rooms outnumber items and never shrinks.
        m_GameRoomItemPool.ForEach(go => {
            go.SetActive(false);
        });
        lock (m_GameRoomInfos) {
            for (int i = 0; i < m_GameRoomInfos.Count; i++) {
                if (i >= m_GameRoomItemPool.Count) {
                    CreateGameRoomToggleItem(); //制作
                }
                m_GameRoomItemPool[i].SetActive(true);
                m_GameRoomItemPool[i].GetComponent<GameRoomToggleItem>().model = m_GameRoomInfos[i];
            }
        }
        //有无可用房间的判断效果：显示或隐藏“无机参战~”条目
        noneGameLabel.SetActive(m_GameRoomInfos.Count == 0);
        print("局域网房间列表刷新成功");
    }

    //制作房间列表项并加入房间项池
    private GameObject CreateGameRoomToggleItem() {
        // Each item joins the shared toggle group so that only one room is selected at a time, and
        // its double click joins only when that item is the selected one.
        var item = Instantiate(gameRoomToggleItemPrefab, gameRoomContainer, false);
        var toggleItem = item.GetComponent<GameRoomToggleItem>();
        toggleItem.toggle.group = toggleGroup;
        //触发加入房间事件
        toggleItem.OnDoubleClick += () => {
            if (toggleItem.toggle.isOn) {
                JoinRoom();//LAN类的实例方法
            }
        };
        // Items start hidden; RefreshGameRoomList shows them as rooms are listed.
        item.SetActive(false);//创造房间不是一定能开启的，所以禁用先。。
        m_GameRoomItemPool.Add(item);
        return item;
    }

    //应用程序关闭时调用，可用于断开网络连接
    private void OnDestroy() {
        // Broadcasting stops first. Errors while closing, such as a socket that InitUdp could not
        // open, are only logged.
        CancelInvoke("SendRoomInfo");
        try {
            var recvClient = m_UdpRecvClient;
            m_UdpRecvClient = null; //先置空再关闭：接收回调据此返回
            recvClient.Close();
            m_UdpSendClient.Close();
        } catch (Exception e) {
            Debug.Log(e);
        }
    }
}
