using System;

/// <summary>
/// 一种地形：编号、效果、所在图层与图素
/// </summary>
[Serializable]
public class TerrainInfo
{
    /// <summary>
    /// 地形编号（TerrainPicker.allTerrains的下标），0为空地形（擦除）
    /// </summary>
    public int terrainIndex;
    public TerrainEffect effect;
    /// <summary>
    /// 0、1为地形层，2为放在地形上面的扩展层
    /// </summary>
    public int layer;
    public TerrainSprite terrainSprite = new TerrainSprite();
    public TerrainSpriteEx terrainSpriteEx = new TerrainSpriteEx();
}
