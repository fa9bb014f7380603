using System;

namespace CAcidServerCommon.Model
{
    public class MapPackInfo
    {
        /// <summary>
        /// 主键编号
        /// </summary>
        public virtual int ID { get; set; }

        /// <summary>
        /// 地图包的GUID
        /// </summary>
        public virtual String GUID { get; set; }

        /// <summary>
        /// 地图包名字
        /// </summary>
        public virtual String MapPackName { get; set; }

        /// <summary>
        /// 地图包json字符串
        /// </summary>
        public virtual String Json { get; set; }

        /// <summary>
        /// 适应玩家等级
        /// </summary>
        public virtual int Level { get; set; }
    }
}
