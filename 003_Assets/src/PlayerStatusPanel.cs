/*
 * Shows the local player's name, level, portrait, lives and score-item count on a UI panel. Awake
 * stores this panel as the static instance, and Start fills the profile fields from PlayerInfo.
 * Start then subscribes both counters to Messenger events and sets lives from GameConfig and the
 * score to zero. OnDestroy removes those subscriptions.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
public class PlayerStatusPanel : MonoBehaviour
{
	public Text nameLabel;
	public Text levelLabel;
	public Text lifeCountLabel;
	public Text scoreCountLabel;
	public Image headIcon;

	private PlayerAction m_CurrentPlayer;
	private bool m_IsShow = false;

	//单例模式
	public static PlayerStatusPanel instance {get;private set;}
	public PlayerAction currentPlayer {
		get{ return m_CurrentPlayer; }
		set{ m_CurrentPlayer = value; }
	}
	public bool isShow{
		set{
			m_IsShow = value;
			// Hiding deactivates the whole GameObject. The flag starts false even if the object
			// begins active.
			gameObject.SetActive(m_IsShow);
		}
		get{ return m_IsShow; }
	}
    private void Awake()
    {
		// Each panel that wakes overwrites the static handle, so the last one wins.
		instance = this;
    }
    // Use this for initialization
    void Start()
	{
        UpdatePlayerInfo();
        RegistEvent();
        UpdateLifesCount(GameConfig.GetGameStartLifes());
		UpdateScoreItemCount(0);
	}
    private void UpdatePlayerInfo()
    {
		if (nameLabel)
            nameLabel.text = PlayerInfo.instance.playerName;
        if (levelLabel)
            levelLabel.text ="Lv."+ PlayerInfo.instance.level;
		if (headIcon)
			headIcon.sprite = Resources.Load<Sprite>(PlayerInfo.instance.playerHeadPortrait);
	}
    /// <summary>
    /// 事件注册
    /// </summary>
    private void RegistEvent()
    {
		Messenger.AddListener<int> ("LocalPlayerLifesChange", this.UpdateLifesCount);
		Messenger.AddListener<int> ("LocalPlayerScoreItemChange", this.UpdateScoreItemCount);
	}
    /// <summary>
    /// 更新Score
    /// </summary>
    /// <param name="value"></param>
    public void UpdateScoreItemCount(int value)
    {
        if (scoreCountLabel != null)
        {
            // A value of 5 shows as "X 5".
            scoreCountLabel.text = "X " + value;
        }
    }
    /// <summary>
    /// 更新Life生命
    /// </summary>
    /// <param name="value"></param>
    public void UpdateLifesCount(int value)
    {
        if (lifeCountLabel!=null)
        {
            lifeCountLabel.text = "X "+value;
        }
    }
    void OnDestroy()
    {
		// Unsubscribe failures are printed rather than thrown.
		try
		{
			Messenger.RemoveListener<int> ("LocalPlayerLifesChange", this.UpdateLifesCount);
			Messenger.RemoveListener<int> ("LocalPlayerScoreItemChange", this.UpdateScoreItemCount);
		}
		catch (Exception e) {
			print (e.Message);
		}
    }
}
