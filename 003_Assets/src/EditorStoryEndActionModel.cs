/*
 * Editor-side model for a StoryEndAction, which has no parameters. It is marked usable as soon as
 * its UI is registered or a saved action is loaded, and CreateDefaultAction supplies a new
 * StoryEndAction.
 */
using System;
using UnityEngine;

public class EditorStoryEndActionModel : EditorActionModelBase {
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
        actionBase=new StoryEndAction();
    }

    public override Type GetModelActionType()
    {
        return typeof(StoryEndAction);
    }

    public EditorStoryEndActionModel()
    {
    }
}
