using UnityEngine;


public class StatsAndAchievements {
    //统计属性
    /// <summary>
    /// 死掉次数
    /// </summary>
    public static int deathTimes {
        get;
        set;
    }

    /// <summary>
    /// 重置计数
    /// </summary>
    public static int failureTimes {
        get;
        set;
    }
}
