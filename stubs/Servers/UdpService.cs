// Stand-in of the game's servers: the receive loop shared by the UDP services (relay, STUN).
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace CAcid.Servers
{
    public abstract class UdpService
    {
        protected UdpClient m_Socket;

        public int Port { get; private set; }

        public void Start(IPAddress address, int port)
        {
            m_Socket = new UdpClient(new IPEndPoint(address, port));
            Port = ((IPEndPoint)m_Socket.Client.LocalEndPoint).Port;
            _ = ReceiveLoop();
        }

        public void Stop()
        {
            m_Socket.Close();
        }

        // Answers one datagram; whatever it throws (a malformed datagram, a closed peer) is ignored.
        protected abstract void Handle(byte[] datagram, IPEndPoint sender);

        private async Task ReceiveLoop()
        {
            while (true)
            {
                UdpReceiveResult result;
                try
                {
                    result = await m_Socket.ReceiveAsync();
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    //上一次发送的目标已关闭（ICMP不可达），继续接收
                    continue;
                }
                try
                {
                    Handle(result.Buffer, result.RemoteEndPoint);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
