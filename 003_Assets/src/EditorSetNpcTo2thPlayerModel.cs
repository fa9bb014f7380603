/*
 * Editor-side model for a SetNpcTo2thPlayerAction, which has no parameters. It is marked usable as
 * soon as its UI is registered or a saved action is loaded. CreateDefaultAction supplies a fresh
 * action, and the description comes from the base class.
 */
using System;
using UnityEngine;

public class EditorSetNpcTo2thPlayerModel : EditorActionModelBase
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
        UpdateDescribe();
    }

    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        actionBase=new SetNpcTo2thPlayerAction();
    }

    public override Type GetModelActionType()
    {
        return typeof(SetNpcTo2thPlayerAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
    }

    public EditorSetNpcTo2thPlayerModel()
    {
    }
}
