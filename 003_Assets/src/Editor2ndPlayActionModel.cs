/*
 * Editor entry for the second-play action. It creates a SecondPlayAction that has no parameters to
 * set, so the entry counts as complete as soon as its UI is registered or loaded.
 */
using UnityEngine;

public class Editor2ndPlayActionModel : EditorActionModelBase
{
    public override void RegistParametersUI()
    {
        base.RegistParametersUI();
        UsefulSet = true;
    }

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();
        UsefulSet = true;
    }

    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        actionBase = new SecondPlayAction();
    }

    public override System.Type GetModelActionType()
    {
        return typeof(SecondPlayAction);
    }
}
