/*
 * Plain data for one game room, shared by the lobby list and LAN broadcasts; it is [Serializable]
 * with public fields, which Deserialize requires and SerializeToDictionary reads.
 */
using System;

namespace DallaRo.Network.Common.Models.Lobby
{
    /// <summary>
    /// 游戏房间信息（大厅列表、局域网广播共用）
    /// </summary>
    [Serializable]
    public class GameRoomInfo
    {
        public string roomID;
        public string roomName;
        public bool needPassword;
        public string password;
        public string internalIP;
        public string externalIP;
        public int externalPort;
        public ulong guid;
        public int natType;
        public int maxPlayerCapacity;
        public int currentPlayerCount;
        public bool isPlaying;
        public int ping;
        public string mapPackName;
        public int mapPackLevel;
        public int mapPackType;
    }
}
