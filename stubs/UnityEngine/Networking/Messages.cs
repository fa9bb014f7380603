// Stand-in of Unity's networking (UNet HLAPI): messages (MessageBase, NetworkMessage, the handler delegate,
// MsgType ids and the NetworkSystem messages). Plain replacement so the game's code runs here.
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    // A message's public fields are written in declaration order, as the engine's build step would
    // generate it; a message class may override both methods instead.
    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
            foreach (var f in Fields()) writer.WriteValue(f.FieldType, f.GetValue(this));
        }

        public virtual void Deserialize(NetworkReader reader)
        {
            foreach (var f in Fields()) f.SetValue(this, reader.ReadValue(f.FieldType));
        }

        FieldInfo[] Fields()
        {
            return GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => f.MetadataToken).ToArray();
        }
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var msg = new TMsg();
            msg.Deserialize(reader);
            return msg;
        }
    }

    // Ids of the messages the stand-in sends itself; the game's own ids (666 and up) don't meet them.
    public class MsgType
    {
        public const short Connect = 1;
        public const short Disconnect = 2;
        public const short Ready = 3;
        public const short AddPlayer = 4;
        public const short LobbyReadyToBegin = 5;
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class EmptyMessage : MessageBase
    {
    }

    public class IntegerMessage : MessageBase
    {
        public int value;

        public IntegerMessage() { }
        public IntegerMessage(int v) { value = v; }
    }

    public class StringMessage : MessageBase
    {
        public string value;

        public StringMessage() { }
        public StringMessage(string v) { value = v; }
    }

    // A lobby player's ready state, client to server and back to every client.
    public class LobbyReadyToBeginMessage : MessageBase
    {
        public byte slotId;
        public bool readyState;
    }
}
