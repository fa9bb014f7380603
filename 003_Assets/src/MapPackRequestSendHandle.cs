/*
 * Wraps the map-pack endpoints of the HTTP backend. Each method builds a route with query
 * parameters or a JSON body, sends it through HttpSendManager and unwraps the ReturnMessage
 * envelope, whose BackJsonStr holds the real payload as nested JSON. Most methods take a callback,
 * which gets null when the transport fails or when the envelope reports failure. DownloadMapPack
 * and UploadMapPackInfo instead use Send, which returns the reply text directly. Score reads and
 * the extra-info download run only while UserInfoManager reports a login.
 */
using UnityEngine;
using System;
using CAcidServerCommon.DB;
using DallaRo.Network.Server.Models;
using CAcidServerCommon.Model;
using CAcidServerCommon;
using LitJson;

public class MapPackRequestSendHandle
{

    /// <summary>
    /// 异步下载地图拓展信息（关卡进度、地图封面）
    /// </summary>
    public void DownloadMapPackExtraInfoAsync()
    {
    }


    public void GetSelfBestScore(string packGUID , Action<int> callback)
    {
    }

    /// <summary>
    /// 获取当前地图得分最高的前五个
    /// </summary>
    /// <param name="packGuid"></param>
    /// <param name="callBack"></param>
    public void GetBestScoreInServer(string packGuid, Action<TopFiveScore>callBack)
    {
        // When no user is logged in the method returns without ever calling callBack, so callers
        // must not wait on it.
        if (!UserInfoManager.instance.hasLogin)
            return;
        HttpSendManager.instance.SendAsync(
            "MapPackInfo/GetBestScoreInServer?mappackguid=" + packGuid, 
            null,
            "GET",
            delegate (bool succeed,string str) {
                // The envelope is parsed only after a successful request and stays null otherwise,
                // so both failure branches below hand callBack null.
                ReturnMessage backMessage = succeed ? LitJson.JsonMapper.ToObject<ReturnMessage>(str) : null;
                if (succeed)
                {
                    if(backMessage!=null && backMessage.IsSuccess)
                    {
                        callBack.Invoke(LitJson.JsonMapper.ToObject<TopFiveScore>(backMessage.BackJsonStr));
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


    public void DownloadMapPackExtraInfo(string mapPackGUID,int packType,Action<PlayerMapInfo> callBack)
    {
        if (!UserInfoManager.instance.hasLogin)
            return;
        // The query carries the logged-in user's ID, the pack GUID and the pack type as an
        // integer, e.g. userid=7&mappackguid=abc&packtype=1.
        HttpSendManager.instance.SendAsync(
            "MapPackInfo/GetMapPackExtraInfo?userid=" + UserInfoManager.instance.GetLoginUser().ID
            + "&mappackguid=" + mapPackGUID + "&packtype=" + packType, null, "GET", 
            delegate(bool succeed,string str) {
            string rec = str;
            if (succeed)
            {
                // An envelope that reports failure still yields null to callBack, just like a
                // transport failure, so null alone does not tell the two cases apart.
                ReturnMessage backMessage = JsonMapper.ToObject<ReturnMessage>(rec);
                if (backMessage.IsSuccess) {
                    PlayerMapInfo packInfo = JsonMapper.ToObject<PlayerMapInfo>(backMessage.BackJsonStr);
                    callBack.Invoke(packInfo);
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

    public MapPackInfo DownloadMapPack(string mapPackGuid)
    {
        // Send returns the reply text directly, so this method hands back its result instead of
        // taking a callback. It returns null when the envelope reports failure.
        string rec = HttpSendManager.instance.Send(
            "MapPackInfo/GetMapPackJson?mappackid="+mapPackGuid, string.Empty, "GET");
        ReturnMessage backMsg = JsonMapper.ToObject<ReturnMessage>(rec);
        if (backMsg.IsSuccess)
        {
            MapPackInfo backPackInfo = JsonMapper.ToObject<MapPackInfo>(backMsg.BackJsonStr);
            return backPackInfo;
        }
        return null;
    }


    public ReturnMessage UploadMapPackInfo(MapPackInfo pack)
    {
        // The pack is serialized by its own SaveMapPack and then wrapped in a JsonString, so the
        // body is a JSON object whose String field holds the pack JSON.
        string jsonCode = pack.SaveMapPack(false,string.Empty);
        string rec = HttpSendManager.instance.Send(
            "MapPackInfo/UploadMapPackInfo",
           JsonMapper.ToJson(new JsonString() { String = jsonCode }),
                "POST");
        // The envelope is returned as parsed, so callers check IsSuccess and Message themselves.
        ReturnMessage sendMsg = JsonMapper.ToObject<ReturnMessage>(rec);
        return sendMsg;
    }

    /// <summary>
    /// 更新最终得分
    /// </summary>
    /// <param name="callBack"></param>
    public void UpdatePlayerMapInfo(Action<ReturnMessage> callBack)
    {
        //信息上传
        var playerMapInfo = new PlayerMapInfo()
        {
            Score = (int)GameManager.instance.selfScoreModel.mapExp,
            User = new User() { ID = UserInfoManager.instance.GetLoginUser().ID},
            MapPack = new CAcidServerCommon.Model.MapPackInfo() { GUID = MapPackInfo.CurrentMapPackInfo.GUID },
            MapProgress = GameManager.instance.GetCurrentMapPackProgress(),
            PackType = (int)MapPackInfo.CurrentMapPackInfo.packType,
            CompleteTimes = MapPackInfo.CurrentMapPackInfo.completeTimes,
            FastSecond = MapPackInfo.CurrentMapPackInfo.fastSceond,
            PackLevel = MapPackInfo.CurrentMapPackInfo.level
        };
        // The snapshot combines the local mapExp, truncated to int, with the current pack's GUID,
        // type, level, completion count and fastest time. It needs a logged-in user, because
        // GetLoginUser().ID is read directly.
        string playerMapInfoJson = JsonMapper.ToJson(playerMapInfo);
        // SendAsync is given the JsonString wrapper itself here, not pre-serialized text. On
        // transport failure callBack receives null; otherwise it receives the parsed envelope
        // whatever its IsSuccess.
        HttpSendManager.instance.SendAsync("MapPackInfo/UpdateScoreWithAddUserScore",
            new JsonString() { String = playerMapInfoJson },
            "POST",
            delegate (bool succeed, string rec)
            {
                if (succeed)
                {
                    ReturnMessage backMsg = JsonMapper.ToObject<ReturnMessage>(rec);
                    callBack.Invoke(backMsg);
                }
                else
                {
                    callBack.Invoke(null);
                }
            });
    }

}
