// Stand-in of Unity's networking (UNet HLAPI): NetworkClient. One process plays host and client: Connect
// joins the server of this process when one is listening, whatever the address; with none, the attempt
// fails on the next frame through the Disconnect handler. Plain replacement so the game's code runs here.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();

        readonly Dictionary<short, NetworkMessageDelegate> m_Handlers = new Dictionary<short, NetworkMessageDelegate>();

        public NetworkClient()
        {
            s_Clients.Add(this);
        }

        public static List<NetworkClient> allClients { get { return s_Clients; } }

        public static bool active { get { return s_Clients.Count > 0; } }

        public NetworkConnection connection { get; private set; }

        public bool isConnected { get { return connection != null && connection.isConnected; } }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            m_Handlers[msgType] = handler;
        }

        public bool Send(short msgType, MessageBase msg)
        {
            return connection != null && connection.Send(msgType, msg);
        }

        public void Connect(string serverIp, int serverPort)
        {
            Open(serverIp, false);
        }

        // The host's own client: connection id 0 on both ends.
        internal void ConnectLocal()
        {
            Open("localhost", true);
        }

        void Open(string serverIp, bool local)
        {
            var conn = connection = new NetworkConnection(this, m_Handlers) { connectionId = local ? 0 : 1, address = serverIp };
            if (!NetworkServer.active)
            {
                Action fail = null;
                fail = () =>
                {
                    EngineHost.Frame -= fail;
                    if (connection == conn && !conn.isConnected) conn.Receive(MsgType.Disconnect, null);
                };
                EngineHost.Frame += fail;
                return;
            }
            var serverConn = NetworkServer.AddConnection(local);
            conn.Link(serverConn);
            serverConn.Receive(MsgType.Connect, null);
            if (conn.isConnected) conn.Receive(MsgType.Connect, null);
        }

        public void Disconnect()
        {
            if (connection != null) connection.Disconnect();
        }

        public void Shutdown()
        {
            Disconnect();
            if (ClientScene.localClient == this) ClientScene.Clear();
            s_Clients.Remove(this);
        }

        // Round trip time in milliseconds; messages cross no wire here.
        public int GetRTT()
        {
            return 0;
        }

        internal void OnDisconnected()
        {
            if (ClientScene.localClient == this) ClientScene.Clear();
        }
    }
}
