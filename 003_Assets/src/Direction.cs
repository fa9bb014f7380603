/// <summary>
/// Facing direction of a component, valued 0 to 3 in declaration order; the animator's
/// FacingDirection takes the value as an int.
/// </summary>
public enum Direction
{
    Up,
    Down,
    Left,
    Right,
}
