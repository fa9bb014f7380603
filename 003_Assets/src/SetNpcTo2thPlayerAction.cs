/*
 * In story mode, recruits the NPC held by NpcController as a companion. If no second player exists
 * yet, a player of the NPC's character is spawned at its position and rotation and registered with
 * PlayerManager; otherwise the NPC is only cleared. Other modes do nothing.
 */
using System;
using LitJson;
using UnityEngine;

public class SetNpcTo2thPlayerAction : ActionBase {
    public int CharacterId = 0;

    public SetNpcTo2thPlayerAction() {
        PlayWhenSkip = false;
    }


    private string TypePath {
        get {
            return System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName +
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
        }
    }

    public override void LoadFromJsonData(JsonData jsonData) {
        base.LoadFromJsonData(jsonData);
    }

    public override JsonData SaveToJsonData() {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["TypePath"] = TypePath;
        return jsonData;
    }

    public override void DoAction() {
        base.DoAction();
        switch (GameConfig.gameMode) {
            case GameMode.StoryMode:
                if (!NpcController.instance.CurrentNpc) {
                    Debug.LogWarning("不存在NPC");
                    return;
                }
                //如果已经有了伙伴，那么无法拉入其他人
                PlayerAction npc = NpcController.instance.CurrentNpc;
                // anyPlayer is true when there is no second player yet, which is the only case
                // that spawns one.
                var anyPlayer = PlayerManager.instance.secondaryPlayer == null;//如果存在第二玩家，那么就不允许
                if (anyPlayer) {
                    var secondPlayer = PlayerManager.instance.SpawnPlayerWithPositionAndRotation(npc.characterId, npc.transform.position, npc.transform.rotation);
                    secondPlayer.characterId = npc.characterId;

                    // Sets the position again after spawning, so the new player ends at the NPC's
                    // position whatever the spawn call did.
                    secondPlayer.transform.position = npc.transform.position;
                    NpcController.instance.ClearNpc();
                    PlayerManager.instance.SetNpcToSecondPlayer(secondPlayer);
                }
                else {
                    Debug.LogWarning("玩家已经有伙伴了");
                    // The NPC is cleared in both branches, so a refused recruit still removes it.
                    NpcController.instance.ClearNpc();
                }

                break;
            case GameMode.MultiPlaying:
                break;
            case GameMode.MapEditing:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
