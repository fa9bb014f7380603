/// <summary>
/// 成就类型
/// </summary>
public enum Achievement
{
    /// <summary>
    /// 任务保障
    /// </summary>
    ACH_MISSION_GUARANTEE = 0,
    /// <summary>
    /// 收集品(至少获得1份)
    /// </summary>
    ACH_GET_ONE_COLLECTION = 1,
    /// <summary>
    /// 收集品(过半)
    /// </summary>
    ACH_GET_HARF_COLLECTIONS = 2,
    /// <summary>
    /// 收集品(全收集)
    /// </summary>
    ACH_GET_ALL_COLLECTIONS = 3,
    /// <summary>
    /// 全机械陨落
    /// </summary>
    ACH_DEATH_OF_ALL_COMPONENTS = 4,
    /// <summary>
    /// 休息一会
    /// </summary>
    ACH_HAVE_A_REST = 5,
    /// <summary>
    /// 挂逼(拒绝挂B！)
    /// </summary>
    ACH_GIF = 6,
    /// <summary>
    /// 又温习一遍
    /// </summary>
    ACH_HISTORY_ONCE_MORE = 7,
    /// <summary>
    /// 特技飘移
    /// </summary>
    ACH_STUNT_DRIVER = 8,
    /// <summary>
    /// 连环相撞
    /// </summary>
    ACH_PILEUP = 9,
    /// <summary>
    /// 雪盲症
    /// </summary>
    ACH_SNOW_BLINDNESS = 10,
    /// <summary>
    /// 训练完成
    /// </summary>
    ACH_TRAINING_COMPLETE = 11,
    /// <summary>
    /// 老司机
    /// </summary>
    ACH_OLD_DRIVER = 12,
    /// <summary>
    /// 开飞机
    /// </summary>
    ACH_DRIVING = 13,
    /// <summary>
    /// 雪狐新星
    /// </summary>
    ACH_SNOWFOX_NOVA = 14,
    /// <summary>
    /// 雪狐精英
    /// </summary>
    ACH_SNOWFOX_ELITE = 15,
    /// <summary>
    /// TrueWay
    /// </summary>
    ACH_TRUE_WAY = 16,
    /// <summary>
    /// 无畏冒险
    /// </summary>
    ACH_UNAFRAID_CHALLEGE = 17,
    /// <summary>
    /// 永无止境的冬天
    /// </summary>
    ACH_ENDLESS_WINTER = 18,
    /// <summary>
    /// 满分通过训练
    /// </summary>
    ACH_FULL_SCORE = 19,
    /// <summary>
    /// 模拟考试
    /// </summary>
    ACH_SIMULATION_EXERCISE = 20,
    /// <summary>
    /// 慢手点选
    /// </summary>
    ACH_SLOW_HAND = 21,
    /// <summary>
    /// 医师
    /// </summary>
    ACH_MEDIC = 22,
    /// <summary>
    /// 差一点就……
    /// </summary>
    ACH_ALMOST_DEAD = 23,
    /// <summary>
    /// 深渊之上的事情
    /// </summary>
    ACH_SAVE_FROM_ABYSS = 24,
    /// <summary>
    /// 复盘摇曳的希望之烛
    /// </summary>
    ACH_HOPE_FADE = 25,
    /// <summary>
    /// 差一点就…², 再来一次吧!
    /// </summary>
    ACH_ALMOST_REACH = 26,
    /// <summary>
    /// 感谢主席的蓝桥杯
    /// </summary>
    ACH_THANKS = 27,
    /// <summary>
    /// You...are...    hooked!
    /// </summary>
    ACH_HOOKED = 28,
    /// <summary>
    /// 于是发现雪狐狸越走越远
    /// </summary>
    ACH_WANTDIE = 29,
    /// <summary>
    /// 2017年11月1日至2018年1月1日的雪狐狸
    /// </summary>
    ACH_2017 = 30,
    /// <summary>
    /// 你已经不算是活人了!
    /// </summary>
    ACH_DIE100 = 31,
    /// <summary>
    /// 对雪狐狸的渴望
    /// </summary>
    ACH_DIE200 = 32,
    /// <summary>
    /// 真是个有钱老爷啊
    /// </summary>
    ACH_DIE555 = 33,
    /// <summary>
    /// 雪原终极玩家？
    /// </summary>
    ACH_DIE1000 = 34,
    /// <summary>
    /// 时钟?
    /// </summary>
    ACH_MOL = 35,
    /// <summary>
    /// 带走思念
    /// </summary>
    ACH_TIMEGOESBY = 36,
    /// <summary>
    /// 狐狐老爷压力好大
    /// </summary>
    ACH_HITKEYBOARD = 37,
    /// <summary>
    /// 为什么……又是这里
    /// </summary>
    ACH_CIRCLE = 38,
    /// <summary>
    /// 什么玩命啊!?
    /// </summary>
    ACH_MAXSPEED = 39,
    /// <summary>
    /// 意念漫游
    /// </summary>
    ACH_WHATSAY = 40,
    /// <summary>
    /// 没耐心的玩家
    /// </summary>
    ACH_NOPATIENCE,
}
