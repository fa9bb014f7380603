/*
 * Turns marked static methods into console commands and runs them from a text line. Register
 * builds a case-insensitive table from method name to method for classes carrying
 * CheatCommandEntryAttribute. ExecuteCommand splits the line, looks up the first word, converts
 * each remaining word to the matching parameter type and invokes the method, returning its string
 * or a usage message. Register must run before any command can be found.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Common;

namespace Assets.Scripts.Console
{
    /// <summary>
    /// 作弊命令注册器：收集 [CheatCommandEntry] 类中带 [CheatCommandEntryMethod] 的静态方法，按命令名执行
    /// </summary>
    public class CheatCommandRegister
    {
        /// <summary>
        /// Case-insensitive, so "Help" and "help" are one command; a later method with the same
        /// name replaces the earlier one.
        /// </summary>
        private Dictionary<string, MethodInfo> Commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

        public void Register(Assembly InAssembly)
        {
            ClassEnumerator enumerator = new ClassEnumerator(typeof(CheatCommandEntryAttribute), null, InAssembly);
            for (int i = 0; i < enumerator.results.Count; i++)
            {
                // Non-public static methods are included; instance methods never are, since Invoke
                // passes no target.
                MethodInfo[] methods = enumerator.results[i].GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                for (int j = 0; j < methods.Length; j++)
                {
                    if (methods[j].GetCustomAttributes(typeof(CheatCommandEntryMethodAttribute), false).Length > 0)
                    {
                        Commands[methods[j].Name] = methods[j];
                    }
                }
            }
        }

        /// <summary>
        /// 执行一行命令：命令名后跟以空格分隔的参数（string、int 或枚举名/值）
        /// </summary>
        public string ExecuteCommand(string InCommandLine)
        {
            // Words are split on spaces and tabs with empty entries dropped, so a string argument
            // can never hold a space.
            string[] parts = InCommandLine.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return string.Empty;
            }

            MethodInfo method;
            if (!Commands.TryGetValue(parts[0], out method))
            {
                return "Unknown command: " + parts[0];
            }

            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            // The count must match exactly, with no defaults or extras; parsing stops at the first
            // argument that fails.
            bool bArgsOk = parts.Length - 1 == parameters.Length;
            for (int i = 0; bArgsOk && i < parameters.Length; i++)
            {
                bArgsOk = TryParseArgument(parts[i + 1], parameters[i].ParameterType, out args[i]);
            }
            if (!bArgsOk)
            {
                return "Wrong arguments for " + method.Name + ", usage: " + GetUsage(method);
            }

            // A void command yields null here; exceptions thrown inside the command arrive wrapped
            // in TargetInvocationException.
            return (string)method.Invoke(null, args);
        }

        private static bool TryParseArgument(string InText, Type InType, out object OutValue)
        {
            OutValue = null;
            if (InType == typeof(string))
            {
                OutValue = InText;
                return true;
            }
            if (InType == typeof(int))
            {
                int value;
                // Uses the current culture; a failed parse still stores 0 but returns false.
                bool bOk = int.TryParse(InText, out value);
                OutValue = value;
                return bOk;
            }
            // Enum names are matched ignoring case.
            if (InType.IsEnum)
            {
                // A number must name a defined member, like a name does.
                return Enum.TryParse(InType, InText, true, out OutValue) && Enum.IsDefined(InType, OutValue);
            }
            // Any other parameter type, such as float or bool, makes the command unusable from the
            // console.
            return false;
        }

        private static string GetUsage(MethodInfo InMethod)
        {
            string usage = InMethod.Name;
            foreach (ParameterInfo parameter in InMethod.GetParameters())
            {
                // Example: Spawn(int count) gives "Spawn <Int32 count>", since Type.Name is the
                // CLR type name.
                usage += " <" + parameter.ParameterType.Name + " " + parameter.Name + ">";
            }
            return usage;
        }
    }
}
