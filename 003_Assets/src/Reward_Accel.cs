/*
 * Speed boost reward that starts as soon as its Start runs, raising the player's run speed rate by
 * half for 3 seconds.
 */
using UnityEngine;

public class Reward_Accel : RewardBase {

    public Reward_Accel (){}

	// Use this for initialization
    private void Awake()
    {
        coolDown = 5f;
        duration = 3f;
    }

	protected override void Start () {
        base.Start();
        StartSkill();
	}

    protected override void OnStart()
    {
        base.OnStart();
        // Multiplying now and dividing later by the same factor undoes only this boost. Combined
        // with Reward_DriveFast's 1.2, a rate of 1.0 becomes 1.8 and returns to 1.0 after both
        // end.
        targetPlayer.totalRunSpeedRate *= 1.5f;
    }

    protected override void OnComplete()
    {
        base.OnComplete();
        targetPlayer.totalRunSpeedRate /= 1.5f;
    }
}
