/*
 * Editor-side model for a SetPlotFinishActionForID. The first child InputField of ParametersSet
 * takes a plot ID, accepted only if it parses as an int and PlotManager finds a plot with it. An
 * accepted ID is written into the action, shown in the description and marks the action usable. A
 * rejected one shows a hint and leaves all of these unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EditorSetPlotFinishByIdModel : EditorActionModelBase {
    private InputField _plotIdInput;
    public override void RegistParametersUI()
    {
        base.RegistParametersUI();
        _plotIdInput = ParametersSet.transform.GetChild(0).GetComponent<InputField>();
        _plotIdInput.onEndEdit.AddListener((string str) =>
        {
            int i=-1;
            // For example, "12" stores 12 only if plot 12 exists, while "abc" fails here and shows
            // the invalid-parameter hint.
            if (int.TryParse(str, out i))
            {
                PlotModel tempModel = PlotManager.instance.FindPlotModelById(i);
                if (tempModel == null)
                {
                    HintTextUI.instance.ShowMessage("不存在此ID剧情", 1, 0.5f);
                    print("Not Find");
                }
                else
                {
                    ((SetPlotFinishActionForID) actionBase).ToFinishPlotID = i;
                    UpdateDescribe();
                    UsefulSet = true;
                    actionBase.SetDefaultParameters();
                }
            }
            else
            {
                HintTextUI.instance.ShowMessage("无效参数", 1, 0.5f);
                print("Couldn't Parse Int");
            }
        });
    }

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();
        // Writes the stored ID back into the field for editing.
        _plotIdInput.text = ((SetPlotFinishActionForID) actionBase).ToFinishPlotID.ToString();
        UsefulSet = true;
        UpdateDescribe();
    }

    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        // A new action starts with ID -1, which the description shows as (PlotID:-1) until a found
        // ID is entered.
        actionBase=new SetPlotFinishActionForID();
        ((SetPlotFinishActionForID)actionBase).ToFinishPlotID = -1;
    }

    public override Type GetModelActionType()
    {
        return typeof(SetPlotFinishActionForID);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        // For example, plot 12 reads Describe + "(PlotID:12)".
        DescribeText.text = Describe + "(PlotID:" + ((SetPlotFinishActionForID)actionBase).ToFinishPlotID + ")";
    }
}
