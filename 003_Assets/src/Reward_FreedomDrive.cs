/*
 * Reward that lets the local player steer freely for 3 seconds, with a 5-second cooldown. It acts
 * on PlayerAction.self, not on the player holding the component. On start it clears both terrain
 * effects, and OnComplete does not restore them.
 */
using UnityEngine;

/// <summary>
/// 自由驾驶奖励：玩家能够在任何时候变换方向，不限制于（上，下，左，右），技能结束后恢复。
/// </summary>
public class Reward_FreedomDrive : RewardBase {

    public Reward_FreedomDrive()
    {

    }

    // Use this for initialization
    private void Awake()
    {
        duration = 3f;
        coolDown = 5f;
    }

    protected override void OnStart() {
        base.OnStart();
        PlayerAction.self.canFreeDrive = true;
        PlayerAction.self.terrainEffect = PlayerAction.self.exTerrainEffect = TerrainEffect.None;
    }

    protected override void OnComplete() {
        base.OnComplete();
        PlayerAction.self.canFreeDrive = false; 
    }
}
