/*
 * Fills the dropdown's options with each plot's ID as text, in PlotManager's order, replacing any
 * options already set. Start loads them after the base start and then refreshes the shown caption.
 */
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 选择剧情ID的下拉框，选项文本为剧情ID
/// </summary>
public class PlotsIdDropDown : Dropdown
{
    protected override void Start()
    {
        base.Start();
        LoadPlotsIdData();
        RefreshShownValue();
    }

    /// <summary>
    /// 把所有剧情的ID加载到下拉框选项上
    /// </summary>
    public void LoadPlotsIdData()
    {
        List<OptionData> optionDatas = new List<OptionData>();
        foreach (PlotModel plotModel in PlotManager.instance.AllPlotModels)
        {
            optionDatas.Add(new OptionData(plotModel.ID.ToString()));
        }
        this.options.Clear();
        this.options.AddRange(optionDatas);
    }
}
