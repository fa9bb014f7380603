/// <summary>
/// Difficulty levels a user has unlocked, stored as an int in the user's UnLockState; levels run
/// 0 easy, 1 normal, 2 hard (MapPackInfo.GetLevelString), so All is the hard level.
/// </summary>
public enum GameUnlockState
{
    All = 2,
}
