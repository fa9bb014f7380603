/*
 * Makes the parent PlayerAction's sprite half transparent while this trigger overlaps another
 * TouchedTransparent, and white again when one leaves.
 */
using UnityEngine;

/// <summary>
/// 即将被遮挡效果
/// </summary>
public class TouchedTransparent : MonoBehaviour
{
    private PlayerAction m_TargetPlayer;

    void Start()
    {
        // Needs a PlayerAction on this object or one of its parents.
        m_TargetPlayer = GetComponentInParent<PlayerAction>();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        TouchedTransparent t = collision.GetComponent<TouchedTransparent>();
        if (t != null)
        {
            m_TargetPlayer.spriteRenderer.color = new Color(1, 1, 1, 0.5f);
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        TouchedTransparent t = collision.GetComponent<TouchedTransparent>();
        if (t != null)
        {
            m_TargetPlayer.spriteRenderer.color = Color.white;
        }
    }
}
