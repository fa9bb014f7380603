/*
 * Editor entry for an action that creates an NPC of a chosen character model at a picked position.
 * The dropdown lists character names in AllCharacterModels order, so a dropdown index equals a
 * list index. A choice is mapped back to an ID by its name, and the position comes from the
 * selector window through GetSelectPosition.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorCreateNpcModel : EditorActionModelBase
{
    private Button selectButton;

    private Dropdown targetType;

    public override void RegistParametersUI()
    {
        base.RegistParametersUI();
        selectButton = ParametersSet.transform.GetChild(0).GetComponent<Button>();
        
        selectButton.onClick.AddListener
            (() =>
            {
                ParameterSelecterWindow.instance.WaitForSelectPosition(this);
            });

        targetType = ParametersSet.transform.GetChild(1).GetComponent<Dropdown>();
        // Options are rebuilt from scratch on each registration so no earlier entries remain.
        targetType.options.Clear();
        foreach (var characterModel in CharacterManager.instance.AllCharacterModels)
        {
            targetType.options.Add(new Dropdown.OptionData(characterModel.Name));
        }
        targetType.RefreshShownValue();
        targetType.onValueChanged.AddListener
            (
            value =>
            {
                var selectedName = targetType.options[value].text;
                var characterModelId = CharacterManager.instance.FindCharacterModelByName(selectedName).ID;
                ((CreateNpcAction)actionBase).CharacterId = characterModelId;
                UpdateDescribe();
            }
            );
    }

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();
      
        int characterIdTemp = ((CreateNpcAction)actionBase).CharacterId;
        //具备CharacterId作为初始数据
        if (characterIdTemp >= 0)
        {
            // A negative ID, or one that is not found, leaves the dropdown where it is. Otherwise
            // setting value fires the listener, which writes the same ID back and refreshes the
            // text.
            int index = CharacterManager.instance.AllCharacterModels.FindIndex(model => model.ID == characterIdTemp);
            if (index >= 0)
            {
                targetType.value = index;
            }
        }
        UsefulSet = true;
        UpdateDescribe();
    }

    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        actionBase = new CreateNpcAction();
    }

    public override System.Type GetModelActionType()
    {
        return typeof(CreateNpcAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        // The cast to Vector2 drops z, so a target at (3, 4, 0) shows only its x and y.
        DescribeText.text = Describe + "(" + targetType.options[targetType.value].text + ")" + "=>" + (Vector2)((CreateNpcAction)actionBase).TargetPosition;
    }

    public override void GetSelectPosition(Vector3 position)
    {
        base.GetSelectPosition(position);
        ((CreateNpcAction)actionBase).TargetPosition = position;
        UsefulSet = true;
        UpdateDescribe();
        //选择位置 切换到对应组件
        ComponentPicker.instance.ForceSelectComponent(ActionGroupEditPanel.instance.CurrentEditActionGroup.SelfComponent);
    }
}
