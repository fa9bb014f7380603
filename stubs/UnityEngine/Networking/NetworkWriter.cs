// Stand-in of Unity's networking (UNet HLAPI): NetworkWriter, the byte buffer a message is written into.
// Plain replacement so the game's code runs here; messages stay in this process.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        readonly MemoryStream m_Stream = new MemoryStream();
        readonly BinaryWriter m_Writer;

        public NetworkWriter() { m_Writer = new BinaryWriter(m_Stream, Encoding.UTF8); }

        public byte[] ToArray() { m_Writer.Flush(); return m_Stream.ToArray(); }

        // A null string goes out as an empty one.
        public void Write(string value) { m_Writer.Write(value ?? string.Empty); }
        public void Write(bool value) { m_Writer.Write(value); }
        public void Write(byte value) { m_Writer.Write(value); }
        public void Write(int value) { m_Writer.Write(value); }
        public void Write(long value) { m_Writer.Write(value); }
        public void Write(float value) { m_Writer.Write(value); }

        // Writes a message field of one of the types above (an enum by its number); used by MessageBase.
        internal void WriteValue(Type type, object value)
        {
            if (type.IsEnum) { Write(Convert.ToInt64(value)); return; }
            switch (value)
            {
                case string v: Write(v); break;
                case bool v: Write(v); break;
                case byte v: Write(v); break;
                case int v: Write(v); break;
                case long v: Write(v); break;
                case float v: Write(v); break;
                case null when type == typeof(string): Write((string)null); break;
                default: throw new NotSupportedException("NetworkWriter can't write a field of type " + type);
            }
        }
    }
}
