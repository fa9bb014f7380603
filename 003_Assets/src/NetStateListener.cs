/*
 * Polls reachability every frame and raises a static event only when the value differs from the
 * last one seen, so subscribers hear changes and are not called every frame.
 */
using UnityEngine;

/// <summary>
/// Title: 当网络状态发生变化的时候广播，降低检测频率
/// 挂到场景的Camera上
/// </summary>
public class NetStateListener : MonoBehaviour
{

    [HideInInspector]
    public NetworkReachability currentNetState;

    public delegate void NetStateChangeDelegate(NetworkReachability netState);
    public static event NetStateChangeDelegate OnNetStateChange;

    private void Update()
    {
        if (currentNetState != NetworkUtil.GetNetStatus())
        {
            currentNetState = NetworkUtil.GetNetStatus();
            if (OnNetStateChange != null) OnNetStateChange(currentNetState);
        }
    }
   
}
