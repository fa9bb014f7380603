// Stand-in of the Unity engine: the inner workings (object registry, messages found by name, activation,
// coroutines, Invoke, Instantiate copying, Destroy). Internal; the host drives it through EngineHost.
// Plain replacement so the game's code runs here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
#pragma warning disable SYSLIB0050 // the NotSerialized flag is how [NonSerialized] fields are told apart

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static int deferDepth;   // > 0 while a scene is built or a copy is made: Awake/OnEnable wait

        internal sealed class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float time, rate;
        }

        // ---- registry ----
        internal static void Register(GameObject g)
        {
            g.sceneHandle = SceneManager.TargetHandle;
            objects.Add(g);
        }
        internal static bool IsAsset(GameObject g) { return g.tr.root.gameObject.isAsset; }
        internal static List<GameObject> Live() { return objects.Where(g => !g.destroyed && !IsAsset(g)).ToList(); }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var g in Live())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) { yield return g; continue; }
                foreach (var c in g.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g == null) return;
            if (g.tr.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            g.sceneHandle = SceneManager.DontDestroyHandle;
        }

        // ---- components ----
        internal static Component CreateComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type == typeof(RectTransform) && !(go.tr is RectTransform) ? MakeRectTransform(go) : null;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
            var c = CreateComponent(go, type);
            if (c is MonoBehaviour mb && go.activeInHierarchy && deferDepth == 0) Activate(mb);
            return c;
        }

        static RectTransform MakeRectTransform(GameObject go)
        {
            var old = go.tr;
            var rt = new RectTransform { go = go };
            rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
            rt.parentTr = old.parentTr;
            if (old.parentTr != null) old.parentTr.children[old.parentTr.children.IndexOf(old)] = rt;
            rt.children.AddRange(old.children);
            foreach (var c in rt.children) c.parentTr = rt;
            go.components[go.components.IndexOf(old)] = rt;
            go.tr = rt;
            old.destroyed = true;
            return rt;
        }

        // ---- activation ----
        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (!mb.live && mb.isEnabled && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.live = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
        {
            if (mb.live)
            {
                mb.live = false;
                Call(mb, "OnDisable");
            }
            if (stopCoroutines) StopCoroutines(mb, c => true);
        }

        internal static void ActivateTree(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) Activate(mb);
            foreach (var child in g.tr.children.ToArray()) ActivateTree(child.gameObject);
        }

        static void DeactivateTree(GameObject g)
        {
            foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) Deactivate(mb, true);
            foreach (var child in g.tr.children.ToArray()) if (child.gameObject.selfActive) DeactivateTree(child.gameObject);
        }

        internal static void ActiveChanged(GameObject g, bool wasActive)
        {
            bool now = g.activeInHierarchy;
            if (now == wasActive) return;
            if (now) { if (deferDepth == 0) ActivateTree(g); }
            else DeactivateTree(g);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || mb.destroyed || !mb.go.activeInHierarchy) return;
            if (mb.isEnabled) Activate(mb);
            else Deactivate(mb, false);
        }

        // ---- messages by name ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            lock (methodCache)
            {
                if (methodCache.TryGetValue(key, out var found)) return found;
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == paramCount && !m.ContainsGenericParameters);
                    if (found != null) break;
                }
                methodCache[key] = found;
                return found;
            }
        }

        // Calls the method of that name on the behaviour (any access level, inherited too); a returned IEnumerator runs as a coroutine.
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
        {
            var m = hasArg ? FindMethod(mb.GetType(), name, 1) ?? FindMethod(mb.GetType(), name, 0) : FindMethod(mb.GetType(), name, 0);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator e) StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (ArgumentException ex) { Debug.LogException(ex); }
            return true;
        }

        internal static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var g in Live())
                if (g.activeInHierarchy)
                    foreach (var c in g.components)
                        if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
            return list;
        }

        // Sends a frame message to every started, enabled behaviour on an active object.
        internal static void Broadcast(string message)
        {
            foreach (var mb in LiveBehaviours())
                if (mb.started && mb.isEnabled && !mb.destroyed && mb.go.activeInHierarchy) Call(mb, message);
        }

        internal static void RunStarts()
        {
            foreach (var mb in LiveBehaviours())
                if (mb.awoken && !mb.started && mb.isEnabled && !mb.destroyed && mb.go.activeInHierarchy)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
        }

        // ---- coroutines ----
        internal enum Phase { Update, Fixed, EndOfFrame }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.go != null && !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); more = false; }
            if (!more || c.done) { Finish(c); return; }
            var y = c.routine.Current;
            c.waitFor = y;
            if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
            else if (y is IEnumerator e && !(y is CustomYieldInstruction))
            {
                var child = new Coroutine { owner = c.owner, routine = e };
                coroutines.Add(child);
                c.waitFor = child;
                Advance(child);
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            var y = c.waitFor;
            if (y is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (y is WaitForFixedUpdate) return phase == Phase.Fixed;
            if (phase != Phase.Update) return false;
            if (y is WaitForSeconds) return Time.time >= c.waitUntil;
            if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (y is AsyncOperation op) return op.isDone;
            if (y is Coroutine co) return co.done;
            return c.lastFrame < Time.frameCount;
        }

        internal static void RunCoroutines(Phase phase)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if ((object)c.owner != null && c.owner.destroyed) { Finish(c); continue; }
                bool ready;
                try { ready = Ready(c, phase); }
                catch (Exception ex) { Debug.LogException(ex); Finish(c); continue; }
                if (ready) Advance(c);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.ToArray())
                if (ReferenceEquals(c.owner, owner) && which(c)) Finish(c);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + delay, rate = rate });
        }

        internal static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i)) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (Time.time < i.time) continue;
                if (i.rate < 0f) invokes.Remove(i);
                else i.time += Math.Max(i.rate, 1e-4f);
                Call(i.owner, i.method);
            }
        }

        // ---- Destroy ----
        internal static void QueueDestroy(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, t > 0f ? Time.time + t : float.NegativeInfinity));
        }

        internal static void RunDestroyQueue()
        {
            foreach (var e in destroyQueue.ToArray())
                if (e.Value <= Time.time)
                {
                    destroyQueue.Remove(e);
                    DestroyNow(e.Key);
                }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy) DeactivateTree(g);
                DestroyTree(g);
                if (g.tr.parentTr != null) g.tr.parentTr.children.Remove(g.tr);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) { Deactivate(mb, true); if (mb.awoken) Call(mb, "OnDestroy"); }
                c.destroyed = true;
                c.go.components.Remove(c);
                invokes.RemoveAll(i => ReferenceEquals(i.owner, c));
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, x => true);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
            foreach (var child in g.tr.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in g.components) c.destroyed = true;
            g.destroyed = true;
            objects.Remove(g);
            invokes.RemoveAll(i => ReferenceEquals(i.owner.go, g));
        }

        // ---- Instantiate ----
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (srcRoot == null)
            {
                var copy = (Object)Clone(original, map, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            deferDepth++;
            GameObject root;
            try
            {
                root = CloneTree(srcRoot, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component src) CopyFields(src, pair.Value, map);
                root.name = srcRoot.name + "(Clone)";
                var t = root.tr;
                if (position.HasValue)
                {
                    t.SetParent(parent, false);
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else
                {
                    if (parent == null || worldPositionStays)
                    {
                        t.localPosition = srcRoot.tr.position;
                        t.localRotation = srcRoot.tr.rotation;
                        t.localScale = srcRoot.tr.lossyScale;
                    }
                    t.SetParent(parent, worldPositionStays);
                }
            }
            finally { deferDepth--; }
            if (deferDepth == 0) ActivateTree(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name, src.tr is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            dst.selfActive = src.selfActive;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            map[src.tr] = dst.tr;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = CreateComponent(dst, c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).isEnabled = b.isEnabled;
                map[c] = copy;
            }
            foreach (var child in src.tr.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.tr.parentTr = dst.tr;
                dst.tr.children.Add(cc.tr);
            }
            return dst;
        }

        static readonly object Skip = new object();
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        // Copies the fields Unity would copy: all fields of the engine's own types, the public and [SerializeField] ones of the game's types.
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (!engine && (f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                    var v = CopyValue(f.GetValue(src), map, engine);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool engine)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = v.GetType();
            if (type.IsValueType || v is string) return v;
            // A plain object that is reached from two fields stays one shared copy here, while
            // Unity's default serialization gives each field its own copy unless the field is
            // marked SerializeReference.
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Delegate || v is Type || v is MemberInfo) return engine ? v : Skip;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                map[v] = copy;
                for (int i = 0; i < arr.Length; i++) { var e = CopyValue(arr.GetValue(i), map, engine); copy.SetValue(e == Skip ? null : e, i); }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                map[v] = list;
                foreach (var e in (IList)v) { var c = CopyValue(e, map, engine); list.Add(c == Skip ? null : c); }
                return list;
            }
            if (type.Namespace != null && type.Namespace.StartsWith("System"))
            {
                if (!engine) return Skip;
                try { return Activator.CreateInstance(type, v); } catch (Exception) { return v; }
            }
            if (!engine && (type.Attributes & TypeAttributes.Serializable) == 0) return Skip;
            return Clone(v, map, engine);
        }

        // A copy of a plain object or an asset: its fields copied the same way.
        static object Clone(object v, Dictionary<object, object> map, bool engine)
        {
            var clone = memberwiseClone.Invoke(v, null);
            map[v] = clone;
            if (clone is Object co) co.NewIdentity();
            for (var t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var fv = f.GetValue(clone);
                    if (fv == null || fv is string || fv.GetType().IsValueType) continue;
                    var c = CopyValue(fv, map, engine || t.Assembly == typeof(Object).Assembly);
                    f.SetValue(clone, c == Skip ? null : c);
                }
            return clone;
        }

        // ---- frame helpers ----
        internal static void Clear()
        {
            foreach (var g in objects.ToArray()) if (!g.destroyed && g.tr.parent == null && !g.isAsset) DestroyNow(g);
            objects.RemoveAll(g => g.destroyed || !IsAsset(g));
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            deferDepth = 0;
        }
    }
}
