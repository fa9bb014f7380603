// Stand-in of the game's server: the HTTP API of accounts (User/*) and map packs (MapPackInfo/*), in memory.
// Plain replacement so the game's code runs here. Bodies are LitJson text, either the model itself or
// wrapped as {"String": "<json>"} (JsonString); replies are a ReturnMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using CAcidServerCommon.DB;
using CAcidServerCommon.Model;
using DallaRo.Network.Server.DataBase.Tools;
using LitJson;

namespace CAcid.Servers
{
    public class GameServer : HttpService
    {
        private readonly object m_Lock = new object();
        private readonly List<User> m_Users = new List<User>();
        private readonly Dictionary<string, MapPackInfo> m_MapPacks = new Dictionary<string, MapPackInfo>();
        private readonly List<PlayerMapInfo> m_PlayerMapInfos = new List<PlayerMapInfo>();

        public override string BasePath
        {
            get { return "/"; }
        }

        protected override (int status, string body) Handle(HttpRequestData request)
        {
            ReturnMessage reply;
            lock (m_Lock)
            {
                switch (request.Path)
                {
                    case "User/Regist": reply = Regist(ReadBody<User>(request)); break;
                    case "User/Login": reply = Login(ReadBody<User>(request)); break;
                    case "User/Update": reply = Update(ReadBody<User>(request)); break;
                    case "User/UpdateUserFromServer": reply = GetUser(ReadBody<User>(request).ID); break;
                    case "User/LoginOut": reply = SetOnline(int.Parse(request.Query["userID"]), false); break;
                    case "User/TestConnection": reply = SetOnline(int.Parse(request.Query["userID"]), true); break;
                    case "MapPackInfo/UploadMapPackInfo": reply = UploadMapPackInfo(ReadPayload(request)); break;
                    case "MapPackInfo/GetMapPackJson": reply = GetMapPackJson(request.Query["mappackid"]); break;
                    case "MapPackInfo/GetMapPackExtraInfo":
                        reply = GetMapPackExtraInfo(int.Parse(request.Query["userid"]), request.Query["mappackguid"], int.Parse(request.Query["packtype"]));
                        break;
                    case "MapPackInfo/GetBestScoreInServer": reply = GetBestScore(request.Query["mappackguid"]); break;
                    case "MapPackInfo/UpdateScoreWithAddUserScore": reply = UpdateScore(ReadBody<PlayerMapInfo>(request)); break;
                    default: return (404, "not found: " + request.Path);
                }
            }
            return (200, JsonMapper.ToJson(reply));
        }

        private ReturnMessage Regist(User user)
        {
            if (string.IsNullOrEmpty(user.UserName) || string.IsNullOrEmpty(user.PassWord))
                return Fail("用户名和密码不能为空");
            if (FindUser(user.UserName) != null)
                return Fail("用户名已存在");

            user.ID = m_Users.Count == 0 ? 1 : m_Users.Max(u => u.ID) + 1;
            user.PassWord = MD5Tool.GetMD5(user.PassWord);
            user.LvScore = 0;
            user.IsOnline = false;
            user.LastActionDate = DateTime.Now;
            m_Users.Add(user);
            return Succeed("注册成功", UserJson(user));
        }

        private ReturnMessage Login(User user)
        {
            User stored = FindUser(user.UserName);
            if (stored == null || user.PassWord == null || stored.PassWord != MD5Tool.GetMD5(user.PassWord))
                return Fail("用户名或密码错误");

            stored.IsOnline = true;
            stored.LastActionDate = DateTime.Now;
            return Succeed("登录成功", UserJson(stored));
        }

        private ReturnMessage Update(User user)
        {
            User stored = m_Users.Find(u => u.ID == user.ID);
            if (stored == null)
                return Fail("用户不存在");

            stored.PlayerName = user.PlayerName;
            stored.HeadPortrait = user.HeadPortrait;
            stored.Designation = user.Designation;
            stored.LastActionDate = DateTime.Now;
            return Succeed("更新成功", UserJson(stored));
        }

        private ReturnMessage GetUser(int id)
        {
            User stored = m_Users.Find(u => u.ID == id);
            return stored == null ? Fail("用户不存在") : Succeed("获取成功", UserJson(stored));
        }

        private ReturnMessage SetOnline(int id, bool online)
        {
            User stored = m_Users.Find(u => u.ID == id);
            if (stored == null)
                return Fail("用户不存在");

            stored.IsOnline = online;
            stored.LastActionDate = DateTime.Now;
            return Succeed(online ? "在线" : "已登出", string.Empty);
        }

        /// <summary>
        /// 地图包文本：{"mapPackInfo":{"GUID","packName","level",...},"mapPackMapList":[...]}
        /// </summary>
        private ReturnMessage UploadMapPackInfo(string packJson)
        {
            JsonData info = JsonMapper.ToObject(packJson)["mapPackInfo"];
            string guid = (string)info["GUID"];
            if (string.IsNullOrEmpty(guid))
                return Fail("地图包没有GUID");

            MapPackInfo pack;
            if (!m_MapPacks.TryGetValue(guid, out pack))
            {
                pack = new MapPackInfo { ID = m_MapPacks.Count + 1, GUID = guid };
                m_MapPacks.Add(guid, pack);
            }
            pack.MapPackName = (string)info["packName"];
            pack.Level = (int)info["level"];
            pack.Json = packJson;
            return Succeed("上传成功", JsonMapper.ToJson(pack));
        }

