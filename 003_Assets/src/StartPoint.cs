/*
 * Start point whose transform rotation is the starting rotation. Setting the facing direction lets
 * the base update it, then rotates the transform about z by m_RotatingAngle.
 */
using UnityEngine;

/// <summary>
/// 开始点：车辆从这里出发，朝向决定出发时的旋转
/// </summary>
public class StartPoint : ComponentBase
{
    /// <summary>
    /// 车辆出发时的旋转
    /// </summary>
    public Quaternion startRotation
    {
        get { return transform.rotation; }
    }

    public override Direction facingDirection
    {
        set
        {
            base.facingDirection = value;
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, m_RotatingAngle));
        }
    }
}
