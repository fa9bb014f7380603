/*
 * When the action starts, switches control via PlayerManager.SwitchPlayer unless PlayerAction.self
 * already has character ID 1. It stores nothing but its type path.
 */
using System;
using LitJson;
using UnityEngine;

[Serializable]
public class SwitchToMainPlayerAction : ActionBase {
    public SwitchToMainPlayerAction() {
        CoundReset = true;
    }

    private string TypePath {
        get {
            return System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName +
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
        }
    }

    public override JsonData SaveToJsonData() {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["TypePath"] = TypePath;
        return jsonData;
    }

    public override void OnStartAction() {
        base.OnStartAction();
        // PlayerAction.self must be set when the action starts, or this access throws.
        if (PlayerAction.self.characterId != 1) {
            PlayerManager.instance.SwitchPlayer();
        }

    }
}
