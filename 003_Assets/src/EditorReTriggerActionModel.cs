/*
 * Editor entry for a re-trigger action with one option, whether to skip the talk, which a toggle
 * mirrors into skipTalk. There is nothing to pick, so the entry counts as complete once it is
 * registered.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorReTriggerActionModel : EditorActionModelBase
{
    Toggle m_SkipTalkToggle;

    public override void RegistParametersUI()
    {
        base.RegistParametersUI();
        m_SkipTalkToggle = ParametersSet.transform.GetChild(0).GetComponent<Toggle>();
        UsefulSet = true;
        m_SkipTalkToggle.onValueChanged.AddListener(
            flag =>
            {
                ((ReTriggerAction)actionBase).skipTalk = flag;
            });
    }

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();     
        // Shows the loaded flag; the listener writes it back if it changes.
        m_SkipTalkToggle.isOn = ((ReTriggerAction)actionBase).skipTalk;
        UsefulSet = true;
    }

    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        actionBase = new ReTriggerAction();
    }

    public override System.Type GetModelActionType()
    {
        return typeof(ReTriggerAction);
    }
}
