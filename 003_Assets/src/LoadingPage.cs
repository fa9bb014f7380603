/*
 * Shows the loading page while a multiplayer map loads. ReStart stops any running map and shows
 * the window. On the host it also zeroes every lobby player's progress and starts waiting. Update
 * shows this machine's progress and, on the host, broadcasts one GameMsg once every player reports
 * 100. RunMap hides the page and starts the map.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 多人游戏的地图加载页：每张地图加载前ReStart显示；主机等到所有玩家的地图初始化进度都到100，
/// 向所有客户端发送666 "ALC"，客户端收到后RunMap运行地图
/// </summary>
public class LoadingPage : MonoBehaviour
{
    public static LoadingPage instance { get; private set; }

    public GameObject window;
    public Text progressLabel;

    /// <summary>
    /// 所有玩家已加载完成
    /// </summary>
    [HideInInspector]
    public bool isLoadingOver;

    /// <summary>
    /// 主机正在等待所有玩家加载完成
    /// </summary>
    private bool m_IsWaitingPlayers;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// 开始加载新地图：停止正在运行的地图，显示加载页
    /// </summary>
    public void ReStart()
    {
        isLoadingOver = false;
        // The previous map is stopped first, so nothing from it runs while the new one loads.
        if (MapCreater.instance.isRun)
        {
            MapCreater.instance.Stop();
        }
        // Only the host tracks the players' progress; clients just show the window.
        if (NetworkServer.active)
        {
            //上一张地图的进度作废
            foreach (CALobbyPlayer player in GameRoomPage.instance.lobbyPlayers)
            {
                player.mapInitProgress = 0;
            }
            m_IsWaitingPlayers = true;
        }
        window.SetActive(true);
    }

    /// <summary>
    /// 所有玩家加载完成，运行地图
    /// </summary>
    public void RunMap()
    {
        window.SetActive(false);
        MapCreater.instance.Run();
    }

    void Update()
    {
        if (window.activeSelf)
        {
            // Shows the local MapCreater progress, not the progress of the other players.
            progressLabel.text = MapCreater.instance.mapInitProgress + "%";
        }

        // TrueForAll is true for an empty list, so with no lobby players the message goes out on
        // the first frame.
        if (m_IsWaitingPlayers && GameRoomPage.instance.lobbyPlayers.TrueForAll(player => player.mapInitProgress >= 100))
        {
            // Cleared before sending, so the message goes out once per ReStart.
            m_IsWaitingPlayers = false;
            NetworkServer.SendToAll(666, new GameMsg("ALC"));
        }
    }
}
