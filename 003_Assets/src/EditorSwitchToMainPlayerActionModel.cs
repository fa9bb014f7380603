/*
 * Editor-side model for a SwitchToMainPlayerAction, which has no parameters. It is marked usable
 * as soon as its UI is registered or a saved action is loaded, and CreateDefaultAction supplies a
 * new SwitchToMainPlayerAction.
 */
using System;
using UnityEngine;

public class EditorSwitchToMainPlayerActionModel : EditorActionModelBase {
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
        actionBase =new SwitchToMainPlayerAction();
    }

    public override Type GetModelActionType()
    {
        return typeof(SwitchToMainPlayerAction);
    }

    public EditorSwitchToMainPlayerActionModel()
    {
    }
}
