/*
 * Reward that places a pair of portals: an exit where the local player stands and an entrance
 * beside the map's start point. In map editing the portals are created directly. In multiplayer
 * the server calls RpcPlacePortal and a client calls CmdPlacePortal. Any other mode does nothing.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 传送门装置：指定路径点，玩家能够瞬间返回。
/// </summary>
public class Reward_PortalDevice : RewardBase
{

    #region Static Values
    /// <summary>
    /// Shared by all instances. Each CreatePortals call replaces both references with the newest
    /// pair.
    /// </summary>
    public static TransferGate currentPortalStart;
    public static TransferGateEnd currentPortalEnd;
    #endregion

    public Reward_PortalDevice()
    {
    }

    protected override void OnStart()
    {
        base.OnStart();
        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            CreatePortals();
            // The exit takes the player's position and its facing angle around z.
            currentPortalEnd.transform.position = PlayerAction.self.transform.position;
            currentPortalEnd.angle = PlayerAction.self.transform.eulerAngles.z;
        }
        else if (GameConfig.gameMode == GameMode.MultiPlaying)
        {
            if (NetworkServer.active)
                PlayerAction.self.RpcPlacePortal(PlayerAction.self.transform.position, PlayerAction.self.transform.eulerAngles.z);
            else
                PlayerAction.self.CmdPlacePortal(PlayerAction.self.transform.position, PlayerAction.self.transform.eulerAngles.z);
        }
    }

    /// <summary>
    /// 放置传送门
    /// </summary>
    public static void CreatePortals()
    {
        GameObject obj1 = GameObject.Instantiate(PrefabRepertory.instance.portalStart, MapCreater.instance.componentLayer, false);
        currentPortalStart = obj1.GetComponent<TransferGate>();
        currentPortalStart.Run();
        currentPortalStart.spriteRenderer.enabled = false;//初始为不可见
        GameObject obj2 = GameObject.Instantiate(PrefabRepertory.instance.portalEnd, MapCreater.instance.componentLayer, false);
        currentPortalEnd = obj2.GetComponent<TransferGateEnd>();
        currentPortalEnd.Run();

        StartPoint startPoint = MapCreater.instance.startPoint;
        // The entrance sits 0.75 units along the start point's right direction.
        currentPortalStart.transform.position = startPoint.transform.position + startPoint.transform.right.normalized * 0.75f;
        currentPortalStart.LinkToEnd(currentPortalEnd);

        TempObjPool.instance.AddTempObj(obj1);
        TempObjPool.instance.AddTempObj(obj2);

        startPoint.animator.SetInteger("PortalLeftUseCount", 3);
    }
}
