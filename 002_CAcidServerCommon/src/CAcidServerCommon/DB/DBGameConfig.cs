namespace CAcidServerCommon.DB
{
    /// <summary>
    /// 游戏的静态数据
    /// </summary>
    public static class DBGameConfig
    {
        /// <summary>
        /// 获取下一个等级需要的经验
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static int GetNextLevelNeedExp(int level)
        {
            return level * 10 + 40;
        }
    }
}
