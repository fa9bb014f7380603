/*
 * Editor-side model for a SetWindAction with two float fields under ParametersSet: child 0 for
 * WindPower and child 1 for WindAngle. Ending an edit in either field stores its value if it
 * parses, rechecks both fields, updates the description and calls SetDefaultParameters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EditorSetWindActionModel : EditorActionModelBase {
    private InputField WindPowerInput;
    private InputField WindAngleInput;

    /// <summary>
    /// Usable only when both fields parse as floats in the current culture's number format; for
    /// example, power "2" with angle "" gives false. The shared out variable is a throwaway.
    /// </summary>
    public void CheckUsefulSet()
    {
        float parsed;
        if (!float.TryParse(WindAngleInput.text, out parsed) || !float.TryParse(WindPowerInput.text, out parsed))
        {
            UsefulSet = false;
        }
        else
        {
            UsefulSet = true;
        }
    }
    public override void RegistParametersUI()
    {
        base.RegistParametersUI();
        WindPowerInput = ParametersSet.transform.GetChild(0).GetComponent<InputField>();
        WindPowerInput.onEndEdit.AddListener((string str) =>
        {
            float power;
            // A value that fails to parse leaves the previous power in the action; the angle field
            // below behaves the same way.
            if (float.TryParse(str, out power))
                ((SetWindAction)actionBase).WindPower = power;
            CheckUsefulSet();
            UpdateDescribe();
            actionBase.SetDefaultParameters();
        });
        WindAngleInput = ParametersSet.transform.GetChild(1).GetComponent<InputField>();
        WindAngleInput.onEndEdit.AddListener((string str) =>
        {
            float angle;
            if (float.TryParse(str, out angle))
                ((SetWindAction)actionBase).WindAngle = angle;
            CheckUsefulSet();UpdateDescribe();
            actionBase.SetDefaultParameters();
        });
    }

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();
        // Both fields are filled from the loaded action, and the flag is set directly because
        // those values came from floats.
        WindPowerInput.text = ((SetWindAction) actionBase).WindPower.ToString();
        WindAngleInput.text = ((SetWindAction) actionBase).WindAngle.ToString();
        UsefulSet = true;
        UpdateDescribe();
    }
    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        actionBase= new SetWindAction();
    }

    public override Type GetModelActionType()
    {
        return typeof(SetWindAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        print("Update SetWind Model");
        // For example, power 2 and angle 90 read Describe + "(P:2,D:90)".
        DescribeText.text = Describe + "(P:"+((SetWindAction)actionBase).WindPower+",D:"+((SetWindAction)actionBase).WindAngle+")";
    }
}
