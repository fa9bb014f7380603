/*
 * Runs a lobby over direct connections only. Start waits for the NAT tester's public IP,
 * StartHostAll starts a plain host sized to the room, and StartClientAll opens one NetworkClient
 * to the host's external or internal address. That client shares clientMsgHandlers, whose connect
 * handler routes the first connection to OnClientConnect and queues any later ones in
 * deferredConnections. StartClientAll compares against externalIP, so its address choice depends
 * on getExternalIP having finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NATTraversal;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

/// <summary>
/// 大厅管理器：获取本机外网IP，主机直接开启，客户端按主机的外网或内网地址直连。
/// 没有匹配服务与打洞，中继由子类通过UNetProxyClient选择。
/// </summary>
public class AdvanceNetworkLobbyManager : NetworkLobbyManager
{
    public bool connectDirectly = true;
    public bool connectPunchthrough;
    public bool connectRelay;

    /// <summary>
    /// 本机外网IP
    /// </summary>
    public string externalIP = string.Empty;
    public bool isDoneFetchingExternalIP { get; set; }

    [HideInInspector]
    public NATHelper natHelper;

    [HideInInspector]
    public NetworkClient directClient;
    [HideInInspector]
    public NetworkClient punchthroughClient;
    [HideInInspector]
    public NetworkClient relayClient;

    /// <summary>
    /// StartClientAll开启的客户端都注册的消息处理
    /// </summary>
    public Dictionary<short, NetworkMessageDelegate> clientMsgHandlers = new Dictionary<short, NetworkMessageDelegate>();
    /// <summary>
    /// 已有客户端连上之后再连上的连接
    /// </summary>
    public List<NetworkConnection> deferredConnections = new List<NetworkConnection>();
    public bool hasEverConnected;

    public virtual void Start()
    {
        natHelper = NATHelper.singleton;
        StartCoroutine(getExternalIP());
    }

    /// <summary>
    /// 默认取NAT类型检测得到的外网IP
    /// </summary>
    public virtual IEnumerator getExternalIP()
    {
        // Checks every frame until the tester reports an IP; until then externalIP stays empty.
        yield return new WaitUntil(() => !string.IsNullOrEmpty(NatTypeTester.publicIP));
        externalIP = NatTypeTester.publicIP;
        isDoneFetchingExternalIP = true;
    }

    /// <summary>
    /// 开启主机。房间名、密码等是匹配服务的参数，这里没有匹配服务，callback不会被调用
    /// </summary>
    public NetworkClient StartHostAll(string roomName, uint roomSize, bool advertise, string password,
        int eloScore, int requestDomain, Action<bool, string, MatchInfo> callback)
    {
        // Only roomSize is used; it caps connections before the host starts.
        maxConnections = (int)roomSize;
        return StartHost();
    }

    /// <summary>
    /// 连接主机：与主机同一外网IP（或主机没有外网IP）时连内网地址，否则连外网地址。
    /// guid、matchID等是打洞与匹配服务的参数，这里没有，callback不会被调用
    /// </summary>
    public NetworkClient StartClientAll(string hostExternalIP, string hostInternalIP, ulong hostGuid, NetworkID matchID,
        string matchPassword, string clientExternalIP, Action<bool, string, MatchInfo> callback,
        string clientInternalIP, int eloScore, int requestDomain, bool useMatchMaker)
    {
        // With direct connections turned off, no client is started and null is returned.
        if (!connectDirectly)
        {
            return null;
        }
        singleton = this;
        hasEverConnected = false;
        // Equal external IPs, or none for the host, select hostInternalIP; any other host IP is
        // dialled directly. Before externalIP is fetched it is empty, so a host with an external
        // IP is dialled externally.
        networkAddress = string.IsNullOrEmpty(hostExternalIP) || hostExternalIP == externalIP ? hostInternalIP : hostExternalIP;

        // Assigned by key, so repeated calls replace these two entries instead of adding more.
        clientMsgHandlers[MsgType.Connect] = msg => OnMultiClientConnect(msg.conn);
        clientMsgHandlers[MsgType.Disconnect] = msg => OnClientDisconnect(msg.conn);
        directClient = new NetworkClient();
        foreach (var handler in clientMsgHandlers)
        {
            directClient.RegisterHandler(handler.Key, handler.Value);
        }
        client = directClient;
        isNetworkActive = true;
        // The start hook runs before Connect, so handlers it registers are in place when the
        // connect message arrives.
        OnStartClient(directClient);
        directClient.Connect(networkAddress, networkPort);
        return directClient;
    }

    /// <summary>
    /// StartClientAll开启的客户端连上主机：第一个连上的作为客户端
    /// </summary>
    public virtual void OnMultiClientConnect(NetworkConnection conn)
    {
        // Later connections go to deferredConnections instead of reaching OnClientConnect a second
        // time.
        if (hasEverConnected)
        {
            deferredConnections.Add(conn);
            return;
        }
        hasEverConnected = true;
        OnClientConnect(conn);
    }
}
