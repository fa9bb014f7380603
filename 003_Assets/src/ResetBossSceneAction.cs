/*
 * Clears the shared temporary object pool when the action starts. Besides the base data it saves
 * only its type path and has no settings of its own.
 */
using System;
using LitJson;
using UnityEngine;

[Serializable]
public class ResetBossSceneAction:ActionBase
{

    public ResetBossSceneAction()
        : base()
    {
        CoundReset = true;
    }

    private string TypePath
    { 
        get 
        {
            // Namespace is null for a type in the global namespace, so the string stored under
            // TypePath is just the class full name.
            return System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName +
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace; 
        } 
    }

    public override void LoadFromJsonData(JsonData jsonData)
    {
        base.LoadFromJsonData(jsonData);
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
        TempObjPool.instance.Clear();
    }

    public override void OnActionOver()
    {
        base.OnActionOver();
    }
}
