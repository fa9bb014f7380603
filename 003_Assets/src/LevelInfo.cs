using UnityEngine;

/// <summary>
/// 章节对应关卡信息类
/// </summary>
[System.Serializable]
public class LevelInfo
{
    /// <summary>
    /// 章节ID
    /// </summary>
    public int chapterID { get; set; }

    /// <summary>
    /// 自我ID
    /// </summary>
    public int ID { get; set; }

    /// <summary>
    /// 所对应的地图名
    /// </summary>
    [System.Obsolete("",true)]
    public string mapName { get; set; }

    /// <summary>
    /// 关卡是否上锁
    /// </summary>
    public bool isLocked { get; set; }
}
