/// <summary>
/// Rotate laser robot action codes start at 700, apart from the other robot codes.
/// </summary>
public enum RotateLaserRobotActionType
{
    SyncRotation = 700,
}
