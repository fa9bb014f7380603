/*
 * Editor-side model for a SetSnowAction. The first child InputField of ParametersSet sets the
 * integer snowPower, and CheckUsefulSet ties the usable flag to whether the field's current text
 * parses as an int.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EditorSetSnowActionModel : EditorActionModelBase {
    private InputField m_SnowPowerInput;

    /// <summary>
    /// Re-reads the field text, not the stored power. A bad entry therefore marks the action
    /// unusable even though the last good power is still stored.
    /// </summary>
    public void CheckUsefulSet()
    {
        int parsedPower;
        if (!int.TryParse(m_SnowPowerInput.text, out parsedPower))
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
        m_SnowPowerInput = ParametersSet.transform.GetChild(0).GetComponent<InputField>();
        m_SnowPowerInput.onEndEdit.AddListener((string str) =>
        {
            int power;
            // For example, "3" stores 3, while "3.5" fails int parsing, keeps the old power, and
            // CheckUsefulSet then sets UsefulSet to false.
            if (int.TryParse(str, out power))
                ((SetSnowAction)actionBase).snowPower = power;
            CheckUsefulSet();
            UpdateDescribe();
            actionBase.SetDefaultParameters();
        });
    }
    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();
        m_SnowPowerInput.text = ((SetSnowAction)actionBase).snowPower.ToString();
        // The loaded value came from a stored int, so it is treated as usable without parsing.
        UsefulSet = true;
        UpdateDescribe();
    }

    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        actionBase= new SetSnowAction();
    }

    public override Type GetModelActionType()
    {
        return typeof(SetSnowAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        print("Update SetSnow Model");
        // For example, power 3 reads Describe + "(Power:3)".
        DescribeText.text = Describe +"(Power:"+((SetSnowAction)actionBase).snowPower+")";
    }
}
