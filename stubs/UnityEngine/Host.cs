// Stand-in for the Unity player loop: EngineHost (the host's calls) and the engine's internal bookkeeping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>The host's side of the engine: boot a scene builder, run simulated frames, tap, keys, pause, reset.</summary>
    public static class EngineHost
    {
        static string saveFolder;
        /// <summary>Env GAME_SAVE_DIR, default "&lt;cwd&gt;/save"; = Application.persistentDataPath.</summary>
        public static string SaveFolder
        {
            get => saveFolder ??= Environment.GetEnvironmentVariable("GAME_SAVE_DIR") is string s && s != ""
                ? Path.GetFullPath(s) : Path.Combine(Directory.GetCurrentDirectory(), "save");
            set => saveFolder = value;
        }
        public static event Action Resetting;
        public static bool QuitRequested { get; internal set; }
        /// <summary>The last exceptions thrown by messages and coroutines (Debug.LogException).</summary>
        public static List<string> Errors { get; } = new List<string>();

        /// <summary>Registers the scene builder and builds: Awake, [RuntimeInitializeOnLoadMethod], Start on the first frame.</summary>
        public static void Boot(Action buildScene)
        {
            Engine.builder = buildScene;
            Engine.Build();
            Engine.RunInitMethods();
        }
        /// <summary>Runs frames of 1/60 s for that much time (stops early once Application.Quit was called).</summary>
        public static void Run(float seconds) => Frames((int)Math.Ceiling(seconds * 60 - 1e-4));
        /// <summary>Runs that many frames; none while the app is in the background (between Pause and Resume).</summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count && !QuitRequested && !paused; i++) Engine.Frame();
        }
        static bool paused;
        /// <summary>OnMouseUpAsButton to the enabled collider under the point nearest the camera; false when none.</summary>
        public static bool Tap(Vector2 worldPoint)
        {
            var hit = Engine.Live(typeof(Collider2D)).Cast<Collider2D>()
                .Where(c => c.on && c.OverlapPoint(worldPoint))
                .OrderBy(c => c.transform.position.z).FirstOrDefault();
            if (hit == null) return false;
            // Only OnMouseUpAsButton is sent; a click in Unity also sends OnMouseDown and
            // OnMouseUp before it.
            Engine.Send(hit.go, "OnMouseUpAsButton", null);
            return true;
        }
        public static void PressKey(KeyCode key) => Input.pressed.Add(key);
        public static void Pause() { paused = true; Engine.SendAll("OnApplicationPause", true); }
        public static void Resume() { paused = false; Engine.SendAll("OnApplicationPause", false); }

        /// <summary>Destroys every object without running frames, clears timers, time, input, prefs cache and errors.</summary>
        public static void Reset()
        {
            // In creation order, so scene objects go before the services they call; again for any made meanwhile.
            for (int pass = 0; pass < 3 && Engine.objects.Any(o => !o.destroyed); pass++)
                foreach (var go in Engine.objects.Where(o => !o.destroyed && o.tr.par is null).ToList())
                    Engine.DestroyNow(go);
            foreach (var go in Engine.objects) go.destroyed = true;
            Engine.Clear();
            Time.timeScale = 1;
            Input.pressed.Clear();
            Input.down.Clear();
            QuitRequested = false;
            paused = false;
            PlayerPrefs.Drop();
            Errors.Clear();
            Resetting?.Invoke();
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> comps = new List<Component>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(Object obj, double due)> doomed = new List<(Object, double)>();
        static readonly HashSet<MonoBehaviour> pendingAwake = new HashSet<MonoBehaviour>();
        static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int deferDepth, templateDepth, frame;
        internal static double time, unscaledTime, fixedTime;
        internal static bool inFixed, loadScene;
        internal static Action builder;

        internal static void Clear()
        {
            objects.Clear(); comps.Clear(); routines.Clear(); doomed.Clear(); pendingAwake.Clear(); contacts.Clear();
            deferDepth = frame = 0;
            time = unscaledTime = fixedTime = 0;
            inFixed = loadScene = false;
        }

        // ---- registry ----
        internal static void Register(GameObject go)
        {
            go.inScene = templateDepth == 0;
            if (go.inScene) objects.Add(go);
        }

        /// <summary>Live components of a type on active scene objects, in creation order.</summary>
        internal static IEnumerable<Object> Live(Type type) =>
            comps.Where(c => !c.destroyed && type.IsInstanceOfType(c) && c.go.activeInHierarchy).ToArray();

        internal static Component AddComponent(GameObject go, Type type)
        {
            Component c;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(go.tr)) return go.tr;
                var t = (Transform)Activator.CreateInstance(type, true);
                var old = go.tr;
                t.go = go; t.par = old.par; t.lp = old.lp; t.lr = old.lr; t.ls = old.ls;
                t.kids.AddRange(old.kids);
                foreach (var k in t.kids) k.par = t;
                if (old.par != null) old.par.kids[old.par.kids.IndexOf(old)] = t;
                go.comps[0] = go.tr = t;
                old.destroyed = true;
                c = t;
            }
            else
            {
                try { c = (Component)Activator.CreateInstance(type, true); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Throw(e.InnerException); throw; }
                c.go = go;
                go.comps.Add(c);
            }
            if (!go.inScene) return c;
            comps.Add(c);
            if (c is MonoBehaviour mb)
            {
                if (deferDepth > 0) pendingAwake.Add(mb);
                else if (go.activeInHierarchy) Awaken(mb);
            }
            return c;
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message if the behaviour has it; exceptions are logged, an IEnumerator result runs as a coroutine.</summary>
        internal static void Call(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Send(GameObject go, string name, object arg)
        {
            foreach (var mb in go.comps.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed && mb.awoken) Call(mb, name, arg);
        }

        internal static void SendAll(string name, object arg)
        {
            foreach (MonoBehaviour mb in Live(typeof(MonoBehaviour)))
                if (!mb.destroyed && mb.awoken && mb.go.activeInHierarchy) Call(mb, name, arg);
        }

        static void Awaken(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.on && !mb.destroyed && mb.go.activeInHierarchy) Call(mb, "OnEnable");
        }

        /// <summary>Awake for the deferred behaviours of active objects: parents before children, in creation order.</summary>
        internal static void FlushAwake()
        {
            if (pendingAwake.Count == 0) return;
            var order = new List<MonoBehaviour>();
            void Walk(GameObject go)
            {
                foreach (var c in go.comps) if (c is MonoBehaviour mb && pendingAwake.Contains(mb)) order.Add(mb);
                foreach (var k in go.tr.kids) Walk(k.go);
            }
            foreach (var go in objects.ToArray()) if (go.tr.par is null) Walk(go);
            pendingAwake.Clear();
            foreach (var mb in order)
                if (!mb.destroyed && !mb.awoken && mb.go.activeInHierarchy) Awaken(mb);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.on == value) return;
            b.on = value;
            if (b is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.go.activeInHierarchy)
                Call(mb, value ? "OnEnable" : "OnDisable");
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.active == value) return;
            bool was = go.activeInHierarchy;
            go.active = value;
            if (was != go.activeInHierarchy) ActiveChanged(go, !was);
        }

        static void ActiveChanged(GameObject go, bool now)
        {
            if (!go.inScene || go.destroyed) return;
            foreach (var mb in go.comps.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.destroyed) continue;
                if (!now)
                {
                    if (mb.awoken && mb.on) Call(mb, "OnDisable");
                    StopCoroutines(mb);
                }
                else if (!mb.awoken) { if (deferDepth > 0) pendingAwake.Add(mb); else Awaken(mb); }
                else if (mb.on) Call(mb, "OnEnable");
            }
            foreach (var k in go.tr.kids.ToArray()) if (k.go.active) ActiveChanged(k.go, now);
        }

        internal static void SetParent(Transform t, Transform p, bool stays)
        {
            bool was = t.go.activeInHierarchy;
            Vector3 pos = t.position, scale = t.lossyScale;
            Quaternion rot = t.rotation;
            t.par?.kids.Remove(t);
            t.par = p;
            p?.kids.Add(t);
            if (stays)
            {
                t.position = pos;
                t.rotation = rot;
                Vector3 ps = p is null ? Vector3.one : p.lossyScale;
                t.ls = new Vector3(Transform.Div(scale.x, ps.x), Transform.Div(scale.y, ps.y), Transform.Div(scale.z, ps.z));
            }
            if (was != t.go.activeInHierarchy) ActiveChanged(t.go, !was);
        }

        // ---- destruction ----
        internal static void Destroy(Object obj, float delay)
        {
            if (obj) doomed.Add((obj, time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                go.tr.par?.kids.Remove(go.tr);
                Kill(go);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                KillComponent(c, c.go.activeInHierarchy);
                c.go.comps.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (var c in go.comps.ToArray()) KillComponent(c, active);
            go.destroyed = true;
            foreach (var k in go.tr.kids.ToArray()) Kill(k.go);
        }

        static void KillComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && mb.awoken && c.go.inScene)
            {
                if (active && mb.on) Call(mb, "OnDisable");
                Call(mb, "OnDestroy");
                StopCoroutines(mb);
            }
            c.destroyed = true;
        }

        // ---- instantiate ----
        internal static Object Instantiate(Object original, Transform parent, bool stays, (Vector3 pos, Quaternion rot)? at)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Only a GameObject or a component can be cloned here; Unity's Instantiate also copies
            // other objects such as a ScriptableObject.
            if (src is null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            deferDepth++;
            try
            {
                clone = Clone(src, map);
                clone.name = src.name + "(Clone)";
                if (parent != null) SetParent(clone.tr, parent, stays);
                if (at is var (pos, rot)) { clone.tr.position = pos; clone.tr.rotation = rot; }
            }
            finally { deferDepth--; }
            if (deferDepth == 0) FlushAwake();
            return map[original];
        }

        /// <summary>Deep copy of a hierarchy (no parent), serialized fields remapped into the copy.</summary>
        internal static GameObject Clone(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component, Component)>();
            GameObject Copy(GameObject s)
            {
                var go = new GameObject(s.name, s.tr is RectTransform ? new[] { typeof(RectTransform) } : null)
                { active = s.active, tag = s.tag };
                map[s] = go;
                go.tr.lp = s.tr.lp; go.tr.lr = s.tr.lr; go.tr.ls = s.tr.ls;
                foreach (var c in s.comps)
                {
                    if (c.destroyed) continue;
                    var n = c is Transform ? go.tr : AddComponent(go, c.GetType());
                    map[c] = n;
                    pairs.Add((c, n));
                }
                foreach (var k in s.tr.kids)
                {
                    var kid = Copy(k.go);
                    kid.tr.par = go.tr;
                    go.tr.kids.Add(kid.tr);
                }
                return go;
            }
            var root = Copy(src);
            foreach (var (a, b) in pairs) CopyFields(a, b, map);
            return root;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!engine && !(Serialized(f) && Serializable(f.FieldType))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        internal static bool Serialized(FieldInfo f) => f.IsPublic || f.IsDefined(typeof(SerializeField));

        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType && !t.IsValueType) return false;
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(CopyValue(x, map));
                    return list;
                // Other values are passed on as they are, so a field, or a list or array element,
                // holding an instance of a [Serializable] class points to the same object in the
                // original and the clone; Unity's serialization gives the clone its own copy.
                default: return v;
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e)
        {
            if (e == null) return null;
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb };
            c.stack.Push(e);
            routines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var c in routines) if (c.owner == (object)mb) c.done = true;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.frame = frame;
                if (y is WaitForSeconds w) c.until = time + w.seconds;
                return;
            }
        }

        /// <summary>Resumes the coroutines that are due: the frame's pass, or the end-of-frame pass.</summary>
        static void RunRoutines(bool endOfFrame)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                bool due = c.wait switch
                {
                    WaitForEndOfFrame _ => endOfFrame,
                    Coroutine other => other.done,
                    WaitForSeconds _ => !endOfFrame && time >= c.until - 1e-9,
                    _ => !endOfFrame && c.frame < frame,
                };
                if (due) Step(c);
            }
            routines.RemoveAll(c => c.done);
        }

        // ---- the frame ----
        static IEnumerable<MonoBehaviour> Running() => Live(typeof(MonoBehaviour)).Cast<MonoBehaviour>();
        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.started && mb.on && mb.go.activeInHierarchy;

        internal static void Frame()
        {
            Reap(); // destroys asked for between frames (host clicks, taps) end the frame they belong to
            frame++;
            unscaledTime += Time.Frame;
            time += Time.Frame * Time.timeScale;
            Input.down.Clear();
            Input.down.UnionWith(Input.pressed);
            Input.pressed.Clear();

            foreach (var mb in Running())
                if (mb.awoken && !mb.started && mb.on && !mb.destroyed && mb.go.activeInHierarchy) { mb.started = true; Call(mb, "Start"); }

            // Steps run until fixedTime catches up with time, with no limit like Unity's
            // Time.maximumDeltaTime. At timeScale 3 a frame adds 0.05 s, so two or three steps of
            // 0.02 s run in it, and a very large timeScale runs many FixedUpdate passes in one
            // frame.
            while (fixedTime + Time.fixedDeltaTime <= time + 1e-9)
            {
                fixedTime += Time.fixedDeltaTime;
                inFixed = true;
                foreach (var mb in Running()) if (Runs(mb)) Call(mb, "FixedUpdate");
                Physics();
                inFixed = false;
            }
            foreach (var mb in Running()) if (Runs(mb)) Call(mb, "Update");
            RunRoutines(false);
            foreach (var mb in Running()) if (Runs(mb)) Call(mb, "LateUpdate");
            RunRoutines(true);

            Reap();
            if (loadScene) LoadScene();
            Input.down.Clear();
            objects.RemoveAll(o => o.destroyed);
            comps.RemoveAll(c => c.destroyed);
        }

        static void Reap()
        {
            while (doomed.Any(d => d.due <= time + 1e-9))
            {
                var due = doomed.Where(d => d.due <= time + 1e-9).ToList();
                doomed.RemoveAll(d => d.due <= time + 1e-9);
                foreach (var d in due) DestroyNow(d.obj);
            }
        }

        /// <summary>Trigger enter/exit between overlapping enabled box colliders on active objects.</summary>
        static void Physics()
        {
            // Every overlapping pair of enabled colliders on different objects gets trigger
            // messages, tested as axis-aligned boxes that must overlap by more than 1e-4 on both
            // axes. Unity sends OnTriggerEnter2D only when one of the colliders is a trigger and a
            // Rigidbody2D is involved, and it also sends stay and collision messages, none of
            // which happen here.
            var live = Live(typeof(Collider2D)).Cast<Collider2D>().Where(c => c.on).ToArray();
            var boxes = live.Select(c => c.Box).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                {
                    var (a, b) = (boxes[i], boxes[j]);
                    if (live[i].go != live[j].go &&
                        Math.Abs(a.c.x - b.c.x) < a.h.x + b.h.x - 1e-4 && Math.Abs(a.c.y - b.c.y) < a.h.y + b.h.y - 1e-4)
                        now.Add(live[i].id < live[j].id ? (live[i], live[j]) : (live[j], live[i]));
                }
            foreach (var p in contacts.Where(p => !now.Contains(p)).ToList())
            {
                contacts.Remove(p);
                if (!p.Item1.destroyed) Send(p.Item1.go, "OnTriggerExit2D", p.Item2);
                if (!p.Item2.destroyed) Send(p.Item2.go, "OnTriggerExit2D", p.Item1);
            }
            foreach (var p in now.Where(p => !contacts.Contains(p)).ToList())
            {
                contacts.Add(p);
                Send(p.Item1.go, "OnTriggerEnter2D", p.Item2);
                Send(p.Item2.go, "OnTriggerEnter2D", p.Item1);
            }
        }

        // ---- scene ----
        internal static void Build()
        {
            deferDepth++;
            try { builder?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { deferDepth--; }
            FlushAwake();
        }

        static void LoadScene()
        {
            loadScene = false;
            foreach (var go in objects.Where(o => !o.destroyed && o.tr.par is null && !o.keep).ToList()) DestroyNow(go);
            Build();
        }

        internal static void RunInitMethods()
        {
            string engine = typeof(Object).Assembly.GetName().Name;
            bool UsesEngine(Assembly a) => a.GetReferencedAssemblies().Any(n => n.Name == engine);
            // Load the not yet loaded assemblies the host's assemblies name (the game assembly among them).
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(UsesEngine).ToList())
                foreach (var n in a.GetReferencedAssemblies())
                    try { if (!n.Name.StartsWith("System") && !n.Name.StartsWith("Microsoft")) Assembly.Load(n); } catch (Exception) { }
            var found = AppDomain.CurrentDomain.GetAssemblies()
                .Where(UsesEngine)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))).ToList();
            // The attribute is only checked for presence, so every marked method runs after the
            // scene is built and its Awakes have run, whatever load type it names; Unity runs
            // BeforeSceneLoad methods before any Awake.
            foreach (var m in found)
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }
}
