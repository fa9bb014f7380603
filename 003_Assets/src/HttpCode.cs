/// <summary>
/// Server reply codes as int constants: -1, 0 and 1 are general; the 100s are about users; the 200s
/// are about games and game data.
/// </summary>
public static class HttpCode
{
    public const int ERROR     = -1;
    public const int FAILED    = 0;
    public const int SUCCESS   = 1;
    public const int USER_EXIST = 100;
    public const int USER_NON_EXIST = 101;
    public const int GAME_EXIST = 200;
    public const int GAME_NON_EXIST = 201;
    public const int GAME_DATA_EXIST = 202;
    public const int GAME_DATA_NON_EXIST = 203;
}
