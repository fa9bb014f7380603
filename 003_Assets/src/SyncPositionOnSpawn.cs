/*
 * Carries a networked object's position from the server to clients in multiplayer mode, and on
 * clients places the object under the map's component layer.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 在网络实例化时设置位置.
/// </summary>
public class SyncPositionOnSpawn : NetworkBehaviour
{
    [SyncVar(hook = "OnPosChange")]
    public Vector3 targetPosition;

    void OnPosChange(Vector3 pos)
    {
        targetPosition = pos;
        // Only non-server clients move the object, since the server's transform is where the value
        // came from.
        if (GameConfig.gameMode == GameMode.MultiPlaying && !NetworkServer.active)
        {
            transform.position = targetPosition;
        }
    }

    void Start()
    {
        if (GameConfig.gameMode == GameMode.MultiPlaying)
        {
            //服务器初始化
            if (NetworkServer.active)
            {
                targetPosition = transform.position;
            }
            else
            {
                if (MapCreater.instance != null)
                {
                    transform.parent = MapCreater.instance.componentLayer;
                }
            }
        }
    }
}
