/*
 * Describes one map pack: its GUID, name, difficulty level, ordered map names and description. It
 * converts between the pack's fields and a JSON layout with a "mapPackInfo" object and a
 * "mapPackMapList" array of {"mapName"} entries. Loading a pack from Resources or the file system
 * registers it in static list and GUID-keyed registries. Loading then starts a server sync of the
 * player's progress, score, fastest time and completion count, but only when logged in and not map
 * editing. These stats live in two-slot arrays, and the single-value properties read and write the
 * slot chosen by packType cast to int.
 */
using System.Collections.Generic;
using System.IO;
using CAcidServerCommon.Model;
using LitJson;
using System;
using UnityEngine;

/// <summary>
/// 地图包信息
/// </summary>
[System.Serializable]
public class MapPackInfo
{
    /// <summary>
    /// Invoked after each non-null server reply in UpdateAllTypeUserPlayerInfo.
    /// </summary>
    public delegate void MapPackNetDataUpdated();
    public MapPackNetDataUpdated OnMapPackNetDataUpdated;
    /// <summary>
    /// 全部地图包文件信息列表
    /// </summary>
    public static List<MapPackInfo> AllMapPackInfoList = new List<MapPackInfo>();
    /// <summary>
    /// 全部地图包文件信息字典
    /// </summary>
    public static Dictionary<string, MapPackInfo> AllMapPackInfoDic = new Dictionary<string, MapPackInfo>();
    /// <summary>
    /// Ui处理组件
    /// </summary>
    public MapPackToggleItem uiToggleItem;
    /// <summary>
    /// 当前使用的地图包
    /// </summary>
    public static MapPackInfo CurrentMapPackInfo;
    #region 地图包信息

    public string fileName = string.Empty;
    public string GUID;
    public string packName = string.Empty;
    public int level = 0;
    public bool isLimitMultiPlayer = false;
    public int numberOfMaps = 0;
    public List<string> mapNameList = new List<string>();
    public string describe = string.Empty;

    /// <summary>
    /// Its int value indexes the two-element stat arrays, so only values 0 and 1 work with score,
    /// progress, fastSceond and completeTimes; any other value throws IndexOutOfRangeException.
    /// </summary>
    public MapPackType packType;
    #endregion

    /// <summary>
    /// 保存当前地图包到文本
    /// </summary>
    /// <returns></returns>
    public string SaveMapPack(bool writeText = false, string fileName = "")
    {
        JsonData mapPackData = new JsonData();
        JsonData mapPackInfo = new JsonData();
        JsonData mapPackMapList = new JsonData();
        mapPackInfo["GUID"] = GUID;
        mapPackInfo["packName"] = packName;
        mapPackInfo["level"] = level;
        // numberOfMaps is recomputed from the list before writing, so three names give
        // "numberOfMaps": 3 and three {"mapName"} entries. fileName, packType and
        // isLimitMultiPlayer are not written.
        numberOfMaps = mapNameList.Count;
        mapPackInfo["numberOfMaps"] = numberOfMaps;
        mapPackInfo["describe"] = describe;

        for (int i = 0; i < numberOfMaps; i++)
        {
            JsonData mapNameData = new JsonData();
            mapNameData["mapName"] = mapNameList[i];
            mapPackMapList.Add(mapNameData);
        }
        mapPackData["mapPackInfo"] = mapPackInfo;
        mapPackData["mapPackMapList"] = mapPackMapList;

        string _jsonStr = JsonMapper.ToJson(mapPackData);

        if (writeText)
        {
            string path = CommonTools.MAPPACK_FILE_PATH;
            string suffix = ".pack";
            // The fileName argument (empty by default) overwrites this.fileName before writing.
            // Story edit mode switches the folder and uses .json instead of .pack. The JSON string
            // is returned either way.
            this.fileName = fileName;
            if (MapCreater.instance.IsStoryEditMode)
            {
                path = CommonTools.STORY_MAPPACK_FILE_PATH;
                suffix = ".json";
            }
            TelvaTix.WriteFile(path, this.fileName + suffix, _jsonStr);
        }
        return _jsonStr;
    }

