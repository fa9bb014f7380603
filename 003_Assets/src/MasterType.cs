/// <summary>
/// 主人类型
/// </summary>
public enum MasterType
{
    /// <summary>
    /// Player is zero, the default; Npc is one and Enemy is two.
    /// </summary>
    Player,
    Npc,
    Enemy,
}
