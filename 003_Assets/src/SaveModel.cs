/*
 * Desktop save record holding play time, names, character IDs, level lock info, plot and
 * collection states, map component states and player position. SaveAsync gathers live data from
 * PlayerManager, StoryMapManager and MapCreater when they exist, writes JSON to
 * Save{SaveIndex}.sav, then reloads that file. LoadFromJson resets the plot and collection
 * managers and copies saved states onto their model objects, which SavePlotList and
 * SaveCollectionList share by reference. Component states stay as raw JSON in lastLoadJson until
 * UpdateSaveComponentState applies them once the map exists.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;

public class SaveModel {

    /// <summary>
    /// 游玩时间（单位：秒）
    /// </summary>
    public int SavePlayTime;

    public int SaveCurrentControlIndex;

    public string SaveName;

    public string SaveDate;

    /// <summary>
    /// 记录当前存档的索引，其实就是文件的命名
    /// </summary>
    public int SaveIndex;

    public LitVector3 SavePosition;

    public int currentSelectPlayerIndex;

    /// <summary>
    /// 两个角色的ID 都为 -1 表示全部已经死亡
    /// </summary>
    public int primaryCharacterID;
    /// <summary>
    /// Either ID is -1 when that player is absent at save time.
    /// </summary>
    public int secondaryCharacterID;

    public List<PlotModel> SavePlotList = new List<PlotModel>();

    public List<CollectionModel> SaveCollectionList = new List<CollectionModel>();

    private string saveJson;

    /// <summary>
    /// SaveManager.Save checks this to keep two saves from overlapping.
    /// </summary>
    public SaveState CurrentSaveState = SaveState.Ready;

    /// <summary>
    /// Whole seconds of Time.timeSinceLevelLoad already added to SavePlayTime at the previous save.
    /// </summary>
    private int lastSavePlayTime;

    /// <summary>
    /// Saved as "chapterID_ID", e.g. chapter 2 level 5 becomes "2_5".
    /// </summary>
    public LevelInfo lastPlayedLevelInfo = new LevelInfo();
    /// <summary>
    /// Filled only by LoadFromJson from the saved lock list.
    /// </summary>
    public List<LevelInfo> levelInfos = new List<LevelInfo>();

    public bool isNewSave = true;

    public IEnumerator SaveAsync(bool isNew = false,UnityEngine.Events.UnityAction saveCallBack=null) {
        // Set first so a save requested during the yields below is refused.
        CurrentSaveState = SaveState.Saving;
        
        Debug.Log("=================Save=================");

        // Level time restarts on each scene load; if it is below the last mark, a new level was
        // loaded and the mark resets to 0, e.g. last mark 100 and now 30 adds 30 rather than a
        // negative amount.
        if ((int) Time.timeSinceLevelLoad < lastSavePlayTime) {
            lastSavePlayTime = 0;
        }
        SavePlayTime += (int) Time.timeSinceLevelLoad - lastSavePlayTime;
        lastSavePlayTime = (int) Time.timeSinceLevelLoad;
        
        //更新保存日期
        SaveDate = DateTime.Now.ToString();
        
        //从管理者那里取回角色ID
        if (PlayerManager.instance!=null)
        {
            // Unity's bool conversion is false for a missing or destroyed player, which is saved
            // as -1.
            if (PlayerManager.instance.primaryPlayer)
            {
                primaryCharacterID = PlayerManager.instance.primaryPlayer.characterId;
            }
            else
            {
                primaryCharacterID = -1;
            }

            if (PlayerManager.instance.secondaryPlayer)
            {
                secondaryCharacterID = PlayerManager.instance.secondaryPlayer.characterId;
            }
            else
            {
                secondaryCharacterID = -1;
            }
        }

        //初始化存档时没有地图管理者来管理小车的位置，所以会回到默认的位置
        if (isNew) {
            Debug.Log("初始化存档");
        }

        JsonData saveJsonData = new JsonData();
        saveJsonData["SavePlayTime"]               = SavePlayTime;
        saveJsonData["SaveCurrentControlIndex"]    = SaveCurrentControlIndex;
        saveJsonData["SaveName"]                   = SaveName;
        saveJsonData["SaveDate"]                   = SaveDate;
        saveJsonData["SaveIndex"]                  = SaveIndex;

        saveJsonData["currentSelectPlayerIndex"]   = currentSelectPlayerIndex;
        saveJsonData["PrimaryCharacterID"]         = primaryCharacterID;
        saveJsonData["SecondaryCharacterID"]       = secondaryCharacterID;

        saveJsonData["lastPlayedLevelInfo"] = lastPlayedLevelInfo.chapterID + "_" + lastPlayedLevelInfo.ID;
        // Without a StoryMapManager the lock list key is left out, and loading then leaves
        // levelInfos empty.
        if (StoryMapManager.instance != null) {
            JsonData savePointList = new JsonData();
            LevelItem[,] items = StoryMapManager.instance.levelItems;
            // Walks the whole level grid row by row, so every cell must hold a LevelItem.
            int degree = items.GetLength(0);
            int children = items.GetLength(1);
            LevelItem item;
            for (int i = 0; i < degree; i++) {
                for (int j = 0; j < children; j++) {
                    item = items[i, j];
                    LevelInfo info = item.model;
                    var pointData = new JsonData();
                    pointData["ID"] = info.chapterID + "_" + info.ID;
                    pointData["isLocked"] = info.isLocked;
                    savePointList.Add(pointData);
                }
            }
            saveJsonData["savePointInfos"] = savePointList;
        }

        //保存地图管理机里面所有持久化组件的状态
        if (MapCreater.instance != null) {
            // Forces array type so the key serializes as an array even when no component needs
            // saving.
            saveJsonData["SaveComponentsData"] = new JsonData();
            saveJsonData["SaveComponentsData"].SetJsonType(JsonType.Array);
            int index = 0;
            foreach (var component in MapCreater.instance.allPlacedComponents) {
                if (component.needSaveState) {
                    saveJsonData["SaveComponentsData"].Add(component.SaveStateToJson());
                    // Yields a frame after every fifth saved component to spread work out, e.g. 12
                    // components yield after the 5th and 10th.
                    if (++index % 5 == 0) {
                        yield return null;
                    }
                }   
            }
        }

        // Plot and collection keys are written only when their list has entries.
        if (SavePlotList.Count>0)
        {
            saveJsonData["SavePlotList"]             = new JsonData();
            foreach (var plotModel in SavePlotList) {
                saveJsonData["SavePlotList"].Add(plotModel.SaveToJsonData());
            }
        }

        if (SaveCollectionList.Count > 0) {
            saveJsonData["SaveCollectionList"] = new JsonData();
            foreach (CollectionModel collectionModel in SaveCollectionList) {
                saveJsonData["SaveCollectionList"].Add(collectionModel.SaveToJsonData());
            }
        }

        // Position is stored as a nested JSON string and decoded with
        // JsonMapper.ToObject<LitVector3> when loading.
        saveJsonData["SavePosition"]               = LitJson.JsonMapper.ToJson(SavePosition);
        
        string jsonString = LitJson.JsonMapper.ToJson(saveJsonData);
        
        //保存到固定位置固定名字的 json 文件中
        TelvaTix.WriteFile(TelvaTix.SAVE_FILE_PATH, "Save" + SaveIndex + ".sav", jsonString);

        yield return null;
        // Ready is restored before the callback, so the callback may start another save.
        CurrentSaveState = SaveState.Ready;

        if (saveCallBack!=null)
        {
            saveCallBack();
        }

        Debug.Log("Save Ok......");

        //读取所保存的数据
        Load();
        // Assigned after Load because a successful load sets isNewSave to false; this way it ends
        // equal to isNew.
        isNewSave = isNew;
    }

    //初始化存档
    public void LoadDefaultData(int saveIndex) {
        // Default save: character 1 as primary, no secondary, level 0 of chapter 0, zero play
        // time.
        primaryCharacterID          = 1;
        secondaryCharacterID        = -1;
        currentSelectPlayerIndex    = 0;
        lastPlayedLevelInfo.ID           = lastPlayedLevelInfo.chapterID = 0;
        SavePlayTime                = 0;
        SaveDate                    = DateTime.Now.ToString();
        SaveName                    = "新记录" + saveIndex;
        SaveIndex                   = saveIndex;
        SavePosition                =new LitVector3(0,0,0);

        // Managers are reset first, so the lists below hold their model objects in default state.
        PlotManager.instance.ResetAllPlotModel();
        SavePlotList.Clear();
        SavePlotList.AddRange(PlotManager.instance.AllPlotModels);

        CollectionManager.instance.ResetAllCollections();
        SaveCollectionList.Clear();
        SaveCollectionList.AddRange(CollectionManager.instance.AllCollectionModels);

        isNewSave = true;
    }

    /// <summary>
    /// 读取当前存档栏的存档
    /// </summary>
    /// <returns></returns>
    public bool Load() {
        // Reads the file for the current SaveIndex.
        return LoadByIndex(SaveIndex);
    }

    /// <summary>
    /// 读取指定名字的存档
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public bool LoadByIndex(int index) {
        // An empty or null read makes LoadFromJson return false without changing any field.
        string fileString = TelvaTix.ReadText(TelvaTix.SAVE_FILE_PATH + "Save" + index + ".sav");

        return LoadFromJson(fileString);
    }

    /// <summary>
    /// Raw JSON of the last load attempt, read later by UpdateSaveComponentState.
    /// </summary>
    string lastLoadJson;
    private bool LoadFromJson(string json) {
        if (String.IsNullOrEmpty(json)) {
            return false;
        }
        // Kept before parsing, so it is set even if the parse below fails.
        lastLoadJson = json;
        // Cleared before the try block, so a failed load leaves it empty.
        levelInfos.Clear();
        try {
            JsonData saveData = LitJson.JsonMapper.ToObject(json);
            SavePlayTime = (int) saveData["SavePlayTime"];
            SaveCurrentControlIndex = (int) saveData["SaveCurrentControlIndex"];
            SaveName = (string) saveData["SaveName"];
            SaveDate = (string) saveData["SaveDate"];

            //新版
            if (UnityExtendAPI.Contains(saveData, "lastPlayedLevelInfo")) {
                // Optional key; "2_5" gives chapter 2 level 5, while a value without '_' or with
                // unparseable parts gives 0.
                var lastChapterAndLevel = (string) saveData["lastPlayedLevelInfo"];
                var strs = lastChapterAndLevel.Split('_');
                int chapterID = 0, levelID = 0;
                if (strs.Length > 1) {
                    int.TryParse(strs[0], out chapterID);
                    int.TryParse(strs[1], out levelID);
                }
                lastPlayedLevelInfo.chapterID = chapterID;
                lastPlayedLevelInfo.ID  = levelID;
            }

            // Optional key; when absent the current value is kept.
            if (UnityExtendAPI.Contains(saveData, "currentSelectPlayerIndex")) {
                currentSelectPlayerIndex = (int) saveData["currentSelectPlayerIndex"];
            }
            // These keys are required; a missing one throws and the load returns false.
            primaryCharacterID = (int) saveData["PrimaryCharacterID"];
            secondaryCharacterID = (int) saveData["SecondaryCharacterID"];
            
            if (UnityExtendAPI.Contains(saveData, "savePointInfos")) {
                JsonData spiList = saveData["savePointInfos"];
                for (int i = 0; i < spiList.Count; i++) {
                    LevelInfo info = new LevelInfo();
                    var jData = spiList[i];
                    // Each lock entry carries a "chapter_level" ID and an isLocked flag, split the
                    // same way as lastPlayedLevelInfo.
                    string allID = (string) jData["ID"];
                    var strs = allID.Split('_');
                    int chapterID = 0, levelID = 0;
                    if (strs.Length > 1) {
                        int.TryParse(strs[0], out chapterID);
                        int.TryParse(strs[1], out levelID);
                    }
                    info.chapterID = chapterID;
                    info.ID  = levelID;
                    bool isLocked = (bool) jData["isLocked"];
                    info.isLocked = isLocked;

                    levelInfos.Add(info);
                }
            }

            // All plot models are reset, then saved entries are applied on top; plots absent from
            // the file stay at their reset state.
            SavePlotList.Clear();
            PlotManager.instance.ResetAllPlotModel();
            SavePlotList.AddRange(PlotManager.instance.AllPlotModels);
            // Each saved entry is matched by linear search on ID; entries with no matching model
            // are ignored.
            for (int i = 0; i < saveData["SavePlotList"].Count; i++) {
                foreach (var plotModel in SavePlotList) {
                    if ((int) saveData["SavePlotList"][i]["ID"] == plotModel.ID) {
                        plotModel.IsFinished = (bool) saveData["SavePlotList"][i]["IsFinished"];
                        break;
                    }
                }
            }

            SaveCollectionList.Clear();
            CollectionManager.instance.ResetAllCollections();
            SaveCollectionList.AddRange(CollectionManager.instance.AllCollectionModels);
            // Same reset-then-overlay as the plots, matching saved entries by collectionID.
            for (int i = 0; i < saveData["SaveCollectionList"].Count; i++) {
                foreach (var collectionModel in SaveCollectionList) {
                    if ((int) saveData["SaveCollectionList"][i]["ID"] == collectionModel.collectionID) {
                        collectionModel.CollectionState = (CollectionState)((int) saveData["SaveCollectionList"][i]["CollectionState"]);
                        break;
                    }
                }
            }

            SavePosition = JsonMapper.ToObject<LitVector3>((string) saveData["SavePosition"]);
        } catch (Exception e) {
            // Any failure returns false, but fields assigned before the failing key keep their new
            // values and isNewSave is unchanged.
            Debug.Log(e);
            return false;
        }
        // Only a complete load marks the save as not new.
        isNewSave = false;
        return true;
    }

    public void UpdateSaveComponentState() {
        if (String.IsNullOrEmpty(lastLoadJson)) {
            return;
        }
        JsonData saveData = LitJson.JsonMapper.ToObject<LitJson.JsonData>(lastLoadJson);
        try {
            // Each saved component is looked up by ComponentID; IDs not on the current map are
            // skipped, and a missing key is caught and logged.
            for (int i = 0; i < saveData["SaveComponentsData"].Count; i++) {
                int id = (int) saveData["SaveComponentsData"][i]["ComponentID"];
                ComponentBase component = MapCreater.instance.FindComponentByID(id);
                if (component != null) {
                    component.LoadSaveJsonData(saveData["SaveComponentsData"][i]);
                }
            }
        }catch (Exception e) {
            Debug.Log(e);
            Debug.Log("无存储组件");
        }
        
    }

    public void UpdateCarsToLastSavePosition() {
        // Moves all players to the position read at the last load.
        PlayerManager.instance.SetAllPlayersPosition(SavePosition.Parse());
    }

    /// <summary>
    /// 当玩家生成完毕
    /// </summary>
    /// 仅调用不执行代码，因为没有必要了
    public void OnPlayerSpawnCompleted() {

    }

    /// <summary>
    /// The true flag makes any call to this method a compile error.
    /// </summary>
    [Obsolete("过气方法",true)]
    public void LoadSaveJson(string json) {
        SaveModel saveModel = LitJson.JsonMapper.ToObject<SaveModel>(json);

        SavePlotList.AddRange(PlotManager.instance.AllPlotModels);
        SaveCollectionList.AddRange(CollectionManager.instance.AllCollectionModels);

        var lastSaveListPlotModels = saveModel.SavePlotList;
        foreach (var plotModel in lastSaveListPlotModels) {
            foreach (var saveListPlotModel in SavePlotList) {
                if (saveListPlotModel.ID==plotModel.ID)
                {
                    saveListPlotModel.IsFinished = plotModel.IsFinished;
                    break;
                }
            }
        }

        var lastSaveCollectionModels = saveModel.SaveCollectionList;
        foreach (var collectionModel in lastSaveCollectionModels) {
            foreach (var saveListCollectionModel in SaveCollectionList) {
                if (saveListCollectionModel.collectionID == collectionModel.collectionID) {
                    saveListCollectionModel.CollectionState = collectionModel.CollectionState;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// True only when every plot model is finished, and also when the list is empty.
    /// </summary>
    public bool IsClear() {
        foreach (var plotModel in SavePlotList) {
            if (plotModel.IsFinished == false) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Saving lasts from the start of SaveAsync until its final frame yield.
    /// </summary>
    public enum SaveState {
        Ready,
        Saving,
    }
}
