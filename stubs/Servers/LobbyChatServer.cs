// Stand-in of the lobby chat server (TCP). Plain replacement so the game's code runs here.
// Clients send lines: "Name <name>", "HB " (heartbeat) and ChatMessage.ToMsgString() lines. A USER or
// ADMINISTRATOR message is sent on to every connected client; "Name" is answered with an UPDATE_PUBLICIP
// message that carries the address the client connected from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DallaRo.Network.Common.Defines.Chat;
using DallaRo.Network.Common.Models.Chat;

namespace CAcid.Servers
{
    public class LobbyChatServer
    {
        private TcpListener m_Listener;
        private readonly List<TcpClient> m_Clients = new List<TcpClient>();

        public int Port { get; private set; }

        public int ConnectedCount
        {
            get { lock (m_Clients) return m_Clients.Count; }
        }

        public void Start(int port)
        {
            m_Listener = new TcpListener(IPAddress.Loopback, port);
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            _ = AcceptLoop();
        }

        public void Stop()
        {
            m_Listener.Stop();
            lock (m_Clients)
            {
                foreach (TcpClient client in m_Clients)
                    client.Close();
                m_Clients.Clear();
            }
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await m_Listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                client.NoDelay = true;
                lock (m_Clients)
                    m_Clients.Add(client);
                _ = Serve(client);
            }
        }

        private async Task Serve(TcpClient client)
        {
            try
            {
                var reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    int space = line.IndexOf(' ');
                    string key = space < 0 ? line : line.Substring(0, space);
                    string body = space < 0 ? string.Empty : line.Substring(space + 1);
                    switch (key)
                    {
                        case "Name":
                            string address = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
                            Send(client, new ChatMessage(MessageHeader.UPDATE_PUBLICIP, body, 0, address));
                            break;
                        case "HB":
                            break;
                        case "USER":
                        case "ADMINISTRATOR":
                            ChatMessage message;
                            try
                            {
                                message = new ChatMessage(Encoding.UTF8.GetBytes(line));
                            }
                            catch (Exception)
                            {
                                break;
                            }
                            TcpClient[] everyone;
                            lock (m_Clients)
                                everyone = m_Clients.ToArray();
                            foreach (TcpClient other in everyone)
                                Send(other, message);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                //连接断开
            }
            lock (m_Clients)
                m_Clients.Remove(client);
            client.Close();
        }

        private static void Send(TcpClient client, ChatMessage message)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(message.ToMsgString());
            try
            {
                lock (client)
                    client.GetStream().Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                //对方已断开，由其读取循环清理
            }
        }
    }
}
