// Stand-in of Unity's networking (UNet HLAPI): NetworkLobbyManager, a NetworkManager that gives each
// joining connection a lobby player in a free slot, passes the players' ready states around and calls
// OnLobbyServerPlayersReady when all are ready. Plain replacement so the game's code runs here.
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public class NetworkLobbyManager : NetworkManager
    {
        public int minPlayers = 1;
        public int maxPlayers = 4;
        public NetworkLobbyPlayer lobbyPlayerPrefab;
        public GameObject gamePlayerPrefab;
        /// <summary>
        /// Unlike Unity's lobby, this stub never reads lobbyScene, so it accepts connections, added
        /// players and ready checks in any loaded scene.
        /// </summary>
        public string lobbyScene = "";
        public string playScene = "";

        [System.NonSerialized] public NetworkLobbyPlayer[] lobbySlots = new NetworkLobbyPlayer[0];

        public override void OnStartHost()
        {
            OnLobbyStartHost();
        }

        public override void OnStopHost()
        {
            OnLobbyStopHost();
        }

        public override void OnStartServer()
        {
            lobbySlots = new NetworkLobbyPlayer[maxPlayers];
            NetworkServer.RegisterHandler(MsgType.LobbyReadyToBegin, OnServerReadyToBeginMessage);
        }

        public override void OnStartClient(NetworkClient lobbyClient)
        {
            lobbyClient.RegisterHandler(MsgType.LobbyReadyToBegin, OnClientReadyToBeginMessage);
        }

        public override void OnStopClient()
        {
            OnLobbyClientExit();
        }

        // A connection beyond the free slots is turned away.
        public override void OnServerConnect(NetworkConnection conn)
        {
            if (FreeSlot() < 0)
            {
                conn.Disconnect();
                return;
            }
            OnLobbyServerConnect(conn);
        }

        public override void OnServerDisconnect(NetworkConnection conn)
        {
            for (int i = 0; i < lobbySlots.Length; i++)
                if (lobbySlots[i] != null && lobbySlots[i].connectionToClient == conn) lobbySlots[i] = null;
            base.OnServerDisconnect(conn);
            OnLobbyServerDisconnect(conn);
        }

        public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            int slot = FreeSlot();
            if (slot < 0 || lobbyPlayerPrefab == null) return;
            var player = Instantiate(lobbyPlayerPrefab.gameObject).GetComponent<NetworkLobbyPlayer>();
            player.slot = (byte)slot;
            lobbySlots[slot] = player;
            NetworkServer.AddPlayerForConnection(conn, player.gameObject, playerControllerId);
        }

        int FreeSlot()
        {
            for (int i = 0; i < lobbySlots.Length; i++)
                if (lobbySlots[i] == null) return i;
            return -1;
        }

        public override void OnClientConnect(NetworkConnection conn)
        {
            base.OnClientConnect(conn);
            OnLobbyClientEnter();
        }

        void OnServerReadyToBeginMessage(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<LobbyReadyToBeginMessage>();
            var player = msg.slotId < lobbySlots.Length ? lobbySlots[msg.slotId] : null;
            if (player == null) return;
            player.readyToBegin = msg.readyState;
            NetworkServer.SendToAll(MsgType.LobbyReadyToBegin, msg);
            CheckReadyToBegin();
        }

        void OnClientReadyToBeginMessage(NetworkMessage netMsg)
        {
            var msg = netMsg.ReadMessage<LobbyReadyToBeginMessage>();
            foreach (var player in FindObjectsOfType<NetworkLobbyPlayer>())
            {
                if (player.slot != msg.slotId) continue;
                player.readyToBegin = msg.readyState;
                player.OnClientReady(msg.readyState);
            }
        }

        // Calls OnLobbyServerPlayersReady when every taken slot is ready and there are at least minPlayers.
        public void CheckReadyToBegin()
        {
            int ready = 0;
            foreach (var player in lobbySlots)
            {
                if (player == null) continue;
                if (!player.readyToBegin) return;
                ready++;
            }
            if (ready >= minPlayers) OnLobbyServerPlayersReady();
        }

        public virtual void OnLobbyStartHost() { }
        public virtual void OnLobbyStopHost() { }
        public virtual void OnLobbyServerConnect(NetworkConnection conn) { }
        public virtual void OnLobbyServerDisconnect(NetworkConnection conn) { }
        public virtual void OnLobbyClientEnter() { }
        public virtual void OnLobbyClientExit() { }

        public virtual void OnLobbyServerPlayersReady()
        {
            // Once the play scene loads, Unity's lobby replaces each lobby player with a
            // gamePlayerPrefab instance; this stub never uses gamePlayerPrefab, so the lobby
            // players stay as they are.
            ServerChangeScene(playScene);
        }
    }
}
