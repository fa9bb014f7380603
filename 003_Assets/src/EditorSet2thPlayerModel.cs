/*
 * Editor entry for an action that sets the second player's character model, chosen by name from a
 * dropdown built from AllCharacterModels. A choice is turned back into an ID by looking up its
 * name. The entry is complete as soon as its UI is registered.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorSet2thPlayerModel : EditorActionModelBase
{ 
    private Dropdown targetType;

    public override void RegistParametersUI()
    {
        base.RegistParametersUI();
        targetType = ParametersSet.transform.GetChild(1).GetComponent<Dropdown>();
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
                ((Set2thPlayerAction)actionBase).CharacterId = characterModelId;
                UpdateDescribe();
            }
            );
        UsefulSet = true;
    }

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();

        int characterIdTemp = ((Set2thPlayerAction)actionBase).CharacterId;
        //具备CharacterId作为初始数据
        if (characterIdTemp >= 0)
        {
            // List order equals option order, so the found index selects the matching name. A
            // negative or unknown ID leaves the current selection in place.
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
        actionBase = new Set2thPlayerAction();
    }

    public override System.Type GetModelActionType()
    {
        return typeof(Set2thPlayerAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        // Reads the dropdown text rather than CharacterId, so the label follows the shown
        // selection.
        DescribeText.text = Describe + "(" + targetType.options[targetType.value].text + ")";
    }
}
