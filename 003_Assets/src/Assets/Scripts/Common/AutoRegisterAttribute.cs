using System;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// Class 特性，表示该类需要自动被关键模块引擎
    /// </summary>
    public class AutoRegisterAttribute : Attribute
    {
    }
}
