/*
 * Drives one car-like player object under UNET, turning joystick or click input into a heading and
 * a force on its Rigidbody2D, with the force scaled by the terrain its head and tail trigger areas
 * report. Death and revival go through the isDead SyncVar. SetIsDead writes it, either directly or
 * through a Command, and OnPlayerDead runs LocalDeadAction or LocalReviveAction; OnPlayerDead is
 * the hook, and it is also called directly outside multiplayer. Most networked setters share one
 * shape: on the server the value is written or a ClientRpc is sent at once, while a client sends
 * the matching Cmd method. Each frame Update works out actualRunSpeed, and FixedUpdate turns it
 * into force; along the way Steam stats and achievement timers are updated.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
using LumiSoft.Net.STUN.Client;

/// <summary>
/// Awake fills R2D, animator and skillManager, and Start fills spriteRenderer and the sync
/// components. Members that read these fields therefore depend on those callbacks having run.
/// </summary>
public class PlayerAction : NetworkBehaviour {
    /// <summary>
    /// Read by LoadCharacterModel, which Awake calls. It must already hold its final value when the
    /// object wakes.
    /// </summary>
    public int characterId = -1;
    public CharacterModel characterModel { get; set; }

    /// <summary>
    /// Outside story mode characterModel keeps whatever value it already had, which for a new
    /// object is null.
    /// </summary>
    private void LoadCharacterModel() {
        if (GameConfig.gameMode == GameMode.StoryMode) {
            characterModel = CharacterManager.instance.FindCharacterModelById(characterId);
        }
    }

    public MasterType masterType;

    /// <summary>
    /// Holds the most recent cause of death. SetIsDead reads it in two places: story mode uses it
    /// to count repeated causes, and every counted death adds to the matching COD_ stat. SetCOD
    /// therefore has to run before SetIsDead(true), which is the order the trigger handlers use.
    /// </summary>
    [SyncVar]
    public CauseOfDeath codRecorder;
    public GameObject killer { get; set; }
    /// <summary>
    /// killer is kept only on this machine; the server receives just the cause. In story mode the
    /// achievement name is built from the enum name, so a cause named X unlocks ACH_COD_X. A local
    /// player that is not the server uses the Command, because a SyncVar written on a client does
    /// not replicate.
    /// </summary>
    public void SetCOD(CauseOfDeath cod,GameObject killer) {
        this.killer = killer;
        codRecorder = cod;
        if (GameConfig.gameMode == GameMode.StoryMode) {
            SteamConnector.UnlockAchievement("ACH_COD_" + cod.ToString());
        }
        else if (GameConfig.gameMode == GameMode.MultiPlaying) {
            if (isLocalPlayer && !NetworkServer.active) {
                CmdSetCOD(cod);
            }
        }
    }
    /// <summary>
    /// Runs on the server, so the new cause replicates to every copy.
    /// </summary>
    [Command]
    void CmdSetCOD(CauseOfDeath cod) {
        codRecorder = cod;
    }
     
    /// <summary>
    /// Start sets this to the first Player-type instance in map editing, or to the local player in
    /// multiplayer. This class never assigns it in story mode.
    /// </summary>
    public static PlayerAction self { get; set; }

    public Transform shadow;
    public BuffManager buffManager;
    [SerializeField]
    private PlayerState m_PlayerState;
    /// <summary>
    /// Plain local field with no replication; use SetPlayerStateSync to change it on every copy.
    /// Invincible skips every hazard check in the dead-effects trigger. Immortal skips only
    /// effect-layer hazards.
    /// </summary>
    public PlayerState playerState {
        get { return this.m_PlayerState; }
        set { this.m_PlayerState = value; }
    }

    public bool ignoreIceWall { get; set; }

    /// <summary>
    /// On the server (host included) the RPC goes out directly, so every client, host included,
    /// applies the state. A client instead routes through CmdSetPlayerState, which broadcasts the
    /// same RPC from the server. Commands only work from an object the client has authority over.
    /// </summary>
    public void SetPlayerStateSync(PlayerState state) {
        if (NetworkServer.active) {
            RpcSetPlayerState(state);
        }
        else {
            CmdSetPlayerState(state);
        }
    }
    /// <summary>
    /// Only relays the request; the state itself is set by the RPC on each client.
    /// </summary>
    [Command]
    public void CmdSetPlayerState(PlayerState state) {
        RpcSetPlayerState(state);
    }
    [ClientRpc]
    public void RpcSetPlayerState(PlayerState state) {
        playerState = state;
    }

    [HideInInspector]
    public bool hasResucred = false;
    /// <summary>
    /// Start copies commonRunSpeed into this field.
    /// </summary>
    public float initRunSpeed = 0;//初始速度
    
    //Run Speed
    public const float BASE_RUN_SPEED = 1.6f;//很重要的常量
    /// <summary>
    /// Full speed before any multiplier. While moving, Update sets basicRunSpeed to this value, or
    /// to a fraction of it under partial joystick tilt.
    /// </summary>
    public float commonRunSpeed = 16;
    public float basicRunSpeedRate = 1;//随视口不同而设置的速度变化率
    /// <summary>
    /// Applied last in the speed formula, after the buff is added. It scales the whole result.
    /// </summary>
    [HideInInspector]
    public float totalRunSpeedRate = 1;//其他条件影响到的变化率
    [HideInInspector]
    public float initRotateSpeed = 0;

    //Rotate Speed
    public const string PLAYER_HEAD = "Head";
    public const string PLAYER_CENTER = "Center";
    public const string PLAYER_TAIL = "Tail";
    /// <summary>
    /// Degrees per second. Start also copies it into initRotateSpeed.
    /// </summary>
    public const float COMMON_ROTATE_SPEED = 360f;
    private const float SPECIAL_ROTATE_SPEED_RATIO = 1;
    /// <summary>
    /// Update overwrites this with COMMON_ROTATE_SPEED, or with 0 on very slippery ground and over
    /// an abyss. The initial 2 only lasts until the first controlled frame.
    /// </summary>
    [HideInInspector]
    public float rotateSpeed = 2;

    //STATUS
    public float buffRunSpeed = 0;
    /// <summary>
    /// FixedUpdate adds this force along forcePowerDirection every step, whether or not the player
    /// has control.
    /// </summary>
    public float forcePower = 0;
    public Vector2 forcePowerDirection = Vector2.zero;

    //FX
    public WheelTrailController wheelController;
    public Animator moveEffectAnimator;

    //Skills
    [HideInInspector]
    public SkillManager skillManager;


    //network
    [SyncVar(hook = "SetCharacterType")]
    public int characterType = -1;

    /// <summary>
    /// In UNET a SyncVar hook takes over the automatic assignment on clients, which is why
    /// OnPlayerNameChange sets the field itself.
    /// </summary>
    [SyncVar(hook = "OnPlayerNameChange")]
    public string playerName;

    /// <summary>
    /// Its hook re-arms the out-of-lives notice when the count goes back to 1 or more.
    /// </summary>
    [SyncVar(hook = "OnLeftLifesChange")]
    public int leftLifes;

    public int lifeCostCount;//每次复活会消耗一条生命,就是死的次数,当生命为0的时候会对已经死了的玩家发送死亡结果
    private bool m_CanShowLeftLifeNotify = true;//是否可以显示玩家消耗光生命的公告,当生命为0的时候为false,大于0的时候为true,
    /// <summary>
    /// Subscribers get display text, not always the raw name. On remote copies OnPlayerDead raises
    /// it with a wreckage suffix added, and clears the suffix on revive.
    /// </summary>
    public event System.Action<string> PlayerNameChange;
    private void OnPlayerNameChange(string newName) {
        playerName = newName;
        if (PlayerNameChange != null) {
            PlayerNameChange(playerName);
        }
    }
    /// <summary>
    /// Runs on the server, so the new name replicates through the SyncVar.
    /// </summary>
    [Command]
    private void CmdChangePlayerName(string newName) {
        playerName = newName;
    }
    /// <summary>
    /// Only the local player can rename itself; a call on any other copy does nothing. On the
    /// server the event is raised here, after the field is written.
    /// </summary>
    public void ChangePlayerNameSync(string newName) {
        if (isLocalPlayer) {
            if (isServer) {
                playerName = newName;
                if (PlayerNameChange != null) {
                    PlayerNameChange(playerName);
                }
            }
            else {
                CmdChangePlayerName(newName);
            }
        }
    }
    /// <summary>
    /// Re-arms the notice only when the count is 1 or more. Reaching 0 leaves the flag alone, and
    /// OnPlayerDead clears it after posting the notice.
    /// </summary>
    private void OnLeftLifesChange(int value) {
        leftLifes = value;
        if (leftLifes >= 1) {
            m_CanShowLeftLifeNotify = true;
        }
    }
    /// <summary>
    /// Only the local player acts. It first broadcasts the new count for local UI, then writes it
    /// on the server directly or through CmdSetLeftLife. Because other copies return without
    /// effect, RpcUpdateLeftLifes and TargetSetLifeSync can run it on any copy and only the owner's
    /// copy commits.
    /// </summary>
    public void SetLeftLifeSync(int value) {
        if (isLocalPlayer) {
            Messenger.Broadcast<int>("LocalPlayerLifesChange", value);
            if (NetworkServer.active) {
                SetLeftLife(value);
            }
            else {
                CmdSetLeftLife(value);
            }
        }
    }
    /// <summary>
    /// The server targets one connection. That client's copy then sends the value back through
    /// SetLeftLifeSync, which commits only if this is its local player.
    /// </summary>
    [TargetRpc]
    public void TargetSetLifeSync(NetworkConnection target, int value) {
        SetLeftLifeSync(value);
    }
    /// <summary>
    /// Runs on the server. The score model is updated and scores re-sent only when the value
    /// actually changes. The SyncVar is always written, even when no score model exists for this
    /// player.
    /// </summary>
    public void SetLeftLife(int value) {
        if (leftLifes != value) {
            PlayerGameScoreModel model = PlayerActionScore.FindScoreWithPlayer(this);
            if (model != null) {
                model.leftLifes = value;
                PlayerActionScore.SendAllScoresForUi(false);
            }
        }
        leftLifes = value;
    }
    [Command]
    public void CmdSetLeftLife(int value) {
        SetLeftLife(value);
    }

    /// <summary>
    /// Its hook, OnPlayerDead, runs the death or revive sequence on each copy.
    /// </summary>
    [SyncVar(hook = "OnPlayerDead")]
    public bool isDead = false;

    /// <summary>
    /// Static, so it is shared by every instance and keeps its value across deaths for the life of
    /// the process. It counts consecutive story-mode deaths with the same cause.
    /// </summary>
    public static int CODCount;
    private CauseOfDeath tempCOD;
    /// <summary>
    /// Number of same-cause deaths in a row that unlocks the streak achievement.
    /// </summary>
    private const int TRIGGER_COUNT = 3;

    public const float SELF_REVIVE_TIME = 1.0f;//自我复活时间
    private ReviveMode m_ReviveMode = ReviveMode.Self;
    /// <summary>
    /// Setting Self resets the countdown to SELF_REVIVE_TIME. Any other mode leaves the timer
    /// untouched, and Update shows a waiting message instead of the revive prompt.
    /// </summary>
    public ReviveMode reviveMode {
        get {
            return this.m_ReviveMode;
        }
        set {
            this.m_ReviveMode = value;
            if (this.m_ReviveMode == ReviveMode.Self) {
                m_ReviveWatingTime = SELF_REVIVE_TIME;
            }
        }
    }
    /// <summary>
    /// When false, the head trigger clears the head and extra effects and the tail trigger clears
    /// the tail effect. The dead-effects trigger also ignores terrain hazards. Start sets it true,
    /// while revives in multiplayer or map editing set it false.
    /// </summary>
    public bool effectedByTerrain { get; set; }
    public bool canFreeDrive { get; set; }
    /// <summary>
    /// 当玩家角色死亡
    /// </summary>
    public void OnPlayerDead(bool value) {
        // Runs as the isDead hook, and is also called directly by SetIsDead outside multiplayer
        // and by Repair. In multiplayer only the owner plays the full sequence. Other copies
        // toggle the collider and dead marker and relabel the name; the server's copy of a remote
        // player also raises the PlayerDead map event with false, while the owner raises it with
        // true from LocalDeadAction.
        isDead = value;
        if (GameConfig.gameMode == GameMode.MultiPlaying) {
                     
            this.mainCollider.enabled = !value;
            deadPoint.SetEnable(value);
            if (isLocalPlayer) {
                if (value) {
                    LocalDeadAction();
                    // Fires only with no lives left, and only once until OnLeftLifesChange re-arms
                    // the flag.
                    if(leftLifes == 0 && m_CanShowLeftLifeNotify) {
                        m_CanShowLeftLifeNotify = false;
                        // The localized text is split, and the part at index 1 follows the
                        // coloured player name. If the split gives a single part, only the name is
                        // sent.
                        string[] parts = CommonTools.GetL10NParts(L10NManager.instance["ui_message_exhaustsupply"]);
                        string partsEx = string.Empty;
                        if (parts.Length > 1) {
                            partsEx = parts[1];
                        }
                        string finalMsg = CommonTools.GetHtmlColorString(playerName,ChatRoomManager.USER_NAME_COLOR) + partsEx;
                        ChatRoomManager.instance.Send(string.Empty, ChatType.Notification, finalMsg);
                    }
                }
                else {
                    LocalReviveAction();
                    hasResucred = false;
                    Debug.Log("你已经复活，可以再次被拯救");
                }
            }
            else {
                // A remote revive re-raises the plain name, which removes the wreckage suffix
                // added at death.
                if (value == false) {
                    hasResucred = false;
                    if (PlayerNameChange != null) {
                        PlayerNameChange(playerName);
                    }
                    if (isServer) {
                        Debug.Log(this.playerName + "已经复活，可以再次被拯救");
                    }
                }
                else {
                    // Only the server's copy reports a remote player's death to GameManager, so
                    // the report is made once and not once per client.
                    if (isServer) {
                        GameManager.instance.OnMapEvent(GameManager.MapEvent.PlayerDead, gameObject, false);
                    }
                    if (PlayerNameChange != null) {
                        PlayerNameChange(playerName + L10NManager.instance["ui_hint_wreckage"]);
                    }
                }
            }
        }
        else{
            if (value == true) {
                LocalDeadAction();
            }
            else {
                LocalReviveAction();
            }
        }
        
    }
    /// <summary>
    /// Entry point for killing or reviving. In multiplayer only the local player writes isDead, on
    /// the server or through CmdSetIsDead, and the hook then plays the sequence. Outside
    /// multiplayer OnPlayerDead is called directly. The stats block at the end runs after either
    /// branch in every mode but map editing, so a death call on a non-local multiplayer copy still
    /// counts.
    /// </summary>
    public void SetIsDead(bool value) {
        if (GameConfig.gameMode == GameMode.MultiPlaying) {
            if (this.isLocalPlayer) {
                // Dying within 1.92 units of the current end point unlocks an achievement.
                if (value == true && EndPoint.current != null) {
                    float d = Vector2.Distance(EndPoint.current.transform.position, transform.position);
                    if (d <= 1.92f) {
                        SteamConnector.UnlockAchievement(Achievement.ACH_HOPE_FADE);
                    }
                }
                if (this.isServer) {
                    isDead = value;
                }
                else {
                    CmdSetIsDead(value);
                }
            }
        }
        else {
            if (GameConfig.gameMode == GameMode.StoryMode) {
                if (value == true) {
                    // Example with causes A, A, B, B, B: the count goes 1, 2, back to 1 at the
                    // first B, then 2 and 3, and the third B unlocks the achievement. Once the
                    // count reaches 3 this guard skips every later update, and this method never
                    // lowers the count again.
                    if (CODCount < TRIGGER_COUNT) {
                        if (CODCount == 0) {
                            tempCOD = codRecorder;
                            CODCount++;
                        }
                        else {
                            if (codRecorder == tempCOD) {
                                CODCount++;
                            }
                            else {
                                CODCount = 0;
                                tempCOD = codRecorder;
                                CODCount++;
                            }
                        }
                        if (CODCount == TRIGGER_COUNT) {
                            SteamConnector.UnlockAchievement(Achievement.ACH_HISTORY_ONCE_MORE);
                        }
                    }
                }
                else {
                    // A story revive opens the 10-second window that AchievementCheck uses to
                    // count a quick second death.
                    m_AchGIFFlag = true;
                    m_AchGIFTimer = 0;
                }
            }
            OnPlayerDead(value);
        }
        // Death stats are skipped only in map editing.
        if (GameConfig.gameMode != GameMode.MapEditing) {
            if (value) {
                // The thresholds below use at-least tests, not equality, so each one runs again on
                // every later death. A total of 250, for example, passes both the 100 and 200
                // checks.
                SteamConnector.AddIntStat(Stat.DEATH_TIMES, 1);
                int itemsCount = SteamConnector.GetIntStat(Stat.DEATH_TIMES);
                if (GameConfig.gameMode == GameMode.StoryMode) {
                    // Counts deaths that happen while a story dialog is on screen.
                    if (TalkMsgUI.instance.isShow) {
                        SteamConnector.AddIntStat(Stat.COD_STORYTALK, 1);
                        SteamConnector.UnlockAchievement(Achievement.ACH_WHATSAY);
                    }
                    int spitems = SteamConnector.GetIntStat(Stat.COD_STORYTALK);
                    if (spitems >= 20) {
                        SteamConnector.UnlockAchievement(Achievement.ACH_NOPATIENCE);
                    }
                }
                if (itemsCount >= 100) {
                    SteamConnector.UnlockAchievement(Achievement.ACH_DIE100);
                }
                if (itemsCount >= 200) {
                    SteamConnector.UnlockAchievement(Achievement.ACH_DIE200);
                }
                if (itemsCount >= 555) {
                    SteamConnector.UnlockAchievement(Achievement.ACH_DIE555);
                }
                if (itemsCount >= 1000) {
                    SteamConnector.UnlockAchievement(Achievement.ACH_DIE1000);
                }
                // The stat name is "COD_" plus the recorded cause's enum name, the same names
                // CheckKilledByAll reads.
                SteamConnector.AddIntStat("COD_" + codRecorder.ToString(), 1);

                if (CheckKilledByAll()) {
                    SteamConnector.UnlockAchievement(Achievement.ACH_DEATH_OF_ALL_COMPONENTS);
                }
            }
        }
    }
    /// <summary>
    /// Returns true only when every CauseOfDeath member has a positive COD_ stat. It stops at the
    /// first member whose value is zero or below.
    /// </summary>
    private bool CheckKilledByAll() {
        string[] names = Enum.GetNames(typeof(CauseOfDeath));
        for (int i = 0; i < names.Length; i++) {
            string statName = "COD_" + names[i];
            int value = SteamConnector.GetIntStat(statName);
            if (value <= 0) {//只要还有一个item没统计到数目都停止检查并返回false;
                return false;
            }
        }
        return true;
    }
    [Command]
    public void CmdSetIsDead(bool value) {
        isDead = value;
    }
    public bool canControl { get; set; }
    /// <summary>
    /// Sets the dead marker's local z angle to minus this object's world z angle. When the marker
    /// is a direct child, this cancels the body's turn; a car at 30 degrees gives the marker -30.
    /// </summary>
    private void FixedDeadPointRotation() {
        deadPoint.transform.localEulerAngles = new Vector3(0, 0, -transform.rotation.eulerAngles.z);
    }
    private BoxCollider2D m_MainCollider;
    /// <summary>
    /// Looked up on first use and cached after that.
    /// </summary>
    public BoxCollider2D mainCollider {
        get {
            if (m_MainCollider == null) {
                m_MainCollider = GetComponent<BoxCollider2D>();
            }
            return this.m_MainCollider;
        }
    }

    /// <summary>
    /// Death sequence on the copy that runs it: halts motion, disables the collider, resets the
    /// revive countdown, sets animator parameters and sound by deadType, removes all buffs and
    /// broadcasts PlayerDead. In multiplayer it lets the camera roam. The local player also reports
    /// the death and drops its carried score items through the server.
    /// </summary>
    private void LocalDeadAction() {
        Stop();

        mainCollider.enabled = false;
        // Forces animator layer 4 to Idle, the same layer Update switches between Shake and Idle.
        animator.Play("Idle", 4);

        m_ReviveWatingTime = SELF_REVIVE_TIME;
        //Update animator params
        animator.SetBool("IsDead", true);
        animator.SetBool("Light", false);
        animator.SetTrigger("DoDeadAction");
        // Abyss deaths draw at sorting order 0, below the order of 2 used for normal deaths. The
        // ZOrder setter also moves the shadow one below that.
        switch (deadType) {
            case DeadType.Normal:
                ZOrder = 2;
                AudioManager.instance.Play2DSE(SE.boom_car);
                break;
            case DeadType.Abyss:
                ZOrder = 0;
                AudioManager.instance.Play2DSE(SE.fall);
                break;
        }
        animator.SetInteger("DeadType", (int)deadType);

        //Camera
        UpdateCameraStatus(true);

        canControl = false;

        idleSE.SetActive(false);
        runSE.SetActive(false);

        GetComponent<BuffManager>().RemoveAllBuff();

        // Listeners are told of every death here in all modes, before the multiplayer-only steps.
        Messenger.Broadcast<PlayerAction>("PlayerDead", this);
        switch (GameConfig.gameMode) {
            case GameMode.MultiPlaying:
                GameCamera.instance.canRoaming = true;
                
                if (isLocalPlayer) {
                    GameManager.instance.OnMapEvent(GameManager.MapEvent.PlayerDead, gameObject, isLocalPlayer);
                    DropScorePropsSync();
                }
                break;
        }
    }
    /// <summary>
    /// Runs on the server only. It spawns one score prop per carried item, each offset by up to 0.5
    /// units on both axes, then zeroes the count through SetExtraScoreOnServerToClient. An
    /// extraScore of 3, for example, spawns three props. It returns early if the net check fails or
    /// the count is zero or below.
    /// </summary>
    private void DropScoreProps() {
        if (!TelvaTix.CheckCanRunNetAction()) {
            return;
        }
        if (extraScore <= 0) {
            return;
        }
        for (int i = 0; i < extraScore; i++) {
            GameObject go = Instantiate(CAGameLobbyManager.instance.scorePropPrefab, MapCreater.instance.componentLayer, true);
            NetworkServer.Spawn(go);
            go.transform.position = transform.position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f));
            go.GetComponent<ComponentBase>().Run();
        }
        SetExtraScoreOnServerToClient(0);
    }
    /// <summary>
    /// Does nothing outside multiplayer. A client forwards the request so the props are spawned on
    /// the server.
    /// </summary>
    private void DropScorePropsSync() {
        if (GameConfig.gameMode != GameMode.MultiPlaying) {
            return;
        }
        if (isServer) {
            DropScoreProps();
        }
        else {
            CmdDropScoreProps();
        }
    }
    [Command]
    private void CmdDropScoreProps() {
        DropScoreProps();
    }
    /// <summary>
    /// Updating with a zero delta applies the current parameters immediately without moving time
    /// forward.
    /// </summary>
    public void ResetAnimator() {
        if (animator != null) {
            animator.Update(0);
        }
    }
    /// <summary>
    /// Where revives outside story mode place the car. CreatePlayer sets it; in multiplayer Start
    /// then replaces it with the lobby start position.
    /// </summary>
    public Vector3 revivePos {
        get;
        set;
    }
    /// <summary>
    /// Reverses LocalDeadAction: restores the light, zeroes motion and flags, clears terrain
    /// effects, leaves any parent platform and re-enables the collider. If a GameManager exists and
    /// play is not running, it returns with control off and position unchanged. Otherwise it moves
    /// to revivePos outside story mode and gives control back.
    /// </summary>
    private void LocalReviveAction() {
        // Cancelling first stops a queued abyss check from killing the car just after revival.
        CancelInvoke("AbyssDetect");//reset
        if (isLightOn) {
            animator.SetBool("Light", true);//recover status
        }

        Stop();
        m_DeadFlag = false;
        canFreeDrive = false;
        GameCamera.instance.canChangePerspective = false;
        isStop = false;
        isAlreadyOnMobileFloor = false;

        canControl = false;

        AudioManager.instance.Play2DSE(SE.car_rebirth);

        animator.SetTrigger("DoReviveAction");
        // Scale 1 makes UpdateShadow give y = 0.04, the base shadow offset.
        transform.localScale = Vector3.one;
        ZOrder = 2;
        deadType = DeadType.Normal;
        isSucceed = false;

        mainCollider.enabled = true;

        // Dropping a platform parent means the position set below is a world position.
        if (transform.parent != null) {
            transform.SetParent(null);
        }
        m_TailEffect = m_HeadEffect = terrainEffect = TerrainEffect.None;
        exTerrainEffect = TerrainEffect.None;
        animator.SetBool("IsDead", false);

        TipDisplay.instance.Hide();
        switch (GameConfig.gameMode) {
            case GameMode.StoryMode:
                effectedByTerrain = true;
                break;
            case GameMode.MultiPlaying:
                DeadDisplay.instance.Hide();
                effectedByTerrain = false;
                //complish death action
                GameCamera.instance.canRoaming = false;
                break;
            case GameMode.MapEditing:
                effectedByTerrain = false;
                break;
        }
        // When not playing, control stays off and the position reset below is skipped.
        if (GameManager.instance != null) {
            if (GameManager.instance.currentGameState != GameManager.GamingState.GamePlaying) {
                canControl = false;
                return;
            }
        }
        //reset skill state
        if (skill != null) {
            skill.durationTimer = 0;
        }
        UpdateCameraStatus(false);

        // Story mode revives in place. Other modes jump to revivePos facing the start rotation,
        // with the rotation target matched so the next Slerp does not turn the car back.
        if (GameConfig.gameMode != GameMode.StoryMode) {
            StartPoint sp = MapCreater.instance.startPoint;
            this.transform.position = revivePos;
            this.transform.rotation = sp.startRotation;
            m_TargetAngle = sp.startRotation.eulerAngles.z;
            m_TargetRotation = Quaternion.Euler(0, 0, m_TargetAngle);
        }

        m_TempDistance = 0;
        m_Distance = 0;
        canControl = true;
    }

    /// <summary>
    /// Instant revive when dead. It stops running coroutines, runs the revive path, shows READY,
    /// freezes the animator at 0.5 s, then shows GO and restores control and the animator at 1 s.
    /// The car stays invincible and ignores terrain until ResetState runs 2 s after the call.
    /// </summary>
    public void Repair() {
        if (isDead) {
            StopAllCoroutines();
            OnPlayerDead(false);
            
            HUDManager.instance.HudText.NewText("READY", this.transform, Color.yellow, 60, 30, 30, 1, bl_Guidance.Up);
            StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.5f, () => {
                animator.enabled = false;
            }));
            playerState = PlayerState.Invincible;
            canControl = false;
            
            StartCoroutine(TelvaTix.DelayDoAction_Coroutine(1f, () => {
                HUDManager.instance.HudText.NewText("GO", this.transform, Color.yellow, 60, 30, 30, 1, bl_Guidance.Up);
                this.canControl = true;
                animator.enabled = true
                ;
            }));
            
            effectedByTerrain = false;
            // Cancelling first means only one pending ResetState exists, counted from the latest
            // repair.
            CancelInvoke("ResetState");
            Invoke("ResetState", 2.0f);
        }
    }
    /// <summary>
    /// Ends the grace period that Repair started.
    /// </summary>
    private void ResetState() {
        playerState = PlayerState.Normal;
        effectedByTerrain = true;
    }

    /// <summary>
    /// Called from the jamming hint's close callback in AchievementCheck.
    /// </summary>
    private void BackToLastSavePoint() {
        PlayerManager.instance.ResetAllPlayerStatus();

    }
    public void UpdateCameraStatus(bool isDead) {
        
    }
    private bool m_IsSucceed = false;
    /// <summary>
    /// Setting true stops the physics simulation, tells every placed component that the win
    /// animation is starting, removes control and makes the car invincible. In multiplayer only the
    /// local player does this, reporting arrival through the server and marking the first finisher
    /// if nobody has finished yet. Setting false brings back Normal state and control.
    /// </summary>
    public bool isSucceed {
        get {
            return m_IsSucceed;
        }
        set {
            m_IsSucceed = value;
            // Simulation is off exactly while succeeded, so FixedUpdate forces have no effect.
            this.R2D.simulated = !m_IsSucceed;
            if (m_IsSucceed) {
                foreach (ComponentBase component in MapCreater.instance.allPlacedComponents) component.OnWinAnimationBegin();
                if (GameConfig.gameMode == GameMode.MultiPlaying) {

                    if (isLocalPlayer) {
                        // Sends the lobby connection id so the server can find the matching player
                        // object itself.
                        SetOnMapArriveEventAsyn(CAGameLobbyManager.instance.realConnectionId);
                        canControl = false;
                        SetPlayerStateSync(PlayerState.Invincible);
                        if (GameManager.instance.firstPlayerSucceed == false) {
                            if (isServer || GameConfig.gameMode == GameMode.MapEditing) {
                                GameManager.instance.RpcSetFirstPlayerSucceed(true);
                            }
                            else {
                                CmdSetFirstPlayerSucceed(true);
                            }
                        }
                    }
                }
                else {
                    canControl = false;
                    playerState = PlayerState.Invincible;
                }
            }
            else {
                if (GameConfig.gameMode == GameMode.MultiPlaying) {
                    if (isLocalPlayer) {
                        SetPlayerStateSync(PlayerState.Normal);
                        canControl = true;
                    }
                }
                else {
                    playerState = PlayerState.Normal;
                    canControl = true;
                }
            }
        }
    }

    /// <summary>
    /// On the server the event is handled directly; a client sends the Command.
    /// </summary>
    private void SetOnMapArriveEventAsyn(int connectionId) {
        if (NetworkServer.active) {
            OnMapArriveEvent(connectionId);
        }
        else {
            CmdOnMapArriveEvent(connectionId);
        }
    }
    /// <summary>
    /// An id with no matching player does nothing.
    /// </summary>
    private void OnMapArriveEvent(int connectionId) {
        PlayerAction pa = PlayerActionScore.FindPlayerActionWithConnectionId(connectionId);
        if (pa) {
            GameManager.instance.OnMapEvent(GameManager.MapEvent.ArriveEnd, pa.gameObject);
        }
    }
    [Command]
    private void CmdOnMapArriveEvent(int connectionId) {
        OnMapArriveEvent(connectionId);
    }
    [Command]
    public void CmdSetFirstPlayerSucceed(bool value) {
        GameManager.instance.RpcSetFirstPlayerSucceed(value);
    }
    private ControlMode m_ControlMode = ControlMode.MouseMove;
	/// <summary>
	/// Switching to MouseMove pins origin, target and angle to the current pose and clears the
	/// distances, so no earlier click order carries on. AxisMove needs no reset, and Start selects
	/// it.
	/// </summary>
	public ControlMode controlMode {
        get {
            return m_ControlMode;
        }
        set {
            m_ControlMode = value;
            if(m_ControlMode == ControlMode.MouseMove) {
                m_OriginPos = new Vector2(transform.position.x, transform.position.y);
                m_TargetPos = m_OriginPos;
                m_TargetAngle = transform.rotation.eulerAngles.z;
                m_TempDistance = m_Distance = 0;
            }
            else if (m_ControlMode == ControlMode.AxisMove) {
               
            }
        }
    }
    public bool isSmall { get; set; }
    
    /// <summary>
    /// 根据 Type Net 字段 获取或者设置技能类型
    /// </summary>
    /// <param name="type"></param>
    public void SetCharacterType(int type) {
        // Hook for characterType, and also callable directly. Values 0 to 7 pick a skill. Any
        // other value still gets stored but leaves the current skill as it is. The local player
        // also points the status panel at itself.
        characterType = type;
        switch (characterType) {
            case 0:
                skillManager.currentSkillType = SkillEnum.None;
                break;
            case 1:
                skillManager.currentSkillType = SkillEnum.Accel_I;
                break;
            case 2:
                skillManager.currentSkillType = SkillEnum.Accel_II;
                break;
            case 3:
                skillManager.currentSkillType = SkillEnum.Shield_I;
                break;
            case 4:
                skillManager.currentSkillType = SkillEnum.Accel_III;
                break;
            case 5:
                skillManager.currentSkillType = SkillEnum.Shield_II;
                break;
            case 6:
                skillManager.currentSkillType = SkillEnum.Shield_III;
                break;
            case 7:
                skillManager.currentSkillType = SkillEnum.Small;
                break;
        }
        if (isLocalPlayer) {
            PlayerStatusPanel.instance.currentPlayer = this;
        }
    }
    /// <summary>
    /// Reads the skill manager's current skill each time. LocalReviveAction checks it for null,
    /// while RpcUseDetectorSkill reads its type directly.
    /// </summary>
    public SkillBase skill {
        get {
            return skillManager.currentSkill;
        }
    }

    /// <summary>
    /// Every client creates its portals and places the end portal at the given position and angle.
    /// CmdPlacePortal sends this out from the server.
    /// </summary>
    [ClientRpc]
    public void RpcPlacePortal(Vector2 pos, float angle) {
        Reward_PortalDevice.CreatePortals();
        Reward_PortalDevice.currentPortalEnd.transform.position = pos;
        Reward_PortalDevice.currentPortalEnd.angle = angle;
    }
    [Command]
    public void CmdPlacePortal(Vector2 pos, float angle) {
        RpcPlacePortal(pos, angle);
    }

    //update the value
    [ClientRpc]
    public void RpcUpdateLeftLifes(int delta) {
        // Runs on every copy, but only the owner's SetLeftLifeSync commits, using its own
        // leftLifes. For example, 3 lives with delta -1 sends 2 back to the server.
        SetLeftLifeSync(leftLifes + delta);
    }
    [Command]
    public void CmdUpdateLeftLifes(int delta) {
        RpcUpdateLeftLifes(delta);
    }

    //update status
    [ClientRpc]
    public void RpcUseDetectorSkill() {
        // Compares the exact runtime type, so a subclass of Skill_Detector does not match.
        if (skill.GetType() == typeof(Skill_Detector)) {
            Skill_Detector skill = (Skill_Detector)this.skill;
            skill.RpcStart();
        }
    }
    [Command]
    public void CmdUseDetectorSkill() {
        RpcUseDetectorSkill();
    }


    /// <summary>
    /// Acts only when the server is active; elsewhere it returns without effect.
    /// </summary>
    public void DestroyGameObjectByNetID(NetworkInstanceId netID) {
        if (!NetworkServer.active) {
            return;
        }
        GameObject go = NetworkServer.FindLocalObject(netID);
        NetworkServer.Destroy(go);
    }
    /// <summary>
    /// Goes through the same server-only check as DestroyGameObjectByNetID.
    /// </summary>
    public void CmdDestroyGameObjectByNetID(NetworkInstanceId netID) {
        DestroyGameObjectByNetID(netID);
    }
    /// <summary>
    /// Sets only the count on this copy, without touching the score model. Only the local player
    /// notifies the UI.
    /// </summary>
    public void LocalSetExtraScore(int value) {
        this.extraScore = value;
        if (isLocalPlayer) {
            Messenger.Broadcast<int>("LocalPlayerScoreItemChange", value);
        }
    }
    /// <summary>
    /// Unlike LocalSetExtraScore, this also writes this player's score model and re-sends every
    /// score to the UI. DropScoreProps calls it with 0 after dropping the items.
    /// </summary>
    public void SetExtraScoreOnServerToClient(int score) {
        this.extraScore = score;//可以刷新
        PlayerGameScoreModel model = PlayerActionScore.FindScoreWithPlayer(this);
        model.extraScore = score;
        PlayerActionScore.SendAllScoresForUi(false);
    }

    /// <summary>
    /// Turns the dead-effects area's parent off and then on again so Unity registers its trigger
    /// contacts afresh.
    /// </summary>
    public void ResetColliders() {
        this.m_DeadEffectsInteractiveArea.transform.parent.gameObject.SetActive(false);
        this.m_DeadEffectsInteractiveArea.transform.parent.gameObject.SetActive(true);
    }
    /// <summary>
    /// The shadow always sorts one below the car; a ZOrder of 2 puts the shadow at 1. Needs
    /// spriteRenderer, which Start assigns.
    /// </summary>
    public int ZOrder {
        get {
            return m_ZOrder;
        }
        set {
            m_ZOrder = value;
            spriteRenderer.sortingOrder = m_ZOrder;
            shadow.GetComponent<SpriteRenderer>().sortingOrder = m_ZOrder - 1;
        }
    }
    private bool m_IsFocus = false;
    /// <summary>
    /// In multiplayer a remote copy stores the flag but leaves the camera and follow UI alone.
    /// Otherwise the follow UI tracks the flag and camera following starts or stops. The flag also
    /// gates input and movement sounds.
    /// </summary>
    public bool isFocus {
        get {
            return m_IsFocus;
        }
        set {
            m_IsFocus = value;
            if (isLocalPlayer == false && GameConfig.gameMode == GameMode.MultiPlaying) {
                return;
            }
            if (playerFollowedUI != null) {
                playerFollowedUI.gameObject.SetActive(m_IsFocus);
            }
            if (m_IsFocus) {
                GameCamera.instance.StartFollowWith(this.transform);
            }
            else {
                GameCamera.instance.StopFollowWith(this.transform);
            }
        }
    }
    /// <summary>
    /// Caches components and layer indices before any trigger handler needs them. The layer indices
    /// are static, so every instance writes the same values. The isFocus setter already uses
    /// GameCamera.instance outside multiplayer.
    /// </summary>
    private void Awake() {
        isFocus = false;
        LoadCharacterModel();
        R2D = this.GetComponent<Rigidbody2D>();
        animator = this.GetComponent<Animator>();
        skillManager = GetComponent<SkillManager>();
        terrainLayerIndex = LayerMask.NameToLayer("TerrainLayer");
        deadEffectsLayerIndex = LayerMask.NameToLayer("EffectsLayer");
    }
    /// <summary>
    /// In multiplayer revivePos comes from the lobby player's start position, replacing any value
    /// CreatePlayer set.
    /// </summary>
    private void Start() {
        //Init
        if (GameConfig.gameMode == GameMode.MultiPlaying) {
            revivePos = CALobbyPlayer.self.GetStartPosition();
        }


        isLightOn = true;
        animator.SetBool("Light",isLightOn);
        spriteRenderer = GetComponent<SpriteRenderer>();
        initRotateSpeed = COMMON_ROTATE_SPEED;
        initRunSpeed = commonRunSpeed;
        m_SyncPosComp = GetComponent<SyncPosition>();
        m_SyncRotComp = GetComponent<SyncRotation>();
        // The position and rotation sync components are enabled only in multiplayer.
        m_SyncPosComp.enabled = GameConfig.gameMode == GameMode.MultiPlaying;
        m_SyncRotComp.enabled = m_SyncPosComp.enabled;

        effectedByTerrain = true;
        // self takes the first eligible instance and is not replaced afterwards.
        if (self == null && masterType == MasterType.Player) {
            if (GameConfig.gameMode == GameMode.MapEditing) {
                self = this;
            } else if (GameConfig.gameMode == GameMode.MultiPlaying) {
                if (isLocalPlayer) {
                    self = this;
                }
            }
        }
        runSE.SetActive(false);
        idleSE.SetActive(false);

        exTerrainEffect = TerrainEffect.None;

        // Outside story mode every player starts facing the map's start rotation.
        if (GameConfig.gameMode != GameMode.StoryMode) {
            transform.rotation = MapCreater.instance.startPoint.startRotation;
        }
        // Selecting AxisMove runs no reset in the controlMode setter.
        controlMode = ControlMode.AxisMove;


        reviveMode = ReviveMode.Self;
        canControl = true;
        //Game Mode
        switch (GameConfig.gameMode) {
            case GameMode.MapEditing:
                DebugPanel.instance.currentPlayer = this;
                break;
            case GameMode.MultiPlaying:
                // Every copy calls this, but ChangePlayerNameSync only acts for the local player.
                ChangePlayerNameSync(PlayerInfo.instance.playerName);
                if (GameManager.instance) {
                    GameManager.instance.AddPlayer(this);
                    if (isLocalPlayer) {
                        isFocus = true;
                        GameManager.instance.selfPlayer = this;
                        DebugPanel.instance.currentPlayer = this;
                        PlayerStatusPanel.instance.currentPlayer = this;
                        // The starting lives go through the same sync path used for every later
                        // change.
                        SetLeftLifeSync(GameConfig.GetGameStartLifes());
                    }
                }
                break;
            case GameMode.StoryMode:
                break;
        }

        //Terrain effect
        m_HeadTerrainInteractiveArea.TriggerStay2D += (target) => {

            // Objects tagged IgnoreTerrain mark the car as on a moving floor; UpdateTransform and
            // AbyssDetect read this flag. m_HeadEffect keeps the last value seen here until a
            // revive clears it, or until effectedByTerrain is false.
            if (target.CompareTag("IgnoreTerrain")) {
                isAlreadyOnMobileFloor = true;
            }
            if (effectedByTerrain) {
                if (target.gameObject.layer == terrainLayerIndex) {
                    m_HeadEffect = target.GetComponent<TerrainGrid>().effect;
                }
            }
            else {
                m_HeadEffect = exTerrainEffect = TerrainEffect.None;
            }
            
        };
        // Leaving the IgnoreTerrain object clears the moving-floor flag.
        m_HeadTerrainInteractiveArea.TriggerExit2D += (target) => {
            if (target.CompareTag("IgnoreTerrain")) {
                isAlreadyOnMobileFloor = false;
            }
        };
        // The tail effect matters only when the head reports None; UpdateEffectState prefers the
        // head.
        m_TailTerrainInteractiveArea.TriggerStay2D += (target) => {
            if (effectedByTerrain) {
                if (target.gameObject.layer == terrainLayerIndex) {
                    m_TailEffect = target.GetComponent<TerrainGrid>().effect;
                }
            }
            else {
                m_TailEffect = TerrainEffect.None;
            }
        };
        //DeadEffects
        m_DeadEffectsInteractiveArea.TriggerEnter2D += new CollisionChecker2D.TriggerEvent2D(m_DeadEffectsInteractiveArea_TriggerEnter2D);
        // Hazard check that runs while anything overlaps the dead-effects area. Invincible state,
        // an invincible buff, a death already under way or being dead skip it. Mortal terrain
        // kills at once as an ice-wall death. Abyss terrain is checked 0.3 s later by AbyssDetect,
        // unless a force-jump buff makes it check now.
        m_DeadEffectsInteractiveArea.TriggerStay2D += (target) => {
            if (playerState == PlayerState.Invincible) {
                return;
            }
            if (buffManager.HasInvincibleBuff()) {
                return;
            }
            if (m_DeadFlag == true) {
                return;
            }
            if (isDead == true) {
                return;
            }
            int otherLayerIndex = target.gameObject.layer;
            if (otherLayerIndex == terrainLayerIndex) {//terrainLayer
                if (effectedByTerrain) {
                    TerrainGrid tg = target.GetComponent<TerrainGrid>();
                    TerrainEffect te = tg.effect;
                    if (te == TerrainEffect.Mortal) {
                        m_DeadFlag = true;
                        deadType = DeadType.Normal;
                        SetCOD(CauseOfDeath.IceWall, tg.gameObject);
                    }
                    else if (te == TerrainEffect.Abyss) {
                        // The IsInvoking guard stops repeated Stay calls from stacking delayed
                        // checks.
                        if (buffManager.HasForceJumpBuff()) {
                            AbyssDetect();
                        }else if (!IsInvoking("AbyssDetect")) {
                            Invoke("AbyssDetect", 0.3f);
                        }
                    }
                }
            }
            else if (otherLayerIndex == deadEffectsLayerIndex) {//EffectLayer
                if (playerState == PlayerState.Immortal) {
                    return;
                }
                //dead status
                m_DeadFlag = true;
                ComponentBase cb = null;
                cb = target.GetComponentInParent<ComponentBase>();
                if (cb != null) {
                    string objName = string.Empty;
                    // The cause of death comes from the hazard's name with "(Clone)" removed, so
                    // X(Clone) becomes X. Enum.Parse throws if the result is not a CauseOfDeath
                    // name. A hazard without a ComponentBase parent still kills, and the
                    // previously recorded cause is kept.
                    if (cb.name.Contains("(Clone)")) {
                        objName = cb.name.Replace("(Clone)", string.Empty);
                    }
                    else {
                        objName = cb.name;
                    }
                    CauseOfDeath cod = (CauseOfDeath)System.Enum.Parse(typeof(CauseOfDeath), objName);
                    SetCOD(cod , cb.gameObject);
                }
            }
            if (m_DeadFlag) {
                        SetIsDead(true);

            }

        };
    }

    /// <summary>
    /// Stops the shield skill, if one exists, when an effect-layer object is entered while
    /// Immortal. Separately, the Stay handler skips the kill for Immortal.
    /// </summary>
    private void m_DeadEffectsInteractiveArea_TriggerEnter2D(Collider2D sender) {
        int otherLayerIndex = sender.gameObject.layer;
        if (otherLayerIndex == deadEffectsLayerIndex) {
            if (playerState == PlayerState.Immortal) {
                Reward_Shield shieldSkill = skillManager.GetSkill<Reward_Shield>();
                if (shieldSkill != null) {
                    shieldSkill.StopSkill();
                }
            }
        }
    }

    [HideInInspector]
    public DeadType deadType = DeadType.Normal;
    /// <summary>
    /// Delayed abyss check: kills only if the head is still over an abyss when it runs. In
    /// multiplayer, getting clear while not on a moving floor unlocks a stunt achievement instead.
    /// Skipped when already dead or unaffected by terrain.
    /// </summary>
    private void AbyssDetect() {
        
        if (isDead) {
            return;
        }
        if (effectedByTerrain) {
            if (m_HeadEffect == TerrainEffect.Abyss) {
                deadType = DeadType.Abyss;
                SetCOD(CauseOfDeath.Abyss, null);
                m_DeadFlag = true;
                        SetIsDead(true);

            } else {
                if (GameConfig.gameMode == GameMode.MultiPlaying) {
                    if (isAlreadyOnMobileFloor == false) {
                        SteamConnector.UnlockAchievement(Achievement.ACH_STUNT_DRIVER);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Enabled while dead; FixedDeadPointRotation keeps it upright.
    /// </summary>
    public PlayerDeadPoint deadPoint;

    /// <summary>
    /// The local player's Update writes this every frame; in UNET only the server's write reaches
    /// other copies.
    /// </summary>
    [SyncVar]
    public float actualRunSpeed;
    public float basicRunSpeed;
    /// <summary>
    /// Set by the head trigger; takes priority in UpdateEffectState.
    /// </summary>
    TerrainEffect m_HeadEffect = TerrainEffect.None;
    TerrainEffect m_TailEffect = TerrainEffect.None;
    /// <summary>
    /// Combined effect worked out by UpdateEffectState and read by movement, wheel trails and
    /// achievements.
    /// </summary>
    [HideInInspector]
    public TerrainEffect terrainEffect;
    /// <summary>
    /// Secondary effect. Update acts only on Slow, which halves basicRunSpeed.
    /// </summary>
    [HideInInspector]
    public TerrainEffect exTerrainEffect;

    [HideInInspector]
    public Rigidbody2D R2D;
    [SerializeField]
    private CollisionChecker2D m_HeadTerrainInteractiveArea;
    [SerializeField]
    private CollisionChecker2D m_TailTerrainInteractiveArea;
    [SerializeField]
    private CollisionChecker2D m_DeadEffectsInteractiveArea;
    [SerializeField]
    private CollisionChecker2D m_ExHeadArea;
    [SerializeField]
    private CollisionChecker2D m_ExTailArea;
    /// <summary>
    /// Looked up by name in Awake and shared by all instances.
    /// </summary>
    public static int terrainLayerIndex;
    public static int deadEffectsLayerIndex;


    private int m_ZOrder;
    [HideInInspector]
    public SpriteRenderer spriteRenderer;
    [HideInInspector]
    public Animator animator { get; private set; }


    /// <summary>
    /// Carried score items, dropped as props when the player dies in multiplayer.
    /// </summary>
    public int extraScore = 0;


    public PlayerFollowedUI playerFollowedUI;
    /// <summary>
    /// The hazard checks set this before SetIsDead so later Stay calls in the same death are
    /// ignored. Only LocalReviveAction clears it.
    /// </summary>
    private bool m_DeadFlag = false;

    /// <summary>
    /// Public and set by the head trigger. UpdateTransform and AbyssDetect read it.
    /// </summary>
    public bool isAlreadyOnMobileFloor = false;

    //Local
    private TerrainGrid m_TempTG;
    private TerrainGridEx m_TempTGEx;

    //多人模式下拥有的东西
    private SyncPosition m_SyncPosComp;
    private SyncRotation m_SyncRotComp;

    /// <summary>
    /// Counts down in Update while dead in Self mode; the prompt appears when it reaches zero.
    /// </summary>
    private float m_ReviveWatingTime = 0;

    /// <summary>
    /// In multiplayer only the local player's physics is driven. The drive force is actualRunSpeed
    /// times ten along the normalised m_UnitForce, so a speed of 16 pushes with 160. The extra
    /// force is added regardless of control.
    /// </summary>
    private void FixedUpdate() {
        if (GameConfig.gameMode == GameMode.MultiPlaying){if (!isLocalPlayer) {return;}}
        
        R2D.AddForce(actualRunSpeed * m_UnitForce.normalized * 10);

        R2D.AddForce(forcePowerDirection * forcePower * 10);//apply another force to effect the movement, like propeller
    }
    /// <summary>
    /// Stopping first clears any click order. The target rotation is then matched to rot so the
    /// next Slerp does not turn the car back.
    /// </summary>
    public void ResetToPosAndRot(Vector2 pos, Quaternion rot) {
        Stop();
        transform.position = pos;
        transform.rotation = rot;
        m_TargetAngle = rot.eulerAngles.z;
        m_TargetRotation = Quaternion.Euler(0, 0, m_TargetAngle);
    }
    /// <summary>
    /// Zeroes speed and velocity and cancels any click order. Update calls it every frame while
    /// control is off; while control is on, the next frame works basicRunSpeed out again from
    /// input.
    /// </summary>
    public void Stop() {
        basicRunSpeed = 0;
        R2D.velocity = Vector2.zero;
        StopMoveOrder();
    }
    /// <summary>
    /// Setting the target rotation to the current rotation keeps the Slerp in Update from turning
    /// the car any further.
    /// </summary>
    public void StopMoveOrder() {
        m_Distance = 0;
        m_TempDistance = 0;
        this.m_DoingMoveOrder = false;
        m_TargetAngle = transform.localEulerAngles.z;
        m_AxisDir = Vector2.zero;
        m_TargetRotation = transform.rotation;
        m_BtwAngle = 0;
        m_RotatingTime = 0;
    }
    private bool m_DoingMoveOrder = false;
    //auto
    private Vector2 m_AxisDir = Vector2.zero;

    #region Achievement
    private bool m_AchSnowBlindnessFlag = false;
    private float m_AchSnowBlindnessTimer = 0;

    private bool m_AchHaveARestFlag = false;
    private float m_AchHaveARestTimer = 0;

    private bool m_AchGIFFlag = false;//检测单次触发
    private float m_AchGIFTimer = 0;
    /// <summary>
    /// Quick re-deaths counted so far; the achievement unlocks when this reaches GIF_COUNT.
    /// </summary>
    private int m_AchGIFCount = 0;
    private const int GIF_COUNT = 3;


    
    private float m_JammingTimer = 0;
    private bool m_AchJammingFlag = false;
#endregion

    #region private variables
    /// <summary>
    /// Counted on this copy alongside the CLICK_COUNT stat.
    /// </summary>
    public int clickCount = 0;
    #region SingleClick
    //这将决定转弯的时间，取决于和鼠标点击点的夹角
    private float m_RotatingTime;
    //鼠标点击点和当前player方向的朝向角
    private float m_BtwAngle;
    //单位受力
    private Vector2 m_UnitForce;
    #endregion
    #region DoubleClick
    //在冰面上朝向鼠标点移动需要的角度
    private float m_TargetAngle = 0;
    //lerpRate
    private float m_RotateLerpRate;
    private Quaternion m_TargetRotation;
    #endregion

    /// <summary>
    /// Turns a world point into a click-move order by storing origin, target, direction, distance
    /// and angles, which the MouseMove branch of Update then uses frame by frame. Does nothing
    /// while time is paused. On very slippery ground without free driving it stops the car instead
    /// of taking the order.
    /// </summary>
    private void UpdateTransform(Vector3 pos,bool showCursor = true,bool fixedRotate = false) {
        if (Time.timeScale <= 0) {
            return;
        }
        if (showCursor) {
            CursorController.instance.ShowPosIconOneShot();
        }
        if (terrainEffect == TerrainEffect.VerySlippery && canFreeDrive == false) {
            Stop();
            return;
        }
        m_Distance = 0;
        m_IsLocal = false;
        CursorController.instance.lastClickPos = pos;

        m_OriginPos = new Vector2(transform.position.x, transform.position.y);
        m_TargetPos = new Vector2(pos.x, pos.y);

        //修复人物的行驶会跟着平台跑的问题
        if (isAlreadyOnMobileFloor && CursorController.instance.currentHoverComponent != null && CursorController.instance.currentHoverComponent.GetType().Equals(typeof(MobileFloor))) {
            m_IsLocal = true; //使得角色能脱离出平台自己行驶
        }

        m_Focus = m_TargetPos - m_OriginPos;
        // isStop keeps the distance at 0, so the car only turns. An order from (0,0) to (3,4) has
        // length 5.
        m_TempDistance = isStop ? 0 : Vector2.Distance(m_TargetPos, m_OriginPos);
        m_BtwAngle = CommonTools.Vector2Angle(m_Focus, transform.up);
        m_TargetAngle = CommonTools.Vector2Angle(m_Focus, Vector3.up);

        // While stopped, signed turn angles add up. 1080 degrees in either direction, three full
        // turns, unlocks an achievement.
        if (isStop) {
            m_TempAngleCount += m_BtwAngle;
            if(Mathf.Abs(m_TempAngleCount) >= 1080f) {
                SteamConnector.UnlockAchievement(Achievement.ACH_CIRCLE);
            }
        }

        // Only slippery ground gets a turn time, the angle divided by speed. 90 degrees at 360 per
        // second gives 0.25 s.
        m_RotatingTime = terrainEffect == TerrainEffect.Slippery ? Mathf.Abs(m_BtwAngle) / rotateSpeed : 0;
        if (fixedRotate) {
            transform.eulerAngles = new Vector3(0, 0, m_TargetAngle);
        }
    }

    //remote param
    private Vector2 m_OriginPos;
    private Vector2 m_TargetPos;
    private Vector2 m_Focus;
    private float m_Distance;
    private float m_TempDistance;

    //sound effect
    public GameObject runSE;
    public GameObject idleSE;
    #endregion

    private bool m_HasPlayAccelSE = false;

    private bool m_IsLocal = false;
    public bool isStop { get; set; }//是否是停止状态,如果是需要限制角色转圈时候的数值变化
    private float m_TempAngleCount = 0;//统计方向转换的角度数,如果此值大于正负360°,则解锁成就
    private const float COLLISION_TIME = 1.0f;
    private float m_CollisionTimer = 0;//碰撞时间等待,当大于一定时间后,会自动校正角色到障碍物另一侧
    public bool isLightOn { get; set; }
    /// <summary>
    /// Every copy updates effect state, trails and shadow. In multiplayer only the local player
    /// goes on to handle input, speed, sounds, the stop and light keys and the revive prompt.
    /// Nothing moves unless canControl is set; otherwise the car is stopped every frame.
    /// </summary>
    void Update() {

        UpdateEffectState();
        if (GameConfig.gameMode == GameMode.MultiPlaying) { if (!isLocalPlayer) { return; } }

        if (canControl) {

            switch (controlMode) {
                case ControlMode.AxisMove:
                    // Non-player controllers, or a disabled input manager, fall through to the
                    // MouseMove branch.
                    if (masterType != MasterType.Player) {
                        goto case ControlMode.MouseMove;
                    }
                    if (!PlayerActionInputManager.instance.allInput) {
                        goto case ControlMode.MouseMove;
                    }
                    if (CheckCanExecuteInputOrder()) {
                        if (PlayerActionInputManager.instance.allInput) {
                            m_AxisDir = SingleJoystick.current.GetInputDirection();
                        }
                    }
                    // With no stick input the last target angle stays, so the heading holds.
                    if (m_AxisDir.magnitude > 0) {
                        m_TargetAngle = CommonTools.Vector2Angle(m_AxisDir.normalized, Vector3.up);
                        m_TargetRotation = Quaternion.Euler(0, 0, m_TargetAngle);
                    }
                    
                    //Direct Control
                    switch (terrainEffect) {
                        case TerrainEffect.None:
                        case TerrainEffect.Mortal:
                            // Speed scales with the squared tilt of the stick. Half tilt gives
                            // 0.25 of commonRunSpeed, which is 4 at the default 16.
                            float ratio = Mathf.Clamp01(m_AxisDir.sqrMagnitude);
                            basicRunSpeed = commonRunSpeed * ratio;

                            rotateSpeed = COMMON_ROTATE_SPEED;

                            // Moving halfway toward the target rotation each frame turns quickly
                            // but smoothly.
                            transform.rotation = Quaternion.Slerp(transform.rotation, m_TargetRotation, 0.5f);
                            m_RotatingTime = 0;
                            break;
                        case TerrainEffect.Slippery:
                            if (canFreeDrive) {
                                goto case TerrainEffect.None;
                            }
                            rotateSpeed = COMMON_ROTATE_SPEED;

                            if (m_AxisDir.magnitude > 0) {
                                m_BtwAngle = CommonTools.Vector2Angle(m_AxisDir.normalized, transform.up);
                            }

                            // Worked out fresh each frame from the current angle, then reduced by
                            // the frame time.
                            m_RotatingTime = Mathf.Abs(m_BtwAngle) / rotateSpeed;
                            basicRunSpeed = commonRunSpeed;
                            m_RotatingTime -= Time.deltaTime;
                            // Within 10 degrees the car snaps to the target. Beyond that it turns
                            // at rotateSpeed in the direction of the angle's sign while turn time
                            // remains.
                            if (Mathf.Abs(m_BtwAngle) < 10f) {
                                transform.eulerAngles = new Vector3(0, 0, m_TargetAngle);
                            } else {
                                if (m_RotatingTime <= 0) {
                                    m_RotatingTime = 0;
                                } else {
                                    transform.Rotate(0, 0, rotateSpeed * Time.deltaTime * (m_BtwAngle > 0 ? 1 : -1));
                                }
                            }
                            break;
                        case TerrainEffect.VerySlippery:
                            if (canFreeDrive) {
                                goto case TerrainEffect.None;
                            }
                            basicRunSpeed = commonRunSpeed;
                            rotateSpeed = 0; //不可以转弯
                            break;
                        case TerrainEffect.Abyss:
                            basicRunSpeed = commonRunSpeed;
                            rotateSpeed = 0; //不可以转弯
                            break;
                    }
                    m_UnitForce = transform.up;
                    break;
                case ControlMode.MouseMove:
                    // A new click is taken only when no blocking panel is open and the car has
                    // focus.
                    if (CheckCanExecuteInputOrder() && PlayerActionInputManager.instance.IsInputMoveOrder()) {
                        m_DoingMoveOrder = true;

                        //achievement
                        clickCount++;
                        SteamConnector.AddIntStat(Stat.CLICK_COUNT, 1);
                        int value = SteamConnector.GetIntStat(Stat.CLICK_COUNT);
                        // An at-least test, so every later click also reaches the unlock call.
                        if (value >= 2017) {
                            SteamConnector.UnlockAchievement(Achievement.ACH_2017);
                        }

                        if (CursorController.instance.cursorLockMode == CursorLockMode.None) {
                            CursorController.instance.cursorLockMode = CursorLockMode.Confined;
                        }
                        if (GameConfig.gameMode == GameMode.MultiPlaying) {
                            if (ChatRoomManager.instance.currentUI != null) {
                                if (ChatRoomManager.instance.currentUI.isInputActive) {
                                    ChatRoomManager.instance.currentUI.isInputActive = false;
                                }
                            }
                        }
                        UpdateTransform(CursorController.instance.currentWorldPos);
                    }
                    switch (terrainEffect) {
                        case TerrainEffect.None:
                        case TerrainEffect.Mortal:
                            m_RotateLerpRate = 0.2f;
                            // Orders shorter than 0.1 units are ignored. Otherwise the car drives
                            // along m_Focus until m_Distance reaches the order length, which then
                            // ends the order.
                            if (m_TempDistance >= 0.1f) {
                                if (m_Distance < m_TempDistance) {
                                    m_UnitForce = m_Focus.normalized;
                                    basicRunSpeed = commonRunSpeed;
                                } else {
                                    m_DoingMoveOrder = false;
                                    basicRunSpeed = 0;
                                }
                            } else {
                                basicRunSpeed = 0;
                            }
                            m_RotatingTime = 0;
                            m_TargetRotation = Quaternion.Euler(0, 0, m_TargetAngle);
                            rotateSpeed = COMMON_ROTATE_SPEED;
                            transform.rotation = Quaternion.Slerp(transform.rotation, m_TargetRotation, m_RotateLerpRate);
                            break;
                        case TerrainEffect.Slippery:
                            if (canFreeDrive) {
                                goto case TerrainEffect.None;
                            }
                            rotateSpeed = COMMON_ROTATE_SPEED;
                            m_UnitForce = transform.up;
                            basicRunSpeed = commonRunSpeed;
                            m_RotatingTime -= Time.deltaTime;
                            if (Mathf.Abs(m_BtwAngle) < 10f) {
                                transform.eulerAngles = new Vector3(0, 0, m_TargetAngle);
                            } else {
                                if (m_RotatingTime <= 0) {
                                    m_RotatingTime = 0;
                                } else {
                                    transform.Rotate(0, 0, rotateSpeed * Time.deltaTime * (m_BtwAngle > 0 ? 1 : -1));
                                }
                            }
                            break;
                        case TerrainEffect.VerySlippery:
                            if (canFreeDrive) {
                                goto case TerrainEffect.None;
                            }
                            m_UnitForce = transform.up;
                            basicRunSpeed = commonRunSpeed;
                            rotateSpeed = 0; //不可以转弯
                            break;
                        case TerrainEffect.Abyss:
                            m_UnitForce = transform.up;
                            basicRunSpeed = commonRunSpeed;
                            rotateSpeed = 0; //不可以转弯
                            break;
                    }
                    
                    //更新所有前提条件
                    if (m_DoingMoveOrder) {
                        //更新距离
                        if (m_IsLocal == false) {
                            // The added 0.1 ends the order slightly early, so a 5-unit click stops
                            // after about 4.9 units travelled.
                            m_Distance = Vector2.Distance(new Vector2(m_OriginPos.x, m_OriginPos.y), new Vector2(transform.position.x, transform.position.y)) + 0.1f;
                        } else {
                            if (transform.parent != null) {
                                // On a moving floor, distance is measured in the platform's local
                                // space so the platform's own motion does not count as travel.
                                // With no parent the distance equals the order length, which ends
                                // the order on the next check.
                                m_Distance = Vector2.Distance(transform.parent.InverseTransformPoint(m_OriginPos), new Vector2(transform.localPosition.x, transform.localPosition.y)) + 0.2f;
                            } else {
                                m_Distance = m_TempDistance;
                            }
                        }
                    }

                    break;
            }

            switch (exTerrainEffect) {
                case TerrainEffect.Slow:
                    // A basicRunSpeed of 16 becomes 8.
                    basicRunSpeed *= 0.5f;
                    break;
                default:
                    break;
            }
        }
        else {
            Stop();
        }

        //Update BasicRunSpeed
        actualRunSpeed = Mathf.Max(basicRunSpeed * basicRunSpeedRate + (buffRunSpeed * (basicRunSpeed > 0 ? 1 : 0)),0) * totalRunSpeedRate;

        //Update FX & Se
        if (actualRunSpeed > basicRunSpeed * 1.3f) {//1.3 copy from skill ui panel
            // The speed above is max(basic × basicRunSpeedRate + buff, 0) × totalRunSpeedRate,
            // with the buff added only while basic is above 0. Basic 16, rate 1, buff 8 and total
            // 1 give 24, which passes the accel threshold of 20.8, that is 1.3 × 16. The sound can
            // play again only after speed returns exactly to basic.
            animator.SetBool("Accel", true);
            
            if (m_HasPlayAccelSE == false) {
                AudioManager.instance.Play2DSE(SE.speed);
                m_HasPlayAccelSE = true;
            }
        }
        else {
            animator.SetBool("Accel", false);
            if (actualRunSpeed == basicRunSpeed) {
                m_HasPlayAccelSE = false;
            }
        }

        //Update Token icon
        if (exTerrainEffect == TerrainEffect.Slow && actualRunSpeed > 0) {
            // Layer 4 shows Shake only while slowed and moving.
            animator.Play("Shake", 4);
        }
        else {
            animator.Play("Idle", 4);
        }

        //multi move sound
        if (isFocus) {
            // Run and idle sounds are switched only for the focused player.
            if (actualRunSpeed > 0) {
                runSE.SetActive(true);
                idleSE.SetActive(false);
                animator.SetBool("Run", true);
            }
            else {
                runSE.SetActive(false);
                // The idle sound starts only after a second at rest, using the rest-achievement
                // timer.
                if (m_AchHaveARestFlag && m_AchHaveARestTimer >= 1f && !isDead) {
                    idleSE.SetActive(true);
                }

                animator.SetBool("Run", false);
            }
        }
        // Holding the stop key halts the car, lets the camera change perspective and sets isStop
        // so clicks only turn the car.
        if (PlayerActionInputManager.instance.IsStopKeyDown()) {
            Stop();
            GameCamera.instance.canChangePerspective = true;
            isStop = true;
        }

        if (PlayerActionInputManager.instance.IsStopKeyUp()) {
            GameCamera.instance.canChangePerspective = false;
            isStop = false;
            m_TempAngleCount = 0;
        }

        if (PlayerActionInputManager.instance.IsHeadLightKeyDown()) {
            isLightOn = !isLightOn;
            animator.SetBool("Light", isLightOn);

        }

        //Revive Check	
        if (isDead == true) {
            // The self-revive countdown runs only while play is running. When it reaches zero, a
            // player with no lives sees only the no-supply message. A player with lives sees a
            // prompt, and the revive key raises the RescureSelf map event.
            if (GameConfig.gameMode == GameMode.MultiPlaying) {
                if (GameManager.instance.currentGameState == GameManager.GamingState.GamePlaying) {
                    if (reviveMode == ReviveMode.Self) {
                        m_ReviveWatingTime -= Time.deltaTime;
                        if (m_ReviveWatingTime <= 0) {
                            m_ReviveWatingTime = 0;

                            if (leftLifes <= 0) {
                                DeadDisplay.instance.Show(L10NManager.instance["ui_hint_nosupply"]);
                            }else {
                                string[] parts = CommonTools.GetL10NParts(L10NManager.instance["ui_hint_canusesupply"]);
                                // The localized prompt must split into exactly three parts to fit
                                // the life count and key; any other split uses the built-in text.
                                if(parts.Length == 3)
                                    DeadDisplay.instance.Show(parts[0] + leftLifes + parts[1] + PlayerActionInputManager.instance.reviveKey + parts[2]);
                                else
                                    DeadDisplay.instance.Show("按 " + PlayerActionInputManager.instance.reviveKey+ " 键即可从出生点复活,剩余生命:"+ leftLifes);
                                if (PlayerActionInputManager.instance.IsInputReviveOrder()) {
                                    GameManager.instance.OnMapEvent(GameManager.MapEvent.RescureSelf, gameObject, isLocalPlayer);
                                }
                            }
                        }
                    }
                    else {
                        DeadDisplay.instance.Show("等待其他玩家救援");
                    }
                }
                else {
                    TipDisplay.instance.Hide();
                }
            }
        }
        // Map editing revives at once on the revive key, with no countdown.
        if (GameConfig.gameMode == GameMode.MapEditing) {
            if (PlayerActionInputManager.instance.IsInputReviveOrder()) {
                SetIsDead(false);
            }
        }


        //Achievement
        AchievementCheck();
    }

    /// <summary>
    /// Called once per frame from the local player's Update. Each flag and timer pair measures a
    /// condition that must hold without a break and starts over when it breaks.
    /// </summary>
    private void AchievementCheck() {
        if (actualRunSpeed >= 48f) {
            SteamConnector.UnlockAchievement(Achievement.ACH_MAXSPEED);
        }

        switch (terrainEffect) {
            case TerrainEffect.VerySlippery:
                // Time under 1 unit/s on very slippery ground adds up; moving faster does not
                // reset it, only leaving that terrain does. At 5 s the game pauses and shows a
                // hint; closing it calls BackToLastSavePoint and restarts time, and the flag
                // blocks a second hint until then.
                if (!m_AchJammingFlag) {
                    float value = R2D.velocity.magnitude;
                    if (value < 1f) {
                        m_JammingTimer += Time.deltaTime;
                    }
                    if (m_JammingTimer >= 5f) {
                        m_AchJammingFlag = true;
                        Time.timeScale = 0;
                        MessageBox.ShowHint(L10NManager.instance["ui_label_hint"], L10NManager.instance["ui_hint_jamming"], () => {
                            BackToLastSavePoint();
                            m_AchJammingFlag = false;
                            m_JammingTimer = 0;
                            Time.timeScale = 1;
                        });
                        SteamConnector.UnlockAchievement(Achievement.ACH_WANTDIE);
                    }
                }
                break;
            default:
                m_JammingTimer = 0;
                break;
        }

        if (GameConfig.gameMode == GameMode.StoryMode) {
            // After a story revive, dying again within 10 s counts once, and three such counts
            // unlock the achievement. Dying later than 10 s only closes the window.
            if (m_AchGIFFlag && m_AchGIFCount < GIF_COUNT) {
                m_AchGIFTimer += Time.deltaTime;
                if (m_AchGIFTimer < 10f) {
                    if (isDead) {
                        m_AchGIFFlag = false;
                        m_AchGIFCount++;
                        if (m_AchGIFCount == GIF_COUNT) {
                            SteamConnector.UnlockAchievement(Achievement.ACH_GIF);
                        }
                    }
                }
                else {
                    m_AchGIFFlag = false;
                }
            }
            // 60 s without a break on slippery ground in story mode unlocks the achievement.
            if (!m_AchSnowBlindnessFlag && terrainEffect == TerrainEffect.Slippery) {
                m_AchSnowBlindnessTimer = 0;
                m_AchSnowBlindnessFlag = true;
            }
            if (m_AchSnowBlindnessFlag) {
                m_AchSnowBlindnessTimer += Time.deltaTime;
                if (terrainEffect == TerrainEffect.Slippery) {
                    if (m_AchSnowBlindnessTimer >= 60f) {
                        SteamConnector.UnlockAchievement(Achievement.ACH_SNOW_BLINDNESS);
                    }
                }
                else {
                    m_AchSnowBlindnessFlag = false;
                }
            }
        }

        // 60 s at zero speed in story mode unlocks the achievement. The same timer gates the idle
        // sound in Update in every mode.
        if (!m_AchHaveARestFlag && actualRunSpeed == 0) {
            m_AchHaveARestTimer = 0;
            m_AchHaveARestFlag = true;
        }
        if (m_AchHaveARestFlag) {
            m_AchHaveARestTimer += Time.deltaTime;
            if (actualRunSpeed == 0) {
                if (GameConfig.gameMode == GameMode.StoryMode) {
                    if (m_AchHaveARestTimer >= 60f) {
                        SteamConnector.UnlockAchievement(Achievement.ACH_HAVE_A_REST);
                    }
                }
            }
            else {
                m_AchHaveARestFlag = false;
            }
        }
    }

    /// <summary>
    /// Input is blocked for non-player controllers, for unfocused players, and while any listed
    /// panel exists and is shown. A panel that has no instance does not block.
    /// </summary>
    private bool CheckCanExecuteInputOrder() {
        if (masterType != MasterType.Player) {
            return false;
        }
        if (isFocus == false) {
            return false;
        }
        if (CollectionPanel.instance != null) {
            if (CollectionPanel.instance.isShow) {
                return false;
            }
        }
        if (GameScoreTempFormPanel.instance != null) {
            if (GameScoreTempFormPanel.instance.isShow) {
                return false;
            }
        }
        if (GameScoreFormPanel.instance != null) {
            if (GameScoreFormPanel.instance.isShow) {
                return false;
            }
        }
        if (MutiPlayingGameMenu.instance != null) {
            if (MutiPlayingGameMenu.instance.isShow) {
                return false;
            }
        }
        if (StoryModeGameMenu.instance != null) {
            if (StoryModeGameMenu.instance.isShow) {
                return false;
            }
        }
        if (SettingsPanelMobile.instance != null) {
            if (SettingsPanelMobile.instance.isShow) {
                return false;
            }
        }
        if (CarUnlockPanel.instance != null) {
            if (CarUnlockPanel.instance.isShow) {
                return false;
            }
        }
        return true;
    }
    public void UpdateWheelTrailState() {
        // A body at 90 degrees gives about -1.571.
        wheelController.trailAngle = -transform.eulerAngles.z * 0.017453292f;//角度转弧度
        wheelController.UpdateTrailType(terrainEffect);
    }
    private void UpdateMovingEffect() {
        switch (terrainEffect) {
            case TerrainEffect.None:
                break;
            case TerrainEffect.Slippery:
                break;
            case TerrainEffect.VerySlippery:
                break;
            case TerrainEffect.Mortal:
                break;
            case TerrainEffect.Obstacle:
                break;
        }
    }

    /// <summary>
    /// The head takes priority. If both head and tail are None the result is None, and any head
    /// effect is copied. Head None with a tail effect leaves terrainEffect as it was, so a car
    /// whose head moves from ice onto plain ground stays Slippery until the tail also clears.
    /// </summary>
    private void UpdateEffectState() {
        if (m_HeadEffect == TerrainEffect.None && m_TailEffect == TerrainEffect.None) {
            terrainEffect = TerrainEffect.None;
        }
        else {
            if (m_HeadEffect != TerrainEffect.None) {
                terrainEffect = m_HeadEffect;
            }
        }
        //车轮触发
        UpdateWheelTrailState();
        UpdateShadow();
    }
    //Effects
    private void UpdateShadow() {
        // The shadow drops further below the car as scale grows. At scale 2, power is 0.4 and y =
        // 1 × 0.4 × 2 + 0.04 = 0.84. At scale 0.5 the result is negative and clamps to 0.
        float shadowGap = 2.0f;
        float power = 0.8f / transform.localScale.x;
        float y = (transform.localScale.x - 1) * power * shadowGap + 0.04f;//BUG0.04修正上下左右拉伸
        y = Mathf.Clamp(y, 0, shadowGap);

        shadow.transform.position = new Vector3(transform.position.x, transform.position.y - y, transform.position.z);
    }

    /// <summary>
    /// Non-player instances skip this cleanup. In map editing the tip is hidden; in other modes the
    /// player leaves GameManager's list.
    /// </summary>
    private void OnDestroy() {
        if (masterType != MasterType.Player) {
            return;
        }

        switch (GameConfig.gameMode) {
            case GameMode.MapEditing:
                TipDisplay.instance.Hide();
                break;
            default:
                if (GameManager.instance != null) {
                    GameManager.instance.RemovePlayer(this);
                }
                break;
        }
    }

    /// <summary>
    /// During a click order, contact time adds up, and at one second the car stops and the timer
    /// resets. The timer is not cleared when contact ends, so short bumps add up across contacts.
    /// </summary>
    public void OnCollisionStay2D(Collision2D collision) {
        if (m_DoingMoveOrder) {
            m_CollisionTimer += Time.deltaTime;
        }
        if (m_CollisionTimer >= COLLISION_TIME) {
            Stop();
            m_CollisionTimer = 0;
        }
    }
    /// <summary>
    /// The collider stays enabled but becomes a trigger, so solid contacts stop. Invincible makes
    /// the hazard checks skip.
    /// </summary>
    public void SetNoInteractive() {
        this.mainCollider.enabled = true;
        this.mainCollider.isTrigger = true;
        playerState = PlayerState.Invincible;
    }
    /// <summary>
    /// Spawns the prefab at the given index 0.2 left and 0.1 below the marker and uses that point
    /// as revivePos; a marker at (5,5) gives (4.8,4.9). Name, pose and focus are set at once,
    /// before Start runs.
    /// </summary>
    public static PlayerAction CreatePlayer(string playerName, int index, Transform tran, bool isFocus = true) {
        GameObject go = GameObject.Instantiate(PrefabRepertory.instance.playerPrefabs[index]);
        go.name = playerName;
        PlayerAction pa = go.GetComponent<PlayerAction>();
        pa.playerName = playerName;
        Vector2 pos = (Vector2)tran.position + new Vector2(-0.2f, -0.1f);
        pa.transform.position = pos;
        pa.revivePos = pos;
        pa.transform.rotation = tran.rotation;
        pa.isFocus = isFocus;
        return pa;
    }
    /// <summary>
    /// flashMove moves the car instantly without changing heading or any order. Otherwise it starts
    /// a click order and turns the heading straight to the target.
    /// </summary>
    public void OrderToMove(Vector3 position, bool flashMove = false,bool showCursor = false) {
        if (flashMove) {
            transform.position = position;
        }
        else {
            m_DoingMoveOrder = true;
            UpdateTransform(position, showCursor, true);
        }
    }
    private void OnCollisionEnter2D(Collision2D collision) {
    }
    /// <summary>
    /// Clicking the car toggles the headlight, just like the headlight key.
    /// </summary>
    private void OnMouseDown() {
        isLightOn = !isLightOn;
        animator.SetBool("Light", isLightOn);
    }
}
