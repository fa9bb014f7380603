/*
 * Sends the user-account requests to the HTTP backend through HttpSendManager and turns the
 * replies into callbacks. Most methods post the User as JSON inside a JsonString wrapper, or put
 * parameters in the query. They then parse the ReturnMessage envelope and deserialize its
 * BackJsonStr into a User or a list, and failures mostly reach the callback as null. Logout and
 * the online ping are fire-and-forget GETs that run only while UserInfoManager reports a login.
 */
using DallaRo.Network.Server.Models;
using CAcidServerCommon.DB;
using CAcidServerCommon.Model;
using System.Collections.Generic;
using UnityEngine;

class UserRequestSendHandle
{

    public void UserLoginOut()
    {
        // Nothing is sent when no user is logged in, so quitting before login sends no logout.
        if(UserInfoManager.instance.hasLogin)
        {
            //设定为不上线状态
            HttpSendManager.instance.SendGetAysnc(
                "User/LoginOut?userID=" + UserInfoManager.instance.GetLoginUser().ID);
            Debug.Log("用户登出");
        }
    }

    //更新上线状态
    public bool SendLastActionDate()
    {
        //未登录则无法更新。
        if (!UserInfoManager.instance.hasLogin)
            return false;
        // True means only that the ping was issued; its reply is never read.
        HttpSendManager.instance.SendGetAysnc("User/TestConnection?userID=" + UserInfoManager.instance.GetLoginUser().ID);
        return true;
    }

    public void GetAllUser(System.Action<List<User>> callback)
    {
        HttpSendManager.instance.GetJsonString(
            "User/GetAllUser",
            delegate(string str)
                {
                    ReturnMessage returnMessage = LitJson.JsonMapper.ToObject<ReturnMessage>(str);
                    // GetJsonString's callback carries only the reply text with no success flag,
                    // and the list comes straight from the envelope's BackJsonStr.
                    List<User> users = LitJson.JsonMapper.ToObject<List<User>>(returnMessage.BackJsonStr);
                    callback.Invoke(users);
                });
    }



    /// <summary>
    /// 注册
    /// </summary>
    /// <param name="user"></param>
    /// <param name="callBack"></param>
    public void AddUser(User user, System.Action<ReturnMessage> callBack)
    {
        // Transport failure gives null. Otherwise the parsed envelope is passed on whether
        // registration succeeded or not, so callers read IsSuccess and Message.
        HttpSendManager.instance.SendAsync(
            "User/Regist",
            new JsonString() { String = LitJson.JsonMapper.ToJson(user) },
            "POST",
            delegate(bool succeed, string returnMsg)
            {
                if (succeed)
                {
                    ReturnMessage regMsg = LitJson.JsonMapper.ToObject<ReturnMessage>(returnMsg);
                    callBack.Invoke(regMsg);
                }
                else
                {
                    callBack.Invoke(null);
                }
            });
    }

    /// <summary>
    /// 根据用户名查询用户，切记此用来注册时响应。
    /// </summary>
    /// <param name="username"></param>
    /// <param name="callback"></param>
    public void GetUser(string username,System.Action<User>callback)
    {
        // EscapeDataString percent-encodes the name, so spaces, '&' or '=' in it cannot break the
        // query string.
        HttpSendManager.instance.GetJsonString(
            "User/GetUser?username=" + System.Uri.EscapeDataString(username),
            delegate(string json)
                {
                    //若其账户不存在。
                    if(string.IsNullOrEmpty(json))
                    {
                        callback.Invoke(null);
                        return;
                    }
                    ReturnMessage returnMessage  = LitJson.JsonMapper.ToObject<ReturnMessage>(json);
                    if (returnMessage==null)
                    {
                        callback.Invoke(null);
                        return;
                    }
                    // Null results from an empty reply, a null envelope or IsSuccess false; only a
                    // successful envelope is deserialized into a User.
                    if(returnMessage.IsSuccess)
                    {
                        User user =  LitJson.JsonMapper.ToObject<User>(returnMessage.BackJsonStr);
                        callback.Invoke(user);
                    }
                    else
                    {
                        //已存在账号
                        callback.Invoke(null);
                    }
                });
    }

    /// <summary>
    /// 登陆
    /// </summary>
    /// <param name="user"></param>
    /// <param name="callBack"></param>
    public void Login(User user,System.Action<User,bool,string> callBack)
    {
        HttpSendManager.instance.SendAsync(
            "User/Login",
            new JsonString() { String = LitJson.JsonMapper.ToJson(user) },
            "POST",
            delegate (bool succeed, string returnMsg)
            {
                // The callback gets (user, reached server, text). Success gives (parsed User,
                // true, the full raw reply rather than loginMsg.Message). Rejection gives (null,
                // true, the envelope's Message). Transport failure gives (null, false, the raw
                // reply).
                if (succeed)
                {
                    ReturnMessage loginMsg = LitJson.JsonMapper.ToObject<ReturnMessage>(returnMsg);
                    if(loginMsg.IsSuccess)
                    {
                        User resUser = LitJson.JsonMapper.ToObject<User>(loginMsg.BackJsonStr);
                        Debug.Log( loginMsg.Message);
                        callBack.Invoke(resUser, true, returnMsg);
                    }
                    else
                    {
                        callBack.Invoke(null, true, loginMsg.Message);
                    }
                }
                else
                {
                    callBack.Invoke(null, false, returnMsg);
                }
            });
    }

    /// <summary>
    /// 更新用户
    /// </summary>
    public void UpdateUser(User user, System.Action<ReturnMessage> callBack)
    {
        string rec = string.Empty;
        HttpSendManager.instance.SendAsync(
            "User/Update",
            new JsonString() { String =LitJson.JsonMapper.ToJson(user)},
            "POST",
            delegate (bool succeed,string returnMsg) {
                rec = returnMsg;
                // An empty reply is handled like a transport failure and reports null.
                if (!succeed || string.IsNullOrEmpty(rec))
                {
                    callBack.Invoke(null);
                    return;
                }
                ReturnMessage backMsg = LitJson.JsonMapper.ToObject<ReturnMessage>(rec);
                if (callBack != null)
                    callBack.Invoke(backMsg);
            });
    }

    /// <summary>
    /// 当前用户从服务器中更新信息。
    /// </summary>
    public void GetUpdateFromServerUser(System.Action<User> callBack)
    {
        //当前账号。
        string rec = string.Empty;
        // The whole current login User is posted as the body, so UserInfoManager must already hold
        // a user.
        HttpSendManager.instance.SendAsync(
            "User/UpdateUserFromServer",
            new JsonString() { String = LitJson.JsonMapper.ToJson(UserInfoManager.instance.GetLoginUser()) },
            "POST",
            delegate (bool succeed,string returnMsg) {
                rec = returnMsg;
                // This empty-reply check runs before succeed is read, so an empty reply yields
                // null either way.
                if (string.IsNullOrEmpty(rec))
                {
                    callBack.Invoke(null);
                    return;
                }
                if (succeed)
                {
                    ReturnMessage backMsg = LitJson.JsonMapper.ToObject<ReturnMessage>(rec);
                    Debug.Log("#########"+backMsg.Message);
                    // Only a successful envelope becomes a User; UserInfoManager.UpdateFromServer
                    // ignores every null result.
                    if (backMsg.IsSuccess)
                    {
                        User user = LitJson.JsonMapper.ToObject<User>(backMsg.BackJsonStr);
                        callBack.Invoke(user);
                    }
                    else
                    {
                        callBack.Invoke(null);
                    }
                }
                else
                {
                    callBack.Invoke(null);
                }
            });
    }




}
