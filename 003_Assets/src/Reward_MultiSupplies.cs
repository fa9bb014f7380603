/*
 * Passive reward that gives the local player two extra lives through SetLeftLifeSync; for example,
 * 3 lives become 5.
 */
using UnityEngine;

public class Reward_MultiSupplies : RewardBase {
	public Reward_MultiSupplies(){
		m_SkillType = SkillType.Passive;
	}

	protected override void OnStart ()
	{
		base.OnStart ();
        PlayerAction.self.SetLeftLifeSync(PlayerAction.self.leftLifes + 2);
	}
}
