// Stand-in of the game-cms server: guest accounts (user/*), per-game save data (games/*) and the server
// clock (util/getServerTime), in memory. Plain replacement so the game's code runs here.
// Replies are {"status","message","data"} with data a JSON text; parameters are "/name/value" path pairs
// and the query string.
using System;
using System.Collections.Generic;
using LitJson;

namespace CAcid.Servers
{
    public class GameCmsServer : HttpService
    {
        private readonly object m_Lock = new object();
        private readonly Dictionary<string, JsonData> m_Users = new Dictionary<string, JsonData>();
        private readonly Dictionary<string, JsonData> m_GameData = new Dictionary<string, JsonData>();

        public override string BasePath
        {
            get { return "/game-cms-test/api/"; }
        }

        protected override (int status, string body) Handle(HttpRequestData request)
        {
            string[] segments = request.Path.Split('/');
            var args = new Dictionary<string, string>();
            for (int i = 2; i + 1 < segments.Length; i += 2)
                args[segments[i]] = segments[i + 1];

            string action = segments[0] + "/" + (segments.Length > 1 ? segments[1] : string.Empty);
            if (action == "util/getServerTime")
                return (200, Now().ToString());

            JsonData reply;
            lock (m_Lock)
            {
                switch (action)
                {
                    case "user/simpleRegister": reply = SimpleRegister(request.Query["username"]); break;
                    case "user/getInfo": reply = GetInfo(args.GetValueOrDefault("username")); break;
                    case "games/getData": reply = GetData(args); break;
                    case "games/createData": reply = CreateData(args); break;
                    case "games/updateData": reply = UpdateData(args, request); break;
                    case "games/receivedDailyPack": reply = ReceivedPack(args, "received_daily_pack_time"); break;
                    case "games/receivedSmallPack": reply = ReceivedPack(args, "received_small_pack_time"); break;
                    default: return (404, "not found: " + request.Path);
                }
            }
            return (200, reply.ToJson());
        }

        private JsonData SimpleRegister(string userName)
        {
            int uid = m_Users.Count + 1;
            if (string.IsNullOrEmpty(userName))
                userName = "guest" + uid;
            if (m_Users.ContainsKey(userName))
                return Message(100, "用户名已存在", null);

            var user = new JsonData();
            user["uid"] = uid;
            user["username"] = userName;
            user["status"] = "normal";
            m_Users.Add(userName, user);
            return Message(1, "注册成功", user.ToJson());
        }

        private JsonData GetInfo(string userName)
        {
            JsonData user;
            if (userName == null || !m_Users.TryGetValue(userName, out user))
                return Message(101, "用户不存在", null);
            return Message(1, "获取成功", user.ToJson());
        }

        private JsonData GetData(Dictionary<string, string> args)
        {
            JsonData data;
            if (!TryGetData(args, out data))
                return Message(203, "游戏数据不存在", null);
            return Message(1, "获取成功", data.ToJson());
        }

        private JsonData CreateData(Dictionary<string, string> args)
        {
            if (!UserExists(args.GetValueOrDefault("uid")))
                return Message(101, "用户不存在", null);

            JsonData data;
            if (TryGetData(args, out data))
                return Message(201, "游戏数据已存在", null);

            data = new JsonData();
            data["repair_ticket"] = 0;
            data["infinite_repair_ticket"] = false;
            data["device_type"] = 0;
            data["create_time"] = Now();
            data["received_novice_pack"] = false;
            data["received_daily_pack_time"] = 0;
            data["received_small_pack_time"] = 0;
            m_GameData.Add(DataKey(args), data);
            return Message(1, "创建成功", data.ToJson());
        }

        /// <summary>
        /// 查询参数里与数据同名的字段写入数据，布尔值以1/0传入
        /// </summary>
        private JsonData UpdateData(Dictionary<string, string> args, HttpRequestData request)
        {
            JsonData data;
            if (!TryGetData(args, out data))
                return Message(203, "游戏数据不存在", null);

            foreach (string key in request.Query.AllKeys)
            {
                if (key == null || !data.ContainsKey(key))
                    continue;
                string value = request.Query[key];
                if (data[key].IsBoolean)
                    data[key] = value == "1" || value == "true";
                else
                    data[key] = int.Parse(value);
            }
            return Message(1, "更新成功", data.ToJson());
        }

        private JsonData ReceivedPack(Dictionary<string, string> args, string timeField)
        {
            JsonData data;
            if (!TryGetData(args, out data))
                return Message(203, "游戏数据不存在", null);

            int now = Now();
            data[timeField] = now;
            return Message(1, "领取成功", now.ToString());
        }

        private bool UserExists(string uid)
        {
            foreach (JsonData user in m_Users.Values)
            {
                if (((int)user["uid"]).ToString() == uid)
                    return true;
            }
            return false;
        }

        private bool TryGetData(Dictionary<string, string> args, out JsonData data)
        {
            return m_GameData.TryGetValue(DataKey(args), out data);
        }

        private static string DataKey(Dictionary<string, string> args)
        {
            return args.GetValueOrDefault("uid") + "/" + args.GetValueOrDefault("game_name");
        }

        private static JsonData Message(int status, string message, string data)
        {
            var msg = new JsonData();
            msg["status"] = status;
            msg["message"] = message;
            msg["data"] = data;
            return msg;
        }

        private static int Now()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
