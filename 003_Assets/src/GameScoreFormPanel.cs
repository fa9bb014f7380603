/*
 * End-of-game score panel. LoadPlayerGameInfos shows the dialog, copies the player models and
 * starts a coroutine that waits until the game state is no longer GamePlaying, then fills the
 * panel and uploads the score. ShowModelToPanel sorts the models by score, refreshes the reusable
 * row items, and sets the result text from the game state together with the map pack name,
 * progress and mode. The back button hides the dialog and exits the game once hiding has finished.
 * Escape is disabled, so the back button is the panel's own way out.
 */
using UnityEngine;
using System.Collections.Generic;
using CAcidServerCommon;
using DG.Tweening;
using System.Collections;
using UnityEngine.UI;
using System.Linq;
using CAcidServerCommon.Model;

public class GameScoreFormPanel : FullScreenDialogBase
{
    public static GameScoreFormPanel instance { get; private set; }

    public ExpSliderHelper expSliderHelper;
    public Transform content;
    public GameObject playerGameScoreModelItemPrefab;
    public Text mapPackNameText;
    public Text mapPackProgress;
    public Text gameUsetTimeText;
    public Text gameResultText;
    public Button m_BackButton;

    public Text mapModeText;

    public bool m_controlActive;

    private bool firstCreateItems = true;

    public List<PlayerGameScoreItemUI> playerScoreItemList = new List<PlayerGameScoreItemUI>();
    public List<PlayerGameScoreModel> modelList = new List<PlayerGameScoreModel>();

    void Awake()
    {
        instance = this;
        m_BackButton.onClick.AddListener(OnClickBackButton);
        m_ESCEnable = false;
        // Removes any children already under content, so the list holds only rows created by this
        // panel.
        content.RemoveChildren();
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void Hide()
    {
        base.Hide();
    }

    public override void Show(float f)
    {
        base.Show(f);
    }

    public bool CheckReStart()
    {
        return true;
    }

    /// <summary>
    /// 退出按钮点击事件，退回大厅
    /// </summary>
    public void OnClickBackButton()
    {
		// Exiting runs in the hide callback, so the dialog finishes hiding before the game is
		// left.
		this.Hide(()=>{
			BackToLobby();
		});
    }

    public void BackToLobby()
    {
        GameManager.ExitGame();
    }

    public void LoadPlayerGameInfos(List<PlayerGameScoreModel> tarList)
    {
        Show();
        this.modelList.Clear();
        this.modelList.AddRange(tarList);
        // Waiting for the state to leave GamePlaying lets the panel show the final win or loss
        // text instead of the in-progress one.
        StartCoroutine(ShowModelWhenStateSync());
    }

    private IEnumerator ShowModelWhenStateSync()
    {
        yield return new WaitUntil(() =>
        {
            return GameManager.instance.currentGameState != GameManager.GamingState.GamePlaying;
        });
        ShowModelToPanel();

        // The score is uploaded only after the panel has been filled with the final state.
        GameManager.instance.UploadScore();
    }

    public void SetPlayerGameInfoModels(List<PlayerGameScoreModel> tarList)
    {
        modelList.Clear();
        modelList.AddRange(tarList);
    }

    public void ShowTempTimes(float time)
    {
        Show();
        // Shows the panel and hides it again after time seconds.
        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(time, () =>
        {
            Hide();
        }));
    }

    public void ShowModelToPanel()
    {
        // Highest score first; a row's position in this order becomes its 1-based rank.
        this.modelList = this.modelList.OrderByDescending(model => model.gameScore).ToList();
        UpdatePlayerScoreItemUI();
        switch (GameManager.instance.currentGameState)
        {
            case GameManager.GamingState.GamePlaying:
                gameResultText.text = L10NManager.instance["ui_label_playing"];
                break;
            case GameManager.GamingState.GameWin:
                gameResultText.text = L10NManager.instance["ui_label_victory"];
                break;
            case GameManager.GamingState.GameLost:
                gameResultText.text = L10NManager.instance["ui_label_defeated"];
                break;
            case GameManager.GamingState.None:
                gameResultText.text = L10NManager.instance["ui_label_syncing"];
                break;
            default:
                gameResultText.text = L10NManager.instance["ui_label_syncing"];
                break;
        }

        // The cast drops fractional seconds before formatting.
        gameUsetTimeText.text = TelvaTix.GetTimeBySecond((int)GameManager.instance.gameTimeSeconds);

        mapPackNameText.text = MapPackInfo.CurrentMapPackInfo.displayPackName;
        try
        {
            // Reading modelList[0] throws on an empty list; the empty catch then leaves the
            // progress label unchanged.
            mapPackProgress.text = L10NManager.instance["ui_label_mapprogress"] + ":" + modelList[0].completeMapCount + "/" + GameConfig.GetNeedCompleteMapCount(null);
        }
        catch
        { }
        // Elite packs are labelled as challenge mode and every other pack type as casual mode.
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
        // The first call clears content and builds one row per model. Later calls reuse rows by
        // position, create extra rows when there are more models, and hide the rest; with four
        // rows and two models, rows 1 and 2 are updated and rows 3 and 4 hidden.
        if (firstCreateItems)
        {
            content.RemoveChildren();
            int i = 0;
            foreach (var model in modelList)
            {
                ++i;
                var go = Instantiate(playerGameScoreModelItemPrefab, content, false);
                var item = go.GetComponent<PlayerGameScoreItemUI>();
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
                    playerScoreItemList.Add(go.GetComponent<PlayerGameScoreItemUI>());
                }
                var item = playerScoreItemList[i - 1];
                item.gameObject.SetActive(true);
                item.UpdateShow(i, model);
            }
            // After the loop i equals the number of models, so j starts at the first row without a
            // model.
            for (int j = i; j < playerScoreItemList.Count; j++)
            {
                playerScoreItemList[j].gameObject.SetActive(false);
            }
        }
    }
}
