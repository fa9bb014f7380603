/*
 * Shows a toggleable in-game console that keeps the last 50 lines and runs typed commands. Update
 * collects typed characters into InputLine and on Enter passes the line to ExecuteCommand.
 * ExecuteCommand echoes the line and adds the CheatCommandRegister result, or a refusal when
 * bEnableCheatConsole is off. OnGUI draws the stored lines and then the prompt.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Common;

namespace Assets.Scripts.Console
{
    /// <summary>
    /// 控制台窗口：显示日志和命令结果。` 键开关窗口，窗口打开时键入命令行，回车执行
    /// </summary>
    public class ConsoleWindow : MonoSingleton<ConsoleWindow>
    {
        private const int MaxMessageCount = 50;

        public bool isVisible = false;
        //是否允许执行作弊命令
        public bool bEnableCheatConsole = false;

        private List<string> Messages = new List<string>();
        private string InputLine = string.Empty;

        public List<string> messages
        {
            get { return Messages; }
        }

        public void AddMessage(string InMessage)
        {
            Messages.Add(InMessage);
            // The oldest line drops first; adding the 51st message removes the first.
            if (Messages.Count > MaxMessageCount)
            {
                Messages.RemoveAt(0);
            }
        }

        /// <summary>
        /// 执行一行命令，命令行和结果都显示在窗口中
        /// </summary>
        public void ExecuteCommand(string InCommandLine)
        {
            AddMessage("> " + InCommandLine);
            // The shared register is created on first use and only knows commands after Register
            // has run on it.
            AddMessage(bEnableCheatConsole ? Singleton<CheatCommandRegister>.instance.ExecuteCommand(InCommandLine) : "Cheat console is disabled");
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.BackQuote))
            {
                isVisible = !isVisible;
                // Returning here also drops the backquote and any other text typed in the same
                // frame, so the toggle key never enters the line.
                return;
            }
            if (!isVisible)
            {
                return;
            }

            // A hidden window ignores typing; inputString holds this frame's characters, with
            // backspace arriving as \b.
            foreach (char c in Input.inputString)
            {
                if (c == '\b')
                {
                    if (InputLine.Length > 0)
                    {
                        InputLine = InputLine.Substring(0, InputLine.Length - 1);
                    }
                }
                else if (c == '\n' || c == '\r')
                {
                    // Blank lines are cleared without being echoed or run.
                    if (InputLine.Trim().Length > 0)
                    {
                        ExecuteCommand(InputLine);
                    }
                    InputLine = string.Empty;
                }
                else
                {
                    InputLine += c;
                }
            }
        }

        void OnGUI()
        {
            if (!isVisible)
            {
                return;
            }
            for (int i = 0; i < Messages.Count; i++)
            {
                GUILayout.Label(Messages[i]);
            }
            GUILayout.Label("> " + InputLine);
        }
    }
}