    /// <summary>
    /// 读取地图包文件
    /// </summary>
    /// <param name="filePath">文件路径</param>
    /// <param name="fileType">文件类型</param>
    public void GetMapPackInfoInJson(string filePath, MapFileType fileType = MapFileType.FileSystem)
    {
        string info = string.Empty;
        if (fileType == MapFileType.Resources)
        {
            // Resources.Load takes the path relative to a Resources folder, without extension.
            TextAsset _fileReader = Resources.Load(filePath) as TextAsset;
            info = _fileReader.text;
        }
        else
        {
            string _textVer;
            info = CommonTools.ReadTextAndroid(filePath, out _textVer);
        }
        JsonData _data = JsonMapper.ToObject(info);
        // For example, ".../forest.pack" gives "forest".
        fileName = Path.GetFileNameWithoutExtension(filePath);

        JsonData _mapPackData = _data["mapPackInfo"];
        // Fields are read in order, so if one cast throws, the fields after it keep their previous
        // values. The exception is logged and not rethrown.
        try
        {
            GUID = (string)_mapPackData["GUID"];
            packName = (string)_mapPackData["packName"];
            level = (int)_mapPackData["level"];
            numberOfMaps = (int)_mapPackData["numberOfMaps"];
            describe = (string)_mapPackData["describe"];
        }
        catch (Exception _e)
        {
            UnityEngine.Debug.Log(_e);
        }

        JsonData _mapPackMapList = _data["mapPackMapList"];
        // The count comes from the header, not from the array length. Names are appended to any
        // already in mapNameList.
        for (int i = 0; i < numberOfMaps; i++)
        {
            mapNameList.Add((string)_mapPackMapList[i]["mapName"]);
        }

        //加入文件系统

        if (!AllMapPackInfoList.Contains(this))
        {
            AllMapPackInfoList.Add(this);
        }

        // TryGetValue-style lookups in GetMapPackInfo depend on GUID being set here; Dictionary
        // throws ArgumentNullException for a null key.
        if (!AllMapPackInfoDic.ContainsKey(GUID))
        {
            AllMapPackInfoDic.Add(GUID, this);
        }
        // Starts the server sync for this pack now that its GUID is known.
        UpdateAllTypeUserPlayerInfo();
    }

    public static string GetNewGuid()
    {
        // The "N" format gives 32 hex digits with no hyphens.
        return Guid.NewGuid().ToString("N");
    }

    /// <summary>
    /// 获取地图包信息
    /// </summary>
    /// <param name="guid"></param>
    /// <returns></returns>
    public static MapPackInfo GetMapPackInfo(string guid)
    {
        MapPackInfo _info = null;
        // Leaves _info null when the GUID is not registered.
        AllMapPackInfoDic.TryGetValue(guid, out _info);
        return _info;
    }

    /// <summary>
    /// 是否可用
    /// </summary>
    /// <returns></returns>
    public bool IsUseable()
    {
        // Requires a name, a GUID and at least one map; NotNull checks only the first two.
        if (string.IsNullOrEmpty(packName)
            || string.IsNullOrEmpty(GUID)
            || mapNameList.Count <= 0
            )
        {
            return false;
        }
        return true;
    }

    public bool NotNull()
    {
        if (string.IsNullOrEmpty(packName) || string.IsNullOrEmpty(GUID))
        {
            return false;
        }
        return true;
    }
    public string displayPackName
    {
        get
        {
            string value = string.Empty;
            try
            {
                // packName is used as a localization key; if the lookup throws
                // KeyNotFoundException, the raw name is shown instead.
                value = L10NManager.instance[packName];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                value = packName;
            }
            return value;
        }
    }

    public string displayDesc
    {
        get
        {
            string value = string.Empty;
            try
            {
                // Same fallback as displayPackName, using describe as the key.
                value = L10NManager.instance[describe];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                value = describe;
            }
            return value;
        }
    }

    #region 同步信息

    /// <summary>
    /// 是否正在同步数据
    /// </summary>
    public bool isSyncData;

    /// <summary>
    /// 分数 0为活动 1为挑战
    /// </summary>
    /// <value>The score.</value>
    public int score
    {
        get
        {
            return scoreArr[(int)packType];
        }
        set
        {
            scoreArr[(int)packType] = value;
        }
    }


    /// <summary>
    /// 进度
    /// </summary>
    /// <value>The progress.</value>
    public int progress
    {
        get
        {
            return progressArr[(int)packType];
        }
        set
        {
            progressArr[(int)packType] = value;
        }
    }

    /// <summary>
    /// 最快用时
    /// </summary>
    /// <value>The fast sceond.</value>
    public int fastSceond
    {
        get
        {
            return fastSceondArr[(int)packType];
        }
        set
        {
            fastSceondArr[(int)packType] = value;
        }
    }

    /// <summary>
    /// 完成次数
    /// </summary>
    /// <value>The complete times.</value>
    public int completeTimes
    {
        get
        {
            return completeTimesArr[(int)packType];
        }
        set
        {
            completeTimesArr[(int)packType] = value;
        }
    }

    /// <summary>
    /// 进度
    /// </summary>
    public int[] progressArr = new int[2];

    /// <summary>
    /// 分数 0为活动 1为挑战
    /// </summary>
    public int[] scoreArr = new int[2];

    /// <summary>
    /// 最快用时
    /// </summary>
    public int[] fastSceondArr = new int[2];

    /// <summary>
    /// 完成次数
    /// </summary>
    public int[] completeTimesArr = new int[2];

