/*
 * Shows an info text model in the story info panel. The model is saved by ID and looked up again
 * through InfoMsgManager on load, and its talk time sets how long the action lasts. StartAction
 * opens the panel, DoAction plays the text and StopAction closes it.
 */
using LitJson;
using UnityEngine;

public class InfoAction : ActionBase {
    public InfoModel InfoModel = new InfoModel();

    public InfoAction()
      : base() {
        CouldTestPlay = true;
    }


    private string TypePath {
        get {
            return System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName +
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
        }
    }

    public override JsonData SaveToJsonData() {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["InfoModelId"] = InfoModel.ID;
        jsonData["TypePath"] = TypePath;
        return jsonData;
    }

    public override void LoadFromJsonData(JsonData jsonData) {
        base.LoadFromJsonData(jsonData);
        // Only the ID is stored, so the model's content always comes from InfoMsgManager, not from
        // the saved action.
        InfoModel = InfoMsgManager.instance.FindTalkModelById((int)jsonData["InfoModelId"]);
    }

    public void SetModel(InfoModel infoModel) {
        InfoModel = infoModel;
        // Keeps the action's duration in step with the chosen model's talk time; assigning
        // InfoModel directly skips this.
        ActionLastTime = infoModel.TalkLastTime;
    }

    public override void DoAction() {
        base.DoAction();
        // Checked here so a scene without the panel only logs an error instead of throwing.
        if (StoryInfoManagerPanel.instance) {
            StoryInfoManagerPanel.instance.UiPlayTalkAction(InfoModel);
        }
        else {
            Debug.LogError("StoryInfoManagerPanel 不存在于当前场景");
        }
    }

    public override void StopAction() {
        base.StopAction();
        if (StoryInfoManagerPanel.instance) {
            StoryInfoManagerPanel.instance.SetInfoPanelShow(false, 0.1f);
        }
        else {
            Debug.LogError("StoryInfoManagerPanel 不存在于当前场景");
        }
    }

    public override void EndAction() {
        base.EndAction();
    }

    public override void StartAction() {
        base.StartAction();
        if (StoryInfoManagerPanel.instance) {
            StoryInfoManagerPanel.instance.SetInfoPanelShow(true, 0);
        }
    }

    public override void SetDefaultParameters() {
        base.SetDefaultParameters();
        ActionLastTime = InfoModel.TalkLastTime;
    }
}
