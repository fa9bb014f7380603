/// <summary>
/// Boom robot action codes, numbered 0 to 3, below the boss and patrol ranges.
/// </summary>
public enum BoomRobotActionType
{
    Boom,
    RespwanWarning,
    BoomWarning,
    Respwan,
}
