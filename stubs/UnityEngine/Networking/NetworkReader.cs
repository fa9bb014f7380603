// Stand-in of Unity's networking (UNet HLAPI): NetworkReader, reads back what a NetworkWriter wrote.
// Plain replacement so the game's code runs here; messages stay in this process.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        readonly BinaryReader m_Reader;

        public NetworkReader(byte[] buffer) { m_Reader = new BinaryReader(new MemoryStream(buffer ?? new byte[0]), Encoding.UTF8); }

        public string ReadString() { return m_Reader.ReadString(); }
        public bool ReadBoolean() { return m_Reader.ReadBoolean(); }
        public byte ReadByte() { return m_Reader.ReadByte(); }
        public int ReadInt32() { return m_Reader.ReadInt32(); }
        public long ReadInt64() { return m_Reader.ReadInt64(); }
        public float ReadSingle() { return m_Reader.ReadSingle(); }

        // Reads a field value written by NetworkWriter.WriteValue; used by MessageBase.
        internal object ReadValue(Type type)
        {
            if (type.IsEnum) return Enum.ToObject(type, ReadInt64());
            if (type == typeof(string)) return ReadString();
            if (type == typeof(bool)) return ReadBoolean();
            if (type == typeof(byte)) return ReadByte();
            if (type == typeof(int)) return ReadInt32();
            if (type == typeof(long)) return ReadInt64();
            if (type == typeof(float)) return ReadSingle();
            throw new NotSupportedException("NetworkReader can't read a field of type " + type);
        }
    }
}
