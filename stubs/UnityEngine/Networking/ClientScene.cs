// Stand-in of Unity's networking (UNet HLAPI): ClientScene, the local client's side. The local client is
// the first NetworkClient of this process (the host's own, or the one the manager started).
// Plain replacement so the game's code runs here.
using System.Collections.Generic;
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public static class ClientScene
    {
        static readonly List<PlayerController> s_LocalPlayers = new List<PlayerController>();

        public static List<PlayerController> localPlayers { get { return s_LocalPlayers; } }

        public static NetworkConnection readyConnection { get; private set; }

        internal static NetworkClient localClient { get { return NetworkClient.allClients.Count > 0 ? NetworkClient.allClients[0] : null; } }

        public static bool Ready(NetworkConnection conn)
        {
            if (conn == null || !conn.Send(MsgType.Ready, new EmptyMessage())) return false;
            conn.isReady = true;
            readyConnection = conn;
            return true;
        }

        public static bool AddPlayer(short playerControllerId)
        {
            return AddPlayer(readyConnection, playerControllerId);
        }

        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            return readyConn != null && readyConn.Send(MsgType.AddPlayer, new IntegerMessage(playerControllerId));
        }

        // Destroys the objects this client started that no running server of this process still holds.
        public static void DestroyAllClientObjects()
        {
            foreach (var identity in Object.FindObjectsOfType<NetworkIdentity>())
                if (identity.isClient && NetworkServer.FindLocalObject(identity.netId) == null) Object.Destroy(identity.gameObject);
        }

        internal static void Clear()
        {
            s_LocalPlayers.Clear();
            readyConnection = null;
        }
    }
}
