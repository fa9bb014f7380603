/*
 * Keeps a Text label in step with network reachability, showing an error notice when unreachable
 * and otherwise the local IP, updated only when NetStateListener reports a change.
 */
using UnityEngine;
using UnityEngine.UI;

//这个必须挂了Text组件才能挂得上
[RequireComponent(typeof(Text))]
public class IPDisplay : MonoBehaviour
{
    private Text mLabel;
    // Use this for initialization

    void Start()
    {
        mLabel = GetComponent<Text>();
        NetStateListener.OnNetStateChange+= NetStateListener_NetStateChange;

    }

    void OnDestroy()
    {
        // The event is static, so without this it would keep calling the handler after this object
        // is destroyed.
        NetStateListener.OnNetStateChange -= NetStateListener_NetStateChange;
    }

    private void NetStateListener_NetStateChange(NetworkReachability netState)
    {
        switch (netState)
        {
            case NetworkReachability.NotReachable:
                mLabel.text = "网络异常";
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                mLabel.text = "本机IP地址：" + NetworkUtil.LocalhostIP;
                break;
        }
    }
}
