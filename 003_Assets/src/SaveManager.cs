/*
 * Owns the desktop SaveModel for slot 0: at Start it loads that slot's file if present, otherwise
 * builds defaults and writes them as a new save. Save runs SaveModel.SaveAsync as a coroutine and
 * refuses to start a second one while the first is still saving. After the story map load message,
 * skipped actions are replayed and map component states are restored from the last loaded JSON.
 */
using UnityEngine;
using LitJson;
using System.IO;

public class SaveManager : MonoBehaviour {

    public static SaveManager instance { get; private set; }

    public SaveModel currentSave { get; set; }
    
    void Awake() {
        instance          = this;
        // Added in Awake and removed in OnDestroy so the messenger does not call into a destroyed
        // manager.
        Messenger.AddListener<bool>("StoryMode_LoadMapCompleted",OnStoryModeLoadMapCompleted);
    }

    private void OnDestroy() {
        Messenger.RemoveListener<bool>("StoryMode_LoadMapCompleted",OnStoryModeLoadMapCompleted);
    }

    private void Start() {
        currentSave = new SaveModel();
        //尝试读取存档
        if (IsSaveFileExist(0)) {
            print("存档信息读取成功");
            currentSave.Load();
        } else {
            print("存档信息创建成功");
            currentSave.LoadDefaultData(0);
            Save(true);
        }
    }

    /// <summary>
    /// Replays skipped actions first, then applies saved component states from the last loaded
    /// JSON.
    /// </summary>
    private void OnStoryModeLoadMapCompleted(bool isLoadNextScene)
    {
        print("执行一些跳过了但是必要的行为");
        //1.玩家行为列表序列化
        //有些对话是重复出现的，而且没有东西交互根本用不上，所以只执行地图改变的事件
        ActionGroupController.instance.PlaySkipActions();
        //2.其他东西反序列化
        currentSave.UpdateSaveComponentState();
    }

    private bool IsSaveFileExist(int index) {
        // File name is the save path joined directly with "Save" + index + ".sav", e.g. Save0.sav.
        return File.Exists(TelvaTix.SAVE_FILE_PATH + "Save" + index + ".sav");
    }

    /// <summary>
    /// 进入选关地图加载存档
    /// </summary>
    public void OnHomeSceneLoadSave() {
        // A fresh save and a loaded one start the level map through different StoryMapManager
        // calls.
        if (currentSave.isNewSave)
        {
            StoryMapManager.instance.LoadNewSaveData();
        }
        else
        {
            StoryMapManager.instance.LoadSaveData(false);
        }
    }

    public void LoadCurrent() {
        if (instance.currentSave.Load()) {
            TipDisplay.instance.Show("存档读取成功", 2);
            //成功读取存档后刷新点击关卡
            StoryMapManager.instance.LoadSaveData(false);
        } else {
            TipDisplay.instance.Show("存档读取失败", 2);
        }
    }

    public void Save(bool isNew=false,UnityEngine.Events.UnityAction saveCallBack=null) {
        // While a save is running, the call only logs an error and the callback is never invoked.
        if (currentSave.CurrentSaveState != SaveModel.SaveState.Saving) {
            StartCoroutine(currentSave.SaveAsync(isNew,()=> {
                                                           if (saveCallBack!=null)
                                                           {
                                                               saveCallBack();
                                                           }
            }));
        } else {
            Debug.LogError("Save File Was In Working...Please Wait");
        }
    }
}
