/*
 * Fills this Unity Dropdown with one option per StoryEvent value, using each value's Description()
 * text. When the user picks an option, the BCU index dropdown on ActionGroupEditPanel is shown
 * only for Event_OnBCUDestroyed and hidden for every other event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选择事件下拉框
/// </summary>
public class ActionEventDropDown:Dropdown
{
    protected override void Start()
    {
        base.Start();
        LoadActionEventData();
        // The caption is refreshed only after the options exist, because RefreshShownValue reads
        // the option at the current value.
        RefreshShownValue();
        onValueChanged.AddListener(OnEventChange);
    }
    /// <summary>
    /// 把枚举中的事件描述加载到下拉框选项上
    /// </summary>
    public void LoadActionEventData()
    {
        // Enum.GetValues returns the values sorted by numeric value, so option i holds the i-th
        // smallest StoryEvent.
        var values = Enum.GetValues(typeof(StoryEvent));
        List<OptionData> optionDatas=new List<OptionData>();
        for (int i = 0; i < values.Length; i++)
        {
            optionDatas.Add(new OptionData(((StoryEvent)values.GetValue(i)).Description()));
        }
        this.options.Clear();
        this.options.AddRange(optionDatas);
    }

    private void OnEventChange(int index)
    {
         // The option index is cast straight to StoryEvent. This matches the picked option only
         // when the enum values run 0, 1, 2 and onward with no gaps.
         switch ((StoryEvent)index)
        {
            case StoryEvent.Event_OnBCUDestroyed:
                ActionGroupEditPanel.instance.BCUIndexDropdown.gameObject.SetActive(true);
                break;
            default:
                ActionGroupEditPanel.instance.BCUIndexDropdown.gameObject.SetActive(false);
                break;
        }

    }
}
