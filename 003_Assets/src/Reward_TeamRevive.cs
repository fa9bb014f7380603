/*
 * Reward that calls GameManager.RestartGame with false, only in multiplayer. Other modes only log.
 */
using UnityEngine;

/// <summary>
/// 团队复活：让死亡的玩家在出生点满血复活
/// </summary>
public class Reward_TeamRevive : RewardBase {
    public Reward_TeamRevive() {
    }

    protected override void OnStart() {
        base.OnStart();
        Debug.Log("全体复活");
        if (GameConfig.gameMode == GameMode.MultiPlaying) {
            GameManager.instance.RestartGame(false);
        }
    }
}
