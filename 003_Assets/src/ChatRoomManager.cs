/*
 * Runs a networked chat box. Typed text becomes a ChatMsg, is routed through the server and is
 * broadcast under message id 667. Each client's registered handler then renders it as colored rich
 * text in a scrolling label. System messages skip the network and show only locally. The widgets
 * are borrowed from a ChatRoomUIRoot through SetUIRoot, and during play Update drives an auto-hide
 * timer that the UI root resets on user activity.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Text;
using UnityEngine.Networking;
using System.Collections.Generic;

public class ChatRoomManager : NetworkBehaviour
{
    public static readonly Color SYSTEM_MSG_COLOR = new Color(0.7f, 0.7f, 0.7f);
    public static readonly Color HINT_MSG_COLOR = new Color(0.7f, 0.7f, 0.7f);
    public static readonly Color NOTIFICATION_MSG_COLOR = Color.yellow;
    public static readonly Color ROOM_HEADER_COLOR = Color.green;
    public static readonly Color USER_NAME_COLOR = Color.cyan;

    public static ChatRoomManager instance;

    public ScrollRect scrollView;
    public Text chatLabel;
    public Button sendButton;
    public InputField inputField;

    public ChatRoomUIRoot currentUI;

    private bool m_HasRegisted;

    private float m_AutoHideTimer;
    private const float AUTO_HIDE_TIME = 10;

    private List<ChatMsg> m_ChatMsgList = new List<ChatMsg>();

    private readonly Color ALL_MSG_COLOR = Color.white;

    #region Unity Messages
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Depends on a ChatRoomUIRoot having been enabled before this Start, since its static
        // instance is read here.
        SetUIRoot(ChatRoomUIRoot.instance);
        m_HasRegisted = false;
        ClearChat();
    }

    public void SetUIRoot(ChatRoomUIRoot uiRoot)
    {
        currentUI = uiRoot;
        chatLabel = currentUI.chatLabel;
        scrollView = currentUI.scrollView;
        sendButton = currentUI.sendButton;
        inputField = currentUI.inputField;
        // Old listeners are removed first, so repeated calls never stack send handlers.
        sendButton.onClick.RemoveAllListeners();
        sendButton.onClick.AddListener(() =>
        {
            if (string.IsNullOrEmpty(inputField.text))
            {
                // Empty input produces a local system notice instead of a network message, so it
                // also works on clients.
                SendSystemMsg("请不要发送空白消息~");
                return;
            }
            Send(UserInfoManager.instance.GetLoginUser().PlayerName, ChatType.All, inputField.text);
            inputField.text = string.Empty;
        });
    }
    
    #region Chat
    
    public void Send(string sender, ChatType type, string msgBody)
    {
        // On a server or host the message is routed directly. A client hands it to
        // CALobbyPlayer.self.CmdSendByServer instead.
        if (NetworkServer.active)
        {
            SendByServer(sender, type, msgBody);
        }
        else
        {
            CALobbyPlayer.self.CmdSendByServer(sender, type, msgBody);
        }
    }

    public void SendByServer(string sender, ChatType type, string msgBody)
    {
        ChatMsg msg = new ChatMsg(sender, type, msgBody);
        switch (type)
        {
            case ChatType.All:
            case ChatType.Hint:
            case ChatType.Notification:
                // Id 667 is the same id registered with the client in Update, so MsgHandler
                // receives these wherever it was registered.
                NetworkServer.SendToAll(667, msg);
                break;
            // System messages never leave this machine; they are rendered and stored locally.
            case ChatType.System:
                DisplayChatMsg(msg);
                m_ChatMsgList.Add(msg);
                break;
            default:
                break;
        }
    }

    public void SendSystemMsg(string msgBody)
    {
        SendByServer(string.Empty, ChatType.System, msgBody);
    }

    public void SendHintMsg(string msgBody)
    {
        Send(string.Empty, ChatType.Hint, msgBody);
    }

    void DisplayChatMsg(ChatMsg msg)
    {
        StringBuilder msgBuilder = new StringBuilder();
        string displayString = string.Empty;
        switch (msg.type)
        {
            case ChatType.All:
                // Example: sender A with body hi becomes the green channel tag, A in cyan, a
                // colon, then hi and a newline, and the whole line is wrapped again in white. An
                // empty sender drops the name and the colon.
                string chatChannelLabel = "[" + L10NManager.instance["ui_message_roomchatchannellabel"] + "]";
                msgBuilder.Append(CommonTools.GetHtmlColorString(chatChannelLabel, ROOM_HEADER_COLOR));
                if (!string.IsNullOrEmpty(msg.sender))
                {
                    msgBuilder.Append(CommonTools.GetHtmlColorString(msg.sender, USER_NAME_COLOR));
                    msgBuilder.Append(':');
                }
                msgBuilder.Append(msg.msgBody);
                msgBuilder.Append('\n');
                displayString = CommonTools.GetHtmlColorString(msgBuilder.ToString(), ALL_MSG_COLOR);
                break;
            case ChatType.System:
                msgBuilder.Append("[系统]");
                msgBuilder.Append(msg.msgBody);
                msgBuilder.Append('\n');
                displayString = CommonTools.GetHtmlColorString(msgBuilder.ToString(), SYSTEM_MSG_COLOR);
                break;
            case ChatType.Hint:
                msgBuilder.Append('[');
                msgBuilder.Append(msg.msgBody);
                msgBuilder.Append(']');
                msgBuilder.Append('\n');
                displayString = CommonTools.GetHtmlColorString(msgBuilder.ToString(), HINT_MSG_COLOR);
                break;
            case ChatType.Notification:
                msgBuilder.Append('[');
                msgBuilder.Append(msg.msgBody);
                msgBuilder.Append(']');
                msgBuilder.Append('\n');
                displayString = CommonTools.GetHtmlColorString(msgBuilder.ToString(), NOTIFICATION_MSG_COLOR);
                break;
            // Unknown types leave displayString empty, so nothing is appended, but the scroll
            // still runs.
            default:
                break;
        }
        
        chatLabel.text += displayString;
        StartCoroutine(UpdateScrollRect());
    }

    IEnumerator UpdateScrollRect()
    {
        // Waits until the frame has taken the new text. It then sets the normalized position to 0,
        // which is the bottom of a ScrollRect, so the newest line is in view.
        yield return new WaitForEndOfFrame();
        chatLabel.SetLayoutDirty();
        scrollView.verticalNormalizedPosition = 0;
    }
    #endregion

    #region NetMessage
    public void MsgHandler(NetworkMessage networkMsg)
    {
        // During play an incoming message opens the chat in read-only mode and restarts the hide
        // countdown.
        if (CAGameLobbyManager.instance.isPlaying)
        {
            if (!currentUI.isShow)
            {
                currentUI.isInputActive = false;
                currentUI.isShow = true;
            }
            m_AutoHideTimer = 0;
        }

        ChatMsg msg = networkMsg.ReadMessage<ChatMsg>();
        DisplayChatMsg(msg);
        m_ChatMsgList.Add(msg);
    }
    #endregion

    public void ResetAutoHideTimer()
    {
        m_AutoHideTimer = 0;
    }

    void Update()
    {
        // Registration waits until the lobby manager has a client and then happens once. Start
        // clears m_HasRegisted.
        if(!m_HasRegisted && CAGameLobbyManager.instance.client != null)
        {
            CAGameLobbyManager.instance.client.RegisterHandler(667, instance.MsgHandler);
            print("聊天消息注册成功");
            m_HasRegisted = true;
        }

        #region smart input field
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            // Enter with text sends through the button's own click handler, which clears the
            // field, and then refocuses it. Enter on an empty field only focuses it.
            if (!string.IsNullOrEmpty(inputField.text))
            {
                sendButton.onClick.Invoke();
                inputField.ActivateInputField();
            }
            else
            {
                inputField.ActivateInputField();
            }
        }

        #endregion

        #region Auto Hide

        //跨关卡激活激活ChatRoom
        if (CAGameLobbyManager.instance.isPlaying)
        {
            // During play, Enter also opens the chat with input enabled, replacing the read-only
            // state set by MsgHandler.
            if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                currentUI.isShow = true;
                currentUI.isInputActive = true;
                m_AutoHideTimer = 0;
            }

            if (currentUI.isShow)
            {
                // Example: at 60 frames per second deltaTime is about 0.0167, so about 600 idle
                // frames reach AUTO_HIDE_TIME. The hide itself is passed to
                // TelvaTix.DelayDoAction_Coroutine with a 0.1 s delay.
                m_AutoHideTimer += Time.deltaTime;
                if (m_AutoHideTimer >= AUTO_HIDE_TIME || Input.GetKeyDown(KeyCode.Escape))
                {
                    StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.1f, () =>
                    {
                        currentUI.isShow = false;
                        currentUI.isInputActive = false;
                    }));
                }
            }
        }

        #endregion

    }

    /// <summary>
    /// Empties only the visible text; m_ChatMsgList keeps its entries.
    /// </summary>
    public void ClearChat()
    {
        chatLabel.text = string.Empty;
        inputField.text = string.Empty;
    }

	void OnDestroy() 
    {
		ClearChat();
	}
    #endregion
}
