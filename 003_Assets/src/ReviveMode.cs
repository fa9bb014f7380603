/// <summary>
/// How a dead player comes back in multiplayer: by himself, or at random.
/// </summary>
public enum ReviveMode
{
    Self,
    Random,
}
