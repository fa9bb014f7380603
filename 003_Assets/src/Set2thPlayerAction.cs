/*
 * In story mode, turns the NPC currently held by NpcController into a second player. It spawns a
 * player of the character chosen in the editor at the NPC's position and rotation, clears the NPC and registers
 * the new player with PlayerManager. Multiplayer and map editing modes do nothing, and any other
 * mode value throws.
 */
using System;
using LitJson;
using UnityEngine;

public class Set2thPlayerAction : ActionBase {
    public int CharacterId = 0;

    public Set2thPlayerAction() {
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
        CharacterId = (int) jsonData["CharacterId"];
        Debug.Log("Load SelectPlayerType Action");
    }

    public override JsonData SaveToJsonData() {
        JsonData jsonData = base.SaveToJsonData();
        jsonData["TypePath"] = TypePath;
        jsonData["CharacterId"] = CharacterId;
        return jsonData;
    }

    public override void DoAction() {
        base.DoAction();
        switch (GameConfig.gameMode) {
            case GameMode.StoryMode:
                // This uses Unity's object-to-bool test, so a missing or destroyed NPC logs a
                // warning and ends the action with no player spawned.
                if (!NpcController.instance.CurrentNpc){
                    Debug.LogWarning("不存在NPC");
                    return;
                }
                // The NPC is captured before ClearNpc runs, because clearing it first would leave
                // nothing to copy the position and rotation from.
                PlayerAction saveNpc = NpcController.instance.CurrentNpc;
                PlayerAction secondPlayer = PlayerManager.instance.SpawnPlayerWithPositionAndRotation(CharacterId, saveNpc.transform.position, saveNpc.transform.rotation);
                secondPlayer.characterId = CharacterId;
                secondPlayer.transform.position = saveNpc.transform.position;
                NpcController.instance.ClearNpc();
                PlayerManager.instance.SetNpcToSecondPlayer(secondPlayer);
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
