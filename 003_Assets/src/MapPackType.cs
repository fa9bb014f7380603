/// <summary>
/// 地图包类型
/// </summary>
public enum MapPackType
{
    /// <summary>
    /// Value zero, so a default MapPackType is Normal.
    /// </summary>
    Normal,
    Elite,
}
