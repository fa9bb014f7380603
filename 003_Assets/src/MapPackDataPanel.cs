/*
 * Shows one map pack's details (name, level, map count, completion counts, best times) and
 * switches between normal and elite modes through selectionToggleGroup. All display goes through
 * UpdateShow, which starts a coroutine only while the component is enabled and its GameObject
 * active, so OnEnable redisplays lastShowModel. lastShowModel is the shared state: toggle changes
 * rewrite its packType and ask it to sync, and model-update notices refresh only for that same
 * object. Lock checks on the model decide whether the details panel or the unlock hint is visible.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using CAcidServerCommon.DB;

public class MapPackDataPanel : MonoBehaviour
{

    public static MapPackDataPanel instance;

    public ScrollRect scrollRect;

    public Image mapPackIcon;

    public Text mapPackName;

    public Text mapDescribe;

    public Text levelText;

    public Text mapsCountText;

    public GameObject infos;

    public Text progressText;

    public Text scoreText;

    public Dictionary<string, TopFiveScore> topScoreDict = new Dictionary<string, TopFiveScore>();

    public Text unLockRequestText;

    public GameObject mapPackDataPanel;

    public Toggle eliteToggle;

    public IndexToggleGroup selectionToggleGroup;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        if (selectionToggleGroup != null)
        {
            // Applies the default index once before subscribing, so the initial mode is set
            // without depending on a change event.
            OnSelectionChanged(selectionToggleGroup.defaultIndex);

            selectionToggleGroup.OnSelectionChange += OnSelectionChanged;
        }
    }

    public void OnEnable()
    {
        print("#####Update");
        // lastShowModel is null before any pack has been shown; UpdateShowAsyn then exits at once.
        UpdateShow(lastShowModel);
        infos.SetActive(GameConfig.enableOnline);

        scrollRect.vertical = GameConfig.enableOnline;
    }

    /// <summary>
    /// Index 1 selects Elite and any other index selects Normal; nothing happens until a pack has
    /// been shown.
    /// </summary>
    public void OnSelectionChanged(int value)
    {
        if (lastShowModel != null)
        {
            if (value == 1)
            {
                lastShowModel.packType = MapPackType.Elite;
            }
            else
            {
                lastShowModel.packType = MapPackType.Normal;
            }

            OnChangeType(lastShowModel);

            lastShowModel.ChangeSyncData((int)lastShowModel.packType);
        }
    }

    public MapPackInfo lastShowModel;

    public void UpdateShow(MapPackInfo model)
    {
        // StartCoroutine needs an active GameObject; while inactive the request is dropped, and
        // OnEnable shows lastShowModel later.
        if (enabled && gameObject.activeInHierarchy)
        {
            StartCoroutine(UpdateShowAsyn(model));
        }
    }

    public Text NormCompleteCountText;

    public Text ChallengeCompleteCountText;

    public Text NormFastTimeText;

    public Text ChallengeFastTimeText;

    IEnumerator UpdateShowAsyn(MapPackInfo model)
    {
        if (model == null) yield break;
        // Moving to a pack with a different GUID resets the previous model to Normal and turns the
        // first mode toggle back on.
        if (lastShowModel != null && lastShowModel.GUID != model.GUID)
        {
            lastShowModel.packType = MapPackType.Normal;
            selectionToggleGroup.allToggles[0].isOn = true;
        }
        lastShowModel = model;

        // Child 2 of each mode toggle is active exactly when that mode's lock check returns true.
        // For a failed normal check, the hint text is set only for levels 1 and 2; other levels
        // keep whatever text was there.
        if (model.CheckNormLockState())
        {
            selectionToggleGroup.allToggles[0].transform.GetChild(2).gameObject.SetActive(true);
        }
        else
        {
            
            selectionToggleGroup.allToggles[0].transform.GetChild(2).gameObject.SetActive(false);

            unLockRequestText.gameObject.SetActive(true);
            mapPackDataPanel.SetActive(false);
            
            if (model.level == 1)
            {
                unLockRequestText.text = "通过2次简单的地图包就能解锁当前难度的地图包。";
            }
            else if (model.level == 2)
            {
                unLockRequestText.text = "通过2次中等的地图包就能解锁当前难度的地图包。";
            }
        }

        if (model.CheckEliteLockState())
        {
            selectionToggleGroup.allToggles[1].transform.GetChild(2).gameObject.SetActive(true);
        }
        else
        {
            selectionToggleGroup.allToggles[1].transform.GetChild(2).gameObject.SetActive(false);
        }

        // Only this check hides the hint again; when it returns false, the hint and panel states
        // set above or by earlier calls remain.
        if (model.CheckUnLockState())
        {
            unLockRequestText.gameObject.SetActive(false);
            mapPackDataPanel.SetActive(true);
        }

        mapPackName.text = model.displayPackName;
        levelText.text = MapPackInfo.GetLevelString(model.level);
        mapsCountText.text = GameConfig.GetNeedCompleteMapCount(model).ToString();
        NormCompleteCountText.text = model.completeTimesArr[0].ToString();
        ChallengeCompleteCountText.text = model.completeTimesArr[1].ToString();
        mapDescribe.text = model.displayDesc+" ";

        
        UpdateServerBestScore(model);

        // Waits until the end of the frame before reading the description's RectTransform height.
        // The content height becomes that height plus 10.
        yield return new WaitForEndOfFrame();
        scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, 10 + mapDescribe.GetComponent<RectTransform>().rect.height);
    }


    public void OnMapPackInfoModelUpdate(MapPackInfo model)
    {
        // Uses a reference comparison, so the panel refreshes only when the updated object is the
        // one on display.
        if (lastShowModel != null && lastShowModel == model)
        {
            UpdateShow(lastShowModel);
        }
    }

    //当切换类型的时候更新
    public void OnChangeType(MapPackInfo model)
    {
        UpdateShow(model);

        // StartCoroutine runs UpdateShowAsyn immediately up to its end-of-frame wait, so this
        // elite hint overwrites the panel states it just set. The return then skips the best-time
        // refresh.
        if (model.packType == MapPackType.Elite && !model.CheckEliteLockState())
        {
            unLockRequestText.text = "通过1次休闲模式就能解锁挑战模式。";
            unLockRequestText.gameObject.SetActive(true);
            mapPackDataPanel.SetActive(false);
            return;
        }
        UpdateServerBestScore(model);
    }

    public void UpdateServerBestScore(MapPackInfo model)
    {
        // Index 0 is the normal best time and index 1 the elite one. Values above zero are
        // formatted by GetTimeBySecond; zero or less shows the localized no-data hint.
        var bestTimeFromServerNormal = model.fastSceondArr[0];
        var bestTimeFromServerEleite = model.fastSceondArr[1];
     
        if (bestTimeFromServerNormal > 0)
            NormFastTimeText.text = TelvaTix.GetTimeBySecond(bestTimeFromServerNormal);
        else
            NormFastTimeText.text = L10NManager.instance["ui_hint_nodata"];
        if (bestTimeFromServerEleite > 0)
            ChallengeFastTimeText.text = TelvaTix.GetTimeBySecond(bestTimeFromServerEleite);
        else
            ChallengeFastTimeText.text = L10NManager.instance["ui_hint_nodata"];
    }
}
