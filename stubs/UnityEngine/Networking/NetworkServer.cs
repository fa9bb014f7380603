// Stand-in of Unity's networking (UNet HLAPI): NetworkServer. One process plays host and client: the
// server holds the server ends of the in-process connections, calls the handlers registered for each
// message id, and keeps the spawned objects by netId. Spawned objects are the same objects the local
// client sees, which calls the hooks of their changed SyncVars. Plain replacement so the game's code runs here.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
        static readonly Dictionary<short, NetworkMessageDelegate> s_Handlers = new Dictionary<short, NetworkMessageDelegate>();
        static readonly Dictionary<NetworkInstanceId, NetworkIdentity> s_Objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        static uint s_NextNetId;

        // Once a frame, the client side of each spawned object calls the hooks of the SyncVars that changed.
        static NetworkServer()
        {
            EngineHost.Frame += () =>
            {
                foreach (var identity in s_Objects.Values.ToArray())
                    if (identity != null) identity.CallSyncVarHooks();
            };
        }

        public static bool active { get; private set; }

        // Indexed by connectionId; 0 is the host's own client, gaps are null.
        public static ReadOnlyCollection<NetworkConnection> connections { get { return s_Connections.AsReadOnly(); } }

        public static bool Listen(int serverPort)
        {
            active = true;
            return true;
        }

        // Drops every connection (remote clients hear Disconnect; the host's own client is stopped by its
        // manager) and destroys the spawned objects.
        public static void Shutdown()
        {
            active = false;
            foreach (var conn in s_Connections.ToArray())
                if (conn != null) conn.Close(!IsLocal(conn));
            s_Connections.Clear();
            foreach (var identity in s_Objects.Values.ToArray())
                if (identity != null) Object.Destroy(identity.gameObject);
            s_Objects.Clear();
        }

        // A clean engine (EngineHost.Reset): no server, no clients, no spawned objects; no handler hears of it.
        internal static void Reset()
        {
            active = false;
            s_Connections.Clear();
            s_Handlers.Clear();
            s_Objects.Clear();
            NetworkClient.allClients.Clear();
            ClientScene.Clear();
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            s_Handlers[msgType] = handler;
        }

        internal static NetworkConnection AddConnection(bool local)
        {
            int id = local ? 0 : System.Math.Max(1, s_Connections.Count);
            while (s_Connections.Count <= id) s_Connections.Add(null);
            var conn = new NetworkConnection(null, s_Handlers) { connectionId = id, address = local ? "localClient" : "127.0.0.1" };
            s_Connections[id] = conn;
            return conn;
        }

        internal static void RemoveConnection(NetworkConnection conn)
        {
            if (conn.connectionId >= 0 && conn.connectionId < s_Connections.Count && s_Connections[conn.connectionId] == conn)
                s_Connections[conn.connectionId] = null;
        }

        // The server end whose client is this process's own (ClientScene) client.
        internal static bool IsLocal(NetworkConnection conn)
        {
            return conn != null && conn.peer != null && conn.peer.client != null && conn.peer.client == ClientScene.localClient;
        }

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            bool sent = true;
            foreach (var conn in s_Connections.ToArray())
                if (conn != null) sent &= conn.Send(msgType, msg);
            return sent;
        }

        public static void SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            if (connectionId >= 0 && connectionId < s_Connections.Count && s_Connections[connectionId] != null)
                s_Connections[connectionId].Send(msgType, msg);
        }

        public static void SendToClientOfPlayer(GameObject player, short msgType, MessageBase msg)
        {
            var identity = player.GetComponent<NetworkIdentity>();
            if (identity != null && identity.connectionToClient != null)
                identity.connectionToClient.Send(msgType, msg);
        }

        public static void SetClientReady(NetworkConnection conn)
        {
            conn.isReady = true;
            if (IsLocal(conn))
                foreach (var identity in s_Objects.Values.ToArray())
                    if (identity != null && !identity.isClient) identity.StartOnClient();
        }

        public static void SetAllClientsNotReady()
        {
            foreach (var conn in s_Connections)
            {
                if (conn == null) continue;
                conn.isReady = false;
                if (conn.peer != null) conn.peer.isReady = false;
            }
        }

        // Gives the object a netId and starts it on the server, and on the local client once that is ready.
        public static void Spawn(GameObject obj)
        {
            var identity = obj.GetComponent<NetworkIdentity>();
            if (!active || identity == null)
            {
                Debug.LogError("Spawn: " + obj.name + (active ? " has no NetworkIdentity" : ": the server is not active"));
                return;
            }
            if (identity.netId.IsEmpty()) identity.netId = new NetworkInstanceId(++s_NextNetId);
            s_Objects[identity.netId] = identity;
            if (!identity.isServer)
            {
                identity.isServer = true;
                foreach (var b in obj.GetComponents<NetworkBehaviour>()) b.OnStartServer();
            }
            var local = s_Connections.Count > 0 ? s_Connections[0] : null;
            if (!identity.isClient && local != null && local.isReady && IsLocal(local)) identity.StartOnClient();
        }

        // Spawns the objects of the loaded scenes that carry a NetworkIdentity and are not spawned yet.
        public static bool SpawnObjects()
        {
            if (!active) return false;
            foreach (var identity in Object.FindObjectsOfType<NetworkIdentity>())
                if (!identity.isServer) Spawn(identity.gameObject);
            return true;
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            NetworkIdentity identity;
            return s_Objects.TryGetValue(netId, out identity) && identity != null ? identity.gameObject : null;
        }

        public static void Destroy(GameObject obj)
        {
            var identity = obj.GetComponent<NetworkIdentity>();
            if (identity != null)
            {
                s_Objects.Remove(identity.netId);
                foreach (var conn in new[] { identity.connectionToClient, identity.connectionToServer })
                    if (conn != null) conn.playerControllers.RemoveAll(p => p.gameObject == obj);
                ClientScene.localPlayers.RemoveAll(p => p.gameObject == obj);
            }
            Object.Destroy(obj);
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (var player in conn.playerControllers.ToArray())
                if (player.gameObject != null) Destroy(player.gameObject);
            conn.playerControllers.Clear();
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            var identity = player.GetComponent<NetworkIdentity>();
            if (identity == null || conn == null) return false;
            var controller = new PlayerController(player, playerControllerId);
            conn.playerControllers.Add(controller);
            identity.connectionToClient = conn;
            identity.connectionToServer = conn.peer;
            identity.playerControllerId = playerControllerId;
            if (conn.peer != null) conn.peer.playerControllers.Add(controller);
            bool local = IsLocal(conn), started = identity.isClient;
            if (local) ClientScene.localPlayers.Add(controller);
            identity.isLocalPlayer = local;
            Spawn(player);
            if (local && started)
                foreach (var b in player.GetComponents<NetworkBehaviour>()) b.OnStartLocalPlayer();
            return true;
        }

        // The old object stays in the world; it is only no longer the connection's player.
        public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            if (conn == null) return false;
            foreach (var old in conn.playerControllers.Where(p => p.playerControllerId == playerControllerId).ToArray())
            {
                conn.playerControllers.Remove(old);
                if (conn.peer != null) conn.peer.playerControllers.Remove(old);
                ClientScene.localPlayers.Remove(old);
                if (old.unetView != null) old.unetView.isLocalPlayer = false;
            }
            return AddPlayerForConnection(conn, player, playerControllerId);
        }
    }
}
