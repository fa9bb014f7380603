// Stand-in of the Unity engine: Application (paths, platform, quitting, log event). Paths are set by EngineHost. Plain replacement so the game's code runs here.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        // Raised on the main thread only (the one that steps frames): messages logged on other threads wait for the next frame.
        static readonly System.Collections.Concurrent.ConcurrentQueue<Action> otherThreadLogs = new System.Collections.Concurrent.ConcurrentQueue<Action>();
        internal static int mainThreadId;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (mainThreadId == 0 || Environment.CurrentManagedThreadId == mainThreadId) logMessageReceived?.Invoke(condition, stackTrace, type);
            else otherThreadLogs.Enqueue(() => logMessageReceived?.Invoke(condition, stackTrace, type));
        }
        internal static void DeliverOtherThreadLogs()
        {
            mainThreadId = Environment.CurrentManagedThreadId;
            while (otherThreadLogs.TryDequeue(out var raise)) raise();
        }
        internal static void ClearLogHandlers() { logMessageReceived = null; }

        internal static string streaming, persistent, data;
        public static string streamingAssetsPath { get { EngineHost.EnsurePaths(); return streaming; } }
        public static string persistentDataPath { get { EngineHost.EnsurePaths(); return persistent; } }
        public static string dataPath { get { EngineHost.EnsurePaths(); return data; } }

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static RuntimePlatform platform
        {
            get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
        }
        public static NetworkReachability internetReachability
        {
            get { return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only logs the address; Unity opens it in the system's default browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        // Quit raises OnApplicationQuit on every behaviour; unless one calls CancelQuit, EngineHost.QuitRequested turns true.
        internal static bool quitRequested, quitting, quitCancelled;
        public static void Quit()
        {
            if (quitting || quitRequested) return;
            quitting = true;
            quitCancelled = false;
            try
            {
                foreach (var mb in Engine.LiveBehaviours()) if (mb.awoken) Engine.Call(mb, "OnApplicationQuit");
            }
            finally { quitting = false; }
            if (!quitCancelled) quitRequested = true;
        }
        public static void CancelQuit() { quitCancelled = true; }
    }
}
