/*
 * Login dialog: fills account and password from a saved file and validates the input. It then
 * sends a login request and, on success, records the user, saves the credentials if asked and
 * switches to the MultiplayerMode scene, which forwards the home panel once loaded. loginFlag
 * blocks duplicate requests while one is in flight. Enter runs the same path as the button, and
 * Login() skips the dialog when a user is already logged in.
 */
using CAcidServerCommon.Model;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class LoginPanel : FullScreenDialogBase
{
    public static LoginPanel instance;

    public InputField m_AccountInput;
    public InputField m_PwdInput;

    public Button m_LoginButton;
    public Button m_RegistButton;

    public Toggle m_RemberAccount;

    private bool loginFlag = false;

    void Awake()
    {
        instance = this;

        m_LoginButton.onClick.AddListener(OnClickLoginButton);
        m_RegistButton.onClick.AddListener(OnClickRegistButton);

        m_ESCEnable = true;
    }

    protected override void Update()
    {
        base.Update();

        if (!isShow)
        {
            return;
        }

        // Enter goes through the same checks and flag guard as the button, so pressing it during a
        // pending request sends nothing.
        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
        {
            OnClickLoginButton();
        }


    }

    protected override void Start()
    {
        base.Start();

        PlayerInfo.instance.LoadPlayerInfo();

        UpdateDefaultInfo();
    }

    public void Login()
    {
        // When already logged in, go straight to the multiplayer scene with the same loading
        // callback as a fresh login; otherwise only show the dialog.
        if (UserInfoManager.instance.hasLogin)
        {
            SceneSwitcher.instance.loadingCompletedCallback = ()=> 
            {
                if (HomeUIPanel.instance != null)
                {
                    HomeUIPanel.instance.Forward(null);
                }
            };
            SceneSwitcher.instance.SwitchToSceneName("MultiplayerMode", LoadSceneMode.Single, 0.45f);
            return;
        }

        Show();
    }

    public void UpdateDefaultInfo()
    {
        string recordInfoString = TelvaTix.ReadText(TelvaTix.ACCOUNT_FILE_PATH);
        if (!string.IsNullOrEmpty(recordInfoString))
        {
            // The record is written on login as account, password and player name separated by
            // commas; only the first two fields are read back.
            string[] recordAccounts = recordInfoString.Split(',');
            m_AccountInput.text = recordAccounts[0];
            m_PwdInput.text = recordAccounts[1];
            print("读取记录账号成功");
        }
        else
        {

            print("读取记录账号失败");
        }
    }

    public override void Hide()
    {
        base.Hide();

        // Closing the panel without a login leaves the player in offline mode.
        if (!UserInfoManager.instance.hasLogin)
        {
            PlayerInfo.instance.isOnLineType = false;
        }
    }

    public override void Show(float dly)
    {
        base.Show(dly);

        PlayerInfo.instance.GetPlayerInfo();
    }

    public bool CheckLogin()
    {
        string account = m_AccountInput.text;
        string psw = m_PwdInput.text;
        if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(psw))
        {
            HintTextUI.instance.ShowMessage("账号和密码不能为空", 1, 0.5f);
            return false;
        }

        if (account.Length < 3 || psw.Length < 3)
        {
            HintTextUI.instance.ShowMessage("账号和密码长度不能小于3", 1, 0.5f);
            return false;
        }
        return true;
    }


    public void OnClickLoginButton()
    {
        // Validation runs first and shows its own hint; loginFlag and hasLogin then drop repeats
        // silently while a request is pending or after success.
        if (!CheckLogin() || loginFlag || UserInfoManager.instance.hasLogin)
        {
            return;
        }
        UserRequestSendHandle sendHandle = new UserRequestSendHandle();
        User user = new User
        {
            UserName = m_AccountInput.text,
            PassWord = m_PwdInput.text,
        };

        loginFlag = true;
        // The pending hint is removed by the FadeOut call in the response callback.
        HintTextUI.instance.ShowMessage("登陆中......", -1, 0.5f);


        sendHandle.Login(user,
            (User userDb, bool succeed, string msg) =>
            {
                // The flag is cleared before the result is checked, so a failed attempt can be
                // retried.
                loginFlag = false;
                HintTextUI.instance.FadeOut(0.5f, 0.5f);
            if (succeed)
                {
                #region 登录成功
                    // A successful call with a null userDb counts as a rejected login, and msg is
                    // shown for 3 seconds.
                    if (userDb != null)
                    {
                        UserInfoManager.instance.SetLoginUser(userDb);
                        PlayerInfo.instance.SetInfo(userDb);


                        if (m_RemberAccount.isOn)
                        {
                            // Saved in the account, password, name order that UpdateDefaultInfo
                            // splits.
                            TelvaTix.WriteText(TelvaTix.ACCOUNT_FILE_PATH,
                                 m_AccountInput.text + "," +
                                 m_PwdInput.text + "," +
                                 UserInfoManager.instance.GetLoginUser().PlayerName);
                        }


                        HintTextUI.instance.ShowMessage("登陆成功", 1, 0.5f);
                        GameConfig.enableOnline = true;


                        // The 0.4 s delay lets the success hint show before the panel hides and
                        // the scene switch starts.
                        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.4f, () => 
                        {
                            Hide();
                            SceneSwitcher.instance.loadingCompletedCallback = () =>
                            {
                                if (HomeUIPanel.instance != null)
                                {
                                    HomeUIPanel.instance.Forward(null);
                                }
                            };
                            SceneSwitcher.instance.SwitchToSceneName("MultiplayerMode", LoadSceneMode.Single, 0.45f);
                            }));

                    }
                    else
                    {
                        HintTextUI.instance.ShowMessage(msg, 3, 0.5f);
                    }
                #endregion

                }
                else
                {
                    HintTextUI.instance.ShowMessage("连接至服务器失败，错误信息：" + msg, 3, 0.5f);
                }
            });
    }

    public void OnClickRegistButton()
    {
        // Switches to the register dialog, which comes back here through Show(0f).
        Hide();
        RegisterPanel.instance.Show(0f);
    }
}
