// Stand-in of the Unity engine: JsonUtility, reading JSON into the public and [SerializeField] fields of a new object. Plain replacement so the game's code runs here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
#pragma warning disable SYSLIB0050 // the NotSerialized flag is how [NonSerialized] fields are told apart

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            using (var doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return Read(doc.RootElement, type);
            }
        }

        static object Read(JsonElement e, Type type)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : null;
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False ? e.GetBoolean() : (object)null;
            if (type.IsEnum) return e.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, e.GetInt64()) : null;
            if (type.IsPrimitive || type == typeof(decimal))
                return e.ValueKind == JsonValueKind.Number ? Convert.ChangeType(e.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture) : null;
            if (e.ValueKind == JsonValueKind.Array)
            {
                var elementType = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                if (elementType == null) return null;
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                foreach (var item in e.EnumerateArray()) list.Add(Read(item, elementType) ?? (elementType.IsValueType ? Activator.CreateInstance(elementType) : null));
                if (!type.IsArray) return list;
                var arr = Array.CreateInstance(elementType, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            // A type derived from Object gives null here, unlike Unity's FromJson, which refuses
            // such types. Nested class fields are filled even when their class lacks
            // [Serializable], which Unity requires.
            if (e.ValueKind != JsonValueKind.Object || typeof(Object).IsAssignableFrom(type)) return null;
            var obj = Activator.CreateInstance(type, true);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!e.TryGetProperty(f.Name, out var v)) continue;
                    var value = Read(v, f.FieldType);
                    if (value != null) f.SetValue(obj, value);
                }
            return obj;
        }
    }
}
