/*
 * Holds the pictures of one terrain and hands out random variants. When a variant list is empty,
 * it falls back to a fixed piece of mainSprites.
 */
using System;
using UnityEngine;

/// <summary>
/// 地形图素：一个格子由3x3个子格拼成，按与四周格子的连接情况选图
/// </summary>
[Serializable]
public class TerrainSprite
{
    /// <summary>
    /// 孤立格子的3x3图，按[列,行]索引
    /// </summary>
    public Sprite[,] mainSprites = new Sprite[3, 3];
    /// <summary>
    /// 内角图：0对应[0,0]，1对应[0,2]，2对应[2,0]，3对应[2,2]
    /// </summary>
    public Sprite[] cornerSprites = new Sprite[4];
    /// <summary>
    /// 格子内部随机使用的填充图，为空时用mainSprites[1,1]
    /// </summary>
    public Sprite[] verRandomSprites = new Sprite[0];
    /// <summary>
    /// 右侧边随机使用的图，为空时用mainSprites[2,1]
    /// </summary>
    public Sprite[] horRandomSprites = new Sprite[0];

    public Sprite GetVerRandomSprite()
    {
        if (verRandomSprites.Length == 0)
        {
            return mainSprites[1, 1];
        }
        // Random.Range with int bounds excludes the maximum, so with 3 variants the index is 0, 1
        // or 2.
        return verRandomSprites[UnityEngine.Random.Range(0, verRandomSprites.Length)];
    }

    public Sprite GetHorRandomSprite()
    {
        if (horRandomSprites.Length == 0)
        {
            return mainSprites[2, 1];
        }
        return horRandomSprites[UnityEngine.Random.Range(0, horRandomSprites.Length)];
    }
}
