/*
 * Shows one room in the LAN room list: assigning model copies a GameRoomInfo into its labels and
 * icons, and a double click raises OnDoubleClick for the list page to handle.
 */
using System;
using DallaRo.Network.Common.Models.Lobby;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The toggle is required because Awake fetches it and the list page assigns its group.
/// </summary>
[RequireComponent(typeof(IndexToggle))]
public class GameRoomToggleItem : MonoBehaviour, IPointerClickHandler
{
    [HideInInspector]
    public IndexToggle toggle;
    [Header("地图名称标签")]
    public Text mapNameLabel;
    [Header("房间名称标签")]
    public Text roomNameLabel;
    [Header("延迟标签")]
    public Text pingLabel;
    [Header("玩家数量标签")]
    public Text playerCountLabel;
    [Header("精英图标")]
    public GameObject eliteIcon;
    [Header("锁图标")]
    public GameObject lockIcon;



    public event Action OnDoubleClick;


    private GameRoomInfo m_Model;

    public GameRoomInfo model {
        get {
            return m_Model;
        }
        set {
            m_Model = value;
            eliteIcon.SetActive(m_Model.mapPackType == (int)MapPackType.Elite);
            mapNameLabel.text = m_Model.mapPackName + " " + MapPackInfo.GetLevelString(m_Model.mapPackLevel);
            roomNameLabel.text = m_Model.roomName;
            // Shown as current over maximum, for example 2/5.
            playerCountLabel.text = m_Model.currentPlayerCount + "/" + m_Model.maxPlayerCapacity;
            lockIcon.SetActive(m_Model.needPassword);
            int ping = m_Model.ping;
            pingLabel.text = CommonTools.GetPingString(m_Model.ping);
        }
    }

    public Image line;
    public Sprite[] lineSprites;
    private void Awake()
    {
        toggle = GetComponent<IndexToggle>();
    }

    private void Start()
    {
        ResetLineStyle();
    }

    //响应鼠标双击事件
    public void OnPointerClick(PointerEventData eventData)
    {
        // Only a click count of exactly two fires the event, so a third quick click does not fire
        // it again.
        if (eventData.clickCount == 2)
        {
            // 检查OnDoubleClick中是否有监听事件
            if (OnDoubleClick != null)
            {
                OnDoubleClick();
            }
        }
    }

    public void ResetLineStyle()
    {
        // 3D-设置渐变的接口逻辑已经迁移到组件内
        if (lineSprites.Length == 0) { return; }
        // Sprites cycle by position among siblings: with two sprites, siblings 0, 1 and 2 get
        // sprites 0, 1 and 0.
        int index = transform.GetSiblingIndex();
        int pos = index % lineSprites.Length;
        line.sprite = lineSprites[pos];
    }
}
