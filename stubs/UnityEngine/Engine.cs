// Stand-in for the Unity engine's player loop: object registry, life cycle messages, coroutines,
// Invoke, Destroy, Instantiate cloning, scene loading and frame pacing. Not Unity itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Queue<Action> mainThread = new Queue<Action>();
        static readonly List<(string name, Action build)> buildScenes = new List<(string, Action)>();
        static readonly List<Scene> loaded = new List<Scene>();
        static readonly List<GameObject> deferred = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static AsyncOperation pendingLoad;
        static int deferDepth;
        static int nextHandle = 1;
        static Scene active;
        static Scene building;
        static DateTime lastFrame = DateTime.UtcNow;

        /// <summary>Called on every scene object after it is built and filled: the project context's injection.</summary>
        public static Action<object> Inject;
        /// <summary>Frames a real second; 0 runs frames back to back.</summary>
        public static int FramesPerSecond = 60;

        public static Scene DontDestroyScene { get; } = new Scene(0, "DontDestroyOnLoad", -1);
        internal static Scene CreationScene => building.IsValid() ? building : active;
        internal static Scene ActiveScene => active;
        internal static IReadOnlyList<Scene> LoadedScenes => loaded;

        // ---------- objects ----------
        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }
        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
        }
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (go.transform is RectTransform || type == typeof(Transform)) return go.transform;
                var old = go.transform; var rt = new RectTransform { owner = go };
                rt.parentT = old.parentT; rt.children.AddRange(old.children);
                foreach (var ch in rt.children) ch.parentT = rt;
                if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
                rt.localPosition = old.localPosition; rt.localScale = old.localScale;
                go.components[0] = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
            if (go.activeInHierarchy) Activate(new[] { go }, c);
            return c;
        }
        internal static Transform TransformOf(Object o) => (o as GameObject)?.transform ?? (o as Component)?.transform;
        internal static IEnumerable<GameObject> LiveObjects() =>
            objects.Where(g => !g.destroyed && !g.isRootAsset && (g.scene.IsValid() && (g.scene == DontDestroyScene || loaded.Contains(g.scene)))).ToList();
        internal static IEnumerable<Component> LiveComponents(Type type) =>
            LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c));
        public static void Walk(Transform t, Func<Transform, bool> filter, Action<Transform> act)
        {
            if (t == null || t.destroyed || !filter(t)) return;
            act(t);
            foreach (var c in t.children.ToList()) Walk(c, filter, act);
        }
        internal static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var path = name.TrimStart('/').Split('/');
            foreach (var go in LiveObjects())
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                var t = go.transform; var ok = true;
                for (int i = path.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.gameObject.name == path[i]; }
                if (ok && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }

        // ---------- life cycle ----------
        internal static Dictionary<GameObject, bool> ActiveStates(GameObject go)
        {
            var d = new Dictionary<GameObject, bool>();
            Walk(go.transform, t => true, t => d[t.gameObject] = t.gameObject.activeInHierarchy);
            return d;
        }
        internal static void ApplyActiveChanges(Dictionary<GameObject, bool> before)
        {
            var on = before.Where(kv => !kv.Value && kv.Key.activeInHierarchy).Select(kv => kv.Key).ToList();
            var off = before.Where(kv => kv.Value && !kv.Key.activeInHierarchy).Select(kv => kv.Key).ToList();
            foreach (var go in off)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                {
                    foreach (var co in mb.coroutines) co.stopped = true;
                    if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                }
            if (on.Count > 0) Activate(on, null);
        }
        static void Activate(IList<GameObject> gos, Component only)
        {
            if (deferDepth > 0) { deferred.AddRange(gos); return; }
            foreach (var go in gos)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (only != null && mb != only) continue;
                    if (mb.destroyed || !go.activeInHierarchy) continue;
                    if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                    if (mb.enabledFlag && !mb.enabledCalled && !mb.destroyed && go.activeInHierarchy) { mb.enabledCalled = true; Call(mb, "OnEnable"); }
                }
        }
        internal static void EnabledChanged(Behaviour b, bool wasLive)
        {
            if (!(b is MonoBehaviour mb) || deferDepth > 0) return;
            if (!wasLive && b.isActiveAndEnabled) Activate(new[] { b.gameObject }, b);
            else if (wasLive && !b.isActiveAndEnabled && mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
        }

        /// <summary>Runs body with Awake/OnEnable held back, then wakes what became active.</summary>
        public static void Deferred(Action body)
        {
            deferDepth++;
            try { body(); }
            finally
            {
                if (--deferDepth == 0)
                {
                    var list = deferred.Distinct().Where(g => g.activeInHierarchy).ToList();
                    deferred.Clear();
                    Activate(list, null);
                }
            }
        }

        /// <summary>Wakes an active object now even while a scene load holds wakes back (Zenject's instances).</summary>
        public static void WakeNow(GameObject go)
        {
            var saved = deferDepth;
            deferDepth = 0;
            try
            {
                var list = new List<GameObject>();
                Walk(go.transform, t => t.gameObject.activeInHierarchy, t => list.Add(t.gameObject));
                Activate(list, null);
            }
            finally { deferDepth = saved; }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                return methodCache[(type, name)] = m;
            }
        }
        /// <summary>Calls a message by name on a behaviour, any access level; exceptions are logged as Unity does.</summary>
        public static object Call(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            var a = ps.Select((p, i) => args != null && i < args.Length ? args[i] : (p.HasDefaultValue ? p.DefaultValue : null)).ToArray();
            try
            {
                var r = m.Invoke(target, a);
                // Only Start and OnLevelWasLoaded are run as coroutines when they return an
                // IEnumerator. From any other message the enumerator is returned unstarted,
                // whereas Unity also runs some other messages, such as collision callbacks, as
                // coroutines.
                if (r is IEnumerator e && target is MonoBehaviour mb && (name == "Start" || name == "OnLevelWasLoaded")) StartCoroutine(mb, e);
                return r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            catch (Exception ex) { Debug.LogException(ex); }
            return null;
        }
        internal static void SendMessage(GameObject go, string name, object value)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed) Call(mb, name, value);
        }
        /// <summary>Sends a message to every live behaviour (OnApplicationPause, OnApplicationFocus, OnApplicationQuit...).</summary>
        public static void Broadcast(string name, params object[] args)
        {
            foreach (var mb in LiveBehaviours()) Call(mb, name, args);
        }
        static List<MonoBehaviour> LiveBehaviours() =>
            LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabledFlag && !b.destroyed).ToList();

        // ---------- destroy ----------
        internal static void ScheduleDestroy(Object obj, float t) => pendingDestroy.Add((obj, Time.time + t));
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is Transform tr) obj = tr.gameObject;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Walk(go.transform, t => true, t => all.Add(t.gameObject));
                foreach (var g in all)
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                        if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                foreach (var g in all)
                    foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
                        if (mb.awoken) Call(mb, "OnDestroy");
                foreach (var g in all)
                {
                    foreach (var c in g.components) Kill(c);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.parentT?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                Kill(c);
                c.owner?.components.Remove(c);
            }
            else obj.destroyed = true;
        }
        static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) { foreach (var co in mb.coroutines) co.stopped = true; CancelInvoke(mb, null); }
        }

        // ---------- coroutines and Invoke ----------
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(mb, routine);
            mb.coroutines.Add(co);
            Step(co);
            return co;
        }
        static void Step(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            co.waiting = null;
            while (!co.stopped && co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.stopped = true; break; }
                if (!more) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waiting = y;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
            co.done = true;
            co.owner.coroutines.Remove(co);
        }
        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var y = co.waiting;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (co.lastFrame >= Time.frameCount) return false;
            switch (y)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= co.resumeAt;
                case Coroutine c: return c.done || c.stopped;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return true;
            }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            var all = objects.Where(g => !g.destroyed).SelectMany(g => g.components.OfType<MonoBehaviour>()).SelectMany(m => m.coroutines).ToList();
            foreach (var co in all)
                if (!co.stopped && !co.done && Ready(co, endOfFrame)) Step(co);
            foreach (var g in objects.ToList())
                foreach (var mb in g.components.OfType<MonoBehaviour>())
                    mb.coroutines.RemoveAll(c => c.stopped || c.done);
        }

        class Invocation { public MonoBehaviour mb; public string method; public float at, repeat; }
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat) =>
            invokes.Add(new Invocation { mb = mb, method = method, at = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string method) =>
            invokes.RemoveAll(i => i.mb == (object)mb && (method == null || i.method == method));
        static void RunInvokes()
        {
            foreach (var inv in invokes.Where(i => Time.time >= i.at).ToList())
            {
                if (inv.mb.destroyed) { invokes.Remove(inv); continue; }
                if (inv.repeat > 0) inv.at += inv.repeat; else invokes.Remove(inv);
                if (inv.mb.gameObject.activeInHierarchy || inv.repeat <= 0) Call(inv.mb, inv.method);
            }
        }

        /// <summary>Queues work from another thread (HTTP replies) to run on the main thread next frame.</summary>
        public static void Post(Action a) { lock (mainThread) mainThread.Enqueue(a); }

        // ---------- frames ----------
        /// <summary>One frame: Start, Update, main-thread work, Invoke, coroutines, LateUpdate, end of frame.</summary>
        public static void Frame()
        {
            if (FramesPerSecond > 0)
            {
                var wait = TimeSpan.FromSeconds(1.0 / FramesPerSecond) - (DateTime.UtcNow - lastFrame);
                if (wait > TimeSpan.Zero) Thread.Sleep(wait);
            }
            var now = DateTime.UtcNow;
            // With FramesPerSecond 0, each frame adds a fixed 1/60 s of game time however long it
            // really took, whereas Unity's player by default advances time by the real elapsed
            // time.
            Time.Advance(FramesPerSecond > 0 ? (float)(now - lastFrame).TotalSeconds : 1f / 60f);
            lastFrame = now;
            Input.NextFrame();
            foreach (var mb in LiveBehaviours().Where(b => !b.started)) { mb.started = true; Call(mb, "Start"); }
            foreach (var mb in LiveBehaviours().Where(b => b.started)) Call(mb, "Update");
            while (true)
            {
                Action a;
                lock (mainThread) { if (mainThread.Count == 0) break; a = mainThread.Dequeue(); }
                try { a(); } catch (Exception ex) { Debug.LogException(ex); }
            }
            RunInvokes();
            RunCoroutines(false);
            foreach (var mb in LiveBehaviours().Where(b => b.started)) Call(mb, "LateUpdate");
            Physics2D.Step();
            RunCoroutines(true);
            foreach (var d in pendingDestroy.Where(p => p.at <= Time.time).ToList())
            {
                pendingDestroy.Remove(d);
                DestroyNow(d.obj);
            }
            if (pendingLoad != null) ProgressLoad();
        }
        /// <summary>Runs frames for that many seconds of game time.</summary>
        public static void Run(float seconds)
        {
            var end = Time.time + seconds;
            do Frame(); while (Time.time < end);
        }
        /// <summary>Runs frames until the condition holds or the time runs out; returns the condition.</summary>
        public static bool RunUntil(Func<bool> done, float timeout)
        {
            var end = Time.time + timeout;
            while (!done() && Time.time < end) Frame();
            return done();
        }

        // ---------- scenes ----------
        /// <summary>Declares a scene of the build: its index is its place in the list.</summary>
        public static void AddScene(string name, Action build) => buildScenes.Add((name, build));

        internal static int SceneIndex(string name) => buildScenes.FindIndex(s => s.name == name || System.IO.Path.GetFileNameWithoutExtension(s.name) == name);

        internal static AsyncOperation QueueLoad(int index, bool allowActivation)
        {
            if (index < 0 || index >= buildScenes.Count) { Debug.LogError("Scene index " + index + " is not in the build"); return new AsyncOperation(-1) { isDone = true }; }
            var op = new AsyncOperation(index) { allowSceneActivation = allowActivation };
            pendingLoad = op;
            return op;
        }
        static void ProgressLoad()
        {
            var op = pendingLoad;
            // Progress jumps straight to 0.9 on the first frame after the request, where Unity
            // reports the real loading progress. With allowSceneActivation false it stays at 0.9
            // and the scene is not loaded, as in Unity.
            op.progress = Math.Max(op.progress, 0.9f);
            if (!op.allowSceneActivation) return;
            pendingLoad = null;
            LoadNow(op.index);
            op.progress = 1f;
            op.isDone = true;
        }
        /// <summary>Loads a build scene at once (single mode): unloads the others, keeps DontDestroyOnLoad.</summary>
        public static void LoadNow(int index)
        {
            foreach (var old in loaded.ToList())
            {
                foreach (var go in objects.Where(g => !g.destroyed && g.scene == old && g.transform.parent == null).ToList()) DestroyNow(go);
                loaded.Remove(old);
            }
            var scene = new Scene(nextHandle++, buildScenes[index].name, index);
            building = scene;
            loaded.Add(scene);
            active = scene;
            try
            {
                Deferred(() =>
                {
                    buildScenes[index].build();
                    var made = objects.Where(g => g.scene == scene).ToList();
                    foreach (var go in made) SceneFiller.Fill(go);
                    if (Inject != null)
                        foreach (var c in made.SelectMany(g => g.components).ToList()) Inject(c);
                    building = default(Scene);
                });
            }
            finally { building = default(Scene); }
            foreach (var mb in LiveBehaviours()) Call(mb, "OnLevelWasLoaded", index);
        }

        // ---------- Instantiate ----------
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = (original as GameObject) ?? (original as Component)?.gameObject;
            if (srcGo == null) return CloneAsset(original);
            var map = new Dictionary<Object, Object>();
            GameObject root = null;
            var saved = building;
            var deferredBefore = deferred.Count;
            if (!building.IsValid() && parent != null && !parent.gameObject.isRootAsset) building = parent.gameObject.scene;
            try
            {
                deferDepth++;
                root = CloneTree(srcGo.transform, null, map).gameObject;
                root.name = srcGo.name + "(Clone)";
                foreach (var kv in map.ToList())
                    if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
                if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            }
            finally
            {
                building = saved;
                deferDepth--;
            }
            deferred.RemoveRange(deferredBefore, deferred.Count - deferredBefore);
            var list = new List<GameObject>();
            Walk(root.transform, t => true, t => list.Add(t.gameObject));
            if (root.activeInHierarchy) Activate(list.Where(g => g.activeInHierarchy).ToList(), null);
            return original is GameObject ? root : map[original];
        }
        static Transform CloneTree(Transform src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.gameObject.name, false, src.GetType());
            go.tag = src.gameObject.tag;
            go.layer = src.gameObject.layer;
            go.activeSelfFlag = src.gameObject.activeSelfFlag;
            var t = go.transform;
            map[src.gameObject] = go;
            map[src] = t;
            if (parent != null) { t.parentT = parent; parent.children.Add(t); }
            t.localPosition = src.localPosition; t.localScale = src.localScale; t.localRotation = src.localRotation;
            if (src is RectTransform sr && t is RectTransform tr)
            {
                tr.anchorMin = sr.anchorMin; tr.anchorMax = sr.anchorMax; tr.pivot = sr.pivot; tr.sizeDelta = sr.sizeDelta;
            }
            foreach (var c in src.gameObject.components.Skip(1).Where(c => !c.destroyed))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, n);
                map[c] = n;
            }
            foreach (var ch in src.children.ToList()) if (!ch.destroyed) CloneTree(ch, t, map);
            return t;
        }
        static bool IsEngineType(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        static IEnumerable<FieldInfo> CopiedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                    if (IsEngineType(t) ? !f.IsStatic && !f.IsLiteral : IsSerialized(f)) yield return f;
        }
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabledFlag = sb.enabledFlag;
            foreach (var f in CopiedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, IsEngineType(f.DeclaringType)));
        }
        static object CopyValue(object v, Dictionary<Object, Object> map, bool engineField)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                // A UnityEvent comes back as a new empty event, so its persistent listeners are
                // not carried over to the clone, unlike Unity's Instantiate, which copies them.
                case Events.UnityEventBase e: return Activator.CreateInstance(e.GetType(), true);
                case Delegate _: return null;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, engineField), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(CopyValue(x, map, engineField));
                    return nl;
            }
            var type = v.GetType();
            // The clone shares the same object as the original when the object's class is not
            // marked Serializable. Unity does not serialize such an object, so there the clone
            // keeps what its own field initializers set.
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || engineField || !type.IsSerializable) return v;
            var copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                    if (!f.IsStatic) f.SetValue(copy, CopyValue(f.GetValue(v), map, false));
            return copy;
        }
        static Object CloneAsset(Object original)
        {
            var copy = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(original.GetType());
            for (var t = original.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                    if (!f.IsStatic && f.Name != "<instanceId>k__BackingField") f.SetValue(copy, f.GetValue(original));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>Makes a prefab asset: a hierarchy outside every scene, no life cycle until instantiated.</summary>
        public static GameObject MakePrefab(string name, params Type[] components)
        {
            var go = new GameObject(name, true, typeof(RectTransform));
            foreach (var c in components) go.AddComponent(c);
            return go;
        }
        /// <summary>Adds a child to a prefab asset or scene object.</summary>
        public static GameObject AddChild(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name, false, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            foreach (var c in components) go.AddComponent(c);
            return go;
        }
        /// <summary>Everything made so far, for the player's screen and tests.</summary>
        public static IEnumerable<GameObject> Roots() => LiveObjects().Where(g => g.transform.parent == null);

        /// <summary>Forgets every object and scene: a fresh world, for tests.</summary>
        public static void Reset()
        {
            foreach (var root in objects.Where(g => !g.destroyed && g.transform.parent == null).ToList()) DestroyNow(root);
            foreach (var go in objects.ToList()) { go.destroyed = true; foreach (var c in go.components) Kill(c); }
            objects.Clear(); pendingDestroy.Clear(); invokes.Clear(); loaded.Clear(); deferred.Clear(); buildScenes.Clear();
            lock (mainThread) mainThread.Clear();
            pendingLoad = null; deferDepth = 0; active = default(Scene); building = default(Scene);
            SceneFiller.Reset();
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal bool stopped, done;
        internal float resumeAt;
        internal int lastFrame;
        internal string methodName;
        internal IEnumerator Root { get; }
        internal Coroutine(MonoBehaviour owner, IEnumerator root) { this.owner = owner; Root = root; stack.Push(root); }
    }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        internal readonly int index;
        internal AsyncOperation(int index) { this.index = index; }
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        readonly int handle;
        internal Scene(int handle, string name, int buildIndex) { this.handle = handle; this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
        public bool IsValid() => handle != 0 || name != null;
        public GameObject[] GetRootGameObjects() { var s = this; return Engine.Roots().Where(g => g.scene == s).ToArray(); }
        public bool Equals(Scene o) => handle == o.handle && name == o.name;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.Equals(b);
        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    }
    public enum LoadSceneMode { Single, Additive }
    public static class SceneManager
    {
        public static Scene GetActiveScene() => Engine.ActiveScene;
        public static Scene GetSceneAt(int index) => Engine.LoadedScenes[index];
        /// <summary>
        /// Both overloads ignore mode: every load unloads the other scenes as in Single mode,
        /// unlike Unity, where Additive keeps the loaded scenes.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(Engine.SceneIndex(sceneName), true);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(sceneBuildIndex, true);
    }
}
