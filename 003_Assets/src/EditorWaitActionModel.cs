/*
 * Editor-side model for a WaitAction. Child 0 of ParametersSet is a float InputField for the wait
 * length, stored in ActionLastTime, and child 1 is a Toggle for showTimerUI. Only the time field
 * marks the action usable and refreshes the description; the toggle writes its flag and nothing
 * else.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class EditorWaitActionModel : EditorActionModelBase
{
    private InputField WaitTimeInput;
    private Toggle m_ShowUIToggle;
    public override void RegistParametersUI()
    {
        base.RegistParametersUI();
        WaitTimeInput = ParametersSet.transform.GetChild(0).GetComponent<InputField>();
        WaitTimeInput.onEndEdit.AddListener((string str) =>
        {
            float time = 0;
            // For example, "1.5" stores 1.5 s, while "abc" only prints and leaves the earlier time
            // and usable flag as they were.
            if (float.TryParse(str, out time))
            {
                actionBase.ActionLastTime = time;
                UsefulSet = true;
                actionBase.SetDefaultParameters();
                UpdateDescribe();
            }
            else
            {
                print("Couldn't Parse float");
            }
        });

        m_ShowUIToggle=ParametersSet.transform.GetChild(1).GetComponent<Toggle>();
        // The toggle changes only showTimerUI; it neither sets UsefulSet nor calls
        // SetDefaultParameters.
        m_ShowUIToggle.onValueChanged.AddListener((bool flag) =>
        {
            (actionBase as WaitAction).showTimerUI = flag;
        });
    }

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();
        WaitTimeInput.text = (actionBase as WaitAction).ActionLastTime.ToString();
        UsefulSet = true;
        UpdateDescribe();

        // Assigning isOn raises onValueChanged when the value differs, which writes the same
        // loaded value back.
        m_ShowUIToggle.isOn = (actionBase as WaitAction).showTimerUI;
    }

    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        actionBase=new WaitAction();
    }

    public override Type GetModelActionType()
    {
        return typeof(WaitAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        // For example, 1.5 reads Describe + "(1.5s)".
        DescribeText.text = Describe+"("+(actionBase as WaitAction).ActionLastTime+"s)";
    }

    public EditorWaitActionModel()
    {
    }
}
