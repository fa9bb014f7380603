/// <summary>
/// Block cursor states; default(BlockCursorState) is Single, value zero.
/// </summary>
public enum BlockCursorState
{
    Single,
    Quad,
}
