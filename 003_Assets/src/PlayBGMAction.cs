/*
 * Plays a background music track chosen by name. The name is saved to and loaded from JSON, and
 * when the action runs it is parsed into the BGM enum and handed to AudioManager.
 */
using LitJson;
using System;
using UnityEngine;

public class PlayBGMAction : ActionBase
{
    /// <summary>
    /// Must match a BGM enum member exactly, since Enum.Parse in DoAction throws on an empty or
    /// unknown name.
    /// </summary>
    public string BGMName = string.Empty;
    public PlayBGMAction()
    {
        CouldTestPlay = true;
        PlayWhenSkip = false;
    }

    public override void LoadFromJsonData(JsonData jsonData)
    {
        base.LoadFromJsonData(jsonData);
        BGMName = (string)jsonData["BGMName"];
    }

    public override JsonData SaveToJsonData()
    {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["TypePath"] = TypePath;
        jsonData["BGMName"] = BGMName;
        return jsonData;
    }

    /// <summary>
    /// Type.Namespace is null for a type in the global namespace, so the concatenation yields just
    /// the class full name.
    /// </summary>
    private string TypePath { get { return System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName + System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace; } }

    public override void DoAction()
    {
        base.DoAction();
        Debug.Log("Action 播放BGM");
        BGM bgm = (BGM)Enum.Parse(typeof(BGM), BGMName);
        AudioManager.instance.PlayBGM(bgm);
    }
}
