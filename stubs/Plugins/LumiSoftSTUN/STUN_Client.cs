// Stand-in of LumiSoft.Net's STUN client: STUN_Client.Query, STUN_Result and STUN_NetType.
// Own plain client: real STUN binding requests (RFC 5389 header, RFC 3489 CHANGE-REQUEST) over the caller's UDP socket.
using System;
using System.Net;
using System.Net.Sockets;

namespace LumiSoft.Net.STUN.Client
{
    public enum STUN_NetType
    {
        UdpBlocked,
        OpenInternet,
        SymmetricUdpFirewall,
        FullCone,
        RestrictedCone,
        PortRestrictedCone,
        Symmetric,
    }

    public class STUN_Result
    {
        public STUN_Result(STUN_NetType netType, IPEndPoint publicEndPoint)
        {
            NetType = netType;
            PublicEndPoint = publicEndPoint;
        }

        public STUN_NetType NetType { get; private set; }

        // Null when no reply came.
        public IPEndPoint PublicEndPoint { get; private set; }
    }

    public static class STUN_Client
    {
        const ushort BindingRequest = 0x0001;
        const ushort BindingResponse = 0x0101;
        const uint MagicCookie = 0x2112A442;
        const ushort MappedAddress = 0x0001;
        const ushort ChangeRequest = 0x0003;
        const ushort ChangedAddress = 0x0005;
        const ushort XorMappedAddress = 0x0020;
        const ushort OtherAddress = 0x802C;
        const int ChangeIp = 0x04;
        const int ChangePort = 0x02;

        class Reply
        {
            public IPEndPoint mapped;
            public IPEndPoint changed;
        }

        // Test I gives the public endpoint; tests with CHANGE-REQUEST tell the cone kinds apart as far as the server allows.
        public static STUN_Result Query(string host, int port, Socket socket)
        {
            if (host == null)
                throw new ArgumentNullException("host");
            if (socket == null)
                throw new ArgumentNullException("socket");
            IPAddress[] addresses;
            try
            {
                addresses = Dns.GetHostAddresses(host);
            }
            catch (SocketException)
            {
                // A server that cannot be found gives no reply either.
                return new STUN_Result(STUN_NetType.UdpBlocked, null);
            }
            IPAddress address = Array.Find(addresses, a => a.AddressFamily == socket.AddressFamily) ?? addresses[0];
            IPEndPoint server = new IPEndPoint(address, port);

            Reply test1 = Exchange(socket, server, 0);
            if (test1 == null)
                return new STUN_Result(STUN_NetType.UdpBlocked, null);
            // A mapped address equal to the local one gives OpenInternet at once, with no
            // CHANGE-REQUEST test to tell it apart from SymmetricUdpFirewall, so Query never
            // returns that type; LumiSoft's client runs that test and can return
            // SymmetricUdpFirewall when no reply comes.
            if (IsLocal(socket, test1.mapped))
                return new STUN_Result(STUN_NetType.OpenInternet, test1.mapped);

            if (Exchange(socket, server, ChangeIp | ChangePort) != null)
                return new STUN_Result(STUN_NetType.FullCone, test1.mapped);

            if (test1.changed != null)
            {
                Reply other = Exchange(socket, test1.changed, 0);
                if (other != null && !other.mapped.Equals(test1.mapped))
                    return new STUN_Result(STUN_NetType.Symmetric, test1.mapped);
            }

            STUN_NetType type = Exchange(socket, server, ChangePort) != null ? STUN_NetType.RestrictedCone : STUN_NetType.PortRestrictedCone;
            return new STUN_Result(type, test1.mapped);
        }

        static bool IsLocal(Socket socket, IPEndPoint mapped)
        {
            IPEndPoint local = (IPEndPoint)socket.LocalEndPoint;
            if (local.Port != mapped.Port)
                return false;
            if (!local.Address.Equals(IPAddress.Any) && !local.Address.Equals(IPAddress.IPv6Any))
                return local.Address.Equals(mapped.Address);
            if (IPAddress.IsLoopback(mapped.Address))
                return true;
            return Array.IndexOf(Dns.GetHostAddresses(Dns.GetHostName()), mapped.Address) >= 0;
        }

