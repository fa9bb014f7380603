/*
 * Re-raises Unity's 2D trigger callbacks on this object as public events, so other components can
 * react to its triggers without a MonoBehaviour of their own on it. targetCollider2D finds and
 * caches the Collider2D on the same object.
 */
using UnityEngine;

/// <summary>
/// 把所在物体的触发消息转成事件，供其他组件监听
/// </summary>
public class CollisionChecker2D : MonoBehaviour
{
    public delegate void TriggerEvent2D(Collider2D other);

    public event TriggerEvent2D TriggerEnter2D;
    public event TriggerEvent2D TriggerStay2D;
    public event TriggerEvent2D TriggerExit2D;

    private Collider2D m_TargetCollider2D;
    /// <summary>
    /// 所在物体的碰撞盒
    /// </summary>
    public Collider2D targetCollider2D
    {
        get
        {
            if (m_TargetCollider2D == null)
            {
                m_TargetCollider2D = GetComponent<Collider2D>();
            }
            return m_TargetCollider2D;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // An event with no subscribers is null, so each callback checks before raising it.
        if (TriggerEnter2D != null)
        {
            TriggerEnter2D(other);
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (TriggerStay2D != null)
        {
            TriggerStay2D(other);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (TriggerExit2D != null)
        {
            TriggerExit2D(other);
        }
    }
}
