/*
 * Editor entry for a fade in/out action whose only parameter is its duration in seconds, typed
 * into an input field.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorFadeInOutAction : EditorActionModelBase
{
    private InputField WaitTimeInput;
    
    public override void RegistParametersUI()
    {
        base.RegistParametersUI();

        WaitTimeInput = ParametersSet.transform.GetChild(0).GetComponent<InputField>();
        WaitTimeInput.onEndEdit.AddListener
            (
             (str) =>
             {
                 var time = 0f;
                 // TryParse uses the current culture. Input "1.5" sets ActionLastTime to 1.5,
                 // marks the entry complete and makes the text read Describe(1.5s). A failed parse
                 // only prints a log line and keeps the previous time.
                 var success = System.Single.TryParse(str, out time);
                 if (success)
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
             }
             );
    }

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();
        // Loading an existing action shows its stored duration in the field.
        WaitTimeInput.text = (actionBase as FadeInOutAction).ActionLastTime.ToString();
        UsefulSet = true;
        UpdateDescribe();
    }

    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        actionBase = new FadeInOutAction();
    }

    public override System.Type GetModelActionType()
    {
        return typeof (FadeInOutAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        DescribeText.text = Describe + "(" + (actionBase as FadeInOutAction).ActionLastTime + "s)";
    }
}
