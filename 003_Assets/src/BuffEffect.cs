/// <summary>
/// 减益效果
/// </summary>
public enum BuffEffect
{
    /// <summary>
    /// Value zero, so a default BuffEffect is Normal.
    /// </summary>
    Normal,    
    WithInvincible, //处于无敌状态 不可移动
}
