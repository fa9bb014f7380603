/*
 * Editor entry for an action that resets one component, chosen by ID. The button asks the selector
 * window for a component pick. The pick comes back through GetSelectComponent, which stores the ID
 * and marks the entry complete.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorResetComponentActionModel : EditorActionModelBase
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

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();      
        UsefulSet = true;
        UpdateDescribe();
    }

    /// <summary>
    /// A new action is not marked complete; that waits until a component has been picked.
    /// </summary>
    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        actionBase = new ResetComponentAction();
    }

    public override System.Type GetModelActionType()
    {
        return typeof(ResetComponentAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        DescribeText.text = Describe + "(ID:" + ((ResetComponentAction)actionBase).ControlComponmentID + ")";
    }
    /// <summary>
    /// After the ID is stored, focus returns to the component that owns the action group being
    /// edited.
    /// </summary>
    public override void GetSelectComponent(ComponentBase selectComponentBase)
    {
        base.GetSelectComponent(selectComponentBase);             
        ((ResetComponentAction)actionBase).ControlComponmentID = selectComponentBase.GetComponentID();      
        UsefulSet = true;
        UpdateDescribe();
        //选择组件 切换到对应组件
        ComponentPicker.instance.ForceSelectComponent(ActionGroupEditPanel.instance.CurrentEditActionGroup.SelfComponent);
    }
}
