/// <summary>
/// Component effect kinds; None is zero and so the default value.
/// </summary>
public enum ComponentEffect
{
    None,
    Obstacle,
    Mortal,   
}
