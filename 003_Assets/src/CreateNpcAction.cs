/*
 * Spawns an NPC with a stored character ID at a stored position when the action runs, but only in
 * story mode and map editing. Both values are saved to and loaded from JSON on top of the base
 * action's fields.
 */
using System;
using System.Reflection;
using LitJson;
using UnityEngine;

public class CreateNpcAction : ActionBase
{
    public Vector3 TargetPosition;
    public int CharacterId;
    private string TypePath { get { return MethodInfo.GetCurrentMethod().DeclaringType.FullName + MethodInfo.GetCurrentMethod().DeclaringType.Namespace; } }

    public CreateNpcAction()
    {
        PlayWhenSkip = true;
        CoundReset = true;
    }

    public override void LoadFromJsonData(JsonData jsonData)
    {
        base.LoadFromJsonData(jsonData);
        CharacterId = (int)jsonData["CharacterId"];
        // The position is kept as a JSON string nested inside this record, so it is parsed a
        // second time into a LitVector3 and then converted back to a Vector3.
        TargetPosition = JsonMapper.ToObject<LitVector3>((string)jsonData["TargetPosition"]).Parse();
        Debug.Log("Load SelectPlayerType Action");
    }

    public override JsonData SaveToJsonData()
    {
        var jd = base.SaveToJsonData();
        jd["TypePath"] = TypePath;
        jd["CharacterId"] = CharacterId;
        jd["TargetPosition"] = JsonMapper.ToJson(new LitVector3(TargetPosition));
        return jd;
    }

    public override void DoAction()
    {
        base.DoAction();
        switch (GameConfig.gameMode)
        {
            case GameMode.StoryMode:
                NpcController.instance.SpwanNpc(CharacterId, TargetPosition);
                break;
            case GameMode.MultiPlaying:
                break;
            case GameMode.MapEditing:
                NpcController.instance.SpwanNpc(CharacterId, TargetPosition);
                break;
            default:
                // Any other mode throws, so a new GameMode value needs its own case here.
                throw new ArgumentOutOfRangeException();
        }
    }
}
