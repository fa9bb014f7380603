/*
 * Builds a chapter and level picker from StreamingAssets/Text/LevelInfo.csv. Each row becomes a
 * LevelItem placed under the ChapterItem for its chapter column. Whether a level is locked comes
 * from comparing its ID with the save's unlockedLevelID. m_LevelItems keeps CSV order, and that
 * order is what next, previous and unlock navigation walk through. Selecting a level and pressing
 * the select button records it as the last played level and shows the global loading page. Update
 * then copies the map creator's progress onto that page while it is visible.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour
{
    public static LevelManager instance { get; private set; }

    [SerializeField]
    private ChapterItemSelector m_ChapterSelector;
    public GameObject chapterItemPrefab;
    public GameObject levelItemPrefab;
    List<ChapterItem> m_ChapterItems = new List<ChapterItem>();
    List<LevelItem> m_LevelItems = new List<LevelItem>();
    CsvStreamReader m_CsvReader;
    ConfigFileReader m_ConfigFileReader;

    [SerializeField]
    private Button m_SelectLevelButton;

    private ToggleGroup m_ToggleGroup;

    public ToggleGroup toggleGroup
    {
        get
        {
            return m_ToggleGroup;
        }
    }

    public LevelItem currentLevelItem { get; set; }

    [SerializeField]
    private GameObject m_GamingUI;

    private void Awake()
    {
        instance = this;
        m_ToggleGroup = GetComponent<ToggleGroup>();
        m_SelectLevelButton.onClick.AddListener(LoadCurrentLevel);
    }

    void Start()
    {
        LoadLevelInfos();
        this.gameObject.SetActive(true);
        m_GamingUI.SetActive(false);
    }

    public void SetSelectLevelButtonInteractable(bool flag)
    {
        m_SelectLevelButton.interactable = flag;
    }

    void LoadLevelInfos()
    {
        m_ChapterItems.Clear();
        m_LevelItems.Clear();

        // Loaded on every call, so calling LoadLevelInfos again re-reads the file; the lists are
        // cleared first.
        m_CsvReader = new CsvStreamReader(Application.streamingAssetsPath + "/Text/LevelInfo.csv", Encoding.UTF8);

        SaveModelMobile save = SaveManagerMobile.instance.currentSave;
        int lastPlayLevel = save.lastPlayedLevelID;
        int unlockedLevelID = save.unlockedLevelID;

        // Row 1 is the header. A cell that fails to parse leaves its ID at 0, because TryParse
        // writes 0 on failure.
        for (int i = 2; i <= m_CsvReader.RowCount; i++)
        {
            int chapterID;
            int.TryParse(m_CsvReader[i, 1], out chapterID);
            int levelID;
            int.TryParse(m_CsvReader[i, 2], out levelID);
            string mapName = m_CsvReader[i, 3];

            LevelInfo levelInfo = new LevelInfo();
            levelInfo.chapterID = chapterID;
            levelInfo.ID = levelID;
            // For example, with unlockedLevelID 3, levels 1 to 3 are open and level 4 is locked.
            levelInfo.isLocked = levelInfo.ID > unlockedLevelID;
            ChapterItem chapterItem = null;
            // Chapters are created the first time their ID appears, so rows of one chapter need
            // not be adjacent. Each level is still parented under the matching chapter.
            if (m_ChapterItems.Count > 0)
            {
                chapterItem = m_ChapterItems.Find((cpt) =>
                {
                    return cpt.model.ID == chapterID;
                });
            }
            if (chapterItem == null)
            {
                ChapterInfo chapterInfo = new ChapterInfo();
                chapterInfo.ID = chapterID;
                chapterInfo.nameKey = "story_chapter_title_" + chapterInfo.ID;

                GameObject itemObj = GameObject.Instantiate(chapterItemPrefab, m_ChapterSelector.transform);
                chapterItem = itemObj.GetComponent<ChapterItem>();
                chapterItem.model = chapterInfo;
                m_ChapterItems.Add(chapterItem);
            }

            GameObject levelItemObj = GameObject.Instantiate(levelItemPrefab, chapterItem.transform);
            LevelItem levelItem = levelItemObj.GetComponent<LevelItem>();
            levelItem.model = levelInfo;
            m_LevelItems.Add(levelItem);
        }

        m_ChapterSelector.options = m_ChapterItems;

        LevelItem lastLevelItem = m_LevelItems.Find((li) =>
        {
            return li.model.ID == lastPlayLevel;
        });
        // If the last played ID is not in the file, the first level is selected, which throws when
        // the CSV has no data rows. Otherwise the selector first switches to that level's chapter,
        // and then the level's toggle is turned on.
        if (lastLevelItem == null)
        {
            m_LevelItems[0].toggle.isOn = true;
        }
        else
        {
            ChapterItem tempChapterItem = m_ChapterItems.Find((ci) =>
            {
                return ci.model.ID == lastLevelItem.model.chapterID;
            });
            if (tempChapterItem != null)
            {
                m_ChapterSelector.value = tempChapterItem;
            }
            lastLevelItem.toggle.isOn = true;
        }
    }

    public void RefreshLevelInfos()
    {
        // Unlocks levels in list order and stops at the first one still above unlockedLevelID.
        // This matches the lock rule only when the CSV lists IDs in ascending order.
        for (int i = 0; i < m_LevelItems.Count; i++)
        {
            LevelInfo info = m_LevelItems[i].model;
            if (info.ID <= SaveManagerMobile.instance.currentSave.unlockedLevelID)
            {
                info.isLocked = false;
                m_LevelItems[i].model = info;
            }
            else
            {
                break;
            }
        }
    }

    public void LoadCurrentLevel()
    {
        LevelInfo info = currentLevelItem.model;

        // Locked levels are ignored; the select button is also disabled for them by LevelItem.
        if (!info.isLocked)
        {
            GlobalLoadingPage.instance.Show();

            SaveManagerMobile.instance.currentSave.lastPlayedLevelID = info.ID;
            ClearPanel.instance.Hide();
        }
    }

    public void LoadNextLevel()
    {
        // IndexOf returns -1 when currentLevelItem is not in the list, which makes the next level
        // index 0.
        int currentIndex = m_LevelItems.IndexOf(currentLevelItem);
        if (currentIndex < m_LevelItems.Count - 1)
        {
            LevelItem nextItem = m_LevelItems[currentIndex + 1];
            currentLevelItem = nextItem;
            LoadCurrentLevel();
        }
    }

    public void LoadPreviousLevel()
    {
        int currentIndex = m_LevelItems.IndexOf(currentLevelItem);
        // Does nothing at the first level.
        if (currentIndex > 0)
        {
            LevelItem nextItem = m_LevelItems[currentIndex - 1];
            currentLevelItem = nextItem;
            LoadCurrentLevel();
        }
    }

    public void UnlockLevelCheck()
    {
        int currentIndex = m_LevelItems.IndexOf(currentLevelItem);
        if (currentIndex < m_LevelItems.Count - 1)
        {
            LevelItem nextItem = m_LevelItems[currentIndex + 1];
            // The save's unlockedLevelID becomes the next level's ID only if that level was still
            // locked. Assigning the model back then refreshes its lock image.
            if (nextItem.model.isLocked)
            {
                SaveManagerMobile.instance.currentSave.unlockedLevelID = nextItem.model.ID;
                LevelInfo info = nextItem.model;
                info.isLocked = false;
                nextItem.model = info;
            }
        }
    }
    private void Update()
    {
        if (GlobalLoadingPage.instance != null && GlobalLoadingPage.instance.isShow)
        {
            GlobalLoadingPage.instance.progress = MapCreater.instance.mapInitProgress;
        }
    }
}
