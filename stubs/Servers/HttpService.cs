// Stand-in of the game's servers: a minimal HTTP/1.1 server on TcpListener that the web services share.
// Plain replacement so the game's code runs here: one request a connection, Content-Length bodies.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace CAcid.Servers
{
    public abstract class HttpService
    {
        private TcpListener m_Listener;

        public int Port { get; private set; }

        /// <summary>
        /// Path that every request of this service starts with, e.g. "/LobbyServer/Lobby/".
        /// </summary>
        public abstract string BasePath { get; }

        /// <summary>
        /// Answers a request: the status code and the body text.
        /// </summary>
        protected abstract (int status, string body) Handle(HttpRequestData request);

        public string Url
        {
            get { return "http://127.0.0.1:" + Port + BasePath; }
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
                _ = Serve(client);
            }
        }

        private async Task Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    HttpRequestData request = await ReadRequest(stream);
                    request.Remote = (IPEndPoint)client.Client.RemoteEndPoint;
                    request.Local = (IPEndPoint)client.Client.LocalEndPoint;

                    (int status, string body) reply;
                    if (!request.Path.StartsWith(BasePath, StringComparison.Ordinal))
                    {
                        reply = (404, "not found: " + request.Path);
                    }
                    else
                    {
                        request.Path = request.Path.Substring(BasePath.Length);
                        try
                        {
                            reply = Handle(request);
                        }
                        catch (Exception e)
                        {
                            reply = (400, e.Message);
                        }
                    }
                    await WriteReply(stream, reply.status, reply.body ?? string.Empty);
                }
                catch (Exception)
                {
                    //连接中断或请求不完整：放弃此连接
                }
            }
        }

        private static async Task<HttpRequestData> ReadRequest(NetworkStream stream)
        {
            var data = new MemoryStream();
            byte[] chunk = new byte[8192];
            int headerEnd;
            while ((headerEnd = IndexOfHeaderEnd(data)) < 0)
            {
                int n = await stream.ReadAsync(chunk, 0, chunk.Length);
                if (n == 0)
                    throw new IOException("connection closed before the headers ended");
                data.Write(chunk, 0, n);
            }

            string[] lines = Encoding.ASCII.GetString(data.GetBuffer(), 0, headerEnd).Split("\r\n");
            string[] requestLine = lines[0].Split(' ');
            int contentLength = 0;
            for (int i = 1; i < lines.Length; i++)
            {
                int colon = lines[i].IndexOf(':');
                if (colon > 0 && lines[i].Substring(0, colon).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                    contentLength = int.Parse(lines[i].Substring(colon + 1).Trim());
            }

            int bodyStart = headerEnd + 4;
            while (data.Length - bodyStart < contentLength)
            {
                int n = await stream.ReadAsync(chunk, 0, chunk.Length);
                if (n == 0)
                    throw new IOException("connection closed before the body ended");
                data.Write(chunk, 0, n);
            }

            string target = requestLine[1];
            int queryStart = target.IndexOf('?');
            return new HttpRequestData
            {
                Method = requestLine[0],
                Path = Uri.UnescapeDataString(queryStart < 0 ? target : target.Substring(0, queryStart)),
                Query = HttpUtility.ParseQueryString(queryStart < 0 ? string.Empty : target.Substring(queryStart + 1)),
                Body = Encoding.UTF8.GetString(data.GetBuffer(), bodyStart, contentLength)
            };
        }

        private static int IndexOfHeaderEnd(MemoryStream data)
        {
            byte[] buffer = data.GetBuffer();
            for (int i = 0; i + 3 < data.Length; i++)
            {
                if (buffer[i] == '\r' && buffer[i + 1] == '\n' && buffer[i + 2] == '\r' && buffer[i + 3] == '\n')
                    return i;
            }
            return -1;
        }

        private static async Task WriteReply(NetworkStream stream, int status, string body)
        {
            byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
            string reason = status == 200 ? "OK" : status == 404 ? "Not Found" : "Bad Request";
            string head = "HTTP/1.1 " + status + " " + reason + "\r\n" +
                          "Content-Type: text/plain; charset=utf-8\r\n" +
                          "Content-Length: " + bodyBytes.Length + "\r\n" +
                          "Connection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            await stream.WriteAsync(headBytes, 0, headBytes.Length);
            await stream.WriteAsync(bodyBytes, 0, bodyBytes.Length);
        }
    }
}
