/*
 * A side debug panel that shows the tracked player's speed, turn rate, terrain effects and alive
 * state, plus the map name. It slides in and out horizontally with a short tween. In release
 * builds it updates only while editing a map, and the C key toggles it only in multiplayer.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DebugPanel : MonoBehaviour
{
    public static DebugPanel instance;
    public PlayerAction currentPlayer;
    public Text mapNameLabel, dravingSpeedLabel, rotatingSpeedLabel, roadStateLabel, aliveStateLabel;
    public CanvasGroup canvasGroup;
    public bool isShow
    {
        get { return m_IsShow; }
        set
        {
            m_IsShow = value;
            if (m_IsShow)
            {
                //控制关卡显示
                if (mapNameLabel != null)
                {
                    mapNameLabel.text = MapCreater.instance.mapName;
                }
                // Showing slides the panel 244 units left over 0.25 seconds, and hiding slides it
                // back to zero; the map name is refreshed only when the panel is shown.
                m_RectTran.DOAnchorPosX(-244, 0.25f);
            }
            else
            {
                m_RectTran.DOAnchorPosX(0, 0.25f);
            }
        }
    }
    RectTransform m_RectTran;
    bool m_IsShow;

    void Awake()
    {
        instance = this;
        m_RectTran = GetComponent<RectTransform>();
    }
    void Start()
    {
        // Starts at x zero, which is the hidden position.
        m_RectTran.anchoredPosition = new Vector2(0, m_RectTran.anchoredPosition.y);
    }

    // Update is called once per frame
    void Update()
    {
        #region publish mode
        // This early return also disables the C toggle in release multiplayer.
        if (GameConfig.publishMode == PublishMode.Release
            && GameConfig.gameMode != GameMode.MapEditing)
        {
            return;
        }
        #endregion

        if (currentPlayer)
        {
            //更新速度
            dravingSpeedLabel.text = (currentPlayer.R2D.velocity.magnitude * 10).ToString("F2");
            //更新方向
            rotatingSpeedLabel.text = currentPlayer.rotateSpeed.ToString("F1") + "度/秒";

            //更新路面类型
            roadStateLabel.text = currentPlayer.terrainEffect + "/" + currentPlayer.exTerrainEffect;
            //更新存活状态
            aliveStateLabel.text = currentPlayer.isDead ? "死亡" : "存活";
        }
        if (GameConfig.gameMode == GameMode.MultiPlaying)
        {
            if (Input.GetKeyDown(KeyCode.C))
            {
                isShow = !isShow;
            }
        }
    }
}
