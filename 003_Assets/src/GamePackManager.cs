/*
 * Drives the novice pack button and the small repair-ticket button. Start hides both buttons, then
 * a coroutine waits for game data (it does nothing if offline). The coroutine fetches server time
 * and passes the daily claim time to CarUnlockPanel and the small claim time to
 * CheckGetSmallRepairTicket. The novice pack is offered for NOVICE_DURATION seconds after account
 * creation unless already claimed, with a per-second countdown. The small ticket has a
 * GET_REPAIR_TICKET_DURATION cooldown handled the same way as the daily one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePackManager : MonoBehaviour
{
    public Button novicePackButton;

    //获取修理次数，1G
    public Button getRepairTicketButton;

    private bool m_CanShowNovicePack;
    /// <summary>
    /// Every set updates both buttons: the ticket button appears only while the novice button is
    /// hidden and ads are enabled.
    /// </summary>
    public bool canShowNovicePack
    {
        get { return m_CanShowNovicePack; }
        set
        {
            m_CanShowNovicePack = value;
            novicePackButton.gameObject.SetActive(m_CanShowNovicePack);
            getRepairTicketButton.gameObject.SetActive(!m_CanShowNovicePack && AdManager.instance.showAd);
        }
    }
    public Text novicePackCDLabel;
    public Text getRepairTicketButtonCDLabel;

    public static GamePackManager instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Seconds since account creation on the server clock.
    /// </summary>
    private int m_CreateTimeDiff;
    private int m_ReceivedSmallPackDiff;

    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        novicePackButton.gameObject.SetActive(false);
        getRepairTicketButton.gameObject.SetActive(false);

        novicePackButton.onClick.AddListener(OnNovicePackButtonClick);
        getRepairTicketButton.onClick.AddListener(OnGetRepairTicketButtonClick);
        getRepairTicketButtonCDLabel.gameObject.SetActive(false);

        StartCoroutine(WaitGetGameData());
    }

    IEnumerator WaitGetGameData()
    {
        // When offline at start the coroutine ends at once, so both buttons stay hidden.
        if(NetworkUtil.GetNetStatus() == NetworkReachability.NotReachable)
        {
            yield break;
        }
        // Checks every frame until game data is loaded.
        yield return new WaitUntil(() =>
        {
            return GameDataManager.currentGameData != null;
        });
        var gameData = GameDataManager.currentGameData;
        if (gameData != null)
        {
            GameDataManager.GetServerTime((serverTime) =>
            {
                CarUnlockPanel.instance.CheckGetDailyRepairTicket(gameData.received_daily_pack_time, serverTime);
                CheckGetSmallRepairTicket(gameData.received_small_pack_time, serverTime);

                // Example: created 10000 s ago, so 10000 < 43200 and the pack is offered with a
                // countdown from 33200.
                m_CreateTimeDiff = serverTime - gameData.create_time;
                //1.如果还没有领取，则显示到期时间
                //2.如果已经领取，则不显示
                if (gameData.received_novice_pack == false)
                {
                    canShowNovicePack = m_CreateTimeDiff < NOVICE_DURATION;
                }
                else
                {
                    canShowNovicePack = false;
                }

                // The countdown starts even if the pack was already claimed; the tick only ever
                // sets canShowNovicePack to false.
                m_NoviceCoolDownTimer = NOVICE_DURATION - m_CreateTimeDiff;
                InvokeRepeating("NoviceCoolDownTimer", 0.0f, 1.0f);
            });
        }
    }

    /// <summary>
    /// Same scheme as the daily check, with a 300 s cooldown: claimed 120 s ago gives a 180 s
    /// countdown.
    /// </summary>
    public void CheckGetSmallRepairTicket(int receivedTime, int serverTime)
    {
        if (receivedTime == 0)
        {
            //第一次，游戏数据不存在
            getRepairTicketButton.interactable = true;
            getRepairTicketButtonCDLabel.gameObject.SetActive(false);
        }
        else
        {
            var timeDiff = serverTime - receivedTime;
            //1.如果还在冷却中
            if (timeDiff < GET_REPAIR_TICKET_DURATION)
            {
                m_GetRepairTicketCoolDownTimer = GET_REPAIR_TICKET_DURATION - timeDiff;
                getRepairTicketButton.interactable = false;
                getRepairTicketButtonCDLabel.gameObject.SetActive(true);

                // Cancelling first keeps repeated checks from stacking countdowns.
                CancelInvoke("GetRepairTicketCoolDownTimer");
                InvokeRepeating("GetRepairTicketCoolDownTimer", 0.0f, 1.0f);
            }
            else //2.不在冷却中，则可以领取
            {
                getRepairTicketButton.interactable = true;
                getRepairTicketButtonCDLabel.gameObject.SetActive(false);
            }
        }
    }

    void OnNovicePackButtonClick()
    {
        if(canShowNovicePack)
        {
            NovicePackPanel.instance.Show();
        }
    }

    /// <summary>
    /// 43200 seconds, which is 12 hours.
    /// </summary>
    public const int NOVICE_DURATION = 43200;

    private int m_NoviceCoolDownTimer;
    void NoviceCoolDownTimer()
    {
        m_NoviceCoolDownTimer--;
        // Once the countdown reaches zero, the pack and its button are withdrawn.
        if(m_NoviceCoolDownTimer <= 0)
        {
            canShowNovicePack = false;
        }

        var timeSpan = TimeSpan.FromSeconds(m_NoviceCoolDownTimer);
        // hh:mm:ss format, so 33200 s shows as "09:13:20".
        novicePackCDLabel.text = timeSpan.ToString();
    }

    void OnGetRepairTicketButtonClick()
    {
        var gameData = GameDataManager.currentGameData;
        if (gameData != null)
        {
            // The callback receives the response text and an error text.
            GameDataManager.ReceivedSmallPack((msg, err) =>
            {
                if (string.IsNullOrEmpty(err) && !string.IsNullOrEmpty(msg))
                {
                    var recieve = JsonUtility.FromJson<HttpMessage>(msg);
                    var status = recieve.status;
                    switch (status)
                    {
                        // Status 1 adds 5 tickets and restarts the cooldown from the returned
                        // claim time; if the data does not parse, the time stays 0 and the button
                        // is re-enabled.
                        case 1:
                            int receivedTime = 0;
                            int.TryParse(recieve.data, out receivedTime);
                            GameDataManager.AddRepairTicket(5);
                            GameDataManager.GetServerTime((serverTime) =>
                            {
                                CheckGetSmallRepairTicket(receivedTime, serverTime);
                            });
                            break;
                        case 203:
                            Debug.Log("游戏数据不存在");
                            break;
                    }
                }
            });
        }
    }

    /// <summary>
    /// 300 seconds, which is five minutes.
    /// </summary>
    public const int GET_REPAIR_TICKET_DURATION = 300;
    private int m_GetRepairTicketCoolDownTimer;
    void GetRepairTicketCoolDownTimer()
    {
        m_GetRepairTicketCoolDownTimer--;
        if (m_GetRepairTicketCoolDownTimer <= 0)
        {
            getRepairTicketButtonCDLabel.gameObject.SetActive(false);
            getRepairTicketButton.interactable = true;
            CancelInvoke("GetRepairTicketCoolDownTimer");
        }
        var timeSpan = TimeSpan.FromSeconds(m_GetRepairTicketCoolDownTimer);
        // Shows only minutes and seconds, so 180 s shows as "03:00".
        getRepairTicketButtonCDLabel.text = string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
    }
}
