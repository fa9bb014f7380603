/*
 * Lists saved map packs as toggles, keeps the chosen one in currentMapPackInfo, and offers load
 * and delete behind confirmation dialogs. Loading hands the chosen pack to
 * MapPackEditPanel.instance.LoadMapPackData and closes this panel. Deleting removes the pack file,
 * then reloads and redraws the list. Start registers the button listeners and draws the list, and
 * MapPackToolsBar calls UpdateModelAndShow before each opening.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

public class MapPackLoadPanel : MonoBehaviour
{ 
    public static MapPackLoadPanel instance;
    public Button loadButton;
    public Button closeButton;
    public Button delectButton;

    public MapPackInfo currentMapPackInfo;

    private List<MapPackInfo> mAllMapPackInfos = new List<MapPackInfo>();

    public GameObject mapPackUIPrefab;

    public Transform mapListContentTran;

    public GameObject noMapPackLabel;

    private void Awake()
    {
        instance = this;
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }

    public void RegistAction()
    {
        //load
        loadButton.onClick.AddListener(
               () =>
               {
                   // The confirm dialog runs LoadMapPackInfo only when the user accepts.
                   if (currentMapPackInfo != null && currentMapPackInfo.NotNull())
                   {

                       MessageBox.ShowConfirm("注意", "1.请未保存的数据会被覆盖哦\t\n",LoadMapPackInfo);
                   }
                   else
                   {
                       print("选择为空");
                   }
               }
           );

        //delete
        delectButton.onClick.AddListener(
               () =>
               {
                   if (currentMapPackInfo != null && currentMapPackInfo.NotNull())
                   {

                       MessageBox.ShowConfirm("警告", "要删除本地地图包吗？", DelectMapPack);
                   }
                   else
                   {
                       print("选择为空");
                   }
               }
           );

        closeButton.onClick.AddListener(
               () =>
               {
                   ClosePanel();
               }
           );
    }

    public void DelectMapPack()
    {
        // In story edit mode (MapCreater.instance present and IsStoryEditMode), the file is
        // fileName + ".json" under the story path; otherwise it is fileName + ".pack" under the
        // map pack path. For example, fileName "a" outside story mode gives MAPPACK_FILE_PATH +
        // "a.pack".
        string pathFile = MapCreater.instance != null && MapCreater.instance.IsStoryEditMode ? CommonTools.STORY_MAPPACK_FILE_PATH + currentMapPackInfo.fileName + ".json" : CommonTools.MAPPACK_FILE_PATH + currentMapPackInfo.fileName + ".pack";
        if (File.Exists(pathFile))
        {
            File.Delete(pathFile);

            // The list is rebuilt only after a successful delete; when the file is missing, the
            // list stays as it was.
            UpdateModelAndShow();

            MessageBox.ShowHint("提示", "删除完毕");
        }
        else
        {
            print("地图包文件不存在");

            MessageBox.ShowHint("提示", "地图包文件不存在");
        }
    }

    public void LoadMapPackInfo()
    {
        MapPackEditPanel.instance.LoadMapPackData(currentMapPackInfo);

        ClosePanel();
    }


    void Start()
    {
        // Listeners are registered here, so they are added once, when the panel first becomes
        // active.
        RegistAction();
        LoadMapPackData();
        ShowMapData();
    }

    public void UpdateModelAndShow()
    {
        LoadMapPackData();
        ShowMapData();
    }

    //获取所有地图包数据
    public void LoadMapPackData()
    {
        mAllMapPackInfos.Clear();
        mAllMapPackInfos.AddRange(CommonTools.LoadMapPackData(false));
    }

    public void ShowMapData()
    {
        List<Toggle> toggles = new List<Toggle>();
        //清空列表
        UnityExtendAPI.RemoveChildren(mapListContentTran);
        for (int i = 0; i < mAllMapPackInfos.Count; i++)
        {
            GameObject itemUIGo = GameObject.Instantiate(mapPackUIPrefab, mapListContentTran, false) as GameObject;
            Toggle toggle = itemUIGo.GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(
                (bool isOn) =>
                {
                    // IndexOf on the shared toggles list maps each row back to its pack in
                    // mAllMapPackInfos; switching a toggle off clears the selection.
                    currentMapPackInfo = isOn ? mAllMapPackInfos[toggles.IndexOf(toggle)] : null;
                }
                );
            toggle.GetComponent<MapPackToggleItem>().model = mAllMapPackInfos[i];
            toggle.group = mapListContentTran.GetComponent<ToggleGroup>();
            toggles.Add(toggle);
        }

        if (toggles.Count > 0)
        {
            noMapPackLabel.SetActive(false);
            toggles[0].isOn = true;
        }
        else
        {
            noMapPackLabel.SetActive(true);
            currentMapPackInfo = null;
        }
    }
}
