/*
 * Editor-side model for a SetControlStateAction. It binds the first child Toggle of ParametersSet
 * to the action's SetInputState, marks the action usable and keeps the description in step.
 * CreateDefaultAction must have made actionBase a SetControlStateAction before RegistParametersUI
 * or UpdateStartParameters runs, since both cast it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 控制器检视面板启用状态的Action
/// </summary>
public class EditorSetControlStateActionModel:EditorActionModelBase
{
    private Toggle inputStateToggle;
    public override void RegistParametersUI()
    {
        base.RegistParametersUI();
        inputStateToggle=ParametersSet.transform.GetChild(0).GetComponent<Toggle>();
        inputStateToggle.onValueChanged.AddListener((bool isOn) =>
        {
            ((SetControlStateAction) actionBase).SetInputState = isOn;
            // Any toggle change makes the action usable, whichever value is chosen.
            UsefulSet = true;
            UpdateDescribe();
            actionBase.SetDefaultParameters();
        });
        //延时Action防止AddListener不起作用
        StartCoroutine(TelvaTix.DelayDoAction_Coroutine(0.02f, () =>
        {
            ((SetControlStateAction)actionBase).SetInputState = inputStateToggle.isOn;
            // Runs 0.02 s after registration and copies the toggle's current state into the
            // action, so an untouched toggle still sets SetInputState and marks the action usable.
            UpdateDescribe();
            UsefulSet = true;
        }));
    }

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();
        // Assigning isOn raises onValueChanged when the value differs, which reruns the listener
        // and calls SetDefaultParameters.
        inputStateToggle.isOn = ((SetControlStateAction) actionBase).SetInputState;
        UsefulSet = true;
        UpdateDescribe();
    }
    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        actionBase=new SetControlStateAction();
    }

    public override Type GetModelActionType()
    {
        return typeof(SetControlStateAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        // A bool prints as True or False, so the text reads like Describe + "(Set True)".
        DescribeText.text = Describe+"(Set "+ ((SetControlStateAction)actionBase).SetInputState+")";
    }

    public EditorSetControlStateActionModel()
    {
    }
}
