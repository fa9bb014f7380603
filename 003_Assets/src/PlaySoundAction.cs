/*
 * Plays a 2D sound effect picked by name. The name is saved as JSON and parsed into the SE enum
 * only when the action runs.
 */
using LitJson;
using System;
using UnityEngine;

public class PlaySoundAction : ActionBase {
    /// <summary>
    /// Must equal an SE member name; an empty or misspelled value makes Enum.Parse throw at run
    /// time.
    /// </summary>
    public string SeName = string.Empty;

    public PlaySoundAction() {
        CouldTestPlay = true;
        PlayWhenSkip = false;
    }

    public override void LoadFromJsonData(JsonData jsonData) {
        base.LoadFromJsonData(jsonData);
        SeName = (string)jsonData["SeName"];
    }

    public override JsonData SaveToJsonData() {
        JsonData jsonData = base.SaveToJsonData();
        // Stored alongside the base data so the saved entry records which action class it belongs
        // to.
        jsonData["TypePath"] = TypePath;
        jsonData["SeName"] = SeName;
        return jsonData;
    }

    private string TypePath {
        get {
            return System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName +
                   System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
        }
    }

    public override void DoAction() {
        base.DoAction();
        SE se = (SE)Enum.Parse(typeof(SE), SeName);
        AudioManager.instance.Play2DSE(se);
    }
}
