/*
 * Sets a plot, looked up by ID via PlotManager, to finished when the action runs. In map editing
 * the change is shown as a hint and then undone, so the plot stays unfinished there.
 */
using System;
using LitJson;
using UnityEngine;

[Serializable]
public class SetPlotFinishActionForID : ActionBase {
    /// <summary>
    /// Defaults to -1, which DoAction treats as no target and skips after logging.
    /// </summary>
    public int ToFinishPlotID = -1;

    public SetPlotFinishActionForID()
      : base() {

    }

    private string TypePath {
        get {
            return System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName +
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
        }
    }

    public override void LoadFromJsonData(JsonData jsonData) {
        base.LoadFromJsonData(jsonData);
        ToFinishPlotID = (int)jsonData["ToFinishPlotID"];
        Debug.Log("Load SetPlotFinish Action");
    }

    public override JsonData SaveToJsonData() {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["TypePath"] = TypePath;
        jsonData["ToFinishPlotID"] = ToFinishPlotID;
        return jsonData;
    }

    public override void DoAction() {
        base.DoAction();
        Debug.Log("设置" + ToFinishPlotID + ",完成");
        if (ToFinishPlotID == -1) {
            return;
        }

        PlotModel plotModel = PlotManager.instance.FindPlotModelById(ToFinishPlotID);

        // An ID with no matching plot ends the action quietly.
        if (plotModel == null) {
            return;
        }

        plotModel.IsFinished = true;
        if (GameConfig.gameMode == GameMode.MapEditing) {
            HintTextUI.instance.ShowMessage(plotModel.PlotName + "完成了...");
        }

        // Undoes the flag set above, but only in map editing.
        if (GameConfig.gameMode == GameMode.MapEditing) {
            plotModel.IsFinished = false;
        }
    }
}
