/*
 * Ends a story. On start it unlocks an achievement and fades in the end screen. When the action is
 * over it re-enables input, begins loading HomeScene in the background and lets that scene
 * activate only once the end screen's hide callback runs.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class StoryEndAction: ActionBase
{
    public StoryEndAction()
        : base()
    {
        ActionLastTime = 10;
    }


    private string TypePath
    { 
        get 
        {
            return System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName +
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace; 
        } 
    }

    public override void LoadFromJsonData(JsonData jsonData)
    {
        base.LoadFromJsonData(jsonData);
        // Forces the duration back to 10 after the base load, so any duration in the saved data is
        // ignored.
        ActionLastTime = 10.0f;
    }

    public override JsonData SaveToJsonData()
    {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["TypePath"] = TypePath;
        return jsonData;
    }

    public override void SetDefaultParameters()
    {
        base.SetDefaultParameters();
    }

    public override void OnStartAction()
    {
        base.OnStartAction();
        //向服务器端上报完成成就
        SteamConnector.UnlockAchievement(Achievement.ACH_MISSION_GUARANTEE);
        BlackScreen.instance.ShowEnd(2.0f, 2.0f);
    }


    public override void OnActionOver()
    {
        base.OnActionOver();
        //加载小镇
        PlayerActionInputManager.instance.allInput = true;
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("HomeScene");
        // Holding activation keeps the current scene showing until HideEnd calls back, while the
        // load itself continues.
        asyncLoad.allowSceneActivation = false;
        BlackScreen.instance.HideEnd(0f, 2.0f, ()=>{
            asyncLoad.allowSceneActivation = true;
        });
    }
}
