/*
 * Marks one plot, found by ID through PlotManager, as finished. In map editing it instead shows a
 * hint naming the plot and then sets the flag back to false, so testing a map leaves plot progress
 * unchanged.
 */
using LitJson;
using System;
using UnityEngine;

[Serializable]
public class SetPlotFinishAction : ActionBase
{
    /// <summary>
    /// -1 means no plot is chosen; DoAction logs and returns.
    /// </summary>
    public int ToFinishPlotID = -1;
    public SetPlotFinishAction()
        : base()
    {

    }


    private string TypePath
    { 
        get 
        {
                return System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName +
                System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace; 
        } 
    }

    public override void LoadFromJsonData(JsonData jsonData)
    {
        base.LoadFromJsonData(jsonData);
        ToFinishPlotID = (int)jsonData["ToFinishPlotID"];
    }

    public override JsonData SaveToJsonData()
    {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["TypePath"] = TypePath;
        jsonData["ToFinishPlotID"] = ToFinishPlotID;
        return jsonData;
    }

    public override void DoAction()
    {
        base.DoAction();
        Debug.Log("设置" + ToFinishPlotID + ",完成");
        if (ToFinishPlotID == -1)
        {
            return;
        }

        PlotModel plotModel = PlotManager.instance.FindPlotModelById(ToFinishPlotID);

        // An ID with no matching plot is ignored silently.
        if (plotModel == null)
        {
            return;
        }

        // This is set before the mode checks, so in map editing the plot is briefly finished
        // before the reset below.
        plotModel.IsFinished = true;
        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            HintTextUI.instance.ShowMessage(plotModel.PlotName + "完成了...");
        }

        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            plotModel.IsFinished = false;
        }
    }

}
