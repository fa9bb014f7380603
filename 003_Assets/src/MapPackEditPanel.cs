/*
 * Editor panel for building a map pack. It lists all map files, lists the maps already in the
 * pack, and binds the name, description, level and GUID fields to currentMapPackInfo. Adding or
 * removing a map edits currentMapPackInfo.mapNameList and then calls UpdateSelectedMapsInPack,
 * which rebuilds mSelectedFileInfos from that list before redrawing. Toggle callbacks set
 * currentMapFileInfo and currentMapFileInfo_Selected, which the add and remove buttons read. Most
 * listeners, and ShowMapPackDetails, work on currentMapPackInfo as it stands, so it is the object
 * that creating, loading and saving share.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Events;

public class MapPackEditPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; IsEditAnyMapPack and MapPackLoadPanel reach this panel through it.
    /// </summary>
    public static MapPackEditPanel instance;
    public GameObject window;
    public Button addButton;
    public Button removeButton;
    public GameObject noneMapFileLabelInList;
    public GameObject noneMapFileLabelInSelected;

    /// <summary>
    /// All map files returned by CommonTools.LoadMapData; toggle callbacks index into this list by
    /// row position.
    /// </summary>
    private List<MapFileInfo> mAllMapFileInfos = new List<MapFileInfo>();

    /// <summary>
    /// Rebuilt with one entry per name in currentMapPackInfo.mapNameList, in the same order.
    /// </summary>
    private List<MapFileInfo> mSelectedFileInfos = new List<MapFileInfo>();

    public MapFileInfo currentMapFileInfo;

    public MapFileInfo currentMapFileInfo_Selected;

    public MapPackInfo currentMapPackInfo;

    public List<MapPackInfo> mAllMapPakcInfos = new List<MapPackInfo>();

    public Dictionary<string, string> mapPackDictionary_NameGuid = new Dictionary<string, string>();

    public ScrollRect scrollViewList;

    public ScrollRect scrollViewSelected;

    public GameObject mapInfoUIPrefab;

    public GameObject mapPackUIPrefab;

    public Transform mapListContentTran;

    public Transform mapSelectedContentTran;

    public MapPackImageSelector selectorPanel;

    public InputField mapPackNameInput;
    public InputField mapPackGuidInput;
    public InputField mapPackDescribeInput;
    public Dropdown mapPackLevel;

    public Button newGuidButton;

    private void Awake()
    {
        instance = this;
        // Awake runs once per component, so listeners are added once and stay in place across
        // disable and enable.
        RegistAction();
    }

    /// <summary>
    /// 创建新的地图包
    /// </summary>
    public void OnCreateNewMapPackClick()
    {
        // A fresh pack gets a new GUID, level 0 and an empty name list; the redraws below make the
        // UI match it.
        currentMapPackInfo = new MapPackInfo();

        currentMapPackInfo.GUID = MapPackInfo.GetNewGuid();

        currentMapPackInfo.packName = string.Empty;
        currentMapPackInfo.isLimitMultiPlayer = false;
        currentMapPackInfo.level = 0;
        currentMapPackInfo.mapNameList = new List<string>();

        print("新建完毕");

        LoadMapsData();

        ShowMapData();

        UpdateSelectedMapsInPack();

        ShowMapPackDetails();
    }

    public void OnSaveMapPackClick()
    {
        if (currentMapPackInfo.IsUseable())
        {
            // Pre-fills the dialog with the pack's existing file name, or a default name for a
            // pack that has none.
            string inputName = string.IsNullOrEmpty(currentMapPackInfo.fileName) ? "新的地图包-1" : currentMapPackInfo.fileName;

            InputBox.ShowSingleWithOutSubTitle("输入地图包文件名", inputName, string.Empty, false,
                (fileName)=> {
                    // An empty name is rejected with a hint and nothing is written; saving happens
                    // only inside this callback, after the user confirms.
                    if (string.IsNullOrEmpty(fileName))
                    {
                        MessageBox.ShowHint("错误", "地图包文件名不能为空");
                        return;
                    }
                    currentMapPackInfo.SaveMapPack(true, fileName);
                    MessageBox.ShowHint("消息", "保存成功~");
                });



        }
        else
        {
            MessageBox.ShowHint("错误", "1.请保证地图包显示名称不为空\t\n2.保证地图数量大于1\t");
        }
    }

    public void Show()
    {
        window.gameObject.SetActive(true);
    }

    public void RegistAction()
    {
        //add
        addButton.onClick.AddListener(
               () =>
               {
                   // Adds only a selected map with a name that is not yet in the pack, so
                   // mapNameList never gets a duplicate name from this button.
                   if (currentMapFileInfo != null && !string.IsNullOrEmpty(currentMapFileInfo.mapName))
                   {
                       if (!currentMapPackInfo.mapNameList.Contains(currentMapFileInfo.mapName))
                       {
                           print("添加地图：" + currentMapFileInfo.mapName+"->"+currentMapPackInfo.displayPackName);
                           currentMapPackInfo.mapNameList.Add(currentMapFileInfo.mapName);

                           UpdateSelectedMapsInPack();
                       }
                       else
                       {
                           print("已经添加过该地图");
                       }
                   }
                   else
                   {
                       print("选择为空");
                   }
               }
           );

        //remove
        removeButton.onClick.AddListener(
               () =>
               {
                   if (currentMapFileInfo_Selected != null && !string.IsNullOrEmpty(currentMapFileInfo_Selected.mapName))
                   {
                       if (currentMapPackInfo.NotNull())
                       {
                           // The selection must still be found in mSelectedFileInfos; List.Remove
                           // below then drops only the first entry with that name.
                           if (!mSelectedFileInfos.Contains(currentMapFileInfo_Selected))
                           {
                               return;
                           }
                           print("删除地图：" + currentMapFileInfo_Selected.mapName + "->" + currentMapPackInfo.displayPackName);
                           currentMapPackInfo.mapNameList.Remove(currentMapFileInfo_Selected.mapName);

                           UpdateSelectedMapsInPack();
                       }
                       else
                       {
                           print("无正在编辑的地图包");
                       }
                   }
                   else
                   {
                       print("选择为空");
                   }
               }
           );
        //level
        mapPackLevel.onValueChanged.AddListener(
               (value) =>
               {
                   print("地图难度修改：" + value);
                   // The dropdown index is stored directly as the level, and ShowMapPackDetails
                   // writes the level back as the index, so options and levels correspond one to
                   // one.
                   currentMapPackInfo.level = value;
               }
           );

        //name
        mapPackNameInput.onEndEdit.AddListener(
               (str) =>
               {
                   print("地图名字修改：" + str);
                   // onEndEdit fires when editing finishes, not on every keystroke.
                   currentMapPackInfo.packName = str;
               }
           );

        //desc
        mapPackDescribeInput.onEndEdit.AddListener(
              (str) =>
              {
                  print("地图描述修改：" + str);
                  currentMapPackInfo.describe = str;
              }
          );

        //create  new guid
        newGuidButton.onClick.AddListener(
            () =>
            {
                // After regenerating the GUID, the fields are refreshed so mapPackGuidInput shows
                // the new value.
                currentMapPackInfo.GUID = MapPackInfo.GetNewGuid();
                ShowMapPackDetails();
            });
    }

    void OnEnable()
    {
        // Each enable reloads the pack and map lists from storage and redraws the map list and
        // details.
        LoadAllMapPacksData();
        LoadMapsData();
        ShowMapData();
        ShowMapPackDetails();
    }

    public void UpdateSelectedMapsInPack()
    {
        LoadMapsData_Selected();
        ShowSelectedMapDataByPackInfo();
    }

    //获取地图数据
    public void LoadMapsData()
    {
        // Clear plus AddRange keeps the same list instance that the toggle callbacks index into.
        mAllMapFileInfos.Clear();
        mAllMapFileInfos.AddRange(CommonTools.LoadMapData(false));
    }

    //获取地图包内的数据
    public void LoadMapsData_Selected()
    {
        mSelectedFileInfos.Clear();
        // A null pack leaves the list empty. Otherwise each name becomes a MapFileInfo whose path
        // comes from FindMapPathByName.
        if (currentMapPackInfo != null)
        {
            for (int i = 0; i < currentMapPackInfo.mapNameList.Count; i++)
            {
                mSelectedFileInfos.Add(new MapFileInfo(currentMapPackInfo.mapNameList[i], MapPackInfo.FindMapPathByName(currentMapPackInfo.mapNameList[i])));
            }
        }
    }

    //获取所有地图包数据
    public void LoadAllMapPacksData()
    {
        mAllMapPakcInfos.Clear();
        mAllMapPakcInfos.AddRange(CommonTools.LoadMapPackData(false));
    }

    //获取某个地图包数据
    public void LoadMapPackData(MapPackInfo packInfo)
    {
        // Stores the passed object itself, so edits made here change that same MapPackInfo
        // instance.
        currentMapPackInfo = packInfo;

        LoadMapsData();
        ShowMapData();

        ShowMapPackData();
    }


    /// <summary>
    /// 绘制地图列表
    /// </summary>
    public void ShowMapData()
    {
        List<Toggle> toggles = new List<Toggle>();
        //清空列表
        UnityExtendAPI.RemoveChildren(mapListContentTran);
        for (int i = 0; i < mAllMapFileInfos.Count; i++)
        {
            GameObject itemUIGo = GameObject.Instantiate(mapInfoUIPrefab, mapListContentTran, false) as GameObject;
            Toggle toggle = itemUIGo.GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(
                (bool isOn) =>
                {
                    // By the time any toggle changes, the shared toggles list holds every row, so
                    // IndexOf gives the row's position in mAllMapFileInfos. Switching a toggle off
                    // clears the selection.
                    currentMapFileInfo = isOn ? mAllMapFileInfos[toggles.IndexOf(toggle)] : null;
                }
                );
            toggle.GetComponent<MapFileToggleItem>().model = mAllMapFileInfos[i];
            toggle.group = mapListContentTran.GetComponent<ToggleGroup>();
            toggles.Add(toggle);
        }

        // With at least one map, the first row is switched on as the default selection; with none,
        // the empty-list label is left as it was.
        if (toggles.Count > 0)
        {
            noneMapFileLabelInList.SetActive(false);
            toggles[0].isOn = true;
        }
    }

    //用地图包内的数据
    public void ShowSelectedMapDataByPackInfo()
    {
        // Same pattern as ShowMapData, but built from the pack's maps and driving
        // currentMapFileInfo_Selected.
        List<Toggle> toggles = new List<Toggle>();
        //清空列表
        UnityExtendAPI.RemoveChildren(mapSelectedContentTran);
        for (int i = 0; i < mSelectedFileInfos.Count; i++)
        {
            GameObject itemUIGo = GameObject.Instantiate(mapInfoUIPrefab, mapSelectedContentTran, false) as GameObject;
            Toggle toggle = itemUIGo.GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(
                (bool isOn) =>
                {
                    currentMapFileInfo_Selected = isOn ? mSelectedFileInfos[toggles.IndexOf(toggle)] : null;
                }
                );
            toggle.GetComponent<MapFileToggleItem>().model = mSelectedFileInfos[i];
            toggle.group = mapSelectedContentTran.GetComponent<ToggleGroup>();
            toggles.Add(toggle);
        }

        if (toggles.Count > 0)
        {
            noneMapFileLabelInSelected.SetActive(false);
            toggles[0].isOn = true;
        }
    }

    //绘制地图包
    public void ShowMapPackData()
    {

        // Same as UpdateSelectedMapsInPack followed by ShowMapPackDetails.
        LoadMapsData_Selected();
        ShowSelectedMapDataByPackInfo();

        ShowMapPackDetails();
    }

    //地图包详细信息显示
    public void ShowMapPackDetails()
    {
        // Writes the model into the fields. Setting mapPackLevel.value can raise its
        // onValueChanged listener, which stores the same level back.
        mapPackDescribeInput.text = currentMapPackInfo.describe;
        mapPackNameInput.text = currentMapPackInfo.packName;
        mapPackGuidInput.text = currentMapPackInfo.GUID;
        mapPackLevel.value = currentMapPackInfo.level;
    }

    /// <summary>
    /// 是否编辑过地图包
    /// </summary>
    /// <returns></returns>
    public static bool IsEditAnyMapPack()
    {
        // True while a pack object is being edited; this relies on instance having been set by
        // Awake.
        return instance.currentMapPackInfo.NotNull();
    }
}
