/*
 * Runs the story mode menu and map loading. Each map name in the first story map pack becomes a
 * chapter with DEFAULT_SAVE_POINT_COUNT save-point levels, stored in a [chapter, savePoint] grid.
 * The saved level states and the last played level are restored into that grid. Selecting a level
 * shows its thumbnail, and the select button hides the menu and starts a coroutine. That coroutine
 * waits for MapCreater, builds the map, places the camera at the chosen save point and broadcasts
 * "StoryMode_LoadMapCompleted". mapIndex and currentMapName carry position in the pack between
 * next and previous loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StoryMapManager : MonoBehaviour
{
    [SerializeField]
    private ChapterItemSelector m_ChapterSelector;
    public ChapterItemSelector chapterSelector { get { return m_ChapterSelector; } }

    public GameObject chapterItemPrefab;
    public GameObject levelItemPrefab;
    private List<ChapterItem> m_ChapterItems = new List<ChapterItem>();
    public List<ChapterItem> chapterItems { get { return m_ChapterItems; } }

    private LevelItem[,] m_LevelItems;
    public LevelItem[,] levelItems { get { return m_LevelItems; } }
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
    /// <summary>
    /// Derived from the selected level, so it is null until a level has been selected.
    /// </summary>
    public ChapterItem currentChapterItem
    {
        get
        {
            if (currentLevelItem != null)
            {
                return currentLevelItem.parentChapterItem;
            }
            return null;
        }
    }

    [SerializeField]
    private GameObject m_GamingUI;
    private MapPackInfo m_StoryMapPackInfo;
    public MapPackInfo storyMapPackInfo
    {
        get
        {
            // Loaded lazily, and only the first pack returned by LoadMapPackData is used; an empty
            // result makes the indexer throw.
            if (m_StoryMapPackInfo == null || !m_StoryMapPackInfo.NotNull())
            {
                List<MapPackInfo> allMapPackInfos = CommonTools.LoadMapPackData(true);
                m_StoryMapPackInfo = allMapPackInfos[0];
            }
            return m_StoryMapPackInfo;
        }
    }

    [HideInInspector]
    public int mapIndex = -1;
    bool isStoryOver = false;
    private string currentMapName { get; set; }

    /// <summary>
    /// Advances mapIndex by one. For example, with 3 maps and mapIndex 2, it becomes 3, the story
    /// is marked over, and currentMapName keeps its previous value.
    /// </summary>
    private void GetNextMapInStoryPack()
    {
        int maxCount = this.storyMapPackInfo.mapNameList.Count;
        mapIndex = mapIndex + 1;
        if (mapIndex >= maxCount)
        {
            isStoryOver = true;
            print("#StoryProgress# : StoryOver");
            return;
        }
        else
        {
            currentMapName = this.storyMapPackInfo.mapNameList[mapIndex];
        }
    }

    private void GetPreviousMapInStoryPack()
    {
        // At the first map, mapIndex would drop to -1; it is clamped back to 0 and the map name is
        // left unchanged.
        mapIndex = mapIndex - 1;
        if (mapIndex < 0)
        {
            mapIndex = 0;
            return;
        }
        else
        {
            currentMapName = this.storyMapPackInfo.mapNameList[mapIndex];
        }
    }

    private CanvasGroup m_CanvasGroup;
    private CanvasGroup m_GamingUICanvasGroup;
    public CanvasGroup gameUICanvasGroup
    {
        get
        {
            return m_GamingUICanvasGroup;
        }
    }

    [SerializeField]
    private Image m_ScreenShotImage;

    [SerializeField]
    private GameObject m_NoSignalText;

    [SerializeField]
    private Sprite m_OriginImage;
    public static StoryMapManager instance { get; private set; }
    private void Awake()
    {
        instance = this;
        m_ToggleGroup = GetComponent<ToggleGroup>();
        m_SelectLevelButton.onClick.AddListener(OnSelectLevel);
        // Both canvas groups must be fetched before Show, which sets their alpha and input flags.
        m_CanvasGroup = this.GetComponent<CanvasGroup>();

        m_GamingUICanvasGroup = m_GamingUI.GetComponent<CanvasGroup>();

        Show();

        // Makes sure the thumbnail folder exists before anything reads thumbnails from it.
        if (!System.IO.Directory.Exists(TelvaTix.THUMBNAILS_PATH))
        {
            System.IO.Directory.CreateDirectory(TelvaTix.THUMBNAILS_PATH);
        }
    }

    private void OnSelectLevel()
    {
        if (currentLevelItem.model.isLocked)
        {
            return;
        }

        LoadCurrentLevel();
        Hide();
    }

    public void LoadCurrentLevel()
    {
        // Save point 0 counts as a demo load, and that flag is passed as showTitle, so starting
        // from the first save point of any chapter shows the chapter title.
        bool isDemo = currentLevelItem.model.ID == 0;
        SaveManager.instance.currentSave.lastPlayedLevelInfo = currentLevelItem.model;
        LoadScene(false, isDemo);
    }

    /// <summary>
    /// Show and Hide are mirror images: exactly one of the menu and the gaming UI is visible and
    /// takes input at a time.
    /// </summary>
    public void Show()
    {
        m_CanvasGroup.alpha = 1;
        m_CanvasGroup.interactable = true;
        m_CanvasGroup.blocksRaycasts = true;
        m_GamingUICanvasGroup.alpha = 0;
        m_GamingUICanvasGroup.interactable = false;
        m_GamingUICanvasGroup.blocksRaycasts = false;
    }

    public void Hide()
    {
        m_CanvasGroup.alpha = 0;
        m_CanvasGroup.interactable = false;
        m_CanvasGroup.blocksRaycasts = false;
        m_GamingUICanvasGroup.alpha = 1;
        m_GamingUICanvasGroup.interactable = true;
        m_GamingUICanvasGroup.blocksRaycasts = true;
    }

    void Start()
    {
        int chapterCount = storyMapPackInfo.mapNameList.Count;
        // Row i of the grid is chapter i and column j is save point j, so chapterID and level ID
        // double as grid indices.
        m_LevelItems = new LevelItem[chapterCount, DEFAULT_SAVE_POINT_COUNT];
        for (int i = 0; i < chapterCount; i++)
        {
            string mapName = storyMapPackInfo.mapNameList[i];

            ChapterInfo chapterInfo = new ChapterInfo();
            chapterInfo.ID = i;
            chapterInfo.savePointCount = DEFAULT_SAVE_POINT_COUNT;
            chapterInfo.mapName = mapName;
            // Title keys count from 1 while chapter IDs count from 0.
            chapterInfo.nameKey = "story_chapter_title_" + (i + 1);
            GameObject itemObj = GameObject.Instantiate(chapterItemPrefab, m_ChapterSelector.transform);
            ChapterItem chapterItem = itemObj.GetComponent<ChapterItem>();
            for (int j = 0; j < chapterInfo.savePointCount; j++)
            {
                LevelInfo levelInfo = new LevelInfo();
                levelInfo.chapterID = i;
                levelInfo.ID = j;
                // Every level starts locked; saved level states below then replace these defaults.
                levelInfo.isLocked = true;
                GameObject levelItemObj = GameObject.Instantiate(levelItemPrefab, chapterItem.transform);
                LevelItem levelItem = levelItemObj.GetComponent<LevelItem>();
                levelItem.parentChapterItem = chapterItem;
                levelItem.model = levelInfo;

                // Added after LevelItem's own Awake listener, so that handler runs first and has
                // already set currentLevelItem when this runs.
                levelItem.toggle.onValueChanged.AddListener(OnLevelChanged);

                m_LevelItems[i, j] = levelItem;
            }
            chapterItem.model = chapterInfo;
            m_ChapterItems.Add(chapterItem);
        }

        m_ChapterSelector.options = m_ChapterItems;

        SaveModel save = SaveManager.instance.currentSave;
        int lCount = save.levelInfos.Count;
        if (lCount > 0)
        {
            for (int i = 0; i < lCount; i++)
            {
                LevelInfo info = save.levelInfos[i];
                // Saved chapterID and ID must fall within the grid, or indexing throws.
                m_LevelItems[info.chapterID, info.ID].model = info;
            }
        }
        //设置第一章节第一关解锁
        LevelInfo tempInfo = m_LevelItems[0, 0].model;
        tempInfo.isLocked = false;
        m_LevelItems[0, 0].model = tempInfo;

        LevelInfo lastLevelInfo = save.lastPlayedLevelInfo;
        // Seeds the remembered level for the last played chapter, so choosing that chapter
        // reselects its last played save point.
        m_TempLevelIDDic[lastLevelInfo.chapterID] = lastLevelInfo.ID;
        m_ChapterSelector.onIndexChanged.AddListener(OnChapterIndexChange);
        m_ChapterSelector.index = lastLevelInfo.chapterID;
    }


    /// <summary>
    /// Maps chapter ID to the last selected save point in that chapter, so switching chapters
    /// returns to the level picked there before.
    /// </summary>
    private Dictionary<int, int> m_TempLevelIDDic = new Dictionary<int, int>();
    private void OnLevelChanged(bool isOn)
    {
        // Runs for both toggle-on and toggle-off events, recording whichever level is current at
        // that moment.
        m_TempLevelIDDic[currentChapterItem.model.ID] = currentLevelItem.model.ID;
        if (isOn)
        {
            // Thumbnails are named chapterID_levelID.png, for example 2_5.png for chapter 2, save
            // point 5.
            string pngPath = TelvaTix.THUMBNAILS_PATH + currentLevelItem.model.chapterID + "_" + currentLevelItem.model.ID + ".png";
            if (System.IO.File.Exists(pngPath) && !currentLevelItem.model.isLocked)
            {
                m_NoSignalText.SetActive(false);
                using (WWW www = new WWW("file://" + pngPath))
                {
                    // Waits in place until the local file is read, so the image is ready within
                    // the same call.
                    while (!www.isDone)
                    {
                    }
                    Texture2D texture = www.texture;
                    Sprite tempSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    m_ScreenShotImage.sprite = tempSprite;
                }
            }
            else
            {
                m_NoSignalText.SetActive(true);
                m_ScreenShotImage.sprite = m_OriginImage;
            }
        }
        else
        {
            m_ScreenShotImage.sprite = null;
            m_NoSignalText.SetActive(false);
        }
    }

    private void OnChapterIndexChange(int index)
    {
        // The menu's chapter index also becomes the story pack position, so later next and
        // previous loads move from the chosen chapter.
        mapIndex = index;
        int levelID = 0;
        int chapterID = m_ChapterItems[index].model.ID;
        if (m_TempLevelIDDic.ContainsKey(chapterID))
        {
            levelID = m_TempLevelIDDic[chapterID];
        }
        // Falls back to save point 0 when nothing was remembered for the chapter.
        levelItems[chapterID, levelID].toggle.isOn = true;

    }

    public void SetSelectLevelButtonInteractable(bool flag)
    {
        m_SelectLevelButton.interactable = flag;
    }



    /// <summary>
    /// With reloadInCurrentScene true, only the counter is reset and no load happens.
    /// </summary>
    public void LoadSaveData(bool reloadInCurrentScene = false)
    {
        PlayerAction.CODCount = 0;
        if (!reloadInCurrentScene)
        {
            SaveManager.instance.currentSave.Load();
            LoadScene(false);
        }
    }

    public void LoadNewSaveData()
    {
        PlayerAction.CODCount = 0;
        // Resets to -1 so the following advance lands on map 0. An empty pack marks the story over
        // and nothing is loaded.
        this.mapIndex = -1;
        GetNextMapInStoryPack();
        if (isStoryOver)
        {
            return;
        }
        LoadScene(false, true);
    }

    IEnumerator WaitToLoadScene(bool isLoadNextScene = false, bool showTitle = false)
    {
        //wait for mapCreater init
        if (MapCreater.instance == null)
        {
            yield return new WaitUntil(() =>
            {
                return MapCreater.instance != null;
            });
        }

        // Loads from the menu take the map of the selected level's chapter. Next and previous
        // loads use currentMapName, already moved by GetNextMapInStoryPack or
        // GetPreviousMapInStoryPack.
        if (!isLoadNextScene) currentMapName = currentLevelItem.parentChapterItem.model.mapName;
        if (string.IsNullOrEmpty(currentMapName))
        {
            Debug.LogError("地图加载失败");
            yield break;
        }

        string mapPath = CommonTools.STORY_MAP_FILE_PATH + currentMapName + ".json";
        OnStartLoadNewMap();
        MapCreater.instance.InitMapWithJsonFile_OnlyWithInfo(mapPath, MapFileType.FileSystem, () =>
        {
            string chapterTitle = GetCurrentChapterTitle();
            // With a title, the loading page is hidden first and the chapter title is shown for 2
            // seconds before the map runs. Without one, the map runs at once and
            // OnLoadMapCompleted hides the loading page.
            if (showTitle)
            {
                GlobalLoadingPage.instance.Hide(1, () =>
                {
                    BlackScreen.instance.ShowChapterTitle(chapterTitle, 2f, () =>
                    {
                        MapCreater.instance.Run(() =>
                        {
                            OnLoadMapCompleted(isLoadNextScene, true);
                        });
                    });
                });
            }
            else
            {
                MapCreater.instance.Run(() =>
                {
                    OnLoadMapCompleted(isLoadNextScene, false);
                });
            }
        });
    }
    public string GetCurrentChapterTitle()
    {
        return L10NManager.instance[this.currentChapterItem.model.nameKey];
    }


    public void LoadScene(bool isLoadNextScene = false, bool showTitle = false)
    {
        StartCoroutine(WaitToLoadScene(isLoadNextScene, showTitle));
    }

    public void LoadNextScene(float time = 0, Action callback = null, bool showTitle = true)
    {
        PlayerManager.instance.isLoadNextScene = true;
        GetNextMapInStoryPack();
        // The map index moves immediately, but the callback and the load wait for the delay.
        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(time, () =>
        {
            if (callback != null)
            {
                callback();
            }
            LoadScene(true, showTitle);
        }));
    }

    public void LoadPreScene(float time = 0, Action callback = null, bool showTitle = true)
    {
        PlayerManager.instance.isLoadNextScene = false;
        GetPreviousMapInStoryPack();
        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(time, () =>
        {
            if (callback != null)
            {
                callback();
            }
            LoadScene(true, showTitle);
        }));
    }

    /// <summary>
    /// Called every 0.05 seconds once a map has loaded. It stops its own repetition when MapCreater
    /// is gone and streams a 20 by 11 area around the camera while the map is running.
    /// </summary>
    private void LoadMapDynamic()
    {
        if (MapCreater.instance == null)
        {
            CancelInvoke("LoadMapDynamic");
            return;
        }

        if (MapCreater.instance.isRun)
        {
            MapCreater.instance.LoadDynamic(GameCamera.instance.cameraPos, new Size(20, 11));
        }
    }

    public void ClearLastMapInfo()
    {
        SavePoint.current = null;
        print("#########CLEAR");
    }

    public void OnStartLoadNewMap()
    {
        GlobalLoadingPage.instance.Show();
        PlayerManager.instance.ResetAllPlayerAnimator();
        PlayerManager.instance.SetAllPlayerHide();
        PlayerActionInputManager.instance.allInput = true;
    }

    public void OnLoadMapCompleted(bool isLoadNextScene, bool showTitle)
    {
        InvokeRepeating("LoadMapDynamic", 0, 0.05f);
        if (isLoadNextScene)
        {
            SavePoint.current = null;
        }

        // The selected level's ID picks the save point, so save point IDs 0 to 9 index
        // SavePoint.allSavePoints directly.
        SavePoint.current = SavePoint.allSavePoints[this.currentLevelItem.model.ID];

        GameCamera.instance.cameraPos = SavePoint.current.GetRevivePos();
        CarSelector.instance.Show();

        // For a new save, the save is written first, and the spawn step and broadcast run in its
        // completion callback. Otherwise they run at once, and next or previous loads skip
        // OnPlayerSpawnCompleted either way.
        if (SaveManager.instance.currentSave.isNewSave)
        {
            SaveManager.instance.Save(true, () =>
            {
                if (!isLoadNextScene)
                {
                    SaveManager.instance.currentSave.OnPlayerSpawnCompleted();
                }
                Messenger.Broadcast<bool>("StoryMode_LoadMapCompleted", isLoadNextScene);
            });
        }
        else
        {
            if (!isLoadNextScene)
            {
                SaveManager.instance.currentSave.OnPlayerSpawnCompleted();
            }
            Messenger.Broadcast<bool>("StoryMode_LoadMapCompleted", isLoadNextScene);
        }

        if (!showTitle)
        {
            GlobalLoadingPage.instance.Hide(1);
        }

        if (GameOverPanel.instance.isShow)
        {
            GameOverPanel.instance.Hide();
        }
    }

    public void OnSpwanPlayerCompleted()
    {
        Messenger.Broadcast("StoryMode_SpawnPlayersCompleted");
    }

    private void Update()
    {
        if (GlobalLoadingPage.instance != null && GlobalLoadingPage.instance.isShow)
        {
            GlobalLoadingPage.instance.progress = MapCreater.instance.mapInitProgress;
        }
    }

    public const int DEFAULT_SAVE_POINT_COUNT = 10;
}
