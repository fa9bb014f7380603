namespace CAcidServerCommon.Model
{
    //玩家地图记录信息
    public class PlayerMapInfo
    {
        /// <summary>
        /// 主键编号
        /// </summary>
        public virtual int ID { get; set; }

        /// <summary>
        /// 玩家对象
        /// </summary>
        public virtual User User { get; set; }

        /// <summary>
        /// 地图包
        /// </summary>
        public virtual MapPackInfo MapPack { get; set; }

        /// <summary>
        /// 地图等级
        /// </summary>
        public virtual int PackLevel { get; set; }

        /// <summary>
        /// 地图进度
        /// </summary>
        public virtual int MapProgress { get; set; }

        /// <summary>
        /// 地图分数
        /// </summary>
        public virtual int Score { get; set; }

        /// <summary>
        /// 地图最快时间
        /// </summary>
        public virtual int FastSecond { get; set; }

        /// <summary>
        /// 完成次数
        /// </summary>
        public virtual int CompleteTimes { get; set; }

        /// <summary>
        /// 地图包的类型
        /// </summary>
        public virtual int PackType { get; set; }
    }
}
