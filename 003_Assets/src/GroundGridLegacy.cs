/*
 * A ground tile whose image shows the sprite from GetVerRandomSprite.
 */
using UnityEngine;

public class GroundGridLegacy : UGUIGridBase
{

    [HideInInspector]
    public Location location;

    public void SetGroundSprite(TerrainSprite sprite)
    {
        image.sprite = sprite.GetVerRandomSprite();
    }

}
