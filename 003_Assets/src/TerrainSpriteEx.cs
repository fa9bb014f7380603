/*
 * Holds two random picture sets for an extension-layer terrain and picks one picture at random,
 * reporting its position in the set.
 */
using System;
using UnityEngine;

/// <summary>
/// 扩展层地形的图素：放在空地上和放在坚冰上各有一组随机图
/// </summary>
[Serializable]
public class TerrainSpriteEx
{
    public Sprite[] groundSprites = new Sprite[0];
    public Sprite[] iceSprites = new Sprite[0];

    /// <summary>
    /// 随机取一张图
    /// </summary>
    /// <param name="type">0为空地上，1为坚冰上</param>
    /// <param name="index">取到的图在该组中的序号</param>
    public Sprite GetRandomSprite(int type, out int index)
    {
        // Any type other than 0 selects iceSprites.
        Sprite[] sprites = type == 0 ? groundSprites : iceSprites;
        index = UnityEngine.Random.Range(0, sprites.Length);
        // An empty set gives null, with index 0.
        return sprites.Length > 0 ? sprites[index] : null;
    }
}
