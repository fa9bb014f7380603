/*
 * Reward that grants Reward_Accel to every player through GameManager in multiplayer, or to the
 * local player through RewardManager otherwise.
 */
using UnityEngine;

public class Reward_TeamAccel : RewardBase {

    public Reward_TeamAccel() {
    }

    protected override void OnStart()
    {
        base.OnStart();
        if (GameConfig.gameMode == GameMode.MultiPlaying)
        {
            GameManager.instance.AddRewardToAllPlayers(RewardType.Accel);
        }
        else
        {
            RewardManager.instance.AddReward(PlayerAction.self, RewardType.Accel);
        }
    }
}
