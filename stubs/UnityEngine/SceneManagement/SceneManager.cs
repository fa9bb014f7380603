// Stand-in of the Unity engine: SceneManager. A scene is a builder the host registers (EngineHost.RegisterScene);
// loading runs it at the start of the next frame. Plain replacement so the game's code runs here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly int h;
        internal Scene(int handle) { h = handle; }

        public int handle { get { return h; } }
        public string name { get { return SceneManager.Info(h)?.name; } }
        public int buildIndex { get { return SceneManager.Info(h)?.buildIndex ?? -1; } }
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            internal string name;
            internal int buildIndex;
        }

        sealed class Pending
        {
            internal string name;
            internal LoadSceneMode mode;
            internal bool unload;
            internal AsyncOperation op;
        }

        internal const int DontDestroyHandle = -1;
        const int FirstHandle = 1;
        internal static readonly List<KeyValuePair<string, Action>> registered = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<int, SceneInfo> scenes = new Dictionary<int, SceneInfo>();
        static readonly List<Pending> pending = new List<Pending>();
        static int nextHandle, activeHandle, buildHandle;

        static SceneManager() { ResetScenes(); }

        internal static void ResetScenes()
        {
            scenes.Clear();
            pending.Clear();
            scenes[DontDestroyHandle] = new SceneInfo { name = "DontDestroyOnLoad", buildIndex = -1 };
            scenes[FirstHandle] = new SceneInfo { name = "Untitled", buildIndex = -1 };
            activeHandle = FirstHandle;
            nextHandle = FirstHandle + 1;
            buildHandle = 0;
        }

        internal static SceneInfo Info(int handle) { return scenes.TryGetValue(handle, out var i) ? i : null; }
        // The scene that a new GameObject joins: the one being built, else the active one.
        internal static int TargetHandle { get { return buildHandle != 0 ? buildHandle : activeHandle; } }

        internal static void Register(string name, Action build)
        {
            int i = registered.FindIndex(p => p.Key == name);
            if (i >= 0) registered[i] = new KeyValuePair<string, Action>(name, build);
            else registered.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static Scene GetActiveScene() { return new Scene(activeHandle); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || registered.FindIndex(p => p.Key == sceneName) < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add(new Pending { name = sceneName, mode = mode, op = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            pending.Add(new Pending { name = sceneName, unload = true, op = op });
            return op;
        }

        static string NameOf(int buildIndex) { return buildIndex >= 0 && buildIndex < registered.Count ? registered[buildIndex].Key : null; }

        // Runs at the start of each frame: loads and unloads in the order asked; a load held by allowSceneActivation holds those after it.
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                if (!p.unload && !p.op.allowSceneActivation) { p.op.progress = 0.9f; return; }
                pending.RemoveAt(0);
                if (p.unload) Unload(p.name);
                else Load(p.name, p.mode);
                p.op.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            int index = registered.FindIndex(p => p.Key == name);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in Engine.Live().Where(g => g.tr.parent == null && g.sceneHandle != DontDestroyHandle)) Engine.DestroyNow(g);
                foreach (var h in scenes.Keys.Where(h => h != DontDestroyHandle).ToList()) scenes.Remove(h);
                Time.levelLoadTime = Time.time;
            }
            int handle = nextHandle++;
            scenes[handle] = new SceneInfo { name = name, buildIndex = index };
            if (mode == LoadSceneMode.Single) activeHandle = handle;
            buildHandle = handle;
            Engine.deferDepth++;
            try { registered[index].Value(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { Engine.deferDepth--; buildHandle = 0; }
            if (Engine.deferDepth == 0)
                foreach (var g in Engine.Live().Where(g => g.tr.parent == null)) Engine.ActivateTree(g);
        }

        static void Unload(string name)
        {
            var entry = scenes.FirstOrDefault(s => s.Key != DontDestroyHandle && s.Value.name == name);
            if (entry.Value == null) return;
            foreach (var g in Engine.Live().Where(g => g.tr.parent == null && g.sceneHandle == entry.Key)) Engine.DestroyNow(g);
            scenes.Remove(entry.Key);
            if (activeHandle != entry.Key) return;
            // Unity refuses to unload the last loaded scene, but this stub removes it. If other
            // scenes remain, the one with the highest handle becomes active; if none remain,
            // FirstHandle becomes active again as a new empty Untitled scene.
            activeHandle = scenes.Keys.Where(h => h != DontDestroyHandle).DefaultIfEmpty(FirstHandle).Max();
            if (!scenes.ContainsKey(activeHandle)) scenes[activeHandle] = new SceneInfo { name = "Untitled", buildIndex = -1 };
        }
    }
}
