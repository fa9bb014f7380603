/*
 * Loads collectible definitions from a CSV table into a list and an ID-keyed dictionary that share
 * the same model objects, and tracks how many have been found. PlayerGetCollection moves an
 * unfound item to NewGet, recounts found items, unlocks an achievement or plays an info line when
 * the count hits a threshold, and raises OnCollectionCountChange. ChangeModelState also refreshes
 * the collection panel when one exists. Save code copies AllCollectionModels by reference, so
 * state set here is what gets saved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 收藏管理器，管理收藏列表的一些操作
/// </summary>
public class CollectionManager : MonoBehaviour {

    /// <summary>
    /// Singleton reference assigned in Awake, so it is usable from other objects' Start.
    /// </summary>
    public static CollectionManager instance { get; private set; }

    /// <summary>
    /// 参数表示已经找到的收藏物数量
    /// </summary>
    public static event Action<int> OnCollectionCountChange;

    /// <summary>
    /// Set only after every CSV row has been added.
    /// </summary>
    public bool HasLoaded;

    public List<CollectionModel> AllCollectionModels = new List<CollectionModel>();

    /// <summary>
    /// Keyed by collectionID; an ID must be unique, because Dictionary.Add throws on a repeat.
    /// </summary>
    public Dictionary<int, CollectionModel> CollectionModelDict = new Dictionary<int, CollectionModel>();

    private void Awake() {
        instance = this;
    }

    private void Start() {
        LoadAllCollectionModels();
    }


    /// <summary>
    /// 改变收藏物的状态
    /// </summary>
    /// <param name="model"></param>
    /// <param name="newState"></param>
    public void ChangeModelState(CollectionModel model, CollectionState newState) {
        model.CollectionState = newState;
        if (CollectionPanel.instance != null) {
            CollectionPanel.instance.UpdateModelState();
        }
    }

    /// <summary>
    /// 加载表格的方式加载所有的收集物
    /// </summary>
    public void LoadAllCollectionModels() {
        CsvStreamReader reader = new CsvStreamReader(GameConfig.COLLECTIONS_FILE_PATH, System.Text.Encoding.UTF8);
        // Reader rows are 1-based here (readerIndex = i + 1), and row 1 is the header, so data
        // starts at row 2; columns 1 to 8 map to the fields below, and int.Parse throws on a
        // non-numeric ID, type or car cell.
        for (int i = 0; i < reader.RowCount; i++) {
            int readerIndex = i + 1;
            if (readerIndex == 1) continue;
            var model = new CollectionModel() {
                collectionID = int.Parse(reader[readerIndex, 1]),
                    collectionKey = reader[readerIndex, 2],
                    iconName = reader[readerIndex, 3],
                    describeKey = reader[readerIndex, 4],
                    detailDescribeKey = reader[readerIndex, 5],
                    collectionType = (CollectionType)int.Parse(reader[readerIndex, 6]),
                    showWordKey = reader[readerIndex, 7],
                    correlationCarID = int.Parse(reader[readerIndex, 8])
            };

            AllCollectionModels.Add(model);
            // Runs after the list Add, so a duplicate ID throws with the model already in
            // AllCollectionModels.
            CollectionModelDict.Add(model.collectionID, model);
        }
        HasLoaded = true;
    }

    /// <summary>
    /// 在所有的收集物中找到对应ID的物品
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public CollectionModel FindCollectionModelById(int id) {
        CollectionModel result = null;
        CollectionModelDict.TryGetValue(id, out result);
        return result;
    }

    /// <summary>
    /// 获得收集物体
    /// </summary>
    /// <param name="collectionId"></param>
    public CollectionModel PlayerGetCollection(int collectionId) {
        var model = FindCollectionModelById(collectionId);
        // An unknown ID yields null, but the count check and the event below still run and null is
        // returned.
        if (model != null) {
            //如果是没有描述的，那么设置为新获得，如果已经查看过，那么不给状态（保持 HadRead） 
            if (model.CollectionState == CollectionState.NotFind) {
                ChangeModelState(model, CollectionState.NewGet);
            }
        }

        int count = GetFoundModelCount();
        // Thresholds are tested against the recounted total, as an else-if chain so at most one
        // fires per call; with 9 collectibles the half mark is CeilToInt(4.5) = 5, and a call at
        // an already reached count such as 1 runs its branch again.
        if (count == 1) {
            SteamConnector.UnlockAchievement(Achievement.ACH_GET_ONE_COLLECTION);
            List<ActionBase> actionList = new List<ActionBase>();
            actionList.Add(new InfoAction() {InfoModel     = new InfoModel() {TalkLastTime = 2f, TalkTextKey = "story_newinfo_15"}, ActionLastTime = 2f});
            ActionGroupController.instance.PlayerActionList(actionList);
        } else if (count == Mathf.CeilToInt(AllCollectionModels.Count * 0.5f)) {
            SteamConnector.UnlockAchievement(Achievement.ACH_GET_HARF_COLLECTIONS);
        } else if (count == AllCollectionModels.Count) {
            SteamConnector.UnlockAchievement(Achievement.ACH_GET_ALL_COLLECTIONS);
        }
        if (OnCollectionCountChange != null) {
            OnCollectionCountChange(count);
        }
        return model;
    }

    /// <summary>
    /// 重置全部的搜集物
    /// </summary>
    public void ResetAllCollections() {
        // Sets state directly, so neither the panel nor OnCollectionCountChange is notified.
        foreach (var model in AllCollectionModels) {
            model.CollectionState = CollectionState.NotFind;
        }
    }

    /// <summary>
    /// 获得已经被找到的收集物的数量
    /// </summary>
    /// <returns></returns>
    public int GetFoundModelCount() {
        int count = 0;
        foreach (var model in AllCollectionModels) {
            // Both NewGet and HadRead count as found.
            if (model.CollectionState != CollectionState.NotFind) {
                count++;
            }
        }
        return count;
    }
}
