/// <summary>
/// 角色状态
/// </summary>
public enum PlayerState
{
    /// <summary>
    /// Value zero, so a default PlayerState is Normal.
    /// </summary>
    Normal,
    Invincible,
    Immortal, //不死(在车里 且没有被冰夹)
}
