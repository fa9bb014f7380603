/*
 * Base for the editor entries that each build and configure one kind of action. Start registers
 * the describe label and the parameter panel. It then shows the existing actionBase when
 * InitAction is already true, or creates a fresh default action. Subclasses fill actionBase and
 * UsefulSet, and the selector window reports picks back through GetSelectComponent or
 * GetSelectPosition.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

//场景编辑模式下 动作的窗口显示 生成对应的动作对象

public class EditorActionModelBase : MonoBehaviour ,IParametersSelectRequester
{
    [Header("选项说明")]
    public string Describe;
    [Header("ActionBase对象")]
    public ActionBase actionBase;

    [Header("使用是否初始化动作")]
    public bool InitAction;
    //判断选项选择基本完成
    public bool UsefulSet;  
    protected GameObject ParametersSet;
    protected Text DescribeText; 

    public virtual void RegistParametersUI()
    {
        DescribeText = transform.Find("Describe").GetComponent<Text>();
        ParametersSet = transform.Find("ParameterSet").gameObject;
        DescribeText.text = Describe;     
    }

    public virtual void UpdateStartParameters()
    {         
    }

    /// <summary>
    /// Order matters: subclasses look up their controls in RegistParametersUI, and both branches
    /// below read or write those controls.
    /// </summary>
    public virtual void Start()
    {
        RegistParametersUI();
        if (InitAction)
        {
            UpdateStartParameters();
        }
        else
        {
            CreateDefaultAction();
        }
        // The entry's own toggle shows its parameter panel only while it is on, and turning it on
        // reports this entry to the edit panel.
        GetComponent<Toggle>().onValueChanged.AddListener(isOn =>
        {
            ParametersSet.gameObject.SetActive(isOn);
            if (isOn)
            {
                ActionGroupEditPanel.instance.OnOneActionModelSelected(this);
            }
        });
    }

    public virtual void CreateDefaultAction()
    {
        InitAction = true;
    }

    public virtual Type GetModelActionType()
    {
        return actionBase.GetType();
    }

    //触发条件修改
    public virtual void ChangeParameters()
    {
    }
    public virtual void UpdateDescribe()
    {     
   
    }


    public virtual void GetSelectComponent(ComponentBase selectComponentBase)
    {  
    }
    public virtual void GetSelectPosition(Vector3 position)
    {
    }
    public virtual bool CheckExtraCondition(ActionBase action)
    {
        return true;
    }
}
