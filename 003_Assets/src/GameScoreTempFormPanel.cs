/*
 * In-game scoreboard dialog. While m_controlActive is set, holding the scoreboard input shows it
 * and releasing hides it; ShowTempTimes instead opens it with a visible countdown that closes it
 * when the time runs out or any key is pressed. The rows are reused between refreshes, and
 * ShowModelToPanel does nothing unless the dialog is shown, so the show step must come before
 * filling. Hide always clears the countdown flag.
 */
using UnityEngine;
using System.Collections.Generic;
using CAcidServerCommon;
using DG.Tweening;
using UnityEngine.UI;
using System.Linq;
using CAcidServerCommon.Model;

public class GameScoreTempFormPanel : FullScreenDialogBase
{

    public static GameScoreTempFormPanel instance { get; private set; }

    public Transform content;
    public GameObject playerGameScoreModelItemPrefab;
    public Text mapPackNameText;
    public Text mapPackProgress;
    public Text gameUsetTimeText;
    public Text mapModeText;

    public Text timeLabel;
    private bool m_IsShowTemp;
    private float m_Timer;

    public bool m_controlActive;

    private bool firstCreateItems = true;

    public List<PlayerTempGameScoreItemUI> playerScoreItemList = new List<PlayerTempGameScoreItemUI>();
    public List<PlayerGameScoreModel> modelList = new List<PlayerGameScoreModel>();

    public bool isSelf1st
    {
        get
        {
            // Reassigns modelList in score order, logs each entry and the login user, and reports
            // whether the top entry's account name matches the login user's name; it needs at
            // least one model because it reads modelList[0].
            modelList = this.modelList.OrderByDescending(model => model.gameScore).ToList();
            modelList.ForEach(model =>
            {
                Debug.LogError(model.accountName + ":" + model.playerName + "-" + model.gameScore);
            });
            var user = UserInfoManager.instance.GetLoginUser();
            Debug.LogError("Login User:" + user.UserName + "-" + user.PlayerName);
            if (modelList[0].accountName == user.UserName)
                {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    void Awake()
    {
        instance = this;
        m_ESCEnable = false;
        content.RemoveChildren();
    }

    public void SetPlayerGameInfoModels(List<PlayerGameScoreModel> tarList)
    {
        modelList.Clear();
        modelList.AddRange(tarList);
    }

    public void OnTableShow()
    {
        Show();
        ShowModelToPanel();
        // The plain table view hides the countdown's parent object; ShowTempTimes turns it back on
        // afterwards.
        timeLabel.transform.parent.gameObject.SetActive(false);
    }

    public override void Hide()
    {
        base.Hide();
        // Clearing the flag stops the countdown in Update once the dialog is closed by any path.
        m_IsShowTemp = false;
    }

    void Update()
    {
        if (!m_controlActive)
        {
            return;
        }
        // Table Display
        if (PlayerActionInputManager.instance.IsInputOpenScorePanelDown())
        {
            // Pressing opens the table and releasing closes it, so it stays visible only while the
            // input is held.
            OnTableShow();
        }
        if (PlayerActionInputManager.instance.IsInputOpenScorePanelUp())
        {
            Hide();
        }

        // Temp Display
        if (m_IsShowTemp)
        {
            if (Input.anyKeyDown)
            {
                Hide();
            }
            m_Timer -= Time.deltaTime;
            // The custom format shows whole seconds in parentheses, for example "(3s)" at 2.7.
            timeLabel.text = m_Timer.ToString("(0s)");
            if (m_Timer <= 0)
            {
                Hide();
            }
        }
    }

    public void ShowTempTimes(float time)
    {
        m_IsShowTemp = true;
        // OnTableShow hides the countdown label, so it has to be re-enabled after that call, not
        // before.
        OnTableShow();
        timeLabel.transform.parent.gameObject.SetActive(true);
        m_Timer = time;
    }

    public void ShowModelToPanel()
    {
        // Skipped while hidden, which is why OnTableShow calls Show before this.
        if (!isShow)
        {
            return;
        }
        this.modelList = this.modelList.OrderByDescending(model => model.gameScore).ToList();
        UpdatePlayerScoreItemUI();

        gameUsetTimeText.text = TelvaTix.GetTimeBySecond((int)GameManager.instance.gameTimeSeconds);

        mapPackNameText.text = MapPackInfo.CurrentMapPackInfo.displayPackName;
        // The count check avoids reading modelList[0] when there are no models.
        if (modelList.Count > 0)
        {
            mapPackProgress.text = L10NManager.instance["ui_label_stage"] + ":" + modelList[0].completeMapCount + "/" + GameConfig.GetNeedCompleteMapCount(null);
        }
        if (MapPackInfo.CurrentMapPackInfo.packType == MapPackType.Elite)
        {
            mapModeText.text = L10NManager.instance["ui_button_ChallengeMode"];
        }
        else
        {
            mapModeText.text = L10NManager.instance["ui_button_CasualMode"];
        }
    }

    private void UpdatePlayerScoreItemUI()
    {
        // The first call clears content and builds one row per model; later calls reuse rows by
        // position, add rows when there are more models and hide any left over.
        if (firstCreateItems)
        {
            content.RemoveChildren();
            int i = 0;
            foreach (var model in modelList)
            {
                ++i;
                var go = Instantiate(playerGameScoreModelItemPrefab, content, false);
                var item = go.GetComponent<PlayerTempGameScoreItemUI>();
                item.UpdateShow(i, model);
                playerScoreItemList.Add(item);
            }
            firstCreateItems = false;
        }
        else
        {
            int i = 0;
            foreach (var model in modelList)
            {
                ++i;
                if (i > playerScoreItemList.Count)
                {
                    var go = Instantiate(playerGameScoreModelItemPrefab, content, false);
                    playerScoreItemList.Add(go.GetComponent<PlayerTempGameScoreItemUI>());
                }
                var item = playerScoreItemList[i - 1];
                item.gameObject.SetActive(true);
                item.UpdateShow(i, model);
            }
            // After the loop i equals the number of models, so only the rows past the last model
            // are hidden.
            for (int j = i; j < playerScoreItemList.Count; j++)
            {
                playerScoreItemList[j].gameObject.SetActive(false);
            }
        }
    }
}
