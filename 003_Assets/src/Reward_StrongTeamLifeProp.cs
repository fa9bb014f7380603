/*
 * Passive reward that, on a multiplayer client, asks for the same reward to be added to this
 * player by netId through CALobbyPlayer.self. On the server, or outside multiplayer, it does
 * nothing beyond the base start.
 */
using UnityEngine;

public class Reward_StrongTeamLifeProp : RewardBase
{
    private Reward_StrongTeamLifeProp()
    {
        m_SkillType = SkillType.Passive;
    }

    protected override void OnStart()
    {
        base.OnStart();

        if (GameConfig.gameMode == GameMode.MultiPlaying) {
            if (!UnityEngine.Networking.NetworkServer.active) {
                CALobbyPlayer.self.CmdAddRewardByNetId(this.targetPlayer.netId, RewardType.StrongTeamLifeProp);
            }
        }
    }
}
