/*
 * Editor entry for an info action that shows a talk chosen by ID. The typed ID is parsed and
 * looked up through InfoMsgManager. Only a talk model that is found gets stored, marks the entry
 * complete and updates the text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EditorInfoActionModel : EditorActionModelBase
{
    private InputField TalkIdInput;

    public override void RegistParametersUI()
    {
        base.RegistParametersUI();

        TalkIdInput = ParametersSet.transform.GetChild(0).GetComponent<InputField>();
        TalkIdInput.onEndEdit.AddListener
            (
             (str) =>
             {
                 var userInput = -1;
                 var success = System.Int32.TryParse(str, out userInput);
                 if (success)
                 {
                     var findInfoModel = InfoMsgManager.instance.FindTalkModelById(userInput);
                     // An unknown ID shows a hint and returns early, leaving the previous model
                     // and UsefulSet untouched.
                     if (findInfoModel == null)
                     {
                         HintTextUI.instance.ShowMessage("没有找到对应ID的对话");
                         print("Not Find");
                         return;
                     }
                     ((InfoAction) actionBase).InfoModel = findInfoModel;
                     UsefulSet = true;
                     UpdateDescribe();
                     actionBase.SetDefaultParameters();
                 }
                 else
                 {
                     // Input that is not an integer, such as "abc", shows an invalid-parameter
                     // hint instead.
                     HintTextUI.instance.ShowMessage("无效参数");
                     print("Couldn't Parse Int");
                 }
             }
            );
    }

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();
        // A loaded action must already carry an InfoModel, since its ID is read here and again in
        // UpdateDescribe.
        TalkIdInput.text = ((InfoAction)actionBase).InfoModel.ID.ToString();
        UsefulSet = true;
        UpdateDescribe();
    }

    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        actionBase = new InfoAction();
    }

    public override System.Type GetModelActionType()
    {
        return typeof(InfoAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        print("Update Info Model");
        DescribeText.text = Describe + "(No." + ((InfoAction) actionBase).InfoModel.ID + ")";
    }
}
