/*
 * Editor entry for an order-to-move action: which player moves is chosen in a dropdown, and the
 * destination is picked through the selector window. The public FlashMove flag is copied into each
 * new action and compared in CheckExtraCondition. This lets two entries share OrderToMoveAction
 * and differ only by that flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EditorOrderToMoveModel : EditorActionModelBase
{
    public bool FlashMove;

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
        // The dropdown index is cast straight to SelectPlayerType, so the option order must match
        // the enum's integer values. UpdateStartParameters casts back the other way.
        targetType.onValueChanged.AddListener
            (
            value =>
            {
               ((OrderToMoveAction)actionBase).SelectPlayerType = (SelectPlayerType)value;
                UpdateDescribe();
            }
            );
        targetType.value = 0;
    }

    public override void UpdateStartParameters()
    {
        base.UpdateStartParameters();
        targetType.value = (Int32)((OrderToMoveAction)actionBase).SelectPlayerType;
        UsefulSet = true;
        UpdateDescribe();
    }

    public override void CreateDefaultAction()
    {
        base.CreateDefaultAction();
        actionBase = new OrderToMoveAction();
        ((OrderToMoveAction)actionBase).FlashMove = FlashMove;
    }

    public override System.Type GetModelActionType()
    {
        return typeof(OrderToMoveAction);
    }

    public override void UpdateDescribe()
    {
        base.UpdateDescribe();
        var playerName = String.Empty;
        switch (((OrderToMoveAction)actionBase).SelectPlayerType)
        {
            case SelectPlayerType.NpcPlayer:
                playerName = "NPC伙伴";
                break;
            case SelectPlayerType.PrimaryPlayer:
                playerName = "第一车辆";
                break;
            case SelectPlayerType.SecondaryPlayer:
                playerName = "第二车辆";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        DescribeText.text = Describe + "(" + playerName + ")" + "=>" + (Vector2)((OrderToMoveAction)actionBase).TargetPosition;
    }

    public override void GetSelectPosition(Vector3 position)
    {
        base.GetSelectPosition(position);
        ((OrderToMoveAction)actionBase).TargetPosition = position;
        UsefulSet = true;
        UpdateDescribe();
        //选择位置 切换到对应组件
        ComponentPicker.instance.ForceSelectComponent(ActionGroupEditPanel.instance.CurrentEditActionGroup.SelfComponent);
    }
    //对于检查实例化action类型时的一些附加条件
    public override bool CheckExtraCondition(ActionBase action)
    {
        // True only when the action's FlashMove equals this entry's. For example, a flash-move
        // action never matches an entry whose FlashMove is false.
        return FlashMove == ((OrderToMoveAction)action).FlashMove;
    }
}
