/*
 * Sets one alpha for all child sprites, inactive ones included, by scaling each sprite's alpha by
 * the ratio of the new group alpha to the old one.
 */
using UnityEngine;

/// <summary>
/// 像CanvasGroup一样统一调整子物体中所有精灵的透明度，各精灵自身的透明度按比例保留
/// </summary>
public class SpriteRendererGroup : MonoBehaviour
{
    private float m_Alpha = 1f;
    public float alpha
    {
        get { return m_Alpha; }
        set
        {
            if (value == m_Alpha)
            {
                return;
            }
            foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>(true))
            {
                Color color = sr.color;
                // For example, a sprite at 0.5 under group 1 becomes 0.25 at group 0.5. From group
                // 0 the ratio is lost, so each sprite takes the group value.
                color.a = m_Alpha > 0 ? Mathf.Clamp01(color.a / m_Alpha * value) : value;
                sr.color = color;
            }
            m_Alpha = value;
        }
    }
}
