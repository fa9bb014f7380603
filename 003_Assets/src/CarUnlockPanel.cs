/*
 * Garage panel that builds one CarItem per prefab and reads each car's collection threshold and
 * ad-unlock flag from CarUnlockInfo.csv. Confirming a selection replaces the player's car, keeping
 * its skill cooldown. Cars unlock when CollectionManager reports enough found models, and the
 * repair-ticket balance label follows GameDataManager changes. The panel also runs the daily
 * repair-ticket claim: server times decide whether the claim button is enabled or a per-second
 * countdown runs, and a successful claim re-checks using the returned claim time. A buy sub-panel
 * with five offers slides in and out with DOTween.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CarUnlockPanel : FullScreenDialogBase
{
    /// <summary>
    /// Other scripts index this array by car number, so its order defines every car index.
    /// </summary>
    public GameObject[] carPrefabs;

    public GameObject carItemPrefab;

    [SerializeField]
    private Transform m_Content;

    [SerializeField]
    private ToggleGroup m_ToggleGroup;

    [SerializeField]
    private Button m_SelectButton;

    [SerializeField]
    private Text m_RepairTicketLabel;

    /// <summary>
    /// Shown instead of a count when the game data has infinite_repair_ticket set.
    /// </summary>
    public const string INFINITE = "∞";

    public GameObject buyItemPrefab;
    [SerializeField]
    private Transform m_BuyItemContainer;

    public Button getRepairTicketButton;
    public Text getRepairTicketCDLabel;
    //每天可获取的xx次，冷却时间
    private const int DAILY_REPAIR_TICKET_CD = 86400;
    /// <summary>
    /// Seconds left on the daily claim cooldown; GetDailyRepairTicketTimer decrements it once per
    /// second.
    /// </summary>
    private int m_Timer;
    private string m_RecordFirstRunTime;
    private int m_Days = 0;

    private List<CarItem> m_CarItems = new List<CarItem>();
    public static CarUnlockPanel instance
    {
        get;
        set;
    }

    void Awake()
    {
        instance = this;

        // The claim button stays disabled until CheckGetDailyRepairTicket receives server times.
        getRepairTicketButton.interactable = false;
        getRepairTicketCDLabel.gameObject.SetActive(false);

        getRepairTicketButton.onClick.AddListener(OnGetRepairTicketButtonClick);
    }

    /// <summary>
    /// Both arguments are seconds on the server clock, and a receivedTime of 0 means never claimed.
    /// Example: claimed at 1000 and server time 5000 gives a diff of 4000, which is under 86400, so
    /// m_Timer becomes 82400 and the countdown starts.
    /// </summary>
    public void CheckGetDailyRepairTicket(int receivedTime, int serverTime)
    {
        if (receivedTime == 0)
        {
            //第一次，游戏数据不存在
            getRepairTicketButton.interactable = true;
            getRepairTicketCDLabel.gameObject.SetActive(false);
            // showAttentionIcon is set in every branch to match whether a claim is available.
            PlayerManager.instance.showAttentionIcon = true;
        }
        else
        {
            var timeDiff = serverTime - receivedTime;
            //1.如果还在冷却中
            if (timeDiff < DAILY_REPAIR_TICKET_CD)
            {
                m_Timer = DAILY_REPAIR_TICKET_CD - timeDiff;
                getRepairTicketButton.interactable = false;
                PlayerManager.instance.showAttentionIcon = false;
                getRepairTicketCDLabel.gameObject.SetActive(true);

                // Cancelling first keeps repeated checks from running several countdowns at once.
                CancelInvoke("GetDailyRepairTicketTimer");
                InvokeRepeating("GetDailyRepairTicketTimer", 0.0f, 1.0f);
            }
            else //2.不在冷却中，则可以领取
            {
                getRepairTicketButton.interactable = true;
                PlayerManager.instance.showAttentionIcon = true;
                getRepairTicketCDLabel.gameObject.SetActive(false);
            }
        }
    }

    void GetDailyRepairTicketTimer()
    {
        // Counts down one second per tick; at zero the button is re-enabled and the repeat is
        // cancelled.
        m_Timer--;
        if (m_Timer <= 0)
        {
            getRepairTicketButton.interactable = true;
            getRepairTicketCDLabel.gameObject.SetActive(false);
            PlayerManager.instance.showAttentionIcon = true;
            CancelInvoke("GetDailyRepairTicketTimer");
        }

        var timeSpan = TimeSpan.FromSeconds(m_Timer);
        // TimeSpan's default format is hh:mm:ss, so 82400 s shows as "22:53:20".
        getRepairTicketCDLabel.text = timeSpan.ToString();
    }

    void OnGetRepairTicketButtonClick()
    {
        var gameData = GameDataManager.currentGameData;

        if(gameData != null)
        {
            // The callback receives the response text and an error text.
            GameDataManager.ReceivedDailyPack((msg, err) => 
            {
                // Acts only when there is no error and the body is non-empty.
                if(string.IsNullOrEmpty(err) && !string.IsNullOrEmpty(msg))
                {
                    var recieve = JsonUtility.FromJson<HttpMessage>(msg);
                    var status = recieve.status;
                    switch (status)
                    {
                        // Status 1 means the claim succeeded: data holds the claim time, 10
                        // tickets are added, and then server time is fetched to restart the
                        // cooldown. If data does not parse, receivedTime stays 0 and the button is
                        // re-enabled as if never claimed.
                        case 1:
                            int receivedTime = 0;
                            int.TryParse(recieve.data, out receivedTime);
                            GameDataManager.AddRepairTicket(10);
                            GameDataManager.GetServerTime((serverTime) =>
                            {
                                CheckGetDailyRepairTicket(receivedTime, serverTime);
                            });
                            break;
                        // Status 203 is only logged; any other status is ignored.
                        case 203:
                            Debug.Log("游戏数据不存在");
                            break;
                    }
                }
            });
        }
    }

    void InitBuyPanel()
    {
        //3张看广告免费获得
        for (int i = 0; i < 5; i++)
        {
            // Five fixed offers: offer 0 gives 3 tickets for watching an ad, offers 1 to 3 give
            // 60, 130 and 400 at prices 6, 12 and 36, and offer 4 is unlimited at price 68.
            var go = Instantiate(buyItemPrefab, m_BuyItemContainer);
            var buyItem = go.GetComponent<BuyItem>();
            var buyInfo = new BuyItem.Info();
            switch (i)
            {
                case 0:
                    buyInfo.count = 3;
                    buyInfo.getByWatchAd = true;
                    break;
                case 1:
                    buyInfo.count = 60;
                    buyInfo.price = 6;
                    break;
                case 2:
                    buyInfo.count = 130;
                    buyInfo.price = 12;
                    break;
                case 3:
                    buyInfo.count = 400;
                    buyInfo.price = 36;
                    break;
                case 4:
                    buyInfo.isInfinite = true;
                    buyInfo.price = 68;
                    break;
            }
            buyItem.model = buyInfo;
        }
    }

    public void ShowBuyPanel()
    {
        // Slides the window 1280 units left over 0.25 s to reveal the buy panel; HideBuyPanel
        // moves it back to 0. This requires window to be a RectTransform.
        var rectTran = window as RectTransform;
        rectTran.DOAnchorPosX(-1280.0f, 0.25f);
    }

    public void HideBuyPanel()
    {
        var rectTran = window as RectTransform;
        rectTran.DOAnchorPosX(0.0f, 0.25f);
    }

    /// <summary>
    /// Unlocks each car whose threshold is positive and reached, so a threshold of 5 with a count
    /// of 7 unlocks. Cars with threshold 0 are untouched, and nothing is relocked here.
    /// </summary>
    private void CollectionManager_OnCollectionCountChange(int obj)
    {
        for (int i = 0; i < m_CarItems.Count; i++)
        {
            var carItem = m_CarItems[i];
            if(carItem.unlockCollectionCount > 0 && obj >= carItem.unlockCollectionCount)
            {
                carItem.isLocked = false;
            }
        }
    }

    /// <summary>
    /// Applies the flag to every car, then forces car 0 back to unlocked.
    /// </summary>
    public void SetAllLockState(bool flag)
    {
        for (int i = 0; i < m_CarItems.Count; i++)
        {
            m_CarItems[i].isLocked = flag;
        }
        m_CarItems[0].isLocked = false;
    }

    /// <summary>
    /// Out-of-range indices are ignored.
    /// </summary>
    public void UnlockCar(int index)
    {
        if (index < 0 || index >= m_CarItems.Count)
            return;
        m_CarItems[index].isLocked = false;
    }

    protected override void Start ()
    {
        base.Start();
        UnityExtendAPI.RemoveChildren(m_Content);
        var reader = new CsvStreamReader(Application.streamingAssetsPath + "/Text/CarUnlockInfo.csv");
        for (int i = 0; i < carPrefabs.Length; i++)
        {
            var go = Instantiate(carItemPrefab, m_Content);
            var carItem = go.GetComponent<CarItem>();
            carItem.index = i;

            // Car i reads row i + 2: column 2 is the collection threshold, and column 3 the ad
            // flag. If TryParse fails it writes 0, which means no collection unlock.
            string unlockNums = reader[i + 2, 2];
            int.TryParse(unlockNums, out carItem.unlockCollectionCount);
            string adUnlock = reader[i + 2, 3];
            // Only the exact text "1" enables ad unlocking.
            if(adUnlock == "1")
            {
                carItem.needWatchAd = true;
            }
            else
            {
                carItem.needWatchAd = false;
            }

            // Runs the setter after needWatchAd and unlockCollectionCount are filled, so the
            // overlays use the CSV values.
            carItem.isLocked = carItem.isLocked;
            carItem.image.sprite = carPrefabs[i].GetComponent<SpriteRenderer>().sprite;
            carItem.prefab = carPrefabs[i];

            carItem.toggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    m_SelectButton.interactable = !carItem.isLocked;
                }
            });
            carItem.toggle.group = m_ToggleGroup;
            m_CarItems.Add(carItem);
        }

        m_CarItems[0].isLocked = false;
        // The saved index must be within m_CarItems.
        m_CarItems[SaveManager.instance.currentSave.currentSelectPlayerIndex].toggle.isOn = true;
        m_SelectButton.onClick.AddListener(OnSelectCar);

        // Both event subscriptions are removed in OnDestroy.
        CollectionManager.OnCollectionCountChange += CollectionManager_OnCollectionCountChange;
        InitBuyPanel();

        GameDataManager.OnGameDataChange += GameDataManager_OnGameDataChange;

        // Applies the current found-model count at once, so thresholds reached earlier unlock now.
        CollectionManager_OnCollectionCountChange(CollectionManager.instance.GetFoundModelCount());
    }

    /// <summary>
    /// With null data the label shows "0".
    /// </summary>
    private void GameDataManager_OnGameDataChange(GameData gameData)
    {
        if (gameData != null)
        {
            if (gameData.infinite_repair_ticket)
            {
                m_RepairTicketLabel.text = INFINITE;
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

    void OnSelectCar()
    {
        List<Toggle> activeToggles = new List<Toggle>(m_ToggleGroup.ActiveToggles());
        if (activeToggles.Count > 0)
        {
            var carItem = activeToggles[0].GetComponent<CarItem>();

            // Copies the old car's skill cooldown timer and flag to the new car; with no skill,
            // the defaults are 0 and true.
            PlayerAction curPlayerAction = PlayerAction.self;
            float coolDownTimer = 0.0f;
            bool isCoolDown = true;
            if (curPlayerAction.skill != null)
            {
                coolDownTimer = curPlayerAction.skill.coolDownTimer;
                isCoolDown = curPlayerAction.skill.isCoolDown;
            }
            // The new car spawns at the old car's position and rotation before the old one is
            // destroyed.
            var go = Instantiate(carItem.prefab, curPlayerAction.transform.position, curPlayerAction.transform.rotation);

            var newPlayerAction = go.GetComponent<PlayerAction>();
            Destroy(curPlayerAction.gameObject);
            PlayerManager.instance.primaryPlayer = newPlayerAction;

            // The list position equals carItem.index because items are added in index order.
            var carIndex = m_CarItems.IndexOf(carItem);
            SaveManager.instance.currentSave.currentSelectPlayerIndex = carIndex;
            newPlayerAction.SetCharacterType(carIndex);

            if (newPlayerAction.skill != null)
            {
                newPlayerAction.skill.coolDownTimer = coolDownTimer;
                newPlayerAction.skill.isCoolDown = isCoolDown;
            }
        }

        // Hides even when no toggle is active.
        Hide();
    }

    private void OnDestroy()
    {
        GameDataManager.OnGameDataChange -= GameDataManager_OnGameDataChange;
        CollectionManager.OnCollectionCountChange -= CollectionManager_OnCollectionCountChange;
    }

    public override void Show()
    {
        base.Show();
        // Opening the garage clears the new-car flag and its animator bool.
        PlayerManager.instance.isGetNewCar = false;
        PlayerManager.instance.animator.SetBool("IsGetNewCar", false);
        // Re-selects the saved car on each open.
        m_CarItems[SaveManager.instance.currentSave.currentSelectPlayerIndex].toggle.isOn = true;
    }
}
