// Stand-in of a STUN server (UDP, RFC 5389 binding). Plain replacement so the game's code runs here.
// A binding request is answered with the sender's address as MAPPED-ADDRESS and, when the request carries
// the magic cookie, XOR-MAPPED-ADDRESS. This server has one address and one port, so a request that asks
// for the answer to come from a changed address or port (CHANGE-REQUEST) gets no answer.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace CAcid.Servers
{
    public class StunServer : UdpService
    {
        private const ushort BINDING_REQUEST = 0x0001;
        private const ushort BINDING_RESPONSE = 0x0101;
        private const ushort MAPPED_ADDRESS = 0x0001;
        private const ushort CHANGE_REQUEST = 0x0003;
        private const ushort XOR_MAPPED_ADDRESS = 0x0020;
        private const uint MAGIC_COOKIE = 0x2112A442;

        protected override void Handle(byte[] datagram, IPEndPoint sender)
        {
            byte[] response = Answer(datagram, sender);
            if (response != null)
            {
                m_Socket.Send(response, response.Length, sender);
            }
        }

        private static byte[] Answer(byte[] request, IPEndPoint sender)
        {
            // Requests from IPv6 senders get no answer here, whereas RFC 5389 defines address
            // family 0x02 so that IPv6 senders are answered too.
            if (request.Length < 20 || BinaryPrimitives.ReadUInt16BigEndian(request) != BINDING_REQUEST || sender.Address.AddressFamily != AddressFamily.InterNetwork)
                return null;

            //属性：类型、长度、值（按4字节对齐）
            int end = Math.Min(request.Length, 20 + BinaryPrimitives.ReadUInt16BigEndian(request.AsSpan(2)));
            // Attributes other than CHANGE-REQUEST are skipped unchecked, so a request carrying an
            // unknown comprehension-required attribute (type below 0x8000) still gets a success
            // answer, where RFC 5389 asks for a 420 error response.
            for (int i = 20; i + 4 <= end;)
            {
                ushort type = BinaryPrimitives.ReadUInt16BigEndian(request.AsSpan(i));
                ushort length = BinaryPrimitives.ReadUInt16BigEndian(request.AsSpan(i + 2));
                if (type == CHANGE_REQUEST && length >= 4 && i + 8 <= end && (BinaryPrimitives.ReadUInt32BigEndian(request.AsSpan(i + 4)) & 0x6) != 0)
                    return null;
                i += 4 + (length + 3) / 4 * 4;
            }

            bool hasCookie = BinaryPrimitives.ReadUInt32BigEndian(request.AsSpan(4)) == MAGIC_COOKIE;
            byte[] address = sender.Address.GetAddressBytes();
            var stream = new MemoryStream();
            var header = new byte[20];
            BinaryPrimitives.WriteUInt16BigEndian(header, BINDING_RESPONSE);
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(2), (ushort)(hasCookie ? 24 : 12));
            Array.Copy(request, 4, header, 4, 16);
            stream.Write(header);
            WriteAddress(stream, MAPPED_ADDRESS, (ushort)sender.Port, address);
            if (hasCookie)
            {
                byte[] cookie = new byte[4];
                BinaryPrimitives.WriteUInt32BigEndian(cookie, MAGIC_COOKIE);
                for (int i = 0; i < 4; i++)
                    address[i] ^= cookie[i];
                WriteAddress(stream, XOR_MAPPED_ADDRESS, (ushort)(sender.Port ^ (MAGIC_COOKIE >> 16)), address);
            }
            return stream.ToArray();
        }

        private static void WriteAddress(MemoryStream stream, ushort type, ushort port, byte[] address)
        {
            var attribute = new byte[12];
            BinaryPrimitives.WriteUInt16BigEndian(attribute, type);
            BinaryPrimitives.WriteUInt16BigEndian(attribute.AsSpan(2), 8);
            attribute[5] = 0x01; //IPv4
            BinaryPrimitives.WriteUInt16BigEndian(attribute.AsSpan(6), port);
            Array.Copy(address, 0, attribute, 8, 4);
            stream.Write(attribute);
        }
    }
}
