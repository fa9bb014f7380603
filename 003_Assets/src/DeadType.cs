/// <summary>
/// 死亡方式
/// </summary>
public enum DeadType
{
    /// <summary>
    /// Value zero, the default DeadType; Abyss is one.
    /// </summary>
    Normal,
    Abyss,
}
