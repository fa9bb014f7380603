/// <summary>
/// 游戏模式
/// </summary>
public enum GameMode
{
    /// <summary>
    /// Explicit values keep each mode's number fixed if members are reordered.
    /// </summary>
    StoryMode = 0, //剧情模式
    MultiPlaying = 1, //联机模式
    MapEditing = 2, //地图编辑
}
