/*
 * Fires another placed trigger from a script. The target ID is loaded from JSON, the component is
 * found among MapCreater's placed components, and only an EventTrigger is told it was triggered by
 * another trigger.
 */
using System;
using LitJson;
using UnityEngine;

[Serializable]
public class RunOtherTriggerAction:ActionBase {
    /// <summary>
    /// -1 leaves the action without a target, so DoAction returns early.
    /// </summary>
    public int ControlComponmentID = -1;

    public RunOtherTriggerAction()
        : base() {
        PlayWhenSkip = false;
    }


    private string TypePath {
        get {
            return System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName +
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
        }
    }

    public override void LoadFromJsonData(JsonData jsonData) {
        base.LoadFromJsonData(jsonData);
        ControlComponmentID = (int)jsonData["ControlComponmentID"];
        Debug.Log("Load RunOtherTrigger Action");
    }

    public override JsonData SaveToJsonData() {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["TypePath"] = TypePath;
        jsonData["ControlComponmentID"] = ControlComponmentID;
        return jsonData;
    }

    public override void DoAction() {
        base.DoAction();
        if (ControlComponmentID == -1) {
            return;
        }

        // Only the first component with a matching ID is used; if none matches, the action ends
        // quietly.
        ComponentBase component = MapCreater.instance.allPlacedComponents.Find(p => p.GetComponentID() == ControlComponmentID);
        if (component == null) {
            return;
        }

        // This is an exact type check, so a subclass of EventTrigger does not match and the call
        // is skipped.
        if (component.GetType() == typeof (EventTrigger))
        {
            ((EventTrigger)component).OnTriggerByOtherTrigger();
        }

    }
}
