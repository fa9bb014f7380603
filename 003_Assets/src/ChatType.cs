/// <summary>
/// Chat message categories, valued 0 to 3 in declaration order.
/// </summary>
public enum ChatType
{
    System,
    All,
    Hint,
    Notification,
}
