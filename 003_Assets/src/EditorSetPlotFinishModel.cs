/*
 * Editor-side model for a SetPlotFinishAction, which has no input field. 0.02 s after registration
 * it copies the PlotID of the action group open in ActionGroupEditPanel into the action. Loading
 * keeps the stored ID, and the description shows it.
 */
using System;
using UnityEngine;


public class EditorSetPlotFinishModel : EditorActionModelBase
{
    public override void RegistParametersUI()
    {
        base.RegistParametersUI();
        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.02f, () =>
        {
            ((SetPlotFinishAction)actionBase).ToFinishPlotID = ActionGroupEditPanel.instance.CurrentEditActionGroup.PlotID;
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
        // Starts at -1 until the delayed copy in RegistParametersUI replaces it.
        actionBase=new SetPlotFinishAction();
        ((SetPlotFinishAction)actionBase).ToFinishPlotID = -1;
    }

    public override Type GetModelActionType()
    {
        return typeof(SetPlotFinishAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        DescribeText.text = Describe + "(PlotID:" + ((SetPlotFinishAction)actionBase).ToFinishPlotID + ")";
    }

    public EditorSetPlotFinishModel()
    {
    }
}
