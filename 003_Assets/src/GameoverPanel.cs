/*
 * Game-over dialog: Start loads cause-of-death text keys from a CSV into one list per cause, and
 * Show, after a delay, pauses time, plays that cause's animation and shows a random localized
 * line. The repair button's state is recomputed on Show and on every game data change, from the
 * tickets and nearby safe ground. Retry broadcasts a story retry event; Repair repairs the player
 * and spends a ticket. Hide and OnDestroy restore time scale.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class GameOverPanel : FullScreenDialogBase
{
    // 单例
    public static GameOverPanel instance { get; private set; }

    /// <summary>
    /// Indexed by cause value minus one; each inner list holds localization keys read from the CSV.
    /// </summary>
    private List<List<string>> m_DeadDialogs = new List<List<string>>();
    private CsvStreamReader m_CsvReader;

    // 默认维修次数
    const int DEFAULT_REPAIR_COUNT = 3;

    [SerializeField]
    private Animator m_CODAnimator;
    [SerializeField]
    private Text m_CODDescLabel;
    [SerializeField]
    private Button m_RetryButton;
    [SerializeField]
    private Button m_RepairButton;

    [SerializeField]
    private Text m_CantRepairHint;

    [SerializeField]
    private GameObject m_AdIcon;
  


    /// <summary>
    /// How many grid cells away from the player CheckCanRepair looks for safe ground.
    /// </summary>
    const int MAX_REPAIR_OFFSET = 1;
    // Use this for initialization
    void Awake()
    {
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
        m_CsvReader = new CsvStreamReader(Application.streamingAssetsPath + "/Text/deadDialog.csv", Encoding.UTF8);

        var causeOfDeathNames = System.Enum.GetNames(typeof(CauseOfDeath));
        var dialogCount = m_CsvReader.RowCount;
        for (int i = 0; i < causeOfDeathNames.Length; i++)
        {
            m_DeadDialogs.Add(new List<string>());
        }
        // Reads rows 2 through RowCount, skipping row 1; column 2 is a cause number starting at
        // 1, and column 3 is the text key. A non-numeric or out-of-range cause number throws here.
        for (int i = 2; i <= dialogCount; i++)
        {
            var codIndex = int.Parse(m_CsvReader[i, 2]);
            m_DeadDialogs[codIndex - 1].Add(m_CsvReader[i, 3]);
        }

        m_RetryButton.onClick.AddListener(Retry);
        m_RepairButton.onClick.AddListener(Repair);

        GameDataManager.OnGameDataChange += GameDataManager_OnGameDataChange;
    }

    private void GameDataManager_OnGameDataChange(GameData obj)
    {
        UpdateRepairButtonState();
    }

    private void Retry()
    {
        instance.Hide();
        Messenger.Broadcast(StoryEvent.Event_Retry.ToString());
        PlayerManager.instance.ResetAllPlayerStatus();
    }

    private void Repair()
    {
        // Hide runs first, so time scale and camera movement come back before the player is
        // repaired.
        Hide();
        //修车次数-1
        PlayerAction.self.Repair();
        // The repair itself never depends on tickets; only the count is reduced, and only when it
        // is positive and not infinite.
        if (GameDataManager.currentGameData.repair_ticket > 0)
        {
           
            var gameData = (GameData)GameDataManager.currentGameData.Clone();
            if (!GameDataManager.currentGameData.infinite_repair_ticket)
            {
                GameDataManager.currentGameData.repair_ticket--;
                GameDataManager.UpdateDataToServer(gameData);
            }

           
    }
    }

    public void Show(CauseOfDeath cod, float delay = 1f)
    {

        if (CollectionPanel.instance != null)
        {
            CollectionPanel.instance.Hide();
        }

        UpdateRepairButtonState();

        // isShow is set at once, but the panel only appears after the delay; hiding in between
        // stops the coroutine, so it never appears.
        isShow = true;
        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(delay, delegate
        {
            base.Show();
            // Time stops only after the delay, so the game keeps running during it.
            Time.timeScale = 0;
            m_CODAnimator.Play(cod.ToString());
            var deadDialogKey = GetDeadDialogKeyRandom(cod);

            m_CODDescLabel.text = L10NManager.instance[deadDialogKey];

            GameCamera.instance.canMove = false;
            BlackScreen.instance.SetScreenBlack(false);
        }));
    }

    private void UpdateRepairButtonState()
    {
        m_CantRepairHint.text=string.Empty;
        var gameDate = GameDataManager.currentGameData;
        if (gameDate != null)
        {
            // Three cases: with tickets, the button works only when CheckCanRepair allows it; with
            // none, it stays usable but shows the ad icon; with no game data, it is disabled.
            if (gameDate.infinite_repair_ticket || gameDate.repair_ticket > 0)
            {
                m_AdIcon.SetActive(false);
                var canRepair = CheckCanRepair();
                m_RepairButton.interactable = canRepair;
                if (!canRepair)
                {
                    m_CantRepairHint.text = L10NManager.instance["ui_hint_cant_repair_1"];
                }
            }
            else
            {
                m_RepairButton.interactable = true;
                m_AdIcon.SetActive(true);
                Debug.Log("看广告修车");
            }
        }
        else
        {
            m_RepairButton.interactable = false;
            m_CantRepairHint.text = L10NManager.instance["ui_hint_cant_repair_3"];
        }
    }

    public bool CheckCanRepair()
    {
        if (!MapCreater.instance.isRun)
        {
            return false;
        }
        // Checks the cells one step up, down, left and right, with x bounded by map width and y by
        // height. It succeeds on the first cell that is neither Mortal nor Abyss. At an edge the
        // index is clamped, so at x = 0 the upward check reads the player's own cell.
        var location = MapCreater.instance.PositionToGridLocation(PlayerAction.self.transform.position);
        Size mapSize = MapCreater.instance.mapGridSize;
        {
            int toTop = location.x - MAX_REPAIR_OFFSET;
            if (toTop < 0)
            {
                toTop = 0;
            }
            var up = MapCreater.instance.allTerrainGridInfos[toTop, location.y];
            if (up.effect != TerrainEffect.Mortal && up.effect != TerrainEffect.Abyss)
            {
                return true;
            }
        }
        {
            int toBottom = location.x + MAX_REPAIR_OFFSET;
            if (toBottom >= mapSize.width)
            {
                toBottom = mapSize.width - 1;
            }
            var down = MapCreater.instance.allTerrainGridInfos[toBottom, location.y];
            if (down.effect != TerrainEffect.Mortal && down.effect != TerrainEffect.Abyss)
            {
                return true;
            }
        }
        {
            int toLeft = location.y - MAX_REPAIR_OFFSET;
            if (toLeft < 0)
            {
                toLeft = 0;
            }
            var left = MapCreater.instance.allTerrainGridInfos[location.x, toLeft];
            if (left.effect != TerrainEffect.Mortal && left.effect != TerrainEffect.Abyss)
            {
                return true;
            }
        }
        {

            int toRight = location.y + MAX_REPAIR_OFFSET;
            if (toRight >= mapSize.height)
            {
                toRight = mapSize.height - 1;
            }
            var right = MapCreater.instance.allTerrainGridInfos[location.x, toRight];
            if (right.effect != TerrainEffect.Mortal && right.effect != TerrainEffect.Abyss)
            {
                return true;
            }
        }
         

        return false;
    }

    IEnumerator SetTextAlign()
    {
        // Waits for the end of the frame before reading the label's height.
        yield return new WaitForEndOfFrame();
        float labelHeight = m_CODDescLabel.rectTransform.sizeDelta.y;
        // Text taller than 30 units is left-aligned and indented by two full-width spaces; shorter
        // text is centred.
        if (labelHeight > 30)
        {
            m_CODDescLabel.alignment = TextAnchor.UpperLeft;
            var str = m_CODDescLabel.text;
            var strFmt = "　　" + str;
            m_CODDescLabel.text = strFmt;
        }
        else
        {
            m_CODDescLabel.alignment = TextAnchor.UpperCenter;
        }
    }

    public override void Hide()
    {
        base.Hide();
        StopAllCoroutines();
        GameCamera.instance.canMove = true;
        Time.timeScale = 1;
    }


    /// <summary>
    /// 随机获取一条死亡原因提示
    /// </summary>
    /// <param name="cod"></param>
    /// <returns></returns>
    public string GetDeadDialogKeyRandom(CauseOfDeath cod)
    {
        // Cause values start at 1, so cause 3 reads list 2; Random.Range with integers excludes
        // the upper bound and picks 0 to count-1.
        int index = (int)cod - 1;
        if (index >= m_DeadDialogs.Count)
        {
            return string.Empty;
        }
        var dialogs = m_DeadDialogs[index];
        var count = dialogs.Count;
        return dialogs[Random.Range(0, count)];
    }

    private void OnDestroy()
    {

        // The event is static, so it must be removed or it would keep calling a destroyed panel;
        // time scale is reset in case the panel dies while paused.
        GameDataManager.OnGameDataChange -= GameDataManager_OnGameDataChange;
        Time.timeScale = 1;
    }
}
