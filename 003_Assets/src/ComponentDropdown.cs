/*
 * Dropdown that lists the map editor's placed components as "name#ID" entries after a fixed first
 * option. OnEnable keeps the option selected at that moment as that first option, or "Null" when
 * there are none. Each click rebuilds the list from MapCreater.instance.allPlacedComponents before
 * opening it. Select prints the ID part of the chosen entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ComponentDropdown : Dropdown
{
    //设置一个默认提示选项
    private OptionData DefaultOptionData;

    protected override void OnEnable()
    {
        base.OnEnable();
        if (options.Count > 0)
        {
            // Captures the selected option before the list is cleared; it then stays at position
            // 0.
            DefaultOptionData = options[value];
        }
        else
        {
            DefaultOptionData = new OptionData("Null");
        }
        options.Clear();
        options.Add(DefaultOptionData);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        print("Click");
        if (MapCreater.instance.allPlacedComponents.Count > 0)
        {
            LoadMapComponentData();
        }
        else
        {
            // With no placed components, only the default option remains.
            options.Clear();
            options.Add(DefaultOptionData);
        }
        // Refreshes the caption because the option list was replaced.
        RefreshShownValue();
        Show();
    }


    public void LoadMapComponentData()
    {
        List<ComponentBase> componentDatas = MapCreater.instance.allPlacedComponents;
        List<OptionData> options = new List<OptionData>();
        //加载ID和物件类型
        int count = 0;
        options.Add(DefaultOptionData);
        foreach(ComponentBase componentData in componentDatas)
        {
            // The '#' separator is what GetSelectComponentID splits on.
            options.Add(new OptionData(componentData.name + "#" + componentData.GetComponentID()));
            count++;
        }

        this.options.Clear();
        this.options.AddRange(options);
    }

    //玩家使用完这个下拉菜单后激发这个方法，在这里写我们需要的操作
    public override void Select()
    {
        base.Select();
        GetSelectComponentID();
    }

    /// <summary>
    /// 获得被选中的物件ID
    /// </summary>
    public void GetSelectComponentID()
    {
        // Position 0 is the default option and carries no ID.
        if (value == 0)
        {
            return;
        }
        // Prints the text after the first '#', so "Box#12" prints "12".
        print(options[value].text.Split('#')[1]);
    }
}
