/*
 * Provides a marker for a dead player that revives them when a living player or an Aerocraft
 * touches it. It hides itself in Start, so it reacts only after something calls SetEnable(true).
 * The rescue runs only on an active multiplayer server, and only once per death, guarded by
 * hasResucred.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 死亡点
/// </summary>
public class PlayerDeadPoint : MonoBehaviour {
    public TextMesh nameLabel;//场景玩家名字

    [HideInInspector]
    public PlayerAction targetPlayer;
    public string playerNmae { get { return targetPlayer.playerName; } }

    public void SetEnable(bool enable) {
        this.gameObject.SetActive(enable);
    }

    public void SetText(string text) {
        nameLabel.text = text;
    }

    void Start() {
        gameObject.SetActive(false);
        // The owning PlayerAction is taken from a parent object, so the marker must sit inside
        // that player's hierarchy.
        targetPlayer = GetComponentInParent<PlayerAction>();
        nameLabel.text = playerNmae;
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (targetPlayer == null) return;
        if (collision.tag == "Player" || collision.name == "Aerocraft") {
            if (GameConfig.gameMode == GameMode.MultiPlaying && NetworkServer.active == true) {//服务器 && 死亡角色 && 未复活过 ->执行复活
                if (targetPlayer.isDead == true && targetPlayer.hasResucred == false) {

                    // A Player collider rescues only if that player is alive. An Aerocraft rescues
                    // on behalf of its masterPlayer.
                    PlayerAction rescuer = null;
                    if (collision.tag == "Player") {
                        rescuer = collision.GetComponent<PlayerAction>();
                        if (rescuer.isDead == true) return;
                    } else if (collision.name == "Aerocraft") {
                        rescuer = collision.GetComponent<Aerocraft>().masterPlayer;
                    }

                    /*服务器执行*/
                    GameManager.instance.OnMapEvent(GameManager.MapEvent.RescureOther, rescuer.gameObject, false);
                    // The rescued player's client receives the rescuer's name. The rescuer's
                    // client receives the rescued player's name joined to codRecorder with '#'.
                    NetworkServer.SendToClient(targetPlayer.connectionToClient.connectionId, 670, new UnityEngine.Networking.NetworkSystem.StringMessage(rescuer.playerName));
                    NetworkServer.SendToClient(rescuer.connectionToClient.connectionId, 675, new UnityEngine.Networking.NetworkSystem.StringMessage(targetPlayer.playerName + "#" + targetPlayer.codRecorder));

                    // Set last, so that any later contacts during the same death are ignored.
                    targetPlayer.hasResucred = true;
                }
            }
        }
    }
}
