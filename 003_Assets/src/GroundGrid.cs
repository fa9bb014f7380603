/*
 * Ground tile that takes a random vertical sprite variant from a TerrainSprite and can switch all
 * of its colliders on or off through isInteractive.
 */
using LitJson;
using UnityEngine;

public class GroundGrid : SRGridBase
{

    public Location location;
    protected bool m_IsInteractive = true;

    public void SetGroundSprite(TerrainSprite sprite)
    {
        spriteRenderer.sprite = sprite.GetVerRandomSprite();
    }

    public virtual bool isInteractive
    {
        get
        {
            return m_IsInteractive;
        }

        set
        {
            m_IsInteractive = value;
            // GetComponentsInChildren without the inactive flag finds colliders on this object and
            // its active children only; inactive children keep their current state.
            Collider2D[] cs = GetComponentsInChildren<Collider2D>();
            for (int i = 0; i < cs.Length; i++)
            {
                cs[i].enabled = m_IsInteractive;
            }
        }
    }

}
