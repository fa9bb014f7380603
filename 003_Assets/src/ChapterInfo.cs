using UnityEngine;

/// <summary>
/// 章节对应信息类
/// </summary>
[System.Serializable]
public class ChapterInfo
{
    private int m_ID;

    /// <summary>
    /// ID
    /// </summary>
    public int ID
    {
        get
        {
            return m_ID;
        }

        set
        {
            m_ID = value;
        }
    }

    /// <summary>
    /// 名称表索引
    /// </summary>
    public string nameKey { get; set; }

    /// <summary>
    /// 该章节包含的存档点数量
    /// </summary>
    public int savePointCount { get; set; } 

    /// <summary>
    /// 地图名称
    /// </summary>
    public string mapName { get; set; }

}
