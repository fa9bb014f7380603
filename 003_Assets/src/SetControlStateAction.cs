/*
 * Turns player input on or off from a script. When a PlayerManager exists, it also hides the
 * player while input is off and shows the player when input is on.
 */
using LitJson;
using System;
using UnityEngine;

[Serializable]
public class SetControlStateAction: ActionBase
{
    /// <summary>
    /// true enables input and passes false to SetInvisible; false disables input and passes true.
    /// </summary>
    public bool SetInputState = true;

    public SetControlStateAction()
        : base()
    {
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
        SetInputState = (bool)jsonData["SetInputState"];
        Debug.Log("Load SetControlStateAction Action");
    }

    public override JsonData SaveToJsonData()
    {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["TypePath"] = TypePath;
        jsonData["SetInputState"] = SetInputState;
        return jsonData;
    }

    public override void DoAction()
    {
        base.DoAction();
        PlayerActionInputManager.instance.allInput = SetInputState;
        // Input is switched even when no PlayerManager exists in the scene; only the visibility
        // step is skipped.
        if (PlayerManager.instance != null)
        {
            PlayerManager.instance.SetInvisible(!SetInputState);
        }
    }


}
