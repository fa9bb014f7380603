/// <summary>
/// How the terrain picker paints the ground layer: one grid at a time, or a flood fill from the
/// clicked grid.
/// </summary>
public enum TerrainFillMode
{
    Single,
    FloodFill,
}
