/// <summary>
/// 死亡原因
/// </summary>
public enum CauseOfDeath
{
    /// <summary>
    /// 被冰墙挡住位置
    /// </summary>
    IceWall = 1,
    /// <summary>
    /// 死于深渊
    /// </summary>
    Abyss = 2,
    /// <summary>
    /// 死于八爪机兽
    /// </summary>
    OctopusRobot = 3,
    /// <summary>
    /// 死于大炮机兽
    /// </summary>
    CannonRobot = 4,
    /// <summary>
    /// 死于自爆机兽
    /// </summary>
    BoomRobot = 5,
    /// <summary>
    /// 死于激光炮塔
    /// </summary>
    NewLaserTurret = 6,
    /// <summary>
    /// 死于巡逻机兽
    /// </summary>
    PatrolRobot = 7,
    /// <summary>
    /// 死于冲刺机兽
    /// </summary>
    RushRobot = 8,
    /// <summary>
    /// 死于随机移动机兽
    /// </summary>
    RandomMoveRobot = 9,
    /// <summary>
    /// 死于转动激光炮机兽
    /// </summary>
    RotateLaserRobot = 10,
    /// <summary>
    /// 死于夹子机兽
    /// </summary>
    FenceRobot = 11,
    /// <summary>
    /// 死于BOSS机兽
    /// </summary>
    BossRobot = 12,
    /// <summary>
    /// 死于追逐机兽
    /// </summary>
    ChaseRobot = 13,
    /// <summary>
    /// 死于巡逻陷阱
    /// </summary>
    PatrolTrap = 14,
}
