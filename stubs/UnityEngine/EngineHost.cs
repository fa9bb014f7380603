// Stand-in of the Unity engine: the host's controls. Nothing here has a Unity equivalent: in Unity the engine itself
// runs the frame loop, loads scenes and prefabs from its asset database and reads the devices. Here the host
// (the start program or a test) does that through these members. Plain replacement so the game's code runs here.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Raised once a frame after the coroutines and before LateUpdate (tweens hook here).
        public static event Action Frame;

        // One frame: logs from other threads, time, pending scene loads, Start for new behaviours, FixedUpdate, Update, Invoke, coroutines,
        // Frame, LateUpdate, camera OnPostRender, OnGUI, end-of-frame coroutines, the destroy queue; key edges then end.
        public static void Step(float deltaTime = 1f / 60f)
        {
            Application.DeliverOtherThreadLogs();
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            SceneManager.ProcessPending();
            Engine.RunStarts();
            fixedAccumulator += Time.deltaTime;
            if (Time.fixedDeltaTime > 0f)
            {
                float frameDelta = Time.deltaTime;
                while (fixedAccumulator >= Time.fixedDeltaTime)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.fixedTime += Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    Engine.Broadcast("FixedUpdate");
                    Engine.RunCoroutines(Engine.Phase.Fixed);
                }
                Time.deltaTime = frameDelta;
            }
            Engine.Broadcast("Update");
            Engine.RunInvokes();
            Engine.RunCoroutines(Engine.Phase.Update);
            if (Frame != null)
                foreach (Action subscriber in Frame.GetInvocationList())
                {
                    try { subscriber(); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
            Engine.Broadcast("LateUpdate");
            foreach (var o in Engine.FindObjects(typeof(Camera), false)) if (o is Camera cam && cam.isEnabled) cam.Render();
            Event.RunGUI();
            Engine.RunCoroutines(Engine.Phase.EndOfFrame);
            Engine.RunDestroyQueue();
            Input.EndFrame();
        }
        static float fixedAccumulator;

        public static void StepFrames(int n) { for (int i = 0; i < n; i++) Step(); }
        public static void StepSeconds(float s) { for (float t = 0f; t < s; t += 1f / 60f) Step(); }

        // A scene: the builder creates its objects; their Awake/OnEnable run once it returns, as in a loaded scene.
        // Scenes get build indexes in the order they are first registered.
        public static void RegisterScene(string name, Action build) { SceneManager.Register(name, build); }

        // A prefab that Resources.Load finds under this path (without extension). The object leaves the scene and
        // becomes an asset that gets no messages; it is stored active. Build it inactive (SetActive(false) before
        // adding components) so that its own Awake does not run; Instantiate copies run theirs.
        public static void RegisterPrefab(string resourcesPath, GameObject prefab)
        {
            prefab.isAsset = true;
            if (prefab.tr.parent != null) prefab.tr.SetParent(null, false);
            prefab.selfActive = true;
            Resources.prefabs[resourcesPath] = prefab;
        }

        // Input state for the next frames. A key set down this frame reads as GetKeyDown for one frame.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && Input.held.Add(key))
            {
                Input.down.Add(key);
                if (key >= KeyCode.Space && key < KeyCode.Delete) Input.typed += (char)key;
                else if (key == KeyCode.Return || key == KeyCode.KeypadEnter) Input.typed += "\n";
                else if (key == KeyCode.Backspace) Input.typed += "\b";
            }
            else if (!down && Input.held.Remove(key)) Input.up.Add(key);
        }
        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
        public static Vector3 mousePosition { get { return Input.mouse; } set { Input.mouse = value; } }
        // The wheel's move ("Mouse ScrollWheel" axis) for the next frame only.
        public static float mouseScrollWheel { get { return Input.wheel; } set { Input.wheel = value; } }

        // True once Application.Quit went through (no behaviour cancelled it).
        public static bool QuitRequested { get { return Application.quitRequested; } }

        // Where StreamingAssets and persistent data live. Defaults: <checkout>/003_Assets/StreamingAssets, found by
        // walking up from the program's folder to the one holding CAcid.sln, and the folder named by the
        // environment variable CACID_PERSISTENT_DATA_PATH, else a folder under the temp directory.
        public static void SetPaths(string streamingAssetsPath, string persistentDataPath)
        {
            EnsurePaths();
            if (streamingAssetsPath != null) Application.streaming = streamingAssetsPath;
            if (persistentDataPath != null) Application.persistent = persistentDataPath;
            Directory.CreateDirectory(Application.persistent);
            PlayerPrefs.Reload();
        }

        internal static string CheckoutFolder()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "CAcid.sln"))) return d.FullName;
            // Built outside the checkout: the checkout this stand-in was built from.
            foreach (var m in typeof(EngineHost).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false))
                if (((System.Reflection.AssemblyMetadataAttribute)m).Key == "CheckoutFolder") return ((System.Reflection.AssemblyMetadataAttribute)m).Value;
            return Directory.GetCurrentDirectory();
        }

        internal static void EnsurePaths()
        {
            if (Application.streaming != null) return;
            var assets = Path.Combine(CheckoutFolder(), "003_Assets");
            Application.data = assets;
            Application.streaming = Path.Combine(assets, "StreamingAssets");
            var p = Environment.GetEnvironmentVariable("CACID_PERSISTENT_DATA_PATH");
            Application.persistent = string.IsNullOrEmpty(p) ? Path.Combine(Path.GetTempPath(), "CAcid") : p;
            Directory.CreateDirectory(Application.persistent);
        }

        // Destroys every object and clears time, input, coroutines, invokes, scenes, networking, quitting, the log filter
        // and the screen size; registered scenes and prefabs stay. Application.logMessageReceived handlers are dropped, as
        // they belong to the old objects.
        public static void Reset()
        {
            Engine.Clear();
            Networking.NetworkServer.Reset();
            SceneManager.ResetScenes();
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = Time.fixedTime = Time.levelLoadTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            fixedAccumulator = 0f;
            Input.held.Clear();
            Input.ResetInputAxes();
            Input.mouse = Input.lastMouse = Vector3.zero;
            Input.typed = "";
            Application.quitRequested = false;
            Debug.unityLogger.filterLogType = LogType.Log;
            Debug.unityLogger.logEnabled = true;
            Screen.SetResolution(1280, 720, false);
            Application.ClearLogHandlers();
        }
    }
}