    /// <summary>
    /// 是否已同步过数据 
    /// </summary>
    public bool[] syncStateArr = new bool[2];


    /// <summary>
    /// 更新数据 某个类型的进度分数
    /// </summary>
    public void ChangeSyncData(int type)
    {
        // The type argument picks which sync flag is checked, while packType only chooses the log
        // message. The UI is notified only if that slot has been synced, and pack types other than
        // Normal and Elite do nothing.
        if (packType == MapPackType.Normal)
        {
            if (!syncStateArr[type])
            {
                UnityEngine.Debug.Log("没有同步过普通数据");
                return;
            }
            else
            {
                if (uiToggleItem != null)
                {
                    uiToggleItem.OnModelUpdateDataOk();
                }
            }
        }
        else if (packType == MapPackType.Elite)
        {
            if (!syncStateArr[type])
            {
                UnityEngine.Debug.Log("没有同步过挑战数据");
                return;
            }
            else
            {
                if (uiToggleItem != null)
                {
                    uiToggleItem.OnModelUpdateDataOk();
                }
            }

        }
    }

    /// <summary>
    /// 更新玩家数据 进度 分数 以及完成时间
    /// </summary>
    public void UpdateAllTypeUserPlayerInfo(int updateIndex = -1)
    {
        // Only the slot of the current packType is reset; fastSceond and completeTimes are left as
        // they were.
        progress = 0;
        score = 0;
        if (GameConfig.gameMode != GameMode.MapEditing && UserInfoManager.instance.hasLogin)
        {
            //同步该地图包的进度
            isSyncData = true;
            // There is one pending count per request. The first reply takes 2 to 1 and keeps
            // isSyncData true, and the second takes 1 to 0 and clears it, even when info is null.
            int _pendingCount = 2;

            new MapPackRequestSendHandle().DownloadMapPackExtraInfo(GUID, 0, delegate (PlayerMapInfo info)
            {
                isSyncData = --_pendingCount > 0;
                // A null reply leaves the slot and its sync flag unchanged and notifies no one.
                if (info == null)
                {
                    UnityEngine.Debug.Log("没有信息");
                    return;
                }
                progressArr[0] = info.MapProgress;
                scoreArr[0] = info.Score;
                fastSceondArr[0] = info.FastSecond;
                completeTimesArr[0] = info.CompleteTimes;
                syncStateArr[0] = true;

            if (uiToggleItem != null)
            {
                uiToggleItem.OnModelUpdateDataOk();
            }

            if (OnMapPackNetDataUpdated != null)
            {
                OnMapPackNetDataUpdated();
            }
            });

            new MapPackRequestSendHandle().DownloadMapPackExtraInfo(GUID, 1, delegate (PlayerMapInfo info)
            {
                isSyncData = --_pendingCount > 0;
                if (info == null)
                {
                    UnityEngine.Debug.Log("没有信息");
                    return;
                }
                progressArr[1] = info.MapProgress;
                scoreArr[1] = info.Score;
                fastSceondArr[1] = info.FastSecond;
                completeTimesArr[1] = info.CompleteTimes;
                syncStateArr[1] = true;
                if (uiToggleItem != null)
                {
                    uiToggleItem.OnModelUpdateDataOk();
                }

            if (OnMapPackNetDataUpdated != null)
            {
                OnMapPackNetDataUpdated();
            }
            });
        }

    }

    #endregion

    /// <summary>
    /// 通过地图名查找地图路径
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static string FindMapPathByName(string name)
    {
        string type = ".ewmap";
        // Matches any listed entry containing ".ewmap" whose name without extension equals name
        // exactly. It returns MAP_FILE_PATH plus the entry as listed, or an empty string when
        // nothing matches.
        string[] paths = AndroidAPI.GetStreamingAssetsFiles("Maps");
        foreach (var path in paths)
        {
            if (path.Contains(type) && Path.GetFileNameWithoutExtension(path) == name)
            {
                return CommonTools.MAP_FILE_PATH + path;
            }
        }
        return string.Empty;
    }

    public bool CheckUnLockState()
    {
        // These four checks return true unconditionally.
        return true;
    }

    public bool CheckNormLockState()
    {
        return true;
    }

    public bool CheckEliteLockState()
    {
        return true;
    }

    public bool CheckMapPack()
    {
        return true;
    }

    public static string GetLevelString(int level)
    {
        string _value = string.Empty;
        // Levels 0, 1 and 2 map to the easy, normal and hard label keys, and any other value maps
        // to unknown.
        switch (level)
        {
            case 0:
                _value = L10NManager.instance["ui_label_easy"];
                break;
            case 1:
                _value = L10NManager.instance["ui_label_normal"];
                break;
            case 2:
                _value = L10NManager.instance["ui_label_hard"];
                break;
            default:
                _value = L10NManager.instance["ui_label_unknown"];
                break;
        }
        return _value;
    }
}
