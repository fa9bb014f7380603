/*
 * Runs a STUN query on a background thread, maps the reply into a NatType and records the public
 * IP in static fields. Update on the main thread polls those fields and raises OnObtainNatType
 * once per query.
 */
using System;
using UnityEngine;
using LumiSoft.Net.STUN.Client;
using System.Threading;
using System.Net.Sockets;
using System.Net;

/// <summary>
/// 这里 查询NAT类型作为测试，实际项目中需要放在系统启动的时候查询NAT
/// </summary>
public class NatTypeTester : MonoBehaviour {

    public const int MAX_RETRY_COUNT = 1;

    /// <summary>
    /// 查询次数
    /// </summary>
    public static int retryCount = 0;

    /// <summary>
    /// 本机NAT
    /// </summary>
    public static NatType natType = NatType.NotObtain;

    /// <summary>
    /// 广域网IP地址
    /// </summary>
    public static string publicIP = string.Empty;

    /// <summary>
    /// 是否获取NAT类
    /// </summary>
    private static bool m_HasObtain = false;

    public static event System.Action<NatType> OnObtainNatType;

    void Start()
    {
        retryCount = 0;
        StartGetNatType();
    }

    /// <summary>
    /// 开始查询NAT类型
    /// </summary>
    public static void StartGetNatType()
    {
        // With MAX_RETRY_COUNT at 1, calls made while retryCount is 0 or 1 go ahead, so at most
        // two queries start before calls return here.
        if (retryCount > MAX_RETRY_COUNT)
        {
            return;
        }

        // Clearing both fields lets Update raise the event again for the new query's result.
        natType = NatType.NotObtain;
        m_HasObtain = false;

        // The STUN query blocks, so it runs off the main thread to keep frames from stalling.
        Thread t = new Thread(() =>
        {
            GetNatType();
        });
        t.Start();
        retryCount++;
    }

    public static void GetNatType()
    {
        Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        IPEndPoint ipEnd = new IPEndPoint(IPAddress.Any, 0);
        socket.Bind(ipEnd);

        STUN_Result result = STUN_Client.Query(GameConfig.configFile["StunHost"], int.Parse(GameConfig.configFile["StunPort"]), socket);
        Debug.Log("nat类型：" + result.NetType);
        // Left empty when the reply has no public endpoint.
        publicIP = result.PublicEndPoint != null ? result.PublicEndPoint.Address.ToString() : string.Empty;

        // Several STUN categories collapse into one NatType; any category not listed counts as
        // UdpBlocked.
        switch (result.NetType)
        {
            case STUN_NetType.OpenInternet:
            case STUN_NetType.FullCone:
                natType = NatType.FullCone;
                break;
            case STUN_NetType.RestrictedCone:
            case STUN_NetType.PortRestrictedCone:
                natType = NatType.RestrictedCone;
                break;
            case STUN_NetType.SymmetricUdpFirewall:
            case STUN_NetType.Symmetric:
                natType = NatType.Symmetric;
                break;
            case STUN_NetType.UdpBlocked:
                natType = NatType.UdpBlocked;
                break;
            default:
                natType = NatType.UdpBlocked;
                break;
        }
    }

    private void Update()
    {
        // Listeners are called here on the main thread, and only once, until StartGetNatType
        // clears m_HasObtain.
        if(natType != NatType.NotObtain)
        {
            if (!m_HasObtain)
            {
                if(OnObtainNatType != null)
                {
                    OnObtainNatType(natType);
                }
                m_HasObtain = true;
            }
        }
    }
}
