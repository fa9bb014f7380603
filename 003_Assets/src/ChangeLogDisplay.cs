/*
 * Lists change-log entries in a full-screen dialog: each Show clears the content, creates one item
 * per entry in GameConfig.changeLogList and hands it that entry as its model, then shows the base
 * dialog.
 */
using UnityEngine;
using DG.Tweening;
using CAcidServerCommon.Model;
using UnityEngine.UI;

public class ChangeLogDisplay : FullScreenDialogBase
{
    public GameObject changeLogItemPrefab;
    public Transform contentTran;

    protected override void Start()
    {
        base.Start();
        contentTran.RemoveChildren();
        m_ESCEnable = false;
    }

    public override void Show()
    {
        contentTran.RemoveChildren();
        for (int i = 0; i < GameConfig.changeLogList.Count; i++)
        {
            var go = Instantiate(changeLogItemPrefab, contentTran, false);
            go.GetComponent<ChangeLogItem>().model = GameConfig.changeLogList[i];
        }
        base.Show();
    }
}
