using System;

namespace CAcidServerCommon.Model
{
    public class User
    {
        /// <summary>
        /// 主键编号
        /// </summary>
        public virtual int ID { get; set; }


        public virtual int versionCode { get; set; }


        /// <summary>
        /// 用户名
        /// </summary>
        public virtual String UserName { get; set; }

        /// <summary>
        /// 密码(加密后的字符串)
        /// </summary>
        public virtual String PassWord { get; set; }

        /// <summary>
        /// 玩家昵称
        /// </summary>
        public virtual String PlayerName { get; set; }

        /// <summary>
        /// 玩家等级
        /// </summary>
        public virtual int Lv { get; set; }

        /// <summary>
        /// 当前等级拥有的经验值
        /// </summary>
        public virtual int LvScore { get; set; }

        /// <summary>
        /// 头像名
        /// </summary>
        public virtual String HeadPortrait { get; set; }

        /// <summary>
        /// /勋章称号
        /// </summary>
        public virtual String Designation { get; set; }

        /// <summary>
        /// 是否在线
        /// </summary>
        public virtual bool IsOnline { get; set; }

        /// <summary>
        /// 上次操作时间(对服务器)
        /// </summary>
        public virtual DateTime LastActionDate { get; set; }

        /// <summary>
        /// 玩家解锁内容状态
        /// </summary>
        public virtual int UnLockState { get; set; }

        public override string ToString()
        {
            return "{" +
                         "UserName:" + UserName +
                         ",PlayerName:" + PlayerName +
                         ",Lv:" + Lv +
                         ",Designation:" + Designation +
                         ",HeadPortrait:" + HeadPortrait +
                         "}";
        }
    }
}
