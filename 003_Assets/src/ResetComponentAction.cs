/*
 * Restarts one placed map component and then resets the action itself. The component is looked up
 * by ID among MapCreater's placed components, and the ID round-trips through JSON.
 */
using System;
using LitJson;

[Serializable]
public class ResetComponentAction:ActionBase
{
    /// <summary>
    /// -1 means no target, and DoAction then returns before looking anything up.
    /// </summary>
    public int ControlComponmentID = -1;

    public ResetComponentAction()
        : base()
    {
        PlayWhenSkip = true;
        CoundReset = true;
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
        ControlComponmentID = (int)jsonData["ControlComponmentID"];
    }

    public override JsonData SaveToJsonData()
    {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["TypePath"] = TypePath;
        jsonData["ControlComponmentID"] = ControlComponmentID;
        return jsonData;
    }

    public override void DoAction()
    {
        base.DoAction();
        if(ControlComponmentID == -1)
        {
            return;
        }

        // This is a linear search, so if several components share the ID only the first is
        // restarted. An ID that matches nothing makes the action a silent no-op.
        ComponentBase component = MapCreater.instance.allPlacedComponents.Find(p => p.GetComponentID() == ControlComponmentID);
        if (component == null)
        {
            return;
        }

        component.ReStart();
        ResetAction();
    }


}
