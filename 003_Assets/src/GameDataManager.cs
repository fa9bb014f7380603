/*
 * Caches the signed-in user's per-game data from the HTTP backend and sends local changes back.
 * When UserManager reports a login, the data is fetched, or created if the server answers 203, and
 * stored in currentGameData, whose setter notifies every OnGameDataChange listener. Helpers such
 * as AddRepairTicket clone the cached object, then change it in place, and UpdateDataToServer
 * sends only the fields that differ from the clone. A null user clears the cache.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameDataManager : MonoBehaviour {
    /// <summary>
    /// 游戏包名
    /// </summary>
    public const string GAME_EXT = "ew";

    public static GameDataManager instance { get; private set; }

    private static GameData m_CurrentGameData;
    public static GameData currentGameData {
        get { return m_CurrentGameData; }
        // Every assignment notifies the listeners, including null and reassigning the same object.
        set {
            m_CurrentGameData = value;
            if (m_CurrentGameData != null) {
                Debug.LogFormat("获取到的游戏数据：修车券：{0}张,是否开通无限修车券：{1}", m_CurrentGameData.repair_ticket, m_CurrentGameData.infinite_repair_ticket);
            }
            if (s_OnGameDataChange != null)
                s_OnGameDataChange(m_CurrentGameData);
        }
    }

    private static System.Action<GameData> s_OnGameDataChange;
    public static event System.Action<GameData> OnGameDataChange {
        add {
            // A handler is added only once, but it is called with the current data on every
            // subscription. That data may be null before login.
            if (s_OnGameDataChange == null) {
                s_OnGameDataChange += value;
            } else {
                List<System.Delegate> list = new List<System.Delegate>(s_OnGameDataChange.GetInvocationList());
                if (!list.Contains(value)) {
                    s_OnGameDataChange += value;
                }
            }
            value(currentGameData);
        }
        remove {
            s_OnGameDataChange -= value;
        }
    } 

    void Awake() {
        instance = this;
    }

    /// <summary>
    /// oldData must be a copy taken before the cached object was changed. The comparison against it
    /// decides which query parameters are sent.
    /// </summary>
    public static void UpdateDataToServer(GameData oldData) {
        if (currentGameData == null)
            return;
        if (oldData == null)
            return;
        if (UserManager.instance.currentUser != null) {
            string request = "games/updateData/uid/" + UserManager.instance.currentUser.uid + "/game_name/" + GAME_EXT + "?";
            bool needSplite = false;
            if (oldData.repair_ticket != currentGameData.repair_ticket) {
                // Example: if the ticket count goes from 3 to 4 and the infinite flag from false
                // to true, the query becomes repair_ticket=4&infinite_repair_ticket=1. With no
                // differences the query part stays empty and the request is still sent.
                request = request + "repair_ticket=" + currentGameData.repair_ticket.ToString();
                needSplite = true;
            }
            if (oldData.infinite_repair_ticket != currentGameData.infinite_repair_ticket) {
                if (needSplite) {
                    request +="&";
                } else {
                    needSplite = true;
                }
                int flag = currentGameData.infinite_repair_ticket ? 1 : 0;
                request = request + "infinite_repair_ticket=" + flag.ToString();
            }
            if (oldData.received_novice_pack != currentGameData.received_novice_pack) {
                if (needSplite) {
                    request += "&";
                }
                else {
                    needSplite = true;
                }
                int flag = currentGameData.received_novice_pack ? 1 : 0;
                request = request + "received_novice_pack=" + flag.ToString();
            }
            // A successful reply with status 1 replaces the cache with the server's copy, which
            // notifies listeners again.
            HttpManager.instance.GetJsonString(request, (response, error) => {

                if (string.IsNullOrEmpty(error)) {
                    HttpMessage msg = JsonUtility.FromJson<HttpMessage>(response);
                    if (msg != null) {
                        Debug.Log(msg.message);
                        if (msg.status == 1)
                            currentGameData = JsonUtility.FromJson<GameData>(msg.data);
                    }
                } else {
                    Debug.LogError(error);
                }
            });
            // Reassigning fires OnGameDataChange at once, so listeners see the in-place change
            // without waiting for the server reply.
            currentGameData = currentGameData;
        } else {
            Debug.LogError("用户信息获取失败，无法上传");
        }
    }
    // Use this for initialization
    void Start() {
        UserManager.OnUserLogin += UserManager_OnUserLogin;
    }

    private void UserManager_OnUserLogin(UserInfo userInfo) {
        if (userInfo != null) {
            HttpManager.instance.GetJsonString("games/getData/game_name/" + GAME_EXT + "/uid/" + userInfo.uid, (response, error) => {
                if (string.IsNullOrEmpty(error)) {
                   
                    HttpMessage msg = JsonUtility.FromJson<HttpMessage>(response);

                    // Status 1 means the data exists, and 203 means there is none yet, which
                    // triggers a create request. Other codes are only logged.
                    switch (msg.status) {
                        case 1:
                            currentGameData = JsonUtility.FromJson<GameData>(msg.data);

                            break;
                        case 203:
                            Debug.Log("游戏数据不存在，尝试创建");
                            HttpManager.instance.GetJsonString("games/createData/game_name/" + GAME_EXT + "/uid/" + userInfo.uid, (response2, error2) => {
                                if (string.IsNullOrEmpty(error2)) {
                                    
                                    HttpMessage msg2 = JsonUtility.FromJson<HttpMessage>(response2);
                                    switch (msg2.status) {
                                        case 1:
                                            Debug.Log("数据创建成功");
                                            currentGameData = JsonUtility.FromJson<GameData>(msg2.data);
                                            // Android maps to 1 and iPhone to 2. On other
                                            // platforms device_type keeps what the server
                                            // returned, and the follow-up update is sent only when
                                            // the value is non-zero.
                                            switch (Application.platform) {
                                                case RuntimePlatform.Android:
                                                    currentGameData.device_type = 1;
                                                    break;

                                                case RuntimePlatform.IPhonePlayer:
                                                    currentGameData.device_type = 2;
                                                    break;
                                            }

                                            if (currentGameData.device_type != 0) {
                                                HttpManager.instance.GetJsonString("games/updateData/uid/" + userInfo.uid + "/game_name/" + GAME_EXT + "?device_type=" + currentGameData.device_type, (response3, error3) => {
                                                    Debug.Log(response3);
                                                });
                                            }
                                            break;
                                        case 0:
                                        case 101:
                                        case 201:
                                            Debug.LogError("数据创建失败：" + msg2.message);
                                            break;

                                    }
                                } else {
                                    Debug.LogError("error:" + error2);
                                }
                            });
                            break;
                        default:
                            Debug.LogError(msg.message);
                            break;

                    }
                    
                } else {
                    Debug.LogError("error:" + error);
                }
            });
        } else {
            // A null user, reported on logout or before a new login, clears the cache and notifies
            // listeners.
            currentGameData = null;
        }
    }


    void OnDestroy() {
        UserManager.OnUserLogin -= UserManager_OnUserLogin;
    }

    
    public static bool AddRepairTicket(int count = 1) {

        GameData data = currentGameData;
        if (data != null) {
            // The clone is the before-image that UpdateDataToServer compares against. A true
            // result means the local change was made, not that the server accepted it.
            GameData oldData = (GameData)data.Clone();
            data.repair_ticket += count;
            UpdateDataToServer(oldData);
            return true;
        } else {
            Debug.Log("获取游戏数据失败");
            return false;
        }
    }

    public static bool SetIsInfiniteRepairTicket(bool flag) {
        GameData data = currentGameData;
        if (data != null) {
            GameData oldData = (GameData)data.Clone();
            data.infinite_repair_ticket = flag;
            UpdateDataToServer(oldData);
            return true;
        } else {
            Debug.Log("获取游戏数据失败");
            return false;
        }
    }

    /// <summary>
    /// 获取服务器时间
    /// </summary>
    public static void GetServerTime(System.Action<int> callback) {
        // A reply that does not parse gives 0. On a request error the callback is never called.
        int time = 0;
        HttpManager.instance.GetJsonString("util/getServerTime", (msg, err) => {
            if (string.IsNullOrEmpty(err)) {
                int.TryParse(msg, out time);
                if (callback != null) {
                    callback(time);
                }
            }
        });
    }

    public static void ReceivedDailyPack(System.Action<string, string> callback) {
        var user = UserManager.instance.currentUser;
        if (user != null) {

            // The caller's callback gets the raw response and error. Without a user it is called
            // at once with an empty response and an error message.
            HttpManager.instance.GetJsonString(string.Format("games/receivedDailyPack/uid/{0}/game_name/{1}",user.uid,GAME_EXT),callback);
        } else {
            callback(string.Empty, "用户信息获取失败");
        }
    }

    public static void ReceivedSmallPack(System.Action<string, string> callback) {
        var user = UserManager.instance.currentUser;
        if (user != null) {

            HttpManager.instance.GetJsonString(string.Format("games/receivedSmallPack/uid/{0}/game_name/{1}", user.uid,GAME_EXT), callback);
        } else {
            callback(string.Empty, "用户信息获取失败");
        }
    }

}
