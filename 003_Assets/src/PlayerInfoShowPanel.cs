/*
 * Keeps the lobby's player card in step with the player's data and sends edits back to it. Labels,
 * name field, portrait and experience bar are filled from PlayerInfo and the logged-in user
 * whenever the panel is enabled, starts, or hears a "UserInfoUpdate" message while active. A
 * finished name edit or a Steam name change goes through OnChangeName, and a new portrait path
 * goes through ChangePortrait. Both save only when the value actually differs. Each save shows
 * BlockObj until the save callback hides it again and reloads the portrait sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using CAcidServerCommon.DB;

public class PlayerInfoShowPanel : MonoBehaviour
{
    public Text m_NameLabel;
    public InputField m_PlayerNameInput;
    public Text m_LevelLabel; //玩家等级
    public Image m_PlayerHeadPortraitImage; //头像显示
    public CustomSlider m_ExpSlider;
    public GameObject BlockObj;                //阻挡图片

    void Start()
    {
        // This subscription lives for the object's lifetime and is removed only in OnDestroy, so
        // it keeps working while the panel is disabled.
        SteamConnector.OnNameChanged += SteamConnector_OnNameChanged;
        UpdatePlayerInfo();
        m_ExpSlider.displayStyle = SliderDisplayStyle.Rate;
        // The bar's range is the experience needed for the current level, and its value is the
        // experience already earned in that level.
        m_ExpSlider.maxValue = GameConfig.GetNextLevelNeedExp(UserInfoManager.instance.GetLoginUser().Lv);
        m_ExpSlider.value = UserInfoManager.instance.GetLoginUser().LvScore;

        if (m_PlayerNameInput != null)
        {
            m_PlayerNameInput.onEndEdit.AddListener((value) =>
            {
                this.OnChangeName(value);
            });
        }
    }
    /// <summary>
    /// A Steam-side name change is mirrored into the input field and then saved like a manual edit,
    /// so the chat name follows it too.
    /// </summary>
    private void SteamConnector_OnNameChanged(string obj)
    {
        m_PlayerNameInput.text = obj;
        OnChangeName(obj);
    }

    public void OnChangeName(string value)
    {
        // Comparing first means re-entering the same name causes no save and no chat update.
        if (PlayerInfo.instance.playerName != value)
        {
            PlayerInfo.instance.playerName = value;
            TryToSavePlayerInfo();

            // The chat client is updated right away, without waiting for the save callback, so it
            // shows the new name even before the save answers.
            LobbyChatClient.instance.userName = value;
            LobbyChatClient.instance.PostUserName();
        }
    }

    public void ChangePortrait(string path)
    {
        if (PlayerInfo.instance.playerHeadPortrait != path)
        {
            PlayerInfo.instance.playerHeadPortrait = path;
            TryToSavePlayerInfo();
        }
    }

    /// <summary>
    /// BlockObj stays visible from here until OnUpdatePlayerInfoCallBack runs, covering the panel
    /// while the save is pending.
    /// </summary>
    private void TryToSavePlayerInfo()
    {
        BlockObj.SetActive(true);//显示阻挡图片
        PlayerInfo.instance.SavePlayerInfo(OnUpdatePlayerInfoCallBack);//数据库调用
    }

    public void OnUpdatePlayerInfoCallBack(ReturnMessage msg)
    {
        BlockObj.SetActive(false);//关闭阻挡图片
        // The portrait is re-read from the path held in PlayerInfo, which ChangePortrait has
        // already set before saving.
        m_PlayerHeadPortraitImage.sprite = Resources.Load<Sprite>(PlayerInfo.instance.playerHeadPortrait);//绑定头像
        if (msg.IsSuccess)
        {
            TipDisplay.instance.Show(msg.Message, 1f);
        }
        else
        {
            TipDisplay.instance.Show(msg.Message, 1f);
        }
    }

    void OnEnable()
    {
        // Registered per enable and removed in OnDisable, so a disabled panel gets no update
        // messages.
        Messenger.AddListener("UserInfoUpdate", OnUserUpdate);
        UpdatePlayerInfo();
    }

    void OnDisable()
    {
        Messenger.RemoveListener("UserInfoUpdate", OnUserUpdate);

    }
    public void OnUserUpdate() 
    {
        // This guard also skips refreshes if the message arrives while the object or component is
        // inactive.
        if (gameObject.activeInHierarchy && enabled)
        {
            UpdatePlayerInfo();
            print("接收到User更新事件");
        }
    }
    public void UpdatePlayerInfo()
    {
        m_LevelLabel.text = "Lv." + PlayerInfo.instance.level;
        if (m_PlayerNameInput != null)
        {
            m_PlayerNameInput.text = PlayerInfo.instance.playerName;
        }
        if (m_NameLabel != null)
        {
            m_NameLabel.text = PlayerInfo.instance.playerName;
        }
        // The portrait path is used as a Resources path, so it must name a Sprite asset under a
        // Resources folder.
        m_PlayerHeadPortraitImage.sprite = Resources.Load<Sprite>(PlayerInfo.instance.playerHeadPortrait);//绑定头像
        m_ExpSlider.maxValue = GameConfig.GetNextLevelNeedExp(UserInfoManager.instance.GetLoginUser().Lv);
        m_ExpSlider.value = UserInfoManager.instance.GetLoginUser().LvScore;
    }

    void OnDestroy()
    {
        SteamConnector.OnNameChanged -= SteamConnector_OnNameChanged;
    }
}
