/// <summary>
/// Trap action codes start at 100, apart from the boom, boss and patrol codes.
/// </summary>
public enum TrapActionType
{
    SyncTimer = 100,
    OnTrapActive,
    OnTrapDeActive,
}
