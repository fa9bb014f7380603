/// <summary>
/// Effect of a terrain tile on a car driving over it; None is no effect.
/// </summary>
public enum TerrainEffect
{
    None,
    Slippery,
    VerySlippery,
    Slow,
    Obstacle,
    Abyss,
    Mortal,
}
