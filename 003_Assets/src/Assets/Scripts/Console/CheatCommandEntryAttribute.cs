/*
 * Marks a class for CheatCommandRegister to scan for static methods carrying
 * CheatCommandEntryMethodAttribute, and stores a group name.
 */
using System;

namespace Assets.Scripts.Console
{
    /// <summary>
    /// Class 特性，标记一个包含作弊命令的类，group 为命令分组名
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CheatCommandEntryAttribute : Attribute
    {
        public string group { get; private set; }

        public CheatCommandEntryAttribute(string InGroup)
        {
            group = InGroup;
        }
    }
}
