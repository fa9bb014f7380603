/// <summary>
/// Mouse button indexes for Input.GetMouseButton*.
/// </summary>
public static class MouseKeyCode
{
    public const int leftBtn = 0;
    public const int rightBtn = 1;
}
