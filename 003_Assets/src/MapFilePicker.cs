/*
 * Lets the room creator pick a multiplayer map pack and counts how many packs have been cleared.
 * LoadData fills a static list that every picker shares. InitScrollView makes one toggle per pack
 * in a single group and turns the first one on, so a pack is chosen as soon as the list is built.
 * The static counters reload the list themselves when it is empty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 创建房间时的地图包选择面板，同时统计所有多人地图包的通关情况
/// </summary>
public class MapFilePicker : TogglePickerBase
{
    /// <summary>
    /// 所有多人地图包
    /// </summary>
    private static List<MapPackInfo> s_AllMapPackInfos = new List<MapPackInfo>();

    [HideInInspector]
    public MapPackInfo currentMapPackInfo;

    /// <summary>
    /// 当前地图包的第一张地图
    /// </summary>
    [HideInInspector]
    public MapFileInfo currentMapFileInfo;

    /// <summary>
    /// 当前地图包找不到地图文件
    /// </summary>
    public bool noneMapFile
    {
        get { return currentMapFileInfo == null || string.IsNullOrEmpty(currentMapFileInfo.mapFilePath); }
    }

    public override void LoadData()
    {
        s_AllMapPackInfos = CommonTools.LoadMapPackData(false);
    }

    protected override void InitScrollView()
    {
        base.InitScrollView();
        List<MapPackToggleItem> items = new List<MapPackToggleItem>();
        foreach (MapPackInfo packInfo in s_AllMapPackInfos)
        {
            MapPackToggleItem item = Instantiate(toggleItemPrefab, m_ContentTran, false).GetComponent<MapPackToggleItem>();
            item.model = packInfo;
            packInfo.uiToggleItem = item;
            item.toggle.group = m_ToggleGroup;
            // The group also sends false to the toggle being turned off, and only the true event
            // selects a pack.
            item.toggle.onValueChanged.AddListener(isOn =>
            {
                if (isOn)
                {
                    SelectMapPack(packInfo);
                }
            });
            items.Add(item);
        }

        if (items.Count > 0)
        {
            items[0].toggle.isOn = true;
        }
    }

    private void SelectMapPack(MapPackInfo packInfo)
    {
        currentMapPackInfo = packInfo;
        // Cleared first so that a pack without maps leaves no earlier map behind, and noneMapFile
        // then reports true.
        currentMapFileInfo = null;
        if (packInfo.mapNameList.Count > 0)
        {
            string mapName = packInfo.mapNameList[0];
            currentMapFileInfo = new MapFileInfo(mapName, MapPackInfo.FindMapPathByName(mapName));
        }

        if (MapPackDataPanel.instance != null)
        {
            MapPackDataPanel.instance.UpdateShow(packInfo);
        }
    }

    private static List<MapPackInfo> allMapPackInfos
    {
        get
        {
            // An empty list counts as not loaded, so with zero packs every read triggers a reload.
            if (s_AllMapPackInfos.Count == 0)
            {
                s_AllMapPackInfos = CommonTools.LoadMapPackData(false);
            }
            return s_AllMapPackInfos;
        }
    }

    public static int GetAllMapPackCount()
    {
        return allMapPackInfos.Count;
    }

    /// <summary>
    /// 普通模式与挑战模式各通关过的地图包数，任一份已加载的同GUID地图包信息通关过即算
    /// </summary>
    public static void GetMapPackProgress(out int normalCount, out int eliteCount)
    {
        normalCount = 0;
        eliteCount = 0;
        foreach (MapPackInfo packInfo in allMapPackInfos)
        {
            // Entries that share the GUID count as one pack: if any of them has a positive count
            // for a mode, that mode goes up by 1. For example, two entries with Normal counts 0
            // and 3 add 1 to normalCount.
            List<MapPackInfo> loaded = MapPackInfo.AllMapPackInfoList.FindAll(info => info.GUID == packInfo.GUID);
            if (loaded.Exists(info => info.completeTimesArr[(int)MapPackType.Normal] > 0))
            {
                normalCount++;
            }
            if (loaded.Exists(info => info.completeTimesArr[(int)MapPackType.Elite] > 0))
            {
                eliteCount++;
            }
        }
    }
}