        // Sends one binding request (resent after 0.5, 1 and 2 s) and waits for its success response.
        // With a CHANGE-REQUEST, a reply from the address it was sent to means the server did not change it and does not count.
        static Reply Exchange(Socket socket, IPEndPoint server, int changeFlags)
        {
            byte[] transaction = new byte[12];
            Random.Shared.NextBytes(transaction);
            byte[] request = new byte[changeFlags != 0 ? 28 : 20];
            Write16(request, 0, BindingRequest);
            Write16(request, 2, (ushort)(request.Length - 20));
            Write32(request, 4, MagicCookie);
            Buffer.BlockCopy(transaction, 0, request, 8, 12);
            if (changeFlags != 0)
            {
                Write16(request, 20, ChangeRequest);
                Write16(request, 22, 4);
                Write32(request, 24, (uint)changeFlags);
            }

            byte[] buffer = new byte[2048];
            int wait = 500;
            for (int attempt = 0; attempt < 3; attempt++, wait *= 2)
            {
                try
                {
                    socket.SendTo(request, server);
                }
                catch (SocketException)
                {
                    // e.g. no route to the server: counts as no reply
                }
                DateTime until = DateTime.UtcNow.AddMilliseconds(wait);
                while (true)
                {
                    int left = (int)(until - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0 || !socket.Poll(left * 1000, SelectMode.SelectRead))
                        break;
                    EndPoint from = new IPEndPoint(server.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
                    int length;
                    try
                    {
                        length = socket.ReceiveFrom(buffer, ref from);
                    }
                    catch (SocketException)
                    {
                        // e.g. an ICMP port-unreachable reported on the next receive
                        continue;
                    }
                    Reply reply = Parse(buffer, length, transaction);
                    if (reply == null)
                        continue;
                    if (changeFlags != 0 && from.Equals(server))
                        return null;
                    return reply;
                }
            }
            return null;
        }

        // An RFC 3489 server echoes all 16 bytes after the length, cookie included, so both kinds of server pass these checks.
        static Reply Parse(byte[] data, int length, byte[] transaction)
        {
            if (length < 20 || Read16(data, 0) != BindingResponse || Read32(data, 4) != MagicCookie)
                return null;
            for (int i = 0; i < 12; i++)
            {
                if (data[8 + i] != transaction[i])
                    return null;
            }
            Reply reply = new Reply();
            IPEndPoint plain = null;
            int end = Math.Min(length, 20 + Read16(data, 2));
            int offset = 20;
            while (offset + 4 <= end)
            {
                ushort type = Read16(data, offset);
                int size = Read16(data, offset + 2);
                int value = offset + 4;
                if (value + size > end)
                    break;
                if (type == XorMappedAddress)
                    reply.mapped = ReadAddress(data, value, size, true);
                else if (type == MappedAddress)
                    plain = ReadAddress(data, value, size, false);
                else if (type == ChangedAddress || type == OtherAddress)
                    reply.changed = ReadAddress(data, value, size, false);
                offset = value + (size + 3) / 4 * 4;
            }
            if (reply.mapped == null)
                reply.mapped = plain;
            return reply.mapped == null ? null : reply;
        }

        // Family 1 is IPv4 (4 bytes), 2 is IPv6 (16 bytes); XOR-MAPPED-ADDRESS masks the port and address with the cookie and id.
        static IPEndPoint ReadAddress(byte[] data, int offset, int size, bool xor)
        {
            int family = data[offset + 1];
            int addressLength = family == 1 ? 4 : family == 2 ? 16 : 0;
            if (addressLength == 0 || size < 4 + addressLength)
                return null;
            int port = Read16(data, offset + 2);
            byte[] address = new byte[addressLength];
            Buffer.BlockCopy(data, offset + 4, address, 0, addressLength);
            if (xor)
            {
                port ^= (int)(MagicCookie >> 16);
                for (int i = 0; i < addressLength; i++)
                    address[i] ^= data[4 + i];
            }
            return new IPEndPoint(new IPAddress(address), port);
        }

        static ushort Read16(byte[] data, int offset)
        {
            return (ushort)(data[offset] << 8 | data[offset + 1]);
        }

        static uint Read32(byte[] data, int offset)
        {
            return (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
        }

        static void Write16(byte[] data, int offset, ushort value)
        {
            data[offset] = (byte)(value >> 8);
            data[offset + 1] = (byte)value;
        }

        static void Write32(byte[] data, int offset, uint value)
        {
            Write16(data, offset, (ushort)(value >> 16));
            Write16(data, offset + 2, (ushort)value);
        }
    }
}
