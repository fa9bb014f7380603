/*
 * Editor entry for a play-BGM action, chosen by name from a dropdown of all BGM enum names. The
 * static name list is shared by every instance and filled once, guarded by InitBGMlist. Dropdown
 * options follow the list's order, so an index maps to the same name in both.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class EditorPlayBGMModel : EditorActionModelBase
{
    private Dropdown bgmNameDropdown;
   
    public static List<string> BGMNameList = new List<string>();
    public static bool InitBGMlist = false;

    void GetBGMList()
    {
        // Awake and RegistParametersUI both call this. The flag makes the second call a no-op, so
        // names are not added twice.
        if (!InitBGMlist)
        {
            InitBGMlist = true;
            foreach (var name in System.Enum.GetNames(typeof(BGM)))
            {
                BGMNameList.Add(name);
            }
        }
    }
    private void Awake()
    {
        GetBGMList();
    }
    public override void RegistParametersUI()
    {
        base.RegistParametersUI();
        bgmNameDropdown = ParametersSet.transform.GetChild(0).GetComponent<Dropdown>();
        //编辑模式传入数据
        bgmNameDropdown.options.Clear();
        GetBGMList();
        foreach (var str in BGMNameList)
        {
            bgmNameDropdown.options.Add(new Dropdown.OptionData(str));
        }
        bgmNameDropdown.RefreshShownValue();
        bgmNameDropdown.onValueChanged.AddListener
            (
            value =>
            {
                UsefulSet = true;
                var sename = bgmNameDropdown.options[value].text;
                ((PlayBGMAction)actionBase).BGMName = sename;              
                UpdateDescribe();
            }
            );
    }

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();

        string sename = ((PlayBGMAction)actionBase).BGMName;
        var index = BGMNameList.FindIndex(s => s == sename);
        // A stored name that is not in the enum list leaves the dropdown unchanged and marks the
        // entry unusable, so the text shows the error message.
        if (index >= 0)
        {
            bgmNameDropdown.value = index;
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
        // After the action is created, invoking the event directly runs the listener even if the
        // dropdown already shows index 0. The new action therefore gets the first BGM name and
        // UsefulSet is set.
        actionBase = new PlayBGMAction();
        //基本属性还不允许取消
        bgmNameDropdown.onValueChanged.Invoke(0);
    }

    public override System.Type GetModelActionType()
    {
        return typeof(PlayBGMAction);
    }
    
    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        if (UsefulSet)
        {
            DescribeText.text = Describe + " : (" + bgmNameDropdown.options[bgmNameDropdown.value].text +")";
        }
        else
        {
            DescribeText.text = "Error : 未有效设置";
        }
    }
}
