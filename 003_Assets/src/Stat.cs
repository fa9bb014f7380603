/// <summary>
/// Int stats kept through SteamConnector; each name is the stat's name on Steam.
/// </summary>
public enum Stat
{
    DEATH_TIMES,
    COD_STORYTALK,
    CLICK_COUNT,
    MULTI_FAILURE_TIMES,
    RESCURED_TIMES,
    RESCURE_OTHER_TIMES,
}
