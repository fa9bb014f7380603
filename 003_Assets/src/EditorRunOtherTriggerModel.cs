/*
 * Editor entry for an action that runs another trigger, identified by its component ID. Pressing
 * the button makes the selector window wait for a component. The pick returns through
 * GetSelectComponent, which records the ID and marks the entry usable.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorRunOtherTriggerModel : EditorActionModelBase
{
    private Button selectButton;
    public override void RegistParametersUI()
    {
        base.RegistParametersUI();

        selectButton = ParametersSet.transform.GetChild(0).GetComponent<Button>();
        selectButton.onClick.AddListener
            (() =>
            {
                ParameterSelecterWindow.instance.WaitForSelectComponent(this);
            }
            );
    }

    /// <summary>
    /// A loaded action is treated as complete, and its stored ID is shown.
    /// </summary>
    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();      
        UsefulSet = true;
        UpdateDescribe();
    }

    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        actionBase = new RunOtherTriggerAction();
    }

    public override System.Type GetModelActionType()
    {
        return typeof(RunOtherTriggerAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        DescribeText.text = Describe + "(ID:" + ((RunOtherTriggerAction)actionBase).ControlComponmentID + ")";
    }
    /// <summary>
    /// Picking ends by handing selection back to the component that owns the action group under
    /// edit.
    /// </summary>
    public override void GetSelectComponent(ComponentBase selectComponentBase)
    {
        base.GetSelectComponent(selectComponentBase);
        ((RunOtherTriggerAction)actionBase).ControlComponmentID = selectComponentBase.GetComponentID();      
        UsefulSet = true;
        UpdateDescribe();
        //选择组件 切换到对应组件
        ComponentPicker.instance.ForceSelectComponent(ActionGroupEditPanel.instance.CurrentEditActionGroup.SelfComponent);
    }

    
}
