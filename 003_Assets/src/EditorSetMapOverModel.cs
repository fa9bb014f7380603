/*
 * Editor-side model for a SetCurrentMapOverAction, which takes no parameters. Registration marks
 * it usable after a short delay, loading marks it usable at once, and the description comes from
 * the base class.
 */
using System;
using UnityEngine;


/// <summary>
/// 设置本地图结束的Action
/// </summary>
public class EditorSetMapOverModel : EditorActionModelBase {
    public override void RegistParametersUI()
    {
        base.RegistParametersUI();
        // The 0.02 s TelvaTix.DelayDoAction_Coroutine defers the describe update and usable flag
        // until registration has finished.
        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.02f, () =>
        {
            UpdateDescribe();
            UsefulSet = true;
        }));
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
        actionBase=new SetCurrentMapOverAction();
    }

    public override Type GetModelActionType()
    {
        return typeof(SetCurrentMapOverAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
    }

    public EditorSetMapOverModel()
    {
    }
}
