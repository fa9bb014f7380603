/*
 * A scene singleton that spawns the player cars from the current save and keeps them in a list. It
 * assigns the primary (focused, controllable) and secondary roles, drives the head icons, and
 * resets cars to a save, start or end point. It swaps roles on the switch input and reacts to
 * deaths by opening the game-over panel. Awake subscribes to the death message and to game-data
 * changes, and OnDestroy removes both. Spawning reads the car prefabs and the map start point, so
 * those singletons must exist first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerManager : MonoBehaviour
{
    /// <summary>
    /// The setter also copies the value into the animator's IsGetNewCar bool, so it needs the
    /// animator that Awake fetches.
    /// </summary>
    public bool isGetNewCar
    {
        get
        {
            return m_IsGetNewCar;
        }
        set
        {
            m_IsGetNewCar = value;
            animator.SetBool("IsGetNewCar", value);
        }
    }
    private bool m_IsGetNewCar;
    /// <summary>
    /// Used only when there is no current save point. True, or no current EndPoint, resets cars to
    /// the map start point; false with an EndPoint resets them to that end point.
    /// </summary>
    public bool isLoadNextScene = true;
    private CanvasGroup m_CanvasGroup;
    public bool isShow
    {
        get
        {
            return m_IsShow;
        }
        // Only alpha changes, so the panel stays interactable and keeps blocking raycasts while
        // invisible.
        set
        {
            m_IsShow = value;
            m_CanvasGroup.alpha = m_IsShow ? 1 : 0;
        }
    }
    private bool m_IsShow;

    public GameObject attentionIcon;

    public bool showAttentionIcon
    {
        get
        {
            return m_ShowAttentionIcon;
        }
        set
        {
            m_ShowAttentionIcon = value;
            attentionIcon.SetActive(m_ShowAttentionIcon);
        }
    }

    private bool m_ShowAttentionIcon;
    public void ResetAllPlayerAnimator()
    {
        foreach (var p in m_Players)
        {
            p.ResetAnimator();
        }
    }

    public void SetAllPlayerStop()
    {
        if (m_PrimaryPlayer != null) m_PrimaryPlayer.Stop();
        if (m_SecondaryPlayer != null) m_SecondaryPlayer.Stop();
    }

    /// <summary>
    /// 设置所有玩家的位置
    /// </summary>
    /// <param name="position">基准位置</param>
    public void SetAllPlayersPosition(Vector3 position)
    {
        // Cars are laid out along x from the given base; with base (0,0), car 0 goes to x 0.5 and
        // car 1 to x 0.82.
        for (int i = 0; i < m_Players.Count; i++)
        {
            if (m_Players[i] != null)
                m_Players[i].transform.position = position + new Vector3(FIRST_PLAYER_POS + PLAYER_GAP * i, 0);
        }
    }

    /// <summary>
    /// Moves every car far from the play area and makes it invincible, so nothing in the level can
    /// hit it.
    /// </summary>
    public void SetAllPlayerHide()
    {
        foreach (PlayerAction pa in m_Players)
        {
            if (pa != null)
            {
                pa.playerState = PlayerState.Invincible;
                pa.transform.position = new Vector3(10000, 10000, 10000);
            }
        }
    }

    /// <summary>
    /// 单例主骨干
    /// </summary>
    public static PlayerManager instance { get; private set; }

    private const float FIRST_PLAYER_POS = 0.5f;
    private const float PLAYER_GAP = 0.32f;

    public PlayerStatusIconHelper IconHelper;

    public Image primaryHeadIcon;

    public Image secondaryHeadIcon;

    /// <summary>
    /// Every car spawned through SpawnPlayerWithPositionAndRotation is added here once; index order
    /// decides the layout offsets and the partner lookup on death.
    /// </summary>
    private List<PlayerAction> m_Players = new List<PlayerAction>();

    /// <summary>
    /// 主要控制玩家
    /// 当切换玩家的时候会更换
    /// 同一时间只有一个主要控制玩家
    /// </summary>
    public PlayerAction primaryPlayer
    {
        get
        {
            return m_PrimaryPlayer;
        }
        // Assigning null just clears the slot. Otherwise the car gets its camera status, control
        // only if alive, focus, and becomes the static PlayerAction.self.
        set
        {
            m_PrimaryPlayer = value;
            if (m_PrimaryPlayer == null) return;
            m_PrimaryPlayer.UpdateCameraStatus(m_PrimaryPlayer.isDead);
            if (!m_PrimaryPlayer.isDead) m_PrimaryPlayer.canControl = true;
            m_PrimaryPlayer.isFocus = true;
            PlayerAction.self = m_PrimaryPlayer;
        }
    }

    PlayerAction m_PrimaryPlayer;
    /// <summary>
    /// 次要控制玩家
    /// 平时一定是存在的
    /// </summary>
    public PlayerAction secondaryPlayer
    {
        get
        {
            return m_SecondaryPlayer;
        }

        // A null value hides the secondary head icon. Otherwise the primary's camera status is
        // reapplied and the new secondary loses focus.
        set
        {
            m_SecondaryPlayer = value;
            if (m_SecondaryPlayer == null) //若设置了null 隐藏头像
            {
                secondaryHeadIcon.gameObject.SetActive(false);
                return;
            }

            if (m_PrimaryPlayer != null) //若主要玩家存在，更新摄像机状态
            {
                m_PrimaryPlayer.UpdateCameraStatus(m_PrimaryPlayer.isDead);
            }

            secondaryHeadIcon.gameObject.SetActive(true);
            m_SecondaryPlayer.isFocus = false;
        }
    }
    PlayerAction m_SecondaryPlayer;

    /// <summary>
    /// Shows the second status item only when a secondary car exists; otherwise it also hides the
    /// secondary head icon.
    /// </summary>
    public void SetPlayerIcos()
    {
        if (m_SecondaryPlayer != null)
        {
            IconHelper.SetScecondItemActive(true);
        }
        else
        {
            IconHelper.SetScecondItemActive(false);
            secondaryHeadIcon.gameObject.SetActive(false);
        }
    }

    [HideInInspector]
    public Animator animator;

    public void SetInvisible(bool isInvisible)
    {
        primaryPlayer.playerState = isInvisible ? PlayerState.Invincible : PlayerState.Normal;

        if (secondaryPlayer != null) secondaryPlayer.playerState = isInvisible ? PlayerState.Invincible : PlayerState.Normal;

    }

    /// <summary>
    /// The car is first cleared of success and death, detached from any parent, and returned to
    /// normal terrain effects and state. Only then is it placed.
    /// </summary>
    public void ResetPlayerStatus(PlayerAction player,int playerIndex)
    {
        if (player == null) return;

        player.isSucceed = false;
        if (player.isDead) player.SetIsDead(false);

        player.transform.SetParent(null);

        player.effectedByTerrain = true;

        player.playerState = PlayerState.Normal;

        player.terrainEffect = player.exTerrainEffect = TerrainEffect.None;

        // The placement order is: the current save point's revive position, then the start or end
        // point. With neither, the position is left unchanged.
        if (SavePoint.current != null)
        {
            player.ResetToPosAndRot(SavePoint.current.GetRevivePos(), SavePoint.current.transform.rotation);
        }
        else if (MapCreater.instance.startPoint != null)
        {
            if (isLoadNextScene || EndPoint.current == null) player.ResetToPosAndRot(MapCreater.instance.startPoint.transform.position, MapCreater.instance.startPoint.transform.rotation);
            else player.ResetToPosAndRot(EndPoint.current.transform.position, EndPoint.current.transform.rotation);
        }

        // Turning the collider off and on makes the physics engine treat it as newly added at the
        // reset spot.
        player.mainCollider.enabled = false;
        player.mainCollider.enabled = true;

    }

    public void ResetAllPlayerStatus()
    {
        ResetPlayerStatus(primaryPlayer, 1);
        ResetPlayerStatus(secondaryPlayer, 2);
    }

    /// <summary>
    /// The CanvasGroup must be fetched before isShow is set, because the setter writes to it.
    /// </summary>
    void Awake()
    {
        instance = this;
        Messenger.AddListener<PlayerAction>("PlayerDead", OnPlayerDead);
        GameDataManager.OnGameDataChange += GameDataManager_OnGameDataChange;
        m_CanvasGroup = GetComponent<CanvasGroup>();
        isShow = true;
        animator = GetComponent<Animator>();
    }

    private bool hadCreated;

    /// <summary>
    /// Only the first call spawns anything, because hadCreated is set after it. A saved ID of -1
    /// leaves that slot empty. StoryMapManager is notified once the icons are set.
    /// </summary>
    public void CreateCharacters()
    {
        if (!hadCreated)
        {
            int primaryCar = SaveManager.instance.currentSave.primaryCharacterID;
            if (primaryCar != -1)
            {
                primaryPlayer = SpawnTest(primaryCar);
            }
            int secondaryCar = SaveManager.instance.currentSave.secondaryCharacterID;
            if (secondaryCar != -1)
            {
                secondaryPlayer = SpawnTest(secondaryCar);
            }

            //then set ico
            SetPlayerIcos();
            StoryMapManager.instance.OnSpwanPlayerCompleted();
        }
        hadCreated = true;
    }
    /// <summary>
    /// This always spawns the given car as the primary and sets hadCreated, so a later
    /// CreateCharacters does nothing.
    /// </summary>
    public void CreateCharacter(int index)
    {
        primaryPlayer = SpawnTest(index);

        //then set ico
        SetPlayerIcos();
        StoryMapManager.instance.OnSpwanPlayerCompleted();
        hadCreated = true;
    }

    public void SetNpcToSecondPlayer(PlayerAction newPlayer)
    {
        secondaryPlayer = newPlayer;

        //then set ico
        SetPlayerIcos();
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<PlayerAction>("PlayerDead", OnPlayerDead);
        GameDataManager.OnGameDataChange -= GameDataManager_OnGameDataChange;
    }

    /// <summary>
    /// With exactly two cars, the one that did not die is remembered. One second later
    /// BothDeadDetect checks whether it died too. The current action group stops after 0.5 seconds,
    /// and the game-over panel opens only if it is not already showing.
    /// </summary>
    void OnPlayerDead(PlayerAction player)
    {
        if (m_Players.Count == 2)
        {
            m_AnotherPlayer = null;
            for (int i = 0; i < 2; i++)
            {
                if (m_Players[i] != player)
                {
                    m_AnotherPlayer = m_Players[i];
                    break;
                }
            }
            Invoke("BothDeadDetect", 1);
        }
        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.5f, () => { ActionGroupController.instance.StopCurrentGroupAction(); }));
        if (!GameOverPanel.instance.isShow) GameOverPanel.instance.Show(player.codRecorder, 1);
    }

    private PlayerAction m_AnotherPlayer;

    /// <summary>
    /// Unlocks the pile-up achievement when the partner car is also dead at the one-second check.
    /// </summary>
    void BothDeadDetect()
    {
        if (m_AnotherPlayer != null 
            && m_AnotherPlayer.isDead)
        {
            Debug.Log("连环车祸！两辆车同时死亡");
            SteamConnector.UnlockAchievement(Achievement.ACH_PILEUP);
        }
    }

    /// <summary>
    /// 测试用生成主车
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    internal PlayerAction SpawnTest(int index = 0)
    {
        // The spawn position passed here is overridden, because the spawn method moves the car to
        // the map start point.
        return SpawnPlayerWithPositionAndRotation(index, new Vector2(999f, 999f), Quaternion.identity);
    }

    /// <summary>
    /// 重要函数\n
    /// 生成一个玩家
    /// </summary>
    /// <param name="pos">玩家生成的位置</param>
    /// <param name="rot">玩家生成的角度</param>
    /// <returns></returns>
    public PlayerAction SpawnPlayerWithPositionAndRotation(int index, Vector3 pos, Quaternion rot)
    {

        // The index selects a car prefab; an empty prefab slot returns null without spawning.
        GameObject playerPrfab = CarUnlockPanel.instance.carPrefabs[index];
        if (playerPrfab == null)
        {
            return null;
        }

        var tempPlayerObj = (GameObject)GameObject.Instantiate(playerPrfab, pos, rot);

        var playerAc = tempPlayerObj.GetComponent<PlayerAction>();
        playerAc.SetCharacterType(index);
        playerAc.transform.position = MapCreater.instance.startPoint.transform.position;

        // The Contains check keeps the list free of duplicates.
        if (!m_Players.Contains(playerAc)) m_Players.Add(playerAc);
        return playerAc;
    }


    private bool canSwitchPlayer = true;

    void Update()
    {
        if (PlayerActionInputManager.instance.IsInputChangeControlCharacter()) SwitchPlayer();
    }
    
    /// <summary>
    /// 按了第二个玩家快捷键后的逻辑
    /// </summary>
    public void SwitchPlayer()
    {
        // Every attempt, even one that fails the checks below, locks switching for 0.2 seconds,
        // which debounces repeated presses.
        if (!canSwitchPlayer) return;
        canSwitchPlayer = false;
        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.2f, () => canSwitchPlayer = true));

        if (primaryPlayer == null)
        {
            print("未控制任何车辆");
            return;
        }

        if (secondaryPlayer == null)
        {
            print("当前仅能控制一辆车，无法切换");
            return;
        }

        //playSwitchAni
        IconHelper.ChangeFrontBack();

        // Assigning through the properties runs both setters. The former secondary gains focus and
        // control, then the former primary loses focus.
        var tempPlayer = primaryPlayer;
        primaryPlayer = secondaryPlayer;
        secondaryPlayer = tempPlayer;
    }

    [SerializeField]
    Text m_RepairTicketLabel;

    /// <summary>
    /// Null game data shows 0, infinite tickets show ∞, and otherwise the ticket count is shown.
    /// </summary>
    private void GameDataManager_OnGameDataChange(GameData gameData)
    {
        if (gameData != null)
        {
            if (gameData.infinite_repair_ticket)
            {
                m_RepairTicketLabel.text = "∞";
            }
            else
            {
                m_RepairTicketLabel.text = gameData.repair_ticket.ToString();
            }
        }
        else
        {
            m_RepairTicketLabel.text = "0";
        }
    }

}
