// Stand-in of the Unity engine: the Java bridge. Only the game's activity is there: getFiles(dir) lists the bare
// file names under Application.streamingAssetsPath/dir, showToast logs its text. Plain replacement so the game's code runs here.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        internal readonly string className;

        public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "getFiles":
                    var dir = Path.Combine(Application.streamingAssetsPath, (string)args[0]);
                    var files = Directory.Exists(dir) ? Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
                    return (ReturnType)(object)files;
                case "showToast":
                    Debug.Log("Toast: " + args[0]);
                    return default(ReturnType);
                default:
                    throw new NotSupportedException("No Java method " + className + "." + methodName + " here.");
            }
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        // The player class's currentActivity is the game's activity.
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (fieldName == "currentActivity" && typeof(FieldType) == typeof(AndroidJavaObject))
                return (FieldType)(object)new AndroidJavaObject("currentActivity");
            throw new NotSupportedException("No Java field " + className + "." + fieldName + " here.");
        }
    }
}
