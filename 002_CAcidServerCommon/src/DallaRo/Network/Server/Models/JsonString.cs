/*
 * Holds one string in a virtual property, like the other mapped model classes.
 */
using System;

namespace DallaRo.Network.Server.Models
{
    //因为系统不支持List<String> 所以做一个包装类
    public class JsonString
    {
        public virtual string String { get; set; }
    }
}