        /// <summary>
        /// 客户端的地图包信息：上传文本里的mapPackInfo，加上mapPackMapList的地图名
        /// </summary>
        private ReturnMessage GetMapPackJson(string guid)
        {
            MapPackInfo pack;
            if (guid == null || !m_MapPacks.TryGetValue(guid, out pack))
                return Fail("地图包不存在");

            JsonData text = JsonMapper.ToObject(pack.Json);
            JsonData info = text["mapPackInfo"];
            JsonData mapNameList = new JsonData();
            mapNameList.SetJsonType(JsonType.Array);
            foreach (JsonData map in text["mapPackMapList"])
                mapNameList.Add(map["mapName"]);
            info["mapNameList"] = mapNameList;
            return Succeed("获取成功", info.ToJson());
        }

        private ReturnMessage GetMapPackExtraInfo(int userID, string guid, int packType)
        {
            PlayerMapInfo record = FindRecord(userID, guid, packType);
            return record == null ? Fail("没有记录") : Succeed("获取成功", JsonMapper.ToJson(record));
        }

        /// <summary>
        /// 普通与挑战模式各自最快的五名玩家
        /// </summary>
        private ReturnMessage GetBestScore(string guid)
        {
            var top = new TopFiveScore();
            for (int packType = 0; packType < 2; packType++)
            {
                List<PlayerMapInfo> fastest = m_PlayerMapInfos
                    .Where(r => r.MapPack.GUID == guid && r.PackType == packType && r.FastSecond > 0)
                    .OrderBy(r => r.FastSecond).Take(5).ToList();
                List<string> names = fastest.Select(r => m_Users.Find(u => u.ID == r.User.ID).PlayerName).ToList();
                int best = fastest.Count > 0 ? fastest[0].FastSecond : 0;
                if (packType == 0)
                {
                    top.FastSecond_Norm = best;
                    top.playerNameList_Norm = names;
                }
                else
                {
                    top.FastSecond_Challenge = best;
                    top.playerNameList_Challenge = names;
                }
            }
            return Succeed("获取成功", JsonMapper.ToJson(top));
        }

        /// <summary>
        /// 更新玩家在地图包上的记录，并把得分加到玩家经验上（满经验升级）
        /// </summary>
        private ReturnMessage UpdateScore(PlayerMapInfo sent)
        {
            User user = sent.User == null ? null : m_Users.Find(u => u.ID == sent.User.ID);
            if (user == null || sent.MapPack == null || string.IsNullOrEmpty(sent.MapPack.GUID))
                return Fail("用户或地图包不存在");

            PlayerMapInfo record = FindRecord(user.ID, sent.MapPack.GUID, sent.PackType);
            if (record == null)
            {
                record = sent;
                record.ID = m_PlayerMapInfos.Count + 1;
                m_PlayerMapInfos.Add(record);
            }
            else
            {
                record.Score = Math.Max(record.Score, sent.Score);
                record.MapProgress = Math.Max(record.MapProgress, sent.MapProgress);
                if (sent.FastSecond > 0 && (record.FastSecond <= 0 || sent.FastSecond < record.FastSecond))
                    record.FastSecond = sent.FastSecond;
                record.CompleteTimes = sent.CompleteTimes;
                record.PackLevel = sent.PackLevel;
            }

            user.LvScore += sent.Score;
            while (user.LvScore >= DBGameConfig.GetNextLevelNeedExp(user.Lv))
            {
                user.LvScore -= DBGameConfig.GetNextLevelNeedExp(user.Lv);
                user.Lv++;
            }
            return Succeed("更新成功", JsonMapper.ToJson(record));
        }

        private User FindUser(string userName)
        {
            return m_Users.Find(u => u.UserName == userName);
        }

        private PlayerMapInfo FindRecord(int userID, string guid, int packType)
        {
            return m_PlayerMapInfos.Find(r => r.User.ID == userID && r.MapPack.GUID == guid && r.PackType == packType);
        }

        /// <summary>
        /// 请求体：模型Json，或包在JsonString里的模型Json
        /// </summary>
        private static string ReadPayload(HttpRequestData request)
        {
            JsonData body = JsonMapper.ToObject(request.Body);
            if (body.IsObject && body.ContainsKey("String") && body["String"] != null && body["String"].IsString)
                return (string)body["String"];
            return request.Body;
        }

        private static T ReadBody<T>(HttpRequestData request)
        {
            return JsonMapper.ToObject<T>(ReadPayload(request));
        }

        /// <summary>
        /// 返回给客户端的用户不带密码
        /// </summary>
        private static string UserJson(User user)
        {
            User copy = JsonMapper.ToObject<User>(JsonMapper.ToJson(user));
            copy.PassWord = null;
            return JsonMapper.ToJson(copy);
        }

        private static ReturnMessage Succeed(string message, string backJson)
        {
            return new ReturnMessage { IsSuccess = true, Message = message, BackJsonStr = backJson };
        }

        private static ReturnMessage Fail(string message)
        {
            return new ReturnMessage { IsSuccess = false, Message = message };
        }
    }
}
