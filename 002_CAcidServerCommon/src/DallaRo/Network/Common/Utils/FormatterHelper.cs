/*
 * Converts objects for transport. SerializeToDictionary flattens public fields into form values,
 * Serialize writes a type name line followed by JSON, and Deserialize reads that pair back.
 * FromJson parses a JSON array into a list, and GetHtmlColorString wraps chat text in a colour
 * tag. The JSON methods share one options object, so public fields are included in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;
using DallaRo.Network.Common.Defines.Chat;

namespace DallaRo.Network.Common.Utils
{
    /// <summary>
    /// 序列化工具
    /// </summary>
    public static class FormatterHelper
    {
        /// <summary>
        /// System.Text.Json skips fields by default; without this option, field-only types like
        /// GameRoomInfo would serialize as {}.
        /// </summary>
        private static readonly JsonSerializerOptions s_JsonOptions = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// 对象的公共字段转为表单键值
        /// </summary>
        public static Dictionary<string, string> SerializeToDictionary(object obj)
        {
            var dic = new Dictionary<string, string>();
            foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Invariant culture keeps values stable across machines, e.g. 1.5 stays "1.5" and
                // true becomes "True"; null fields become empty strings.
                dic[field.Name] = Convert.ToString(field.GetValue(obj), CultureInfo.InvariantCulture) ?? string.Empty;
            }
            return dic;
        }

        /// <summary>
        /// Json数组转为列表
        /// </summary>
        public static List<T> FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<List<T>>(json, s_JsonOptions);
        }

        /// <summary>
        /// 对象转为字节：一行类型名，接着是Json
        /// </summary>
        public static byte[] Serialize(object obj)
        {
            Type type = obj.GetType();
            // Output looks like "Namespace.Type, AssemblyName\n{...}", the form that Type.GetType
            // resolves in Deserialize.
            string text = type.FullName + ", " + type.Assembly.GetName().Name + "\n" + JsonSerializer.Serialize(obj, type, s_JsonOptions);
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// 字节转回对象，数据无效时返回null
        /// </summary>
        public static object Deserialize(byte[] bytes)
        {
            try
            {
                string text = Encoding.UTF8.GetString(bytes);
                int split = text.IndexOf('\n');
                if (split < 0)
                    return null;

                Type type = Type.GetType(text.Substring(0, split));
                // Only types whose own declaration carries [Serializable] are created; unknown
                // names, other types and data without a newline give null.
                if (type == null || !type.IsDefined(typeof(SerializableAttribute), false))
                    return null;

                return JsonSerializer.Deserialize(text.Substring(split + 1), type, s_JsonOptions);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 富文本颜色标签
        /// </summary>
        public static string GetHtmlColorString(string text, MessageColor color)
        {
            // X6 pads to six uppercase hex digits, so 0xFF becomes "#0000FF".
            return "<color=#" + ((int)color).ToString("X6") + ">" + text + "</color>";
        }
    }
}
