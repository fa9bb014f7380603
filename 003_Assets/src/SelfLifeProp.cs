/// <summary>
/// A pickup adding one life to the picker through a targeted sync call; in multiplayer Elite map
/// packs it hides itself on Run.
/// </summary>
public class SelfLifeProp : PickablePropBase
{
    public override void Run()
    {
        base.Run();

        if (GameConfig.gameMode==GameMode.MultiPlaying&&MapPackInfo.CurrentMapPackInfo.packType==MapPackType.Elite)
        {
            gameObject.SetActive(false);
        }
    }

    public override void OnPick(PlayerAction player)
    {
        base.OnPick(player);

        player.TargetSetLifeSync(player.connectionToClient, player.leftLifes+1);
    }
}
