/*
 * Each frame, turns and stretches a line effect so it runs from its own position to
 * TargetPosition.
 */
using UnityEngine;

/// <summary>
/// 持续的连线特效：从所在位置指向TargetPosition，长度随两点距离
/// </summary>
public class EffectLineLast : EffectLine
{
    public Vector3 TargetPosition;

    public override void Update()
    {
        Vector3 direction = TargetPosition - transform.position;
        // Dropping z keeps both the angle and the length in the 2D plane, and both are set before
        // the base Update runs.
        direction.z = 0;
        SetFacingDirection(TelvaTix.GetTrue2DEulerAngles(direction).z);
        LineLength = direction.magnitude;
        base.Update();
    }
}
