/*
 * A pickup that plays the small-get sound and raises the picker's extra score by one.
 */
using UnityEngine;

public class ScoreProp : PickablePropBase
{
    protected override void Awake()
    {
        base.Awake();
        SEPick = SE.get_small;
    }

    public override void OnPick(PlayerAction player)
    {
        base.OnPick(player);

        player.SetExtraScoreOnServerToClient(player.extraScore+1);
    }
}
