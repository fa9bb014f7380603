/*
 * Ends the current map. It shows a hint for two seconds and, only in story mode, asks
 * StoryMapManager to load the next scene with an argument of 2.
 */
using System;
using LitJson;
using UnityEngine;

[Serializable]
public class SetCurrentMapOverAction : ActionBase {
    public SetCurrentMapOverAction()
      : base() {
    }


    private string TypePath {
        get {
            return System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName +
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
        }
    }

    public override void LoadFromJsonData(JsonData jsonData) {
        base.LoadFromJsonData(jsonData);
        Debug.Log("Load SetCurrentMapOver Action");
    }

    public override JsonData SaveToJsonData() {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["TypePath"] = TypePath;
        return jsonData;
    }

    public override void DoAction() {
        base.DoAction();
        // The hint appears in every mode, including map editing, where no scene load follows it.
        HintTextUI.instance.ShowMessage("2s后加载下一张地图", 2.0f, 0.5F);
        if(GameConfig.gameMode == GameMode.StoryMode)
        {
            StoryMapManager.instance.LoadNextScene(2);
        }
    }
}
