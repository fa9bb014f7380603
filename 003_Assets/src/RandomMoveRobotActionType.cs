/// <summary>
/// Random move robot action codes start at 600, apart from the other robot codes.
/// </summary>
public enum RandomMoveRobotActionType
{
    SyncPosition = 600,
}
