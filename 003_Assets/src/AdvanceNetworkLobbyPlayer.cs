/*
 * Stores the local lobby player in self when it starts, so the latest local player is reachable
 * statically.
 */
using UnityEngine.Networking;

/// <summary>
/// AdvanceNetworkLobbyManager的大厅玩家
/// </summary>
public class AdvanceNetworkLobbyPlayer : NetworkLobbyPlayer
{
    /// <summary>
    /// 本地玩家
    /// </summary>
    public static AdvanceNetworkLobbyPlayer self { get; private set; }

    public override void OnStartLocalPlayer()
    {
        base.OnStartLocalPlayer();
        self = this;
    }
}
