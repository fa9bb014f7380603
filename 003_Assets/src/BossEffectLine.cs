/*
 * Colours and sizes a boss's line particles; Birth sets the aim colour before the base birth runs.
 */
using UnityEngine;

/// <summary>
/// BOSS冲刺预警线：瞄准时为预警颜色，冲刺时由 BossRobot 换成冲刺的颜色和尺寸
/// </summary>
public class BossEffectLine : EffectLine
{
    public Color aimColor = Color.white;
    public Color rushColor = Color.red;
    public Vector3 RushSize = new Vector3(0.4f, 0.2f, 1);

    public override void Birth()
    {
        SetColor(aimColor);
        base.Birth();
    }

    public void SetColor(Color color)
    {
        // MainModule is a handle; setting its fields writes straight to the particle system.
        var mainModule = LineParticle.main;
        mainModule.startColor = color;
    }

    public void SetSize(Vector3 size)
    {
        var mainModule = LineParticle.main;
        mainModule.startSizeX = size.x;
        mainModule.startSizeY = size.y;
        mainModule.startSizeZ = size.z;
    }
}
