/*
 * A lobby chat client that drives a Unity UI over a SuperSocket TCP session. Incoming bytes are
 * joined until a newline, parsed into ChatMessage objects, and formatted as rich text. Because
 * session events run on other threads, the text is queued in a locked buffer and appended to the
 * label in Update. Update also turns closed and reconnected flags into stopping and restarting the
 * heartbeat. A background thread retries the connection after a drop, and the send button is
 * locked for a countdown after each message.
 */
using DallaRo.Network.Common.Defines.Chat;
using DallaRo.Network.Common.Models.Chat;
using DallaRo.Network.Common.Utils;
using SuperSocket.ClientEngine;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Text;
using UnityEngine.UI;
using UnityEngine;

public class LobbyChatClient : MonoBehaviour
{
    public static LobbyChatClient instance;

    /// <summary>
    /// Created on the first Connect and reused by later Connect calls and the reconnect thread, so
    /// its handlers are attached only once.
    /// </summary>
    private AsyncTcpSession m_TcpSession;

    [Space]
    [Header("UI")]
    public ScrollRect scrollRect;
    public Text chatLabel;
    public InputField inputField;
    public Button sendButton;
    private Text m_SendButtonLabel;
    private string m_SendButtonDefaultName;
    private int m_SendTimer;

    public event Action BeforeSendMessage;

    /// <summary>
    /// 公网IP地址事件
    /// </summary>
    public event Action<string> OnRecvPublicIP;

    private Thread m_ReConnectThread;
    /// <summary>
    /// Guarded by m_MsgLock together with m_TmpMsg.
    /// </summary>
    private bool m_RecvMsg;
    private readonly object m_MsgLock = new object();
    //按行拼接收到的数据（TCP会拆开或合并消息）
    private readonly List<byte> m_RecvBuffer = new List<byte>();
    //会话事件在子线程触发，心跳的停止与重启交给主线程（Update）
    private bool m_SessionClosed;
    /// <summary>
    /// Set by the reconnect thread once it sees a live connection; cleared by Update.
    /// </summary>
    private bool m_Reconnected;
    //主动断开或销毁时不再重连
    private bool m_StopReconnect;

    /// <summary>
    /// 是否已经启动
    /// </summary>
    public bool isStarted
    {
        get
        {
            if (m_TcpSession == null)
                return false;

            return m_TcpSession.IsConnected;
        }
    }

    public string userName { get; set; }

    public ushort userLevel { get; set; }

    /// <summary>
    /// 大厅返回的UDP模式下的公网IP
    /// </summary>
    public string publicIP { get; private set; }

    #region 事件
    public event Action Connected;
    public event Action Disconnected;
    public event Action Error;
    #endregion

    void Awake()
    {
        instance = this;

        // Empty input is ignored. BeforeSendMessage runs only while connected, but the message
        // still goes to SendToServer, which drops it when offline, and the cooldown starts either
        // way.
        sendButton.onClick.AddListener(() =>
        {
            if (string.IsNullOrEmpty(inputField.text))
                return;

            //发送消息之前执行方法
            if (isStarted)
            {
                if (BeforeSendMessage != null)
                {
                    BeforeSendMessage();
                }
            }

            ChatMessage chatMessage = new ChatMessage(MessageHeader.USER, userName, userLevel, inputField.text);
            SendToServer(chatMessage.ToMsgString());
            RunSendTimer();
            inputField.text = "";
        });

        scrollRect.CalculateLayoutInputHorizontal();
        scrollRect.CalculateLayoutInputVertical();

        // Start copies this label's text as the default caption, so Awake must have run first.
        m_SendButtonLabel = sendButton.GetComponentInChildren<Text>();
    }

    void Start()
    {
        m_SendButtonDefaultName = m_SendButtonLabel.text;
    }

    public string serverIP = "192.168.2.10";
    public int serverPort = 1702;
    /// <summary>
    /// Cooldown length in seconds after each sent message; reconnectInterval is the pause in
    /// seconds between reconnect checks.
    /// </summary>
    public int sendInterval = 15;
    public bool autoReconnect = true;
    public int reconnectInterval = 10;

    /// <summary>
    /// IPAddress.Parse throws on a host name. The heartbeat loop starts whether or not the
    /// connection succeeds; heartbeats are dropped until the session connects.
    /// </summary>
    public void Connect(string userName, ushort userLevel)
    {
        this.userName = userName;
        this.userLevel = userLevel;
        m_StopReconnect = false;

        if (m_TcpSession == null)
        {
            m_TcpSession = new AsyncTcpSession();
            m_TcpSession.Connected += OnConnected;
            m_TcpSession.Closed += OnClosed;
            m_TcpSession.DataReceived += OnDataReceived;
            m_TcpSession.Error += OnError;
        }

        m_TcpSession.Connect(new IPEndPoint(IPAddress.Parse(serverIP), serverPort));
        SendHeartbeatMessageLoop(10);
    }

