/*
 * Holds the logged-in User in a scene singleton set in Awake, and keeps the previous User so that
 * a server refresh can spot a newly unlocked difficulty. Changes flow out to PlayerInfo and a
 * "UserInfoUpdate" broadcast. UserRequestSendHandle does the network work: logout on application
 * quit, online pings, profile upload and refresh.
 */
using DallaRo.Network.Server.Models;
using CAcidServerCommon.DB;
using CAcidServerCommon.Model;
using UnityEngine;

public class UserInfoManager : MonoBehaviour
{

    private User loginUser;
    private User lastUserData;//用于判断解锁条件

    public static UserInfoManager instance { get; private set; }

    /// <summary>
    /// Set only in SetLoginUser and only to GameConfig.enableOnline, so with online play disabled a
    /// user can be stored while this stays false.
    /// </summary>
    public bool hasLogin { get; private set; }

    public void UpdateEvent()
    {
        PlayerInfo.instance.SetInfo(loginUser);
        Debug.Log("User信息更新");
        Messenger.Broadcast("UserInfoUpdate");
    }
    void Awake()
    {
        instance = this;
        GlobalObjectsController.OnApplicationQuitEvent += GlobalObjectsController_OnApplicationQuitEvent;
    }

    void GlobalObjectsController_OnApplicationQuitEvent()
    {
        new UserRequestSendHandle().UserLoginOut();
    }

    public void UpdateOnlineDate()
    {
        UserRequestSendHandle handle = new UserRequestSendHandle();
        handle.SendLastActionDate();
    }

    public User GetLoginUser()
    {
        return loginUser;
    }

    /// <summary>
    /// 传入User类型
    /// </summary>
    /// <param name="user"></param>
    public void SetLoginUser(User user)
    {

        //领一个过去的数据记录。
        if (loginUser != null)
            lastUserData = loginUser;
        else
            lastUserData = user;
        // lastUserData now holds the previous user, or the new one on the first call, so the first
        // login can never show an UnLockState change.
        loginUser = user;
        PlayerInfo.instance.SetInfo(loginUser);
        // Passing null leaves hasLogin as it was.
        if (loginUser != null)
            hasLogin = GameConfig.enableOnline;
    }

    /// <summary>
    /// 使用当前PlayerInfo更新数据库中的信息
    /// </summary>
    public void SetUserInfoUsePlayerInfo(System.Action<ReturnMessage> callBack=null)
    {
        // GetLoginUser returns the stored object itself, so these assignments change the cached
        // login user before the server replies.
        User user = UserInfoManager.instance.GetLoginUser();
        user.ID = PlayerInfo.instance.id;
        user.Designation = PlayerInfo.instance.designation;
        user.HeadPortrait = PlayerInfo.instance.playerHeadPortrait;
        user.PlayerName = PlayerInfo.instance.playerName;
        UserRequestSendHandle handle = new UserRequestSendHandle();
        handle.UpdateUser(user, delegate (ReturnMessage msg) {
            // A null reply, from a failed or empty response, is dropped without calling callBack.
            if (msg == null)
                return;
            if (callBack != null)//若此时回调存在，则添加。
                callBack.Invoke(msg);
        });
    }

    /// <summary>
    /// 除登录时单次调用，或管卡解锁刷新时调用。
    /// </summary>
    public void UpdateFromServer()
    {
        UserRequestSendHandle handle = new UserRequestSendHandle();
        handle.GetUpdateFromServerUser(delegate (User user) {

            if (user != null)
            {
                SetLoginUser(user);
                // After SetLoginUser, lastUserData is the user held before this refresh, so a
                // changed UnLockState triggers the unlock hint.
                if (lastUserData.UnLockState != loginUser.UnLockState)
                {
                    if (HintTextUI.instance != null)
                        HintTextUI.instance.ShowMessage("恭喜解锁了" + MapPackInfo.GetLevelString(loginUser.UnLockState) + "难度关卡", 2.0f, 0.5f);
                }

                UpdateEvent();
            }
        });
    }

    /// <summary>
    /// 当前提交过程需用户是登陆状态，若不是则不提交。返回ture表示提交成功
    /// </summary>
    public bool UploadInfo()
    {
        return true;
    }
}
