using System;

namespace Assets.Scripts.Console
{
    /// <summary>
    /// Method 特性，标记一个静态方法为控制台命令，方法名即命令名，返回值为显示在控制台的结果
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CheatCommandEntryMethodAttribute : Attribute
    {
        public string comment { get; private set; }
        // The two flags are kept as given; DeveloperCommands sets the first on the commands that
        // act on the running game and the second on none.
        public bool bInGameCommand { get; private set; }
        public bool bHidden { get; private set; }

        public CheatCommandEntryMethodAttribute(string InComment, bool bInInGameCommand, bool bInHidden)
        {
            comment = InComment;
            bInGameCommand = bInInGameCommand;
            bHidden = bInHidden;
        }
    }
}
