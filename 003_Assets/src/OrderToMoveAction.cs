/*
 * Orders one character to move to a stored position, passing along a FlashMove flag. DoAction
 * picks the character from the current game mode and the stored SelectPlayerType, then hands it
 * the target. The target, the type and the flag are saved to and loaded from JSON with the base
 * action's fields.
 */
using System;
using System.Reflection;
using LitJson;
using UnityEngine;

public class OrderToMoveAction : ActionBase {
    public Vector3 TargetPosition;
    public SelectPlayerType SelectPlayerType;
    public bool FlashMove;
    private string TypePath { get { return MethodInfo.GetCurrentMethod().DeclaringType.FullName + MethodInfo.GetCurrentMethod().DeclaringType.Namespace; } }

    public OrderToMoveAction()
    {
        // PlayWhenSkip is false here, unlike the control and NPC-spawn actions, which set it true.
        PlayWhenSkip = false;
        CoundReset = true;
    }
    public override void LoadFromJsonData(JsonData jsonData)
    {
        base.LoadFromJsonData(jsonData);
        SelectPlayerType = (SelectPlayerType) (int)jsonData["SelectPlayerType"];
        TargetPosition = JsonMapper.ToObject<LitVector3>((string)jsonData["TargetPosition"]).Parse();
        // FlashMove may be absent or not a bool in the data; any exception while reading it falls
        // back to false, so the rest of the load still succeeds.
        try
        {
            FlashMove = (bool) jsonData["FlashMove"];
        }
        catch (Exception)
        {
            FlashMove = false;
        }
    }
    public override JsonData SaveToJsonData()
    {
        var jd = base.SaveToJsonData();
        jd["TypePath"] = TypePath;
        jd["SelectPlayerType"] = (int) SelectPlayerType;
        jd["TargetPosition"] = JsonMapper.ToJson(new LitVector3(TargetPosition));
        jd["FlashMove"] = FlashMove;
        return jd;
    }

    public override void DoAction()
    {
        base.DoAction();
        PlayerAction pa = null;
        switch (GameConfig.gameMode)
        {
            case GameMode.StoryMode:
                switch (SelectPlayerType)
                {
                    case SelectPlayerType.NpcPlayer:
                        pa = NpcController.instance.CurrentNpc;
                        break;
                    case SelectPlayerType.PrimaryPlayer:
                        pa = PlayerManager.instance.primaryPlayer;
                        break;
                    case SelectPlayerType.SecondaryPlayer:
                        pa = PlayerManager.instance.secondaryPlayer;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                break;
            case GameMode.MultiPlaying:
                // In multiplayer the stored SelectPlayerType is ignored and the local player is
                // always the one that moves.
                pa = PlayerAction.self;
                break;
            case GameMode.MapEditing:
                switch (SelectPlayerType)
                {
                    case SelectPlayerType.NpcPlayer:
                        pa = NpcController.instance.CurrentNpc;
                        break;
                    // In map editing, primary and secondary both resolve to the local player, so
                    // the two choices behave the same.
                    case SelectPlayerType.PrimaryPlayer: case SelectPlayerType.SecondaryPlayer:
                        pa = PlayerAction.self;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        // The bool test skips the order when the chosen character is null.
        if (pa)
            pa.OrderToMove(TargetPosition, FlashMove,false);
    }
}
