/// <summary>
/// Which player an order is given to, valued 0 to 2 in declaration order (the dropdown's index).
/// </summary>
public enum SelectPlayerType
{
    NpcPlayer,
    PrimaryPlayer,
    SecondaryPlayer,
}
