/// <summary>
/// Mouse button that moves the car; the value is the button index Input takes.
/// </summary>
public enum MouseButton
{
    MouseLeft = 0,
    MouseRight = 1,
}
