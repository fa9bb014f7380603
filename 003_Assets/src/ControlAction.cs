/*
 * Switches one placed map component on or off when the action runs, picking it by ID from the map
 * creator's placed components. The ID and the on/off choice are saved to and loaded from JSON
 * alongside the base action's fields.
 */
using System;
using System.Reflection;
using LitJson;

[Serializable]
public class ControlAction : ActionBase
{
    public int ControlComponmentID = -1;
    public bool TriggerOn = true;
    /// <summary>
    /// The getter's declaring type is this class, which sits in no namespace, so Namespace is null
    /// and the value is just the class name.
    /// </summary>
    private string TypePath { get { return MethodInfo.GetCurrentMethod().DeclaringType.FullName + MethodInfo.GetCurrentMethod().DeclaringType.Namespace; } }

    public ControlAction()
    {
        PlayWhenSkip = true;
        CoundReset = true;
    }

    public override void LoadFromJsonData(JsonData jsonData)
    {
        base.LoadFromJsonData(jsonData);
        ControlComponmentID = (int)jsonData["ControlComponmentID"];
        TriggerOn = (bool)jsonData["TriggerOn"];
        UnityEngine.Debug.Log("Load Control Action");
    }

    public override JsonData SaveToJsonData()
    {
        var jd = base.SaveToJsonData();
        jd["TypePath"] = TypePath;
        jd["ControlComponmentID"] = ControlComponmentID;
        jd["TriggerOn"] = TriggerOn;
        return jd;
    }

    public override void DoAction()
    {
        base.DoAction();
        // -1 is the unset default, so no lookup is made; if Find gets no match it returns null and
        // the action also does nothing.
        if (ControlComponmentID == -1) return;
        var target = MapCreater.instance.allPlacedComponents.Find(component => component.GetComponentID() == ControlComponmentID);
        if (target == null) return;
        if (TriggerOn)
        {
            target.OnSwitchOn();
        }
        else
        {
            target.OnSwitchOff();
        }
    }
}
