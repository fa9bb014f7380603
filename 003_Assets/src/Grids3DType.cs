/// <summary>
/// Kinds of 3D grid cell, numbered zero to three; Normal is the default.
/// </summary>
public enum Grids3DType
{
    Normal,
    Obstacle,
    Start,
    End,
}
