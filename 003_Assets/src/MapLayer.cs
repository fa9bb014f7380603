/// <summary>
/// Single-bit masks for layers 9, 10 and 11; cast them to int and OR them to combine.
/// </summary>
public enum MapLayer
{
    GroundLayer = 1 << 9,
    TerrainLayer = 1 << 10,
    ComponentLayer = 1 << 11,
}
