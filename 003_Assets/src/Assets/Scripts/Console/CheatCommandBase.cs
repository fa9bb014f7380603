/*
 * Holds the standard reply string that console commands return when finished.
 */
namespace Assets.Scripts.Console
{
    public class CheatCommandBase
    {
        /// <summary>
        /// 命令执行完毕时的通用返回值
        /// </summary>
        public const string Done = "Done";
    }
}
