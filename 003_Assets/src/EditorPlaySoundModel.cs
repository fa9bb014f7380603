/*
 * Editor entry for a play-sound action whose sound effect is picked by name. All instances share
 * one static list of SE enum names, built on first use. The dropdown is filled from that list in
 * the same order, so dropdown index and list index agree.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class EditorPlaySoundModel : EditorActionModelBase
{
    private Dropdown seNameDropdown;
    public static List<string> SeNameList = new List<string>();
    public static bool InitSElist = false;

    void GetSEList()
    {
        // Guarded by InitSElist because both Awake and RegistParametersUI call it.
        if (!InitSElist)
        {
            InitSElist = true;
            foreach (var name in System.Enum.GetNames(typeof(SE)))
            {
                SeNameList.Add(name);
            }
        }
    }
    private void Awake()
    {
        GetSEList();
    }
    public override void RegistParametersUI()
    {
        base.RegistParametersUI();
        seNameDropdown = ParametersSet.transform.GetChild(0).GetComponent<Dropdown>();
        //编辑模式传入数据
        seNameDropdown.options.Clear();
        GetSEList();
        foreach (var str in SeNameList)
        {
            seNameDropdown.options.Add(new Dropdown.OptionData(str));
        }
        seNameDropdown.RefreshShownValue();
        seNameDropdown.onValueChanged.AddListener
            (
            value =>
            {
                // Any selection marks the entry complete, since every option is an SE name.
                UsefulSet = true;
                var sename = seNameDropdown.options[value].text;
                ((PlaySoundAction)actionBase).SeName = sename;              
                UpdateDescribe();
            }
            );
    }

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();

        string sename =((PlaySoundAction)actionBase).SeName;
        var index = SeNameList.FindIndex(s => s == sename);
        if (index >= 0)
        {
            seNameDropdown.value = index;
            UsefulSet = true;
        }
        else
        {
            UsefulSet = false;
        }
        UpdateDescribe();
    }

    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        // The manual Invoke(0) below fills SeName with the first option even when the dropdown
        // value would not change.
        actionBase = new PlaySoundAction();
        //基本属性还不允许取消
        seNameDropdown.onValueChanged.Invoke(0);
    }

    public override System.Type GetModelActionType()
    {
        return typeof(PlaySoundAction);
    }



    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        // Without a valid name, the entry shows an error text instead of a choice.
        if (UsefulSet)
        {
            DescribeText.text = Describe + " : (" + seNameDropdown.options[seNameDropdown.value].text +")";
        }
        else
        {
            DescribeText.text = "Error : 未有效设置";
        }
    }
}
