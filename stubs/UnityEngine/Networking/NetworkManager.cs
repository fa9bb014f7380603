// Stand-in of Unity's networking (UNet HLAPI): NetworkManager, which starts and stops the server and the
// client of this process and turns their connection messages into the virtual On* callbacks.
// Plain replacement so the game's code runs here.
using System.Collections.Generic;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public int maxConnections = 4;
        public GameObject playerPrefab;
        public List<GameObject> spawnPrefabs = new List<GameObject>();
        public string offlineScene = "";

        [System.NonSerialized] public NetworkClient client;
        [System.NonSerialized] public bool isNetworkActive;

        void Awake()
        {
            singleton = this;
        }

        public bool StartServer()
        {
            singleton = this;
            // Unlike Unity's StartServer, which returns false when listening fails and passes
            // maxConnections to the server's settings, this stub never uses maxConnections and
            // always returns true.
            NetworkServer.Listen(networkPort);
            NetworkServer.RegisterHandler(MsgType.Connect, msg => OnServerConnect(msg.conn));
            NetworkServer.RegisterHandler(MsgType.Disconnect, msg => OnServerDisconnect(msg.conn));
            NetworkServer.RegisterHandler(MsgType.Ready, msg => OnServerReady(msg.conn));
            NetworkServer.RegisterHandler(MsgType.AddPlayer, msg => OnServerAddPlayer(msg.conn, (short)msg.ReadMessage<IntegerMessage>().value));
            isNetworkActive = true;
            OnStartServer();
            return true;
        }

        public NetworkClient StartClient()
        {
            singleton = this;
            client = MakeClient();
            client.Connect(networkAddress, networkPort);
            return client;
        }

        public virtual NetworkClient StartHost()
        {
            OnStartHost();
            StartServer();
            client = MakeClient();
            client.ConnectLocal();
            return client;
        }

        NetworkClient MakeClient()
        {
            var c = new NetworkClient();
            c.RegisterHandler(MsgType.Connect, msg => OnClientConnect(msg.conn));
            c.RegisterHandler(MsgType.Disconnect, msg => OnClientDisconnect(msg.conn));
            isNetworkActive = true;
            OnStartClient(c);
            return c;
        }

        public void StopHost()
        {
            OnStopHost();
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
            isNetworkActive = false;
        }

        public void StopClient()
        {
            OnStopClient();
            if (client != null)
            {
                client.Shutdown();
                client = null;
            }
            ClientScene.DestroyAllClientObjects();
            CleanupNetworkIdentities();
            isNetworkActive = false;
        }

        // Forgets the client side of every networked object left in the scene.
        void CleanupNetworkIdentities()
        {
            foreach (var identity in FindObjectsOfType<NetworkIdentity>()) identity.ResetClient();
        }

        public bool IsClientConnected()
        {
            return client != null && client.isConnected;
        }

        // Loads the scene on the server; the local client becomes ready again once it is loaded.
        public virtual void ServerChangeScene(string newSceneName)
        {
            NetworkServer.SetAllClientsNotReady();
            var op = SceneManager.LoadSceneAsync(newSceneName);
            // Unity's version also sends every client a scene message so that each one loads the
            // new scene; here only this process loads it, and only its own client becomes ready
            // again.
            if (op != null) op.completed += o => { if (IsClientConnected()) ClientScene.Ready(client.connection); };
        }

        public virtual void OnStartHost() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnStopHost() { }
        public virtual void OnStopServer() { }
        public virtual void OnStopClient() { }

        public virtual void OnServerConnect(NetworkConnection conn) { }

        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
            NetworkServer.DestroyPlayersForConnection(conn);
        }

        public virtual void OnServerReady(NetworkConnection conn)
        {
            NetworkServer.SetClientReady(conn);
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager."); return; }
            // Unity's version places the player at a start position if one exists, otherwise at
            // the origin; this stub leaves the player where the prefab puts it.
            NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab), playerControllerId);
        }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            ClientScene.AddPlayer(conn, 0);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
        }

        public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
    }
}
