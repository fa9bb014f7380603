/*
 * Signs the player in against the HTTP backend and publishes the result through currentUser, whose
 * setter raises OnUserLogin on every assignment. Changes in network reachability drive it:
 * reconnecting calls Login, and losing the network sets the user to null. Login reuses a username
 * saved in PlayerPrefs or registers a new one, then stores the UserInfo it fetches. Listeners such
 * as GameDataManager rely on the null notifications to clear their own state.
 */
using System;
using UnityEngine;

/// <summary>
/// Filled by JsonUtility from the server's data string, matching fields by name.
/// </summary>
public class UserInfo {
    public int uid;
    public string username;
    public string status;
}

public class UserManager : MonoBehaviour {
    public UserInfo currentUser {
        get { return m_CurrentUser; }
        // Fires even when the value is null or unchanged, so subscribers must handle a null user.
        set {
            m_CurrentUser = value;
            if(OnUserLogin != null) {
                OnUserLogin(m_CurrentUser);
            }
        }
    }


    public static UserManager instance { get; private set; }
    public static event System.Action<UserInfo> OnUserLogin;

    private UserInfo m_CurrentUser;
    /// <summary>
    /// Saved under the UserName key in PlayerPrefs so later sessions reuse the same account.
    /// </summary>
    private string m_RecordUserName;

    // Use this for initialization
    void Awake() {
        instance = this;
    }


    void Start() {
        NetStateListener.OnNetStateChange += NetStateListener_OnNetStateChange;
    }

    private void NetStateListener_OnNetStateChange(NetworkReachability netState) {
        if(netState != NetworkReachability.NotReachable) {
            Login();
        } else {
            currentUser = null;
        }
    }

    /// <summary>
    /// 用户登录
    /// </summary>
    private void Login() {
        // Clearing first tells listeners the previous user is gone before the new request
        // completes.
        currentUser = null;
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            Debug.Log("无网络连接，取消请求用户信息");
            return;
        }

        m_RecordUserName = PlayerPrefs.GetString("UserName");
        Debug.Log("历史用户名：" + m_RecordUserName);
        // No saved name means a first run. The server registers a new user and returns its
        // username, which is then saved.
        if (string.IsNullOrEmpty(m_RecordUserName)) {
            HttpManager.instance.GetJsonString("user/simpleRegister", (response, error) => {
                if (string.IsNullOrEmpty(error)) {
                    if (!string.IsNullOrEmpty(response)) {
                        HttpMessage msg = JsonUtility.FromJson<HttpMessage>(response);
                        UserInfo user = null;
                        if (!string.IsNullOrEmpty(msg.data)) {
                            user = JsonUtility.FromJson<UserInfo>(msg.data);
                        }

                        switch (msg.status) {
                            case 1:
                                if (user != null) {
                                    m_RecordUserName = user.username;
                                    PlayerPrefs.SetString("UserName", m_RecordUserName);
                                    currentUser = user;
                                    Debug.Log("注册成功 用户名：" + user.username);
                                }
                                break;
                            // Status 100 starts Login over from the top.
                            case 100:
                                Login();
                                break;
                            case 0:
                            default:
                                Debug.LogError("error:" + error);
                                break;
                        }
                    }
                } else {
                    Debug.LogError(error);
                }
            });
        } else {
            // For a known name, its info is fetched. Status 101 means the server has no such user,
            // so it is registered again under the same name.
            HttpManager.instance.GetJsonString("user/getInfo/username/" + m_RecordUserName, (response, error) => {
                if (string.IsNullOrEmpty(error)) {
                    if (!string.IsNullOrEmpty(response)) {
                        HttpMessage msg = JsonUtility.FromJson<HttpMessage>(response);
                        UserInfo user = null;

                        switch (msg.status) {
                            case 1:
                                user = JsonUtility.FromJson<UserInfo>(msg.data);
                                if (user != null) {
                                    currentUser = user;
                                    Debug.Log("用户信息获取成功：" + m_RecordUserName);
                                } else {
                                    Debug.Log("用户信息获取失败：" + m_RecordUserName);
                                }
                                break;
                            case 101:
                                Debug.Log("用户不存在，重新注册：" + m_RecordUserName);
                                HttpManager.instance.GetJsonString("user/simpleRegister?username="+m_RecordUserName, (response2, error2) => {
                                    if (string.IsNullOrEmpty(error2)) {
                                        if (!string.IsNullOrEmpty(response2)) {
                                            HttpMessage msg2 = JsonUtility.FromJson<HttpMessage>(response2);
                                            UserInfo user2 = null;
                                            if (!string.IsNullOrEmpty(msg2.data)) {
                                                user2 = JsonUtility.FromJson<UserInfo>(msg2.data);
                                            }

                                            switch (msg2.status) {
                                                case 1:
                                                    if (user2 != null) {
                                                        // The name is already saved, so only currentUser is
                                                        // updated here.
                                                        currentUser = user2;
                                                        Debug.Log("注册成功 用户名：" + currentUser.username);
                                                    }
                                                    break;
                                                case 100:
                                                    Login();
                                                    break;
                                                case 0:
                                                default:
                                                    Debug.LogError("error:" + error2);
                                                    break;
                                            }
                                        }
                                    } else {
                                        Debug.LogError(error2);
                                    }
                                });
                                break;
                            default:
                            case 0:
                                Debug.LogError("error:" + msg.message);
                                break;
                        }
                    }
                } else {
                    Debug.LogError(error);
                }
            });
        }
    }

    void OnDestroy() {
        // Unsubscribes from the static event so it stops calling into this destroyed component.
        NetStateListener.OnNetStateChange -= NetStateListener_OnNetStateChange;
    }
}
