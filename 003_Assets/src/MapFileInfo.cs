/*
 * Serializable pair of a map's name and its file path.
 */
using System;

/// <summary>
/// 地图文件路径
/// </summary>
[Serializable]
public class MapFileInfo
{

    public string mapName;

    public string mapFilePath;

    /// <summary>
    /// Starts both fields as empty strings rather than null.
    /// </summary>
    public MapFileInfo() {
        this.mapName = string.Empty;
        this.mapFilePath = string.Empty;
    }

    public MapFileInfo(string pMapName, string pMapFilePath) {
        this.mapName = pMapName;
        this.mapFilePath = pMapFilePath;
    }
}
