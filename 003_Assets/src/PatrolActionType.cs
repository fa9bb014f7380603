/// <summary>
/// Patrol action codes start at 300, apart from the boom and boss codes.
/// </summary>
public enum PatrolActionType
{
    SyncPostion = 300,
}
