/// <summary>
/// Rush robot action codes start at 400, apart from the boom, boss and patrol codes.
/// </summary>
public enum RushRobotActionType
{
    StartRush = 400,
    Transform,
}
