/// <summary>
/// 减速：m_ChangePercent 为负的小数（-0.5 即减少50%），按它降低玩家的 Buff 速度，移除时还原
/// </summary>
public class Buff_Slow : Buff_SpeedUp
{
    public Buff_Slow()
    {
        m_BuffName = "减速";
    }
}
