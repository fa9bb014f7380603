/*
 * Registration dialog: validates account and password, then sends a new user with level 1, the
 * account as player name, and the default title and portrait. On success it returns to the login
 * dialog. registFlag blocks repeat submissions until the response arrives. Unlike LoginPanel it
 * sets m_ESCEnable to false, and Back returns to login without sending anything.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RegisterPanel : FullScreenDialogBase
{
    public static RegisterPanel instance;

    public InputField m_AccountInput;
    public InputField m_PwdInput;

    public Button m_SureButton;
    public Button m_BackButton;

    private bool registFlag = false;

    void Awake()
    {
        instance = this;

        m_SureButton.onClick.AddListener(OnClickSureButton);
        m_BackButton.onClick.AddListener(OnClickBackButton);

        m_ESCEnable = false;
    }
    protected override void Start()
    {
        base.Start();

        PlayerInfo.instance.LoadPlayerInfo();

        UpdateDefaultInfo();
    }

    /// <summary>
    /// Empty; Start and Show still call it.
    /// </summary>
    public void UpdateDefaultInfo()
    {
    }

    public override void Hide()
    {
        base.Hide();
    }

    public override void Show(float dly)
    {
        base.Show(dly);

        PlayerInfo.instance.GetPlayerInfo();

        UpdateDefaultInfo();
    }

    /// <summary>
    /// Same rules as LoginPanel.CheckLogin: both fields must be non-empty and at least 3 characters
    /// long, so "ab" fails.
    /// </summary>
    public bool CheckRegister()
    {
        string account = m_AccountInput.text;
        string psw = m_PwdInput.text;
        if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(psw))
        {
            HintTextUI.instance.ShowMessage("账号和密码不能为空", 1f, 0.5f);
            return false;
        }

        if (account.Length < 3 || psw.Length < 3)
        {
            HintTextUI.instance.ShowMessage("账号和密码长度不能小于3", 1, 0.5f);
            return false;
        }
        return true;
    }


    public void OnClickSureButton()
    {
        if (!CheckRegister() || registFlag)
        {
            return;
        }

        // Set before sending so that clicks during the request return early; the response callback
        // clears it whether or not registration succeeded.
        registFlag = true;
        HintTextUI.instance.ShowMessage("注册中......", -1, 0.5f);

        UserRequestSendHandle sendHandle = new UserRequestSendHandle();
        sendHandle.AddUser(new CAcidServerCommon.Model.User
        {
            UserName = m_AccountInput.text,
            PassWord = m_PwdInput.text,
            Lv = 1,
            PlayerName = m_AccountInput.text,
            Designation = PlayerInfo.DEFAULT_DESIGNATION,
            HeadPortrait = PlayerInfo.DEFAULT_HEADPORTRAIT
        },
            (msg) =>
            {
                HintTextUI.instance.FadeOut(0.5f, 0.5f);
                registFlag = false;
                // A null msg is treated as no server response; a non-null failure shows
                // msg.Message.
                if (msg != null && msg.IsSuccess)
                {
                    // After 0.2 s the panel hides, login is shown and the success hint appears.
                    StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.2f, () =>
                    {
                        Hide();
                        LoginPanel.instance.Show(0f);
                        HintTextUI.instance.ShowMessage("注册成功...", 1, 0.5f);
                    }));
                }
                else
                {
                    if (msg != null)
                    {
                        HintTextUI.instance.ShowMessage(msg.Message, 1, 0.2f);
                    }
                    else
                    {
                        HintTextUI.instance.ShowMessage("服务器没有响应", 1, 0.2f);
                    }
                }
            }
        );
    }

    public void OnClickBackButton()
    {
        Hide();
        LoginPanel.instance.Show(0f);
    }
}
