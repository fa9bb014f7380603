/// <summary>
/// Side of the talk box on which the talker's portrait shows, valued 0 and 1 as in the talk table.
/// </summary>
public enum TalkerHeadPortraitPosition
{
    Left,
    Right,
}
