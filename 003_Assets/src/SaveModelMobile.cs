/*
 * Versioned mobile save holding level progress and each collectible's state in one JSON file. Save
 * writes version, level IDs and, when CollectionManager exists, an object keyed by collection ID.
 * ReadFromJson applies data only for SAVE_VERSION, writing states straight onto
 * CollectionManager's models. A missing file, a parse error or a missing key falls back to Reset
 * defaults.
 */
using LitJson;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SaveModelMobile
{
    /// <summary>
    /// The only version ReadFromJson applies.
    /// </summary>
    private const int SAVE_VERSION = 1; // 存档版本

    public int version { get; set; }
    public int lastPlayedLevelID { get; set; }
    public int unlockedLevelID { get; set; }

    /// <summary>
    /// Collection states as JSON, keyed by ID string; null after Reset or when the file has none.
    /// </summary>
    public JsonData collectionData { get; set; }

    public string filePath { get; private set; }

    public SaveModelMobile() {
        // The parameterless form leaves the path empty.
        filePath = string.Empty;
    }
    public SaveModelMobile(string filePath) {
        this.filePath = filePath;
    }

    public void Save() {
        JsonData jsonData = new JsonData();

        jsonData["version"] = version;
        jsonData["lastPlayedLevelID"] = lastPlayedLevelID;
        jsonData["unlockedLevelID"] = unlockedLevelID;

        if (CollectionManager.instance != null) {
            collectionData = new JsonData();
            List<CollectionModel> allModels = CollectionManager.instance.AllCollectionModels;
            for (int i = 0; i < allModels.Count; i++) {
                var collectionModel = allModels[i];
                // Each entry looks like {"3":{"state":1}} for collectible 3 with state value 1.
                collectionData[collectionModel.collectionID.ToString()] = new JsonData();
                collectionData[collectionModel.collectionID.ToString()]["state"] = (int) collectionModel.CollectionState;
            }
            jsonData["collectionData"] = collectionData;
        }

        string jsonContent = jsonData.ToJson();
        File.WriteAllText(filePath, jsonContent);
        Debug.Log("存档保存成功");
    }

    public void ReadFromJson() {
        if (File.Exists(filePath)) {
            string jsonContent = File.ReadAllText(filePath);
            try {
                var jsonData = JsonMapper.ToObject(jsonContent);
                // Version is read first because it decides which fields are read.
                version = (int) jsonData["version"];
                switch (version) {
                    case SAVE_VERSION:
                        lastPlayedLevelID = (int) jsonData["lastPlayedLevelID"];
                        unlockedLevelID = (int) jsonData["unlockedLevelID"];
                        collectionData = UnityExtendAPI.Contains(jsonData, "collectionData") ? jsonData["collectionData"] : null;

                        var allModels = CollectionManager.instance.AllCollectionModels;
                        // A null collectionData skips the loop entirely.
                        for (int i = 0; collectionData != null && i < allModels.Count; i++) {
                            var model = allModels[i];
                            // IDs not in the file keep their current state.
                            if (UnityExtendAPI.Contains(collectionData, model.collectionID.ToString()))
                                model.CollectionState = (CollectionState) (int) collectionData[model.collectionID.ToString()]["state"];
                        }

                        break;

                    // Any other version only sets version and leaves the remaining fields
                    // unchanged.
                    default:
                        break;
                }
            } catch (JsonException je) {
                Debug.LogError("存档文件异常：" + je);
                // Reset changes only these fields; collectible states already on the models stay
                // as they are.
                Reset();
            } catch (KeyNotFoundException ke) {
                Debug.LogError("存档文件异常：" + ke);
                Reset();
            }
        } else {
            Reset();
        }
    }

    public void Load() {
        ReadFromJson();
    }

    public void Reset() {
        version = SAVE_VERSION;
        // Defaults start with level 1 as both last played and unlocked.
        lastPlayedLevelID = 1;
        unlockedLevelID = 1;
        collectionData = null;
    }
}
