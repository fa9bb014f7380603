/*
 * Editor-side model for a TalkAction. The first child InputField of ParametersSet takes a talk ID,
 * which is looked up through TalkMsgManager, and the found TalkModel object itself is stored on
 * the action. An unparsable or unknown ID only shows a hint and leaves the action and its usable
 * flag unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EditorTalkActionModel : EditorActionModelBase
{
    private InputField TalkIdInput;
    public override void RegistParametersUI()
    {
		base.RegistParametersUI();
		TalkIdInput =ParametersSet.transform.GetChild(0).GetComponent<InputField>();
		TalkIdInput.onEndEdit.AddListener((string str) =>
		{
		    int i=-1;
		    if (int.TryParse(str, out i))
		    {
		        TalkModel tempModel = TalkMsgManager.instance.FindTalkModelById(i);
		        if (tempModel == null)
		        {
                    HintTextUI.instance.ShowMessage("没有找到对应ID的对话", 1, 0.5f);
                    print("Not Find");
                }
		        else
		        {
		            ((TalkAction) actionBase).TalkModel = tempModel;
					// The action holds the model object, not the number, so later displays read
					// the ID back from TalkModel.ID.
					UsefulSet = true;
					UpdateDescribe();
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
		// Needs TalkModel to be set on the loaded action, since its ID is read here and in
		// UpdateDescribe.
		TalkIdInput.text = ((TalkAction)actionBase).TalkModel.ID.ToString();
		UsefulSet = true;
		UpdateDescribe();
	}

    public override void CreateDefaultAction()
    {
		base.CreateDefaultAction();
		actionBase=new TalkAction();
	}

    public override Type GetModelActionType()
    {
        return typeof(TalkAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        print("Update Talk Model");
        // For example, talk 7 reads Describe + "(No.7)".
        DescribeText.text = Describe + "(No."+((TalkAction)actionBase).TalkModel.ID+")";
    }

    public EditorTalkActionModel()
    {
    }
}
