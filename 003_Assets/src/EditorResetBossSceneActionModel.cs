/*
 * Editor entry for a reset-boss-scene action, which has no parameters. The entry only creates the
 * action and reports itself complete on registration or load.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorResetBossSceneActionModel : EditorActionModelBase
{
    public override void RegistParametersUI()
    {
        base.RegistParametersUI();
        UsefulSet = true;
    }

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();
        UsefulSet = true;
    }

    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        actionBase = new ResetBossSceneAction();
    }

    public override System.Type GetModelActionType()
    {
        return typeof(ResetBossSceneAction);
    }
}
