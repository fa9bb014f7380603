// Stand-in of the Unity engine: Resources. Finds files under 003_Assets/Resources (text as TextAsset, art as a blank
// asset of the asked type) and the prefabs the host registered (EngineHost.RegisterPrefab). Plain replacement so the game's code runs here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml", ".fnt" };

        static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = path.Replace('\\', '/').TrimEnd('/');
            if (prefabs.TryGetValue(path, out var prefab) && !prefab.destroyed && systemTypeInstance.IsAssignableFrom(typeof(GameObject))) return prefab;
            if (systemTypeInstance == typeof(GameObject)) return null;
            var dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            return file == null ? null : FromFile(file, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = path.Replace('\\', '/').TrimEnd('/');
            var found = new List<T>();
            foreach (var p in prefabs.Where(p => p.Key.StartsWith(path + "/") && !p.Value.destroyed).OrderBy(p => p.Key, StringComparer.Ordinal))
                if (p.Value is T t) found.Add(t);
            var dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal))
                    if (FromFile(f, typeof(T)) is T t) found.Add(t);
            return found.ToArray();
        }

        /// <summary>
        /// Unity frees unreferenced assets over later frames. In this stub the operation is done at
        /// once and nothing is freed, so cached assets stay until destroyed.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        // What an untyped Load gives for an art file, by its extension.
        static Type ArtType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png": case ".jpg": case ".jpeg": case ".psd": case ".tga": case ".bmp": case ".gif": return typeof(Texture2D);
                case ".wav": case ".mp3": case ".ogg": case ".aif": case ".aiff": return typeof(AudioClip);
                case ".mat": return typeof(Material);
                case ".controller": case ".overridecontroller": return typeof(RuntimeAnimatorController);
                case ".ttf": case ".otf": return typeof(Font);
                default: return null;
            }
        }

        static Object FromFile(string file, Type type)
        {
            string key = file + "|" + type.FullName;
            if (cache.TryGetValue(key, out var cached) && !cached.destroyed) return cached;
            bool isText = textExtensions.Contains(Path.GetExtension(file).ToLowerInvariant());
            Object asset;
            if (type == typeof(TextAsset) || (type == typeof(Object) && isText)) asset = isText ? new TextAsset(File.ReadAllBytes(file)) : null;
            else if (type == typeof(Object)) asset = ArtType(file) is Type t ? (Object)Activator.CreateInstance(t, true) : null;
            else if (isText || !typeof(Object).IsAssignableFrom(type) || type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) asset = null;
            else asset = (Object)Activator.CreateInstance(type, true);
            if (asset == null) return null;
            asset.name = Path.GetFileNameWithoutExtension(file);
            cache[key] = asset;
            return asset;
        }
    }
}
