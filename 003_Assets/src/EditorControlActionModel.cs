/*
 * Editor entry for a control action that targets another component by ID. The first button makes
 * the selector window wait for a component pick, which returns through GetSelectComponent. The
 * second child toggle writes TriggerOn straight into the action.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorControlActionModel : EditorActionModelBase
{    
    private Button selectButton;
    private Toggle triggerOnToggle;
    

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
        triggerOnToggle = ParametersSet.transform.GetChild(1).GetComponent<Toggle>();
        triggerOnToggle.onValueChanged.AddListener(isOn => 
            { 
                ((ControlAction)actionBase).TriggerOn = isOn; 
            }
        );
    }

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();      
        // Setting isOn fires the toggle listener when the value changes, and the listener writes
        // the same TriggerOn back.
        triggerOnToggle.isOn = ((ControlAction)actionBase).TriggerOn;
        UsefulSet = true;
        UpdateDescribe();
    }

    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        actionBase = new ControlAction();
        // The new action's default TriggerOn is copied into the toggle, not the toggle's state
        // into the action.
        triggerOnToggle.isOn =((ControlAction)actionBase).TriggerOn;
    }

    public override System.Type GetModelActionType()
    {
        return typeof(ControlAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        DescribeText.text = Describe + "(ID:" + ((ControlAction)actionBase).ControlComponmentID + ")";
    }
    /// <summary>
    /// After a pick, the ID is stored and the entry is marked complete. Focus then returns to the
    /// component that owns the action group being edited.
    /// </summary>
    public override void GetSelectComponent(ComponentBase selectComponentBase)
    {
        base.GetSelectComponent(selectComponentBase);             
        ((ControlAction)actionBase).ControlComponmentID = selectComponentBase.GetComponentID();      
        UsefulSet = true;
        UpdateDescribe();
        //选择组件 切换到对应组件
        ComponentPicker.instance.ForceSelectComponent(ActionGroupEditPanel.instance.CurrentEditActionGroup.SelfComponent);
    }
}
