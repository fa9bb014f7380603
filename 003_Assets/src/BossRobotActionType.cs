/// <summary>
/// Boss robot action codes start at 200, so Rest is 201, apart from other robot codes.
/// </summary>
public enum BossRobotActionType
{
    StartRush = 200,
    Rest,
}
