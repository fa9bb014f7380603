/*
 * Drives the online lobby page: it lists rooms fetched from the lobby server, lets the player join
 * one or host a new one, and shows chat status and the detected NAT type. Room entries are pooled
 * toggle items under gameRoomContainer, refreshed by a repeating Invoke while the page is enabled.
 * Hosting fills in a GameRoomInfo, may wait for a proxy to report its public port, and then
 * creates the room through a coroutine; joining starts a client. Both paths set m_RunTimeOutTimer.
 * Update uses it to move to the room page once a connection is made, or to report failure after
 * CONNECT_TIME_OUT seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DallaRo.Network.Common.Models.Lobby;
using System;
using CAcidServerCommon.Model;
using DallaRo.Network.Plugin.Lobby;
using DallaRo.Network.Common.Defines.Chat;
using DallaRo.Network.Common.Utils;

public class OnlineGamePage : CAPageBase
{
    [Header("UI引用")]
    public ScrollRect scrollRect;
    public Button joinOnlineGameBtn;
    public Button refreshListButton;
    public Transform gameRoomContainer;    
    public bool autoRefresh
    {
        get { return m_AutoRefresh; }
        set
        {
            m_AutoRefresh = value;
            if (value)
            {
                // A non-positive interval is raised to 0.02 s; for example, refreshInterval 0
                // becomes one refresh every 20 ms.
                if (refreshInterval <= 0)//限制最高只能在20ms内刷新一次
                {
                    refreshInterval = 0.02f;
                }

                // The IsInvoking check keeps a second repeating schedule from stacking up. Because
                // of it, a changed refreshInterval only applies after autoRefresh is turned off
                // and on again. The first refresh comes 0.5 s after enabling.
                if (!IsInvoking("RefreshGameRoomList"))
                {
                    InvokeRepeating("RefreshGameRoomList", 0.5f, refreshInterval);
                }                
            }
            else
            {
                CancelInvoke("RefreshGameRoomList");
            }
        }
    }
    /// <summary>
    /// In seconds; read only when autoRefresh is switched on.
    /// </summary>
    public float refreshInterval = 5;

    /// <summary>
    /// The latest server list, replaced wholesale on each successful refresh; pool item i shows
    /// room i.
    /// </summary>
    List<GameRoomInfo> m_GameRoomInfos = new List<GameRoomInfo>();
    /// <summary>
    /// Grows when the server returns more rooms than it holds; entries beyond the current room
    /// count stay hidden.
    /// </summary>
    List<GameObject> m_GameRoomItemPool = new List<GameObject>();
    private bool m_AutoRefresh;
    public GameObject noneGameLabel;
    public Text natTypeLabel;

    public GameRoomInfoInput gameRoomInfoInput;
    public GameObject gameRoomToggleItemPrefab;    

    private IndexToggleGroup m_ToggleGroup;

    public IndexToggleGroup toggleGroup
    {
        get
        {
            // m_ToggleGroup is not assigned in this class, so this falls back to the
            // IndexToggleGroup on gameRoomContainer.
            return m_ToggleGroup ?? gameRoomContainer.GetComponent<IndexToggleGroup>();
        }
    }

    [SerializeField]
    RectTransform m_Window;

    /// <summary>
    /// Pairs with ResetWindow: the mouse-following component is disabled while the window is
    /// blurred and re-enabled on reset. m_FMUI is null until RegisterUIListeners has run.
    /// </summary>
    public void BlurWindow()
    {
        BlurUIContainer.instance.Add(m_Window);
        if (m_FMUI != null)
        {
            m_FMUI.enabled = false;
        }
    }
    
    public void ResetWindow()
    {
        BlurUIContainer.instance.Remove(m_Window);
        if (m_FMUI != null)
        {
            m_FMUI.enabled = true;
        }
    }

    protected override void RegisterUIListeners()
    {                
        refreshListButton.onClick.AddListener(() =>
        {
            RefreshGameRoomList();
        });

        joinOnlineGameBtn.onClick.AddListener(() =>
       {
           JoinRoom();
       });

        // The window may lack FollowedMouseUI, which is why BlurWindow and ResetWindow check
        // m_FMUI for null.
        m_FMUI = m_Window.GetComponent<FollowedMouseUI>();
    }

    FollowedMouseUI m_FMUI;

    /// <summary>
    /// Set when a host or join attempt starts, and cleared when it succeeds, fails or times out;
    /// m_TimeOutTimer counts the seconds since it was set.
    /// </summary>
    bool m_RunTimeOutTimer;
    float m_TimeOutTimer;
    const float CONNECT_TIME_OUT = 10f;

    void Start()
    {        
        // These subscriptions are removed in OnDestroy, so the static NAT event and the chat
        // singleton stop calling a destroyed page.
        NatTypeTester.OnObtainNatType += NatTypeTester_OnObtainNatType;
        //连接到聊天服务器
        User user = UserInfoManager.instance.GetLoginUser();
        // With no logged-in user, chat connects as "Test" with level 0.
        string userName = user == null ? "Test" : user.PlayerName;
        LobbyChatClient.instance.scrollRect.gameObject.SetActive(false);
        LobbyChatClient.instance.scrollRect.gameObject.SetActive(true);
        LobbyChatClient.instance.ClearChat();
        LobbyChatClient.instance.Connected += instance_Connected;
        LobbyChatClient.instance.Error += instance_Error;
        LobbyChatClient.instance.Disconnected += instance_Disconnected;
        LobbyChatClient.instance.Connect(userName, user == null ? (ushort)0 : (ushort)user.Lv);

        // Clears the container, then creates five hidden pooled items up front;
        // RefreshGameRoomList adds more only when the server returns more rooms.
        gameRoomContainer.RemoveChildren();
        while (gameRoomContainer.childCount < 5)
        {
            CreateGameRoomToggleItem();
        }

        gameRoomInfoInput.SetOnCreatedAction(gameRoomInfo =>
        {
            // Room creation is refused outright when Unity reports no network.
            if (NetworkUtil.GetNetStatus() == NetworkReachability.NotReachable)
            {
                MessageBox.ShowHint(L10NManager.instance["ui_label_neterror"], L10NManager.instance["ui_hint_neterror"], null);
                return;
            }

            // The page at switcher index 2 is cast to GameRoomPage and prepared before the room
            // exists.
            GameRoomPage page = (GameRoomPage)CAGameLobbyManager.instance.pageSwitcher.GetPageAtIndex(2);
            page.title = gameRoomInfo.roomName;
            page.currentMapFile = gameRoomInfoInput.mapFilePicker.currentMapFileInfo;
            page.currentMapPackInfo = gameRoomInfoInput.mapFilePicker.currentMapPackInfo;
            MapPackInfo.CurrentMapPackInfo = gameRoomInfoInput.mapFilePicker.currentMapPackInfo;//设置当前选中地图包信息

            CAGameLobbyManager.instance.isHost = true;
            CAGameLobbyManager.instance.isLANGame = false;

            gameRoomInfo.roomID = SteamConnector.GetSteamID();
            gameRoomInfo.guid = NATTraversal.NATHelper.singleton.guid;
            gameRoomInfo.mapPackLevel = MapPackInfo.CurrentMapPackInfo.level;
            gameRoomInfo.mapPackName = MapPackInfo.CurrentMapPackInfo.displayPackName;
            gameRoomInfo.mapPackType = (int)MapPackInfo.CurrentMapPackInfo.packType;
            // The public address comes from CAGameLobbyManager.externalIP when set, otherwise from
            // the NAT test; if both are empty, whatever externalIP the input already held is kept.
            if (!string.IsNullOrEmpty(CAGameLobbyManager.instance.externalIP))
            {
                gameRoomInfo.externalIP = CAGameLobbyManager.instance.externalIP;
            }
            else if (!string.IsNullOrEmpty(NatTypeTester.publicIP))
            {
                gameRoomInfo.externalIP = NatTypeTester.publicIP;
            }

            gameRoomInfo.natType = (int)NatTypeTester.natType;
            CAGameLobbyManager.instance.hostGameRoomInfo = gameRoomInfo;     
                        
            // With a proxy, room creation waits until OnRecvPublicEP delivers the proxy's public
            // port; without one it happens at once.
            if(CAGameLobbyManager.instance.CheckHostNeedProxy())
            {
                UNetProxyClient.instance.SendBuildMessage();
                UNetProxyClient.instance.OnPingChangeAction = OnPingChange;//增加一个ping值监听，以后可能有用
                UNetProxyClient.instance.OnRecvPublicEPAction = OnRecvPublicEP;//监听外网端点返回
            }
            else
            {
                CreateRoom();
            }
            // These run as soon as the request is sent, before the server answers.
            TipDisplay.instance.Show(L10NManager.instance["ui_hint_roomcreating"]);
            SceneSwitcher.instance.background.FadeIn(null, 0.25f);
            gameRoomInfoInput.cancelButton.onClick.Invoke();            

            // Reset before enabling, so time from an earlier attempt does not count toward this
            // one.
            m_TimeOutTimer = 0;
            m_RunTimeOutTimer = true;
        });
    }

    void instance_Disconnected()
    {
        LobbyChatClient.instance.DisplayMessage(FormatterHelper.GetHtmlColorString("[" + L10NManager.instance["ui_label_chatdisconnected"] + "]", MessageColor.SYSTEM));
    }

    void instance_Connected()
    {
        LobbyChatClient.instance.DisplayMessage(FormatterHelper.GetHtmlColorString("[" + L10NManager.instance["ui_label_chatconnected"] + "]", MessageColor.SYSTEM));
    }

    void instance_Error()
    {
        LobbyChatClient.instance.DisplayMessage(FormatterHelper.GetHtmlColorString("[" + L10NManager.instance["ui_label_chaterror"] + "]", MessageColor.SYSTEM));
    }

    void OnPingChange(float ping)
    {
        print("Ping值：" + ping + "秒");
        // Converts seconds to whole milliseconds, truncated: 0.0457 s becomes 45.
        CAGameLobbyManager.instance.UpdateCurrentRoomPing((int)(ping * 1000));
    }

    void OnRecvPublicEP(string externalIP, int externalPort)//监听UNetProxy返回的外网地址和端口
    {
        // Cleared first so that a repeated reply cannot create a second room.
        UNetProxyClient.instance.OnRecvPublicEPAction = null;//移除监听
        CAGameLobbyManager.instance.hostGameRoomInfo.externalPort = externalPort;
        CreateRoom();
    }

    void CreateRoom()//创建房间
    {
        // The coroutine runs on CAGameLobbyManager rather than on this page, so it keeps running
        // if this page is disabled during the request.
        CAGameLobbyManager.instance.StartCoroutine(CAGameLobbyManager.netLobbyManager.CreateRoom(CAGameLobbyManager.instance.hostGameRoomInfo, 
            result =>//创建房间后的回调
        {
            // Any answer stops the timeout, so Update will not report failure for this attempt.
            m_RunTimeOutTimer = false;
            string succeedString = L10NManager.instance["ui_hint_roomcreatesucceed"];
            string failedString = L10NManager.instance["ui_hint_roomcreatefailed"];
            switch (result)//创建房间状态
            {
                case 1://成功
                    TipDisplay.instance.Show(succeedString, 1f);
                    //进入游戏房间
                    GameRoomPage.instance.Enable();
                    CAGameLobbyManager.instance.pageSwitcher.SwitchToIndex(2,
                        () =>
                        {
                            gameRoomInfoInput.cancelButton.onClick.Invoke();
                            // Hosting starts only after the page switch finishes, inside its
                            // completion callback.
                            CAGameLobbyManager.instance.StartHostAll();
                        }, false);
                    break;
                case 0://失败
                    TipDisplay.instance.Show(failedString, 1f);
                    break;
                case 2://请求时失败（超时/断网等）
                    TipDisplay.instance.Show(failedString, 1f);                    
                    break;
            }
            // Runs for every result code, undoing the FadeIn started when the room was requested.
            SceneSwitcher.instance.background.FadeOut(null, 0.25f);
        }));
    }

    void NatTypeTester_OnObtainNatType(NatType obj)
    {
        ShowNatType(obj);
    }

    void OnDestroy()
    {
        NatTypeTester.OnObtainNatType -= NatTypeTester_OnObtainNatType;
        LobbyChatClient.instance.Connected -= instance_Connected;
        LobbyChatClient.instance.Error -= instance_Error;
        LobbyChatClient.instance.Disconnected -= instance_Disconnected;
    }

    void OnEnable()
    {
        // Together with OnDisable, this ties room list polling to whether the page is enabled.
        ShowNatType(NatTypeTester.natType);
        autoRefresh = true;        
    }

    void ShowNatType(NatType natType)
    {
        string labelBegin = L10NManager.instance["ui_label_nattype"];
        // The label uses NatTypeTester.natType. While it is NotObtain, the label reads unknown and
        // detection starts; OnObtainNatType later calls back here to update the label.
        if (NatTypeTester.natType == NatType.NotObtain)
        {
            natTypeLabel.text = labelBegin + ":" + L10NManager.instance["ui_label_unknown"];
            NatTypeTester.StartGetNatType();//获取Nat类型
        }
        else
        {
            // The NAT type is shown as its numeric enum value.
            natTypeLabel.text = labelBegin + ":" + (int)NatTypeTester.natType;
        }
    }

    void OnDisable()
    {
        autoRefresh = false;
    }    

    void Update()
    {
        // Join is possible only while a room toggle is selected, which JoinRoom relies on when it
        // reads toggleGroup.currentToggle.
        joinOnlineGameBtn.interactable = toggleGroup.AnyTogglesOn();        

        if (m_RunTimeOutTimer)
        {
            m_TimeOutTimer += Time.deltaTime;
            // Time.deltaTime adds up only while Update runs, so the attempt fails once about ten
            // seconds of enabled-page time have passed since it started.
            if (m_TimeOutTimer >= CONNECT_TIME_OUT)//超时，需要停止连接  
            {
                // A joining client that is still unconnected is stopped; for a host, only the
                // failure hint is shown.
                if (!CAGameLobbyManager.instance.isHost)
                {
                    if (!CAGameLobbyManager.instance.IsClientConnected())
                    {
                        TipDisplay.instance.Show(L10NManager.instance["ui_hint_roomconnectingfailed"], 1f);//显示连接失败信息
                        CAGameLobbyManager.instance.StopClientAll();
                    }                                        
                }
                else
                {
                    TipDisplay.instance.Show(L10NManager.instance["ui_hint_roomconnectingfailed"], 1f);//显示连接失败信息
                }
                
                m_RunTimeOutTimer = false;
                // Runs in both branches once the timeout fires.
                UnityEngine.Networking.NetworkTransport.Shutdown();//解决退出bug
                SceneSwitcher.instance.background.FadeOut(null, 0.25f);                
            }
        }

        if (CAGameLobbyManager.instance.IsClientConnected())//如果客户端已连接，则跳转至游戏房间
        {
            // Acted on only while an attempt is pending, so an existing connection does not repeat
            // the page switch every frame.
            if (m_RunTimeOutTimer)
            {
                // For a host, the switch to the room page happens in CreateRoom's callback
                // instead.
                if (!CAGameLobbyManager.instance.isHost)
                {
                    TipDisplay.instance.Show(L10NManager.instance["ui_hint_connectsuccess"], 1f);//显示连接成功信息
                    GameRoomPage.instance.Enable();//启用游戏房间页面
                    CAGameLobbyManager.instance.pageSwitcher.SwitchToIndex(2, null, false);//切换入游戏房间界面
                }                
                m_RunTimeOutTimer = false;
                SceneSwitcher.instance.background.FadeOut(null, 0.25f);
            }            
        }        
    }

    void JoinRoom()
    {
        string hintTitle = L10NManager.instance["ui_label_hint"];
        GameRoomInfo info = toggleGroup.currentToggle.GetComponent<GameRoomToggleItem>().model;
        // Full rooms are rejected: with 4 of 4 players the hint is shown and nothing else changes.
        if (info.currentPlayerCount >= info.maxPlayerCapacity)
        {
            MessageBox.ShowHint(hintTitle, L10NManager.instance["ui_hint_roomfull"], null);
            return;
        }
        if (info.isPlaying)
        {
            MessageBox.ShowHint(hintTitle, L10NManager.instance["ui_hint_roomplaying"], null);
            return;
        }
        // Set before the password prompt, so they are already in place when StartClient runs
        // inside its callback.
        CAGameLobbyManager.instance.hostGameRoomInfo = info;
        CAGameLobbyManager.instance.pageSwitcher.GetPageAtIndex(2).title = info.roomName;
        CAGameLobbyManager.instance.isHost = false;
        CAGameLobbyManager.instance.isLANGame = false;

        CommonTools.LoadMapPackData(false);//加载地图包数据

        if (info.needPassword)
        {
            InputBox.ShowSingleWithOutSubTitle(L10NManager.instance["ui_hint_enterpassword"], string.Empty, string.Empty, true, (pwd) =>
            {
                // The typed text is compared with info.password from the room list; a mismatch
                // only shows a hint and starts no connection.
                if (pwd != info.password)
                {
                    MessageBox.ShowHint(hintTitle, L10NManager.instance["ui_hint_pwderror"], null);
                    return;
                }
                CAGameLobbyManager.instance.StartClient(info);
                TipDisplay.instance.Show(L10NManager.instance["ui_hint_roomconnecting"]);
                m_RunTimeOutTimer = true;
                m_TimeOutTimer = 0;
                SceneSwitcher.instance.background.FadeIn(null, 0.25f);//屏蔽输入
            });
        }
        else
        {
            CAGameLobbyManager.instance.StartClient(info);
            SceneSwitcher.instance.background.FadeIn(null, 0.25f);//屏蔽输入
            TipDisplay.instance.Show(L10NManager.instance["ui_hint_roomconnecting"]);
            m_RunTimeOutTimer = true;
            m_TimeOutTimer = 0;
        }
    }

    void RefreshGameRoomList()
    {
        StartCoroutine(CAGameLobbyManager.netLobbyManager.GetRoomList(list =>
        {
            // A null list means the request failed, so the current display is left as it was.
            if (list == null)
            {
                return;
            }            
            m_GameRoomInfos.Clear();
            m_GameRoomInfos.AddRange(list);
            // Every pooled item is hidden first, then items 0..Count-1 are reused in order; with 5
            // pooled items and 7 rooms, two more are created.
            m_GameRoomItemPool.ForEach(go => { go.SetActive(false); });
            for (int i = 0; i < m_GameRoomInfos.Count; i++)
            {
                if (i >= m_GameRoomItemPool.Count)//房间个数超过池子的个数，则添加池子
                {
                    CreateGameRoomToggleItem();
                }
                // Rooms already playing stay hidden but still take their pool slot.
                m_GameRoomItemPool[i].SetActive(!m_GameRoomInfos[i].isPlaying);
                m_GameRoomItemPool[i].GetComponent<GameRoomToggleItem>().model = m_GameRoomInfos[i];
            }
            // The label follows the raw room count, so a list made only of playing rooms shows
            // neither rooms nor the label.
            noneGameLabel.SetActive(m_GameRoomInfos.Count == 0);
        }));
    }

    GameObject CreateGameRoomToggleItem()
    {        
        // Parented without keeping its world position, so the container's layout places it.
        GameObject go = Instantiate(gameRoomToggleItemPrefab, gameRoomContainer, false);
        GameRoomToggleItem toggleItem = go.GetComponent<GameRoomToggleItem>();
        toggleItem.toggle.group = toggleGroup;

        // A double-click joins only when this item's toggle is on, and JoinRoom reads
        // toggleGroup.currentToggle, so the selected item is the one joined.
        toggleItem.OnDoubleClick += () =>
        {
            if (toggleItem.toggle.isOn)
            {                
                JoinRoom();
            }
        };
        
        // Starts hidden; RefreshGameRoomList activates it once it has a room to show.
        go.SetActive(false);
        m_GameRoomItemPool.Add(go);        
        return go;
    }
}
