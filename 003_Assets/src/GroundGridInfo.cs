/*
 * Value-type record for one ground cell; assigning it copies all four fields.
 */
using UnityEngine;

/// <summary>
/// 地面子格类
/// </summary>
public struct GroundGridInfo
{
    public Location location;   
    public Vector3 position;
    public bool isShow;
    public Sprite groundSprite;
}
