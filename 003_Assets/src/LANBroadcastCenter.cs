/*
 * Repeatedly broadcasts a serialized object over UDP on the local network and listens on the same
 * fixed port for such broadcasts. A lazily created single instance owns two sockets: a sender on
 * an ephemeral port and a receiver bound to BROADCAST_PORT. Sending runs on a background thread
 * that loops while m_SendObjFlag is set, sleeping heartBeat milliseconds between packets.
 * Receiving uses the socket's asynchronous Begin/End calls and delivers one object per ReceiveObj
 * call. Close stops both and clears the instance, so the next access builds fresh sockets.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using DallaRo.Network.Common.Utils;

/// <summary>
/// 局域网使用此类包括创建房间和搜索房间
/// </summary>
[System.Obsolete]
public class LANBroadcastCenter
{
    static LANBroadcastCenter m_Instance;//LAN中心

    UdpClient m_ObjLoopSender;//循环广播发送客户端(用于创建房间)
    UdpClient m_ObjReceiver;//广播接受客户端(用于搜索房间)

    readonly IPEndPoint OBJECT_BROADCAST_ADDRESS = new IPEndPoint(IPAddress.Broadcast, BROADCAST_PORT);//待广播的地址

    const int BROADCAST_PORT = 6666;
    private bool m_SendObjFlag;

    /// <summary>
    /// 广播数据包的发送间隔（单位毫秒）
    /// </summary>
    public int heartBeat { get; set; }

    /// <summary>
    /// LAN中心（单例模式）
    /// </summary>
    public static LANBroadcastCenter instance
    {
        // Created on first access with the default heartBeat of 200 ms.
        get { return m_Instance == null ? m_Instance = new LANBroadcastCenter() : m_Instance; }
    }

    /// <summary>
    /// 私有构造函数
    /// </summary>
    LANBroadcastCenter(int heartBeat = 200)
    {
        this.heartBeat = heartBeat;
        try
        {
            m_ObjLoopSender = new UdpClient(0);//随机端口            
            // If binding the fixed port throws, the exception is only logged and m_ObjReceiver
            // stays null, which ReceiveObj checks for.
            m_ObjReceiver = new UdpClient(BROADCAST_PORT);
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }

    /// <summary>
    /// 发送广播对象循环
    /// </summary>
    void SendObjAction()
    {
        while (m_SendObjFlag)
        {
            // The object is serialized again on every pass, so changes to m_SendObject appear in
            // the next broadcast.
            if (m_SendObject != null)
            {
                byte[] bytes = FormatterHelper.Serialize(m_SendObject);
                m_ObjLoopSender.BeginSend(bytes, bytes.Length, OBJECT_BROADCAST_ADDRESS, SendCallback, null);
            }
            // heartBeat is read on each pass, so a new value takes effect after the current sleep.
            Thread.Sleep(this.heartBeat);
        }
    }

    void SendCallback(IAsyncResult result)
    {
        m_ObjLoopSender.EndSend(result);
    }

    /// <summary>
    /// 发送广播对象（循环发送）
    /// </summary>
    /// <param name="obj">待发送的对象</param>
    public void SendObjLoop(object obj)
    {
        m_SendObjFlag = true;
        m_SendObject = obj;
        m_SendThread = new Thread(SendObjAction);
        m_SendThread.IsBackground = true;
        m_SendThread.Start();
    }

    /// <summary>
    /// 停止发送广播
    /// </summary>
    public void StopSendObjLoop()
    {        
        // The send thread exits once its current sleep ends and it rechecks the flag.
        m_SendObjFlag = false;
    }

    object m_SendObject;
    object m_ReceivedObject;
    Action<object> m_ReceivedObjCallback;
    Thread m_SendThread;

    /// <summary>
    /// 接受广播对象
    /// </summary>
    public void ReceiveObj(Action<System.Object> endAction)
    {
        if (m_ObjReceiver == null)
        {
            return;
        }

        m_ReceivedObjCallback = endAction;
        // Only one datagram is received per call, because RecvCallback does not start another
        // BeginReceive; call ReceiveObj again to wait for the next one.
        m_ObjReceiver.BeginReceive(new AsyncCallback(RecvCallback), null);
    }

    /// <summary>
    /// Invoked by the socket's asynchronous machinery, not necessarily on Unity's main thread, and
    /// the registered callback runs on that same thread.
    /// </summary>
    void RecvCallback(IAsyncResult result)
    {
        // EndReceive fills iep with the sender's address; it is not used afterwards.
        IPEndPoint iep = new IPEndPoint(IPAddress.Any, 0);
        try
        {
            byte[] bytes = m_ObjReceiver.EndReceive(result, ref iep);
            m_ReceivedObject = FormatterHelper.Deserialize(bytes);
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
            // On a receive or deserialization error the callback is not invoked.
            return;
        }

        if (m_ReceivedObjCallback != null)
        {
            m_ReceivedObjCallback(m_ReceivedObject);
        }
    }

    /// <summary>
    /// 关闭LANBroadcastCenter，释放一些资源（必须要，在应用程序关闭时）
    /// </summary>
    public void Close()
    {    
        m_SendObjFlag = false;
        m_ReceivedObjCallback = null;
        try
        {
            if (m_SendThread != null)
            {
                // Abort ends the send thread even while it sleeps, instead of waiting for it to
                // notice the cleared flag.
                m_SendThread.Abort();
            }
            m_ObjLoopSender.Close();
            m_ObjReceiver.Close();
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
        }
        finally
        {
            // Clearing the instance in finally means the next access to instance constructs new
            // sockets even if closing threw.
            m_Instance = null;
        }        
    }
}
