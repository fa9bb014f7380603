/// <summary>
/// 藏品获得状态
/// </summary>
public enum CollectionState
{
    /// <summary>
    /// Value zero, so an unset CollectionState reads as NotFind.
    /// </summary>
    NotFind, //未获取
    NewGet, //新获取
    HadRead, //已查看
}
