/*
 * Holds the chat widgets that ChatRoomManager borrows and exposes two switches: isShow for the
 * whole panel and isInputActive for the typing controls. The most recently enabled root becomes
 * the static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatRoomUIRoot : MonoBehaviour
{
    public ScrollRect scrollView;
    public Text chatLabel;
    public Button sendButton;
    public InputField inputField;

    public bool isShow
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            gameObject.SetActive(value);
            // Hiding the panel also turns input off, which hands keyboard control back to the
            // player.
            if (!value)
            {
                isInputActive = false;
            }
        }
    }

    public bool isInputActive
    {
        get
        {
            return inputField.gameObject.activeSelf;
        }
        set
        {
            inputField.gameObject.SetActive(value);
            sendButton.gameObject.SetActive(value);
            if (PlayerActionInputManager.instance != null)
            {
                // If that manager exists, player keyboard actions are off exactly while typing is
                // on.
                PlayerActionInputManager.instance.keyboardInput = !value;
            }
            if (value)
            {
                inputField.ActivateInputField();
            }
        }
    }

    public static ChatRoomUIRoot instance { get; private set; }

    void OnEnable()
    {
        instance = this;
    }

    void Start()
    {
        if (CAGameLobbyManager.instance.isPlaying)
        {
            // Registering with the manager comes before adding listeners, because SetUIRoot
            // removes all of the send button's listeners.
            ChatRoomManager.instance.SetUIRoot(this);
            gameObject.SetActive(false);

            // Scrolling, sending and typing each restart the auto-hide countdown.
            scrollView.onValueChanged.AddListener((Vector2 pos) =>
            {
                ChatRoomManager.instance.ResetAutoHideTimer();
            });
            sendButton.onClick.AddListener(() =>
            {
                ChatRoomManager.instance.ResetAutoHideTimer();
            });
            inputField.onValueChanged.AddListener((string str) =>
            {
                ChatRoomManager.instance.ResetAutoHideTimer();
            });
        }
    }
}
