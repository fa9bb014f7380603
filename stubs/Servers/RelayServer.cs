// Stand-in of the UNet relay server (UDP), speaking UNetProxyClient's opcodes. Plain replacement so the game's code runs here.
// Every datagram starts with a ushort opcode (little-endian, as BinaryWriter writes it):
//   65535 build:     the sender hosts a relayed room; answered 65532 + string ip + ushort port, the sender's address as seen here
//   65534 target:    string ip + ushort port of a host's address; the sender joins that host's room
//   65533 destroy:   the sender leaves (a host closes its room)
//   65531 heartbeat: echoed back
// Any other datagram is game data: a host's goes to every client in its room, a client's goes to its host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace CAcid.Servers
{
    public class RelayServer : UdpService
    {
        private readonly Dictionary<IPEndPoint, List<IPEndPoint>> m_Rooms = new Dictionary<IPEndPoint, List<IPEndPoint>>();
        private readonly Dictionary<IPEndPoint, IPEndPoint> m_HostOfClient = new Dictionary<IPEndPoint, IPEndPoint>();

        protected override void Handle(byte[] datagram, IPEndPoint sender)
        {
            var reader = new BinaryReader(new MemoryStream(datagram));
            ushort opcode = datagram.Length >= 2 ? reader.ReadUInt16() : (ushort)0;
            switch (opcode)
            {
                case 65535:
                    Leave(sender);
                    m_Rooms[sender] = new List<IPEndPoint>();
                    var stream = new MemoryStream();
                    var writer = new BinaryWriter(stream);
                    writer.Write((ushort)65532);
                    writer.Write(sender.Address.ToString());
                    writer.Write((ushort)sender.Port);
                    Send(stream.ToArray(), sender);
                    break;
                case 65534:
                    var target = new IPEndPoint(IPAddress.Parse(reader.ReadString()), reader.ReadUInt16());
                    //聊天服务器与中继可能以不同地址看到本机，地址不符时按端口找房间
                    IPEndPoint host = m_Rooms.ContainsKey(target) ? target : m_Rooms.Keys.FirstOrDefault(ep => ep.Port == target.Port);
                    if (host != null && !host.Equals(sender))
                    {
                        Leave(sender);
                        m_Rooms[host].Add(sender);
                        m_HostOfClient[sender] = host;
                    }
                    break;
                case 65533:
                    Leave(sender);
                    break;
                case 65531:
                    Send(BitConverter.GetBytes((ushort)65531), sender);
                    break;
                default:
                    List<IPEndPoint> clients;
                    IPEndPoint roomHost;
                    if (m_Rooms.TryGetValue(sender, out clients))
                    {
                        foreach (IPEndPoint client in clients)
                            Send(datagram, client);
                    }
                    else if (m_HostOfClient.TryGetValue(sender, out roomHost))
                    {
                        Send(datagram, roomHost);
                    }
                    break;
            }
        }

        private void Leave(IPEndPoint sender)
        {
            List<IPEndPoint> clients;
            if (m_Rooms.TryGetValue(sender, out clients))
            {
                foreach (IPEndPoint client in clients)
                    m_HostOfClient.Remove(client);
                m_Rooms.Remove(sender);
            }

            IPEndPoint host;
            if (m_HostOfClient.TryGetValue(sender, out host))
            {
                m_Rooms[host].Remove(sender);
                m_HostOfClient.Remove(sender);
            }
        }

        private void Send(byte[] datagram, IPEndPoint target)
        {
            try
            {
                m_Socket.Send(datagram, datagram.Length, target);
            }
            catch (SocketException)
            {
                //目标不可达，丢弃
            }
        }
    }
}
