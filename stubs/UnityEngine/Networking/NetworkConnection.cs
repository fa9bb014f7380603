// Stand-in of Unity's networking (UNet HLAPI): NetworkConnection and PlayerController. One process plays
// host and client: a connection is one end of an in-process pair, and Send hands the serialized message
// to the handler that the other end registered for its id. Plain replacement so the game's code runs here.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        public int connectionId = -1;
        public string address;
        public bool isReady;
        public readonly List<PlayerController> playerControllers = new List<PlayerController>();

        internal NetworkConnection peer;              // the other end; null when not connected
        internal readonly NetworkClient client;       // the owning client, null on the server side
        readonly Dictionary<short, NetworkMessageDelegate> m_Handlers;

        internal NetworkConnection(NetworkClient client, Dictionary<short, NetworkMessageDelegate> handlers)
        {
            this.client = client;
            m_Handlers = handlers;
        }

        public bool isConnected { get { return peer != null; } }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            m_Handlers[msgType] = handler;
        }

        public bool Send(short msgType, MessageBase msg)
        {
            if (peer == null) return false;
            var writer = new NetworkWriter();
            msg.Serialize(writer);
            peer.Receive(msgType, writer.ToArray());
            return true;
        }

        // Closes both ends; the other end hears of it through its Disconnect handler.
        public void Disconnect()
        {
            Close(true);
        }

        internal void Close(bool tellOtherEnd)
        {
            var other = peer;
            if (other == null) return;
            peer = null;
            other.peer = null;
            NetworkServer.RemoveConnection(client == null ? this : other);
            (client ?? other.client).OnDisconnected();
            if (tellOtherEnd) other.Receive(MsgType.Disconnect, null);
        }

        internal void Link(NetworkConnection other)
        {
            peer = other;
            other.peer = this;
        }

        internal void Receive(short msgType, byte[] data)
        {
            NetworkMessageDelegate handler;
            if (!m_Handlers.TryGetValue(msgType, out handler))
            {
                // The stand-in's own messages (ids up to LobbyReadyToBegin) may go unhandled on a plain client.
                if (msgType > MsgType.LobbyReadyToBegin) Debug.LogWarning("Unknown message ID " + msgType + " connId:" + connectionId);
                return;
            }
            handler(new NetworkMessage { msgType = msgType, conn = this, reader = new NetworkReader(data) });
        }
    }

    public class PlayerController
    {
        public short playerControllerId = -1;
        public NetworkIdentity unetView;
        public GameObject gameObject;

        public PlayerController(GameObject go, short playerControllerId)
        {
            gameObject = go;
            unetView = go.GetComponent<NetworkIdentity>();
            this.playerControllerId = playerControllerId;
        }
    }
}
