/// <summary>
/// 加速：按 m_ChangePercent（小数，1.5 即 150%）增加玩家的 Buff 速度，移除时还原
/// </summary>
public class Buff_SpeedUp : BuffBase
{
    public float m_ChangePercent = 0;

    private float m_AddedSpeed = 0;

    public Buff_SpeedUp()
    {
        m_BuffName = "加速";
    }

    public override void OnDoEffect()
    {
        base.OnDoEffect();
        // The added amount is stored so OnRemove subtracts exactly it; e.g. base speed 4 with 0.5
        // adds 2, while Buff_Slow's -0.5 adds -2.
        m_AddedSpeed = playerAction.commonRunSpeed * m_ChangePercent;
        playerAction.buffRunSpeed += m_AddedSpeed;
    }

    public override void OnRemove()
    {
        playerAction.buffRunSpeed -= m_AddedSpeed;
        m_AddedSpeed = 0;
        base.OnRemove();
    }
}