    public void Disconnect()
    {
        if (m_TcpSession == null)
            return;

        if (!m_TcpSession.IsConnected)
            return;

        // Set before Close so the OnClosed handler does not start a reconnect thread.
        m_StopReconnect = true;
        m_TcpSession.Close();
    }

    void OnError(object sender, ErrorEventArgs e)
    {
        //连接错误
        if (this.Error != null)
        {
            this.Error();
        }
    }

    /// <summary>
    /// Bytes in e.Data from Offset up to Offset+Length are appended to the buffer, and each newline
    /// ends one message. For example, a chunk "A\nB" parses "A\n" and keeps "B" until a later "C\n"
    /// completes "BC\n".
    /// </summary>
    void OnDataReceived(object sender, DataEventArgs e)
    {
        //一条消息以换行结尾：TCP可能把一条消息拆成几次收到，或把几条合在一次收到
        for (int i = e.Offset; i < e.Offset + e.Length; i++)
        {
            m_RecvBuffer.Add(e.Data[i]);
            if (e.Data[i] != (byte)'\n')
                continue;
            byte[] data = m_RecvBuffer.ToArray();
            m_RecvBuffer.Clear();

            ChatMessage message = new ChatMessage(data);

            //递交主线程
            switch (message.msgHeader)
            {
                case MessageHeader.USER:
                    // User names and bodies are escaped; administrator text below is not, so its
                    // own rich-text tags take effect.
                    string s = FormatterHelper.GetHtmlColorString(EscapeRichText(message.userName), MessageColor.USER_NAME) +
                               "(Lv." + message.userLevel + ")" + FormatterHelper.GetHtmlColorString(EscapeRichText(message.msgBody), MessageColor.MESSAGE);
                    DisplayMessage(s);
                    break;
                case MessageHeader.ADMINISTRATOR:
                    DisplayMessage(FormatterHelper.GetHtmlColorString(message.msgBody, MessageColor.OFFICAL_ANNOUNCEMENT));
                    break;
                // OnRecvPublicIP is raised here on the session's event thread, not the main
                // thread. Headers other than these three are ignored.
                case MessageHeader.UPDATE_PUBLICIP:
                    //聊天服务器协助对战UDP打洞需要
                    this.publicIP = message.msgBody;
                    Debug.Log("聊天服务器返回的公网IP：" + this.publicIP);

                    if (this.OnRecvPublicIP != null)
                    {
                        this.OnRecvPublicIP(this.publicIP);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// 使用户文本中的 '<' 不被富文本解析为标签（插入零宽空格）
    /// </summary>
    private static string EscapeRichText(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;

        // For example "<b>" becomes "<", a zero-width space, then "b>", so the rich-text parser no
        // longer sees a tag.
        return text.Replace("<", "<\u200B");
    }

    /// <summary>
    /// Also fires after each automatic reconnect, so the user name is sent again on every new
    /// connection.
    /// </summary>
    void OnConnected(object sender, EventArgs e)
    {
        if (this.Connected != null)
        {
            this.Connected();
        }

        PostUserName();
    }

    void OnClosed(object sender, EventArgs e)
    {
        if (this.Disconnected != null)
        {
            this.Disconnected();
        }

        m_SessionClosed = true;
        // Clearing the buffer keeps a partial line from the old connection from being joined to
        // data from the next one.
        m_RecvBuffer.Clear(); //断开时未收完的一行作废

        //断开重连
        if (autoReconnect && !m_StopReconnect)
            ReConnect();
    }

    /// <summary>
    /// Connect must have been called first, because m_TcpSession is dereferenced without a null
    /// check. While disconnected, messages are silently dropped.
    /// </summary>
    public void SendToServer(string msg)
    {
        if (m_TcpSession.IsConnected)
        {
            byte[] bytesSent = Encoding.UTF8.GetBytes(msg);
            m_TcpSession.Send(bytesSent, 0, bytesSent.Length);
        }
    }

    public void PostUserName()
    {
        SendToServer("Name " + userName + "\r\n");
    }

    public void SendHeartbeatMessageLoop(float interval)
    {
        // The first heartbeat is sent 5 s after the call, then one every interval seconds.
        InvokeRepeating("SendHeartbeatMessage", 5, interval);
    }

    public void StopSendHeartbeatMessageLoop()
    {
        CancelInvoke("SendHeartbeatMessage");
    }

    void SendHeartbeatMessage()
    {
        SendToServer("HB \r\n");
    }

    public void ReConnect()
    {
        // Each call starts a new thread.
        m_ReConnectThread = new Thread(new ThreadStart(ReConnectAction));
        m_ReConnectThread.Start();
    }

    /// <summary>
    /// Tries Connect, sleeps reconnectInterval seconds (10 gives 10000 ms), then checks
    /// IsConnected. An exception from a still-pending attempt is logged and the loop continues. The
    /// loop exits only on success, or when OnDestroy aborts the thread.
    /// </summary>
    void ReConnectAction()
    {
        while (true)
        {
            if (m_TcpSession != null)
            {
                try
                {
                    m_TcpSession.Connect(new IPEndPoint(IPAddress.Parse(serverIP), serverPort));
                }
                catch (Exception e)
                {
                    //上一次连接尚未结束（仍在连接中）
                    Debug.Log(e.Message);
                }
                //连接是异步的：等一个间隔再看是否连上
                Thread.Sleep(reconnectInterval * 1000);
                if (m_TcpSession.IsConnected)
                {
                    m_Reconnected = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Cancels any running countdown, so a new send restarts it from sendInterval. With 15, the
    /// label shows "15s" and the button is disabled.
    /// </summary>
    void RunSendTimer()
    {
        if (IsInvoking("OnSendTimer"))
        {
            CancelInvoke("OnSendTimer");
        }

        m_SendTimer = sendInterval;
        m_SendButtonLabel.text = m_SendTimer + "s";
        sendButton.interactable = false;

        //开启一个1秒后循环执行，且执行间隔为1秒的执行函数
        InvokeRepeating("OnSendTimer", 1, 1);
    }

    /// <summary>
    /// Ticks once a second. With sendInterval 15, the fifteenth tick reaches 0, restores the
    /// default caption and re-enables the button.
    /// </summary>
    void OnSendTimer()
    {
        m_SendTimer -= 1;
        m_SendButtonLabel.text = m_SendTimer + "s";
        if (m_SendTimer <= 0)
        {
            CancelInvoke("OnSendTimer");
            m_SendButtonLabel.text = m_SendButtonDefaultName;
            sendButton.interactable = true;
        }
    }

    void Update()
    {
        // Enter clicks the send button only when it is interactable, so it cannot bypass the
        // cooldown. Focus returns to the input field in both branches.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            if (!string.IsNullOrEmpty(inputField.text))
            {
                if (sendButton.interactable)
                {
                    sendButton.onClick.Invoke();
                }

                inputField.ActivateInputField();
            }
            else
            {
                inputField.ActivateInputField();
            }
        }

        // Closed is handled before reconnected, so if both flags are set in the same frame the
        // heartbeat loop ends up running.
        if (m_SessionClosed)
        {
            m_SessionClosed = false;
            StopSendHeartbeatMessageLoop();
        }

        if (m_Reconnected)
        {
            m_Reconnected = false;
            SendHeartbeatMessageLoop(10);
        }

        if (m_RecvMsg)
        {
            lock (m_MsgLock)
            {
                //接收到的消息显示（主线程）
                InternalDisplayMessage(m_TmpMsg);
                m_TmpMsg = string.Empty;
                m_RecvMsg = false;
            }
        }
    }

    /// <summary>
    /// 显示消息（子线程）
    /// </summary>
    public void DisplayMessage(string msg)
    {
        // Two messages "a" and "b" arriving before the next Update become "a\nb" and are shown
        // together.
        lock (m_MsgLock)
        {
            //同一帧内收到的几条消息都要显示
            m_TmpMsg += (m_RecvMsg ? "\n" : string.Empty) + msg;
            m_RecvMsg = true;
        }
    }

    /// <summary>
    /// 更新聊天框滚动条
    /// </summary>
    System.Collections.IEnumerator UpdateScrollRect()
    {
        //等待本帧结束之后再执行此操作
        yield return new WaitForEndOfFrame();
        //等待Chat UGUI的重绘制操作
        chatLabel.SetLayoutDirty();
        // 0 is the bottom of the scroll range, so the newest line stays visible.
        scrollRect.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// Pending text written by DisplayMessage on network threads and drained by Update; it is read
    /// and written only under m_MsgLock.
    /// </summary>
    string m_TmpMsg = string.Empty;

    void InternalDisplayMessage(string msgBody)
    {

        // Each drained batch ends with a newline, so the next batch starts on its own line.
        chatLabel.text += msgBody + "\n";

        //更新聊天框滚动条
        StartCoroutine(UpdateScrollRect());
    }

    public void ClearChat()
    {
        chatLabel.text = "";
        inputField.text = "";
        //更新聊天框滚动条
        StartCoroutine(UpdateScrollRect());
    }

    /// <summary>
    /// m_StopReconnect is set before Close so OnClosed starts no new reconnect thread; a thread
    /// that is already running is then aborted.
    /// </summary>
    void OnDestroy()
    {
        StopSendHeartbeatMessageLoop();
        try
        {
            if (m_TcpSession != null)
            {
                m_StopReconnect = true;
                m_TcpSession.Close();
            }

            if (m_ReConnectThread != null)
            {
                m_ReConnectThread.Abort();
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }
}
