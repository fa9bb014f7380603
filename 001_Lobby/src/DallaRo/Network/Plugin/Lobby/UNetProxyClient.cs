/*
 * Relays UDP datagrams between a game on the loopback address and a remote proxy server, and
 * exchanges short control messages with that proxy. Awake builds the endpoints and calls
 * InitUdpClient, which binds a socket to an OS-chosen port and starts an asynchronous receive
 * loop. ReceiveCallBack runs off the main thread: it forwards loopback traffic to the proxy and
 * proxy traffic back to loopback, and handles the proxy's public-endpoint and heartbeat replies by
 * setting flags. Update reads those flags on the main thread to compute ping and raise callbacks.
 * Every control send reuses one BinaryWriter, rewound to the start before each message.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace DallaRo.Network.Plugin.Lobby
{
    /// <summary>
    /// UNet代理客户端
    /// </summary>
    public class UNetProxyClient : MonoBehaviour
    {
        /// <summary>
        /// UNet代理服务器IP
        /// </summary>
        public string proxyServerIP = "127.0.0.1";

        /// <summary>
        /// UNet代理服务器Port
        /// </summary>
        public int proxyServerPort = 1703;

        /// <summary>
        /// 目标Port
        /// </summary>
        public int targetPort = 7777;

        /// <summary>  
        /// 公网IP获取成功回调
        /// </summary>
        public Action<string, int> OnRecvPublicEPAction;

        /// <summary>
        /// 本机端口
        /// </summary>
        public int localPort;

        /// <summary>
        /// The one socket used in both directions; ReceiveCallBack compares the client it was
        /// started with against this field to tell whether it has been replaced or closed.
        /// </summary>
        public UdpClient udpClient;
        private IPEndPoint m_ProxyServerEP;
        /// <summary>
        /// Filled by EndReceive with the sender of the latest datagram, which decides where that
        /// datagram is routed.
        /// </summary>
        private IPEndPoint m_RemoteEP;
        /// <summary>
        /// Endpoint of the local game; its port is kept equal to targetPort by SetTargetPort.
        /// </summary>
        private IPEndPoint m_LoopbackEP;
        /// <summary>
        /// Set by the receive callback and cleared by Update once OnRecvPublicEPAction has run.
        /// </summary>
        private bool m_HasRecvPublicEP;
        private BinaryWriter m_Writer;

        #region 心跳检测
        /// <summary>
        /// 心跳发送间隔（秒）
        /// </summary>
        public float heartbeatSendInterval = 5f;
        /// <summary>
        /// 心跳回馈（由接收线程处理）
        /// </summary>
        private bool m_HeartbeatCallback;
        /// <summary>
        /// 上一次发送心跳所记录的时间
        /// </summary>
        private float m_HeartbeatSendTime;
        /// <summary>
        /// 上一次收到心跳回馈所记录的时间
        /// </summary>
        private float m_HeartbeatRecvTime;

        /// <summary>
        /// Set in Awake, so the most recently awakened component wins.
        /// </summary>
        public static UNetProxyClient instance { get; private set; }
        #endregion

        /// <summary>
        /// 公网IP
        /// </summary>
        public string publicIP { get; private set; }
        /// <summary>
        /// 公网端口
        /// </summary>
        public int publicPort { get; private set; }
        /// <summary>
        /// 自己与服务器的ping值。单位：秒
        /// </summary>
        public float ping { get; set; }

        /// <summary>
        /// ping更新回调
        /// </summary>
        public Action<float> OnPingChangeAction;


        void Awake()
        {
            instance = this;
            // IPAddress.Parse throws if proxyServerIP is not a literal address. The endpoints must
            // exist before InitUdpClient starts receiving, because the callback reads them.
            m_ProxyServerEP = new IPEndPoint(IPAddress.Parse(proxyServerIP), proxyServerPort);
            m_Writer = new BinaryWriter(new MemoryStream());
            m_LoopbackEP = new IPEndPoint(IPAddress.Loopback, this.targetPort);
            InitUdpClient();
        }

        /// <summary>
        /// Replaces any existing socket, binds a new one to port 0 so the OS picks the port, and
        /// reads back the port it chose. It passes the client as the async state so a later
        /// callback can detect that it is stale.
        /// </summary>
        public void InitUdpClient()
        {
            try
            {
                if (udpClient != null)
                {
                    UdpClient closing = udpClient;
                    udpClient = null; //先置空再关闭：被关闭的客户端的接收回调据此返回
                    closing.Close();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            this.localPort = 0;
            //指定本机的0表示使用随机端口
            udpClient = new UdpClient(this.localPort);

            //向操作系统请求一个随机可用的端口（如果本机的UDP端口已封禁，则此网络对战无法使用）
            this.localPort = ((IPEndPoint)udpClient.Client.LocalEndPoint).Port;
            // -1 marks the public port as unknown until an opcode-65532 reply is parsed.
            this.publicPort = -1;
            this.m_HasRecvPublicEP = false;
            udpClient.BeginReceive(ReceiveCallBack, udpClient);
        }

        /// <summary>
        /// 发送获取公网IP指令
        /// </summary>
        public void SendBuildMessage()
        {
            // Opens a fresh socket, so the public endpoint the proxy reports matches the new local
            // port. Heartbeats start with zero delay and repeat every 10 s.
            InitUdpClient();
            this.publicPort = -1;
            this.m_HasRecvPublicEP = false;
            m_Writer.Seek(0, SeekOrigin.Begin);
            m_Writer.Write((ushort)65535);
            MemoryStream stream = (MemoryStream)m_Writer.BaseStream;
            byte[] datagram = stream.ToArray();
            this.SendHeartbeatMessageLoop(10);
            udpClient.BeginSend(datagram, datagram.Length, m_ProxyServerEP, null, null);
        }

        /// <summary>
        /// 发送心跳包（循环接口）
        /// </summary>
        public void SendHeartbeatMessageLoop(float interval)
        {
            // The method is found by its name string, so renaming SendHeartbeatMessage stops the
            // loop without a compile error.
            this.InvokeRepeating("SendHeartbeatMessage", 0, interval);
        }

        /// <summary>
        /// 停止心跳（循环接口）
        /// </summary>
        public void StopSendHeartbeatMessageLoop()
        {
            this.CancelInvoke("SendHeartbeatMessage");
        }

        /// <summary>
        /// Records send time in unscaled time so Time.timeScale does not distort ping. Update later
        /// subtracts it: sent at 12.30, reply seen at 12.38 gives ping 0.08 s, including up to one
        /// frame of delay.
        /// </summary>
        public void SendHeartbeatMessage()
        {
            m_HeartbeatCallback = false;
            m_HeartbeatSendTime = Time.unscaledTime;
            m_Writer.Seek(0, SeekOrigin.Begin);
            m_Writer.Write((ushort)65531);
            MemoryStream stream = (MemoryStream)m_Writer.BaseStream;
            byte[] datagram = stream.ToArray();
            udpClient.BeginSend(datagram, datagram.Length, m_ProxyServerEP, null, null);
        }

        /// <summary>
        /// 发送目标地址
        /// </summary>
        /// <param name="targetIP">目标IP</param>
        /// <param name="targetPort">目标Port</param>
        public void SendTargetMessage(string targetIP, int targetPort)
        {
            m_Writer.Seek(0, SeekOrigin.Begin);
            m_Writer.Write((ushort)65534);
            // BinaryWriter.Write(string) writes a length prefix and then UTF-8 bytes; the proxy
            // reply is read back the same way with ReadString.
            m_Writer.Write(targetIP);
            // The cast keeps only the low 16 bits, so 70000 would be sent as 4464.
            m_Writer.Write((ushort)targetPort);
            MemoryStream stream = (MemoryStream)m_Writer.BaseStream;

            byte[] datagram = stream.ToArray();

            udpClient.BeginSend(datagram, datagram.Length, m_ProxyServerEP, null, null);
        }

        public void SendDestroyMessageDelay(float delay)
        {
            // The coroutine ends early if this component is destroyed or its GameObject is
            // deactivated before the delay elapses.
            StartCoroutine(SendDestroyMessageDelayAsyn(delay));
        }

        IEnumerator SendDestroyMessageDelayAsyn(float delay)
        {
            yield return new WaitForSeconds(delay);
            SendDestroyMessage();
        }

        public void SendDestroyMessage()
        {
            StopSendHeartbeatMessageLoop();
            // Detaching the callback keeps any later public-endpoint reply from reaching the old
            // listener.
            this.OnRecvPublicEPAction = null;
            m_Writer.Seek(0, SeekOrigin.Begin);
            m_Writer.Write((ushort)65533);
            MemoryStream stream = (MemoryStream)m_Writer.BaseStream;
            byte[] datagram = stream.ToArray();
            udpClient.BeginSend(datagram, datagram.Length, m_ProxyServerEP, null, null);
        }

        public void SetTargetPort(int port)
        {
            this.targetPort = port;
            // IPEndPoint.Port is settable, so the shared loopback endpoint is updated in place.
            m_LoopbackEP.Port = port;
        }

        void ReceiveCallBack(IAsyncResult result)
        {
            UdpClient client = (UdpClient)result.AsyncState;
            if (client != udpClient) return; //已关闭（OnDestroy）或已被InitUdpClient替换
            byte[] datagram;
            try
            {
                datagram = client.EndReceive(result, ref m_RemoteEP);
            }
            catch (ObjectDisposedException)
            {
                return; //检查之后才被关闭或替换
            }
            catch (SocketException e)
            {
                //接收出错时继续接收，否则接收循环就此停止
                Debug.LogError(e);
                client.BeginReceive(ReceiveCallBack, client);
                return;
            }

            if (IPAddress.IsLoopback(m_RemoteEP.Address))
            {
                //动态同步目标游戏客户端或服务端开放的UDP Port
                if (m_RemoteEP.Port != this.targetPort)
                {
                    SetTargetPort(m_RemoteEP.Port);
                }

                udpClient.BeginSend(datagram, datagram.Length, m_ProxyServerEP, null, null);
            }
            //远程数据（代理服务器返回的消息）
            else if (m_RemoteEP.Address.Equals(m_ProxyServerEP.Address))
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(datagram));
                // The first two bytes are a little-endian opcode, matching what the Send methods
                // write.
                ushort opcode = reader.ReadUInt16();
                switch (opcode)
                {
                    case 65532:
                        this.publicIP = reader.ReadString();
                        this.publicPort = reader.ReadUInt16();
                        print("接收到公网终结点信息：" + this.publicIP + ":" + this.publicPort);
                        // Only a flag is set here; OnRecvPublicEPAction is invoked later in Update
                        // on the main thread.
                        m_HasRecvPublicEP = true;
                        break;
                    case 65531:
                        m_HeartbeatCallback = true;
                        break;
                    default:
                        // Any other opcode is treated as game data, and the whole datagram, opcode
                        // bytes included, goes to the local game.
                        udpClient.BeginSend(datagram, datagram.Length, m_LoopbackEP, null, null);
                        break;
                }
                reader.Close();
            }
            // Datagrams from any other address match neither branch and are dropped.
            datagram = null;
            if (client != udpClient) return; //处理期间已被关闭或替换
            client.BeginReceive(ReceiveCallBack, client);
        }

        void OnDestroy()
        {
            // The destroy message is sent while the socket is still open, before it is closed
            // below.
            SendDestroyMessage();
            try
            {
                if (udpClient != null)
                {
                    UdpClient closing = udpClient;
                    udpClient = null; //先置空再关闭：被关闭的客户端的接收回调据此返回
                    closing.Close();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Consumes the flags set by the receive callback so ping and public-endpoint callbacks run
        /// on the main thread, at most once per frame each.
        /// </summary>
        void Update()
        {
            if (m_HeartbeatCallback)
            {
                m_HeartbeatRecvTime = Time.unscaledTime;
                ping = m_HeartbeatRecvTime - m_HeartbeatSendTime;
                if (OnPingChangeAction != null)
                {
                    OnPingChangeAction(ping);
                }
                m_HeartbeatCallback = false;
            }

            if (m_HasRecvPublicEP)
            {
                if (this.OnRecvPublicEPAction != null)
                {
                    this.OnRecvPublicEPAction(this.publicIP, this.publicPort);
                }
                m_HasRecvPublicEP = false;
            }
        }
    }
}
