/*
 * On startup, when the cheat console is enabled, registers the console commands found in this
 * class's assembly, starts the console window hidden, and subscribes to Unity's log event. Each
 * log message is then turned into rich text and added to the console window, but only while
 * logToView is true.
 */
using UnityEngine;
using Assets.Scripts.Console;
using Assets.Scripts.Common;

namespace Assets.Scripts.Framework
{
    public class GameFramework : MonoSingleton<GameFramework>
    {
        //是否在UI面板显示log
        public bool logToView = false;
        //是否开启作弊命令
        public bool bSupportCheatConsole = true;

        protected override void Init()
        {
            base.Init();

            if(bSupportCheatConsole)
            {
                // Commands are only found in the assembly that contains GameFramework.
                Singleton<CheatCommandRegister>.instance.Register(typeof(GameFramework).Assembly);
                MonoSingleton<ConsoleWindow>.instance.isVisible = false;
                MonoSingleton<ConsoleWindow>.instance.bEnableCheatConsole = bSupportCheatConsole;
                // The subscription is made once, but logToView is checked on every message, so log
                // forwarding can be switched at runtime.
                Application.logMessageReceived += Application_logMessageReceived;
            }
        }

        void Application_logMessageReceived(string condition, string stackTrace, LogType type)
        {
            if (!logToView)
                return;

            var sb = new System.Text.StringBuilder();
            // Error, Assert and Exception share red. Only the "[Type]" tag is colored, because the
            // color tag closes right after the bracket.
            switch (type)
            {
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception:
                    sb.Append("<color=red>");
                    break;
                case LogType.Log:
                    sb.Append("<color=#39C5BB>");
                    break;
                case LogType.Warning:
                    sb.Append("<color=yellow>");
                    break;
            }

            sb.Append("[");
            sb.Append(type.ToString());
            sb.Append("]");
            sb.Append("</color>");
            sb.Append(condition);
            sb.Append("\n");
            sb.Append(stackTrace);

            MonoSingleton<ConsoleWindow>.instance.AddMessage(sb.ToString());
        }
    }
}
