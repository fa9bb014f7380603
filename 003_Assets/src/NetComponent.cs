/*
 * Sends a component's action and its parameters to every client. On the server the client RPC is
 * sent directly; on a client a command goes to the server, which then sends the same RPC. The RPC
 * passes the action to this object's ComponentBase, which is looked up once and cached.
 */
using UnityEngine.Networking;

/// <summary>
/// 组件的联网同步：把组件的动作广播到每一端，由组件的 OnSyncActionCallBack 执行
/// </summary>
public class NetComponent : NetworkBehaviour
{
    private ComponentBase m_Component;
    private ComponentBase component
    {
        get
        {
            if (m_Component == null)
            {
                m_Component = GetComponent<ComponentBase>();
            }
            return m_Component;
        }
    }

    /// <summary>
    /// 让每一端都执行一次动作；未联网时不做任何事
    /// </summary>
    public void DoActionSync(int actionIndex, string parameters)
    {
        // When neither a server nor a client is active, nothing is sent and the action is not run
        // locally either.
        if (!NetworkServer.active && !NetworkClient.active)
        {
            return;
        }
        if (isServer)
        {
            RpcDoActionSync(actionIndex, parameters);
        }
        else if (isClient)
        {
            CmdDoActionSync(actionIndex, parameters);
        }
    }

    [Command]
    void CmdDoActionSync(int actionIndex, string parameters)
    {
        RpcDoActionSync(actionIndex, parameters);
    }

    [ClientRpc]
    void RpcDoActionSync(int actionIndex, string parameters)
    {
        component.OnSyncActionCallBack(actionIndex, parameters);
    }
}
