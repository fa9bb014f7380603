// Stand-in of the lobby web server: the internet room list, in memory. Plain replacement so the game's code runs here.
// CreateRoom takes the room's public fields as a form; GetRoomList answers the rooms as a JSON array.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Web;
using DallaRo.Network.Common.Models.Lobby;
using LitJson;

namespace CAcid.Servers
{
    public class LobbyWebServer : HttpService
    {
        private readonly object m_Lock = new object();
        private readonly List<GameRoomInfo> m_Rooms = new List<GameRoomInfo>();
        private readonly Func<int> m_ConcurrentUserCount;

        /// <param name="concurrentUserCount">Users online, counted by the lobby chat server.</param>
        public LobbyWebServer(Func<int> concurrentUserCount)
        {
            m_ConcurrentUserCount = concurrentUserCount;
        }

        public override string BasePath
        {
            get { return "/LobbyServer/Lobby/"; }
        }

        protected override (int status, string body) Handle(HttpRequestData request)
        {
            lock (m_Lock)
            {
                string roomID = request.Query["roomID"];
                switch (request.Path)
                {
                    case "CreateRoom": return CreateRoom(request.Body);
                    case "GetRoomList": return (200, JsonMapper.ToJson(m_Rooms));
                    case "UpdateRoomPlayerCount": return UpdateRoom(roomID, room => room.currentPlayerCount = int.Parse(request.Query["count"]));
                    case "UpdateRoomState": return UpdateRoom(roomID, room => room.isPlaying = request.Query["stateCode"] == "1");
                    case "UpdateRoomPing": return UpdateRoom(roomID, room => room.ping = int.Parse(request.Query["ping"]));
                    case "RemoveRoom": return (200, m_Rooms.RemoveAll(room => room.roomID == roomID).ToString());
                    case "RemoveAllRooms":
                        int count = m_Rooms.Count;
                        m_Rooms.Clear();
                        return (200, count.ToString());
                    case "GetConcurrentUserCount": return (200, m_ConcurrentUserCount().ToString());
                    case "GetOuterIp": return (200, request.Local.Address.ToString());
                    default: return (404, "not found: " + request.Path);
                }
            }
        }

        /// <summary>
        /// 表单字段按同名字段写入房间信息；同一房间ID再次创建时替换旧房间
        /// </summary>
        private (int, string) CreateRoom(string form)
        {
            var values = HttpUtility.ParseQueryString(form);
            var room = new GameRoomInfo();
            foreach (FieldInfo field in typeof(GameRoomInfo).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                string value = values[field.Name];
                if (value != null)
                    field.SetValue(room, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
            }
            if (string.IsNullOrEmpty(room.roomID))
                return (400, "roomID is missing");

            m_Rooms.RemoveAll(old => old.roomID == room.roomID);
            m_Rooms.Add(room);
            return (200, room.roomID);
        }

        private (int, string) UpdateRoom(string roomID, Action<GameRoomInfo> update)
        {
            GameRoomInfo room = m_Rooms.Find(r => r.roomID == roomID);
            if (room == null)
                return (404, "no room " + roomID);

            update(room);
            return (200, roomID);
        }
    }
}
