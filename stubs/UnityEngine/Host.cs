// The stand-in engine's host: it holds the one running "player" (scene objects, simulated time,
// coroutines, pending destroys) and drives Unity's life cycle: Awake and OnEnable on activation,
// Start before the first Update, Update, coroutines, LateUpdate, end-of-frame, then destroys
// (OnDisable, OnDestroy). Scenes are lists of root lines (and "root/child" lines for what lies
// below a root) that the player or a test defines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Simulated seconds per frame.</summary>
        public const float FrameTime = 1f / 30f;

        static readonly List<GameObject> s_roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<float, Object>> s_destroys = new List<KeyValuePair<float, Object>>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly Dictionary<string, string[]> s_scenes = new Dictionary<string, string[]>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        internal static readonly List<AsyncOperation> s_operations = new List<AsyncOperation>();

        internal static float s_time, s_unscaledTime, s_deltaTime = FrameTime;
        internal static int s_frame;
        internal static string s_activeScene = "";
        static bool s_inEndOfFrame;

        /// <summary>Run once per frame after Update (MEC's Update segment, tweens).</summary>
        public static event Action FrameUpdate;
        /// <summary>Run when a fresh host starts, so outside stand-ins drop the old run's state.</summary>
        public static event Action Resetting;

        public static string ResourcesRoot { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static bool IsPaused { get; private set; }

        class InvokeEntry
        {
            public MonoBehaviour target; public string method; public float time; public float repeat;
        }

        /// <summary>
        /// Starts a fresh host: drops every object of a previous run and points Resources and
        /// Application.persistentDataPath at the given folders.
        /// </summary>
        public static void Start(string resourcesRoot, string persistentDataPath)
        {
            foreach (var root in s_roots.ToArray())
                foreach (var go in root.transform.Walk())
                {
                    go.m_destroyed = true;
                    foreach (var c in go.m_components) c.m_destroyed = true;
                }
            s_roots.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_destroys.Clear(); s_invokes.Clear();
            s_operations.Clear();
            s_time = 0; s_unscaledTime = 0; s_frame = 0; s_activeScene = "";
            Time.timeScale = 1f;
            // Seeded with 0 on every start so runs repeat; Unity seeds Random differently on each
            // launch.
            Random.InitState(0);
            QuitRequested = false; IsPaused = false;
            ResourcesRoot = resourcesRoot;
            Application.s_persistentDataPath = persistentDataPath;
            Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.Load();
            Resources.Reset();
            Input.Reset();
            System.Threading.SynchronizationContext.SetSynchronizationContext(new NextFrameContext());
            if (Resetting != null) Resetting();
        }

        public static void DefineScene(string name, params string[] rootLines) { s_scenes[name] = rootLines; }

        public static bool HasScene(string name) { return s_scenes.ContainsKey(name); }

        public static string ActiveScene { get { return s_activeScene; } }

        public static IList<GameObject> Roots { get { return s_roots.AsReadOnly(); } }

        /// <summary>Destroys what is not kept across loads and builds the scene's roots.</summary>
        public static void LoadScene(string name)
        {
            string[] lines;
            if (!s_scenes.TryGetValue(name, out lines))
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded: no such scene is defined");
            // The old scene is destroyed and the new one built, awoken and enabled within this
            // call, while Unity's SceneManager.LoadScene finishes in the next frame.
            foreach (var root in s_roots.ToArray())
                if (!root.m_dontDestroy) DestroyNow(root);
            s_activeScene = name;
            var built = new List<GameObject>();
            foreach (var line in lines)
            {
                string path = string.IsNullOrWhiteSpace(line) ? "/" : line.Split(' ', '\t')[0];
                if (path.Contains("/")) continue;
                built.Add(Serialization.BuildFromLine(line, false, lines.Where(l => l.StartsWith(path + "/"))));
            }
            Serialization.Link(built);
            foreach (var go in built) MakeLive(go, null);
        }

        // ------------------------------------------------------------------ frame loop

        public static void RunFrames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Step(); }

        public static void RunFor(float seconds) { RunFrames(Mathf.Max(1, Mathf.CeilToInt(seconds / FrameTime - 1e-4f))); }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            s_frame++;
            // Each frame lasts exactly FrameTime scaled by timeScale and FixedUpdate is never
            // called, whereas Unity's deltaTime follows the real frame length and it runs
            // FixedUpdate at fixedDeltaTime steps.
            s_deltaTime = FrameTime * Time.timeScale;
            s_time += s_deltaTime;
            s_unscaledTime += FrameTime;

            foreach (var op in s_operations.ToArray()) op.Tick();

            var behaviours = s_behaviours.ToArray();
            foreach (var b in behaviours)
            {
                if (b.m_destroyed || b.m_started || !b.isActiveAndEnabled) continue;
                b.m_started = true;
                CallStart(b);
            }
            foreach (var b in behaviours)
                if (!b.m_destroyed && b.m_started && b.isActiveAndEnabled) Call(b, "Update");

            RunCoroutines(false);
            if (FrameUpdate != null) FrameUpdate();
            RunInvokes();

            foreach (var b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.m_started && b.isActiveAndEnabled) Call(b, "LateUpdate");

            s_inEndOfFrame = true;
            // With nothing rendered, end-of-frame coroutines resume right after LateUpdate, at the
            // point where Unity would first render the frame.
            RunCoroutines(true);
            s_inEndOfFrame = false;
            RunDestroys();
        }

        public static int FrameCount { get { return s_frame; } }

        /// <summary>What OnApplicationPause does on a device: every behaviour hears it.</summary>
        public static void ApplicationPause(bool pause)
        {
            IsPaused = pause;
            Broadcast("OnApplicationPause", pause);
            Broadcast("OnApplicationFocus", !pause);
        }

        public static void ApplicationQuit()
        {
            // Only OnApplicationQuit is sent; objects are not disabled or destroyed afterwards,
            // where Unity follows quitting with OnDisable and OnDestroy on the live objects.
            Broadcast("OnApplicationQuit", null);
            QuitRequested = true;
        }

        static void Broadcast(string method, object arg)
        {
            foreach (var b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.gameObject.activeInHierarchy) Call(b, method, arg);
        }

        // ------------------------------------------------------------------ life cycle

        internal static void AddRoot(GameObject go) { if (!s_roots.Contains(go)) s_roots.Add(go); }

        internal static void RemoveRoot(GameObject go) { s_roots.Remove(go); }

        internal static void SetAsset(GameObject go, bool isAsset)
        {
            foreach (var g in go.transform.Walk()) g.m_isAsset = isAsset;
        }

        /// <summary>Puts a tree built as an asset into the running scene and activates it.</summary>
        internal static void MakeLive(GameObject go, Transform parent)
        {
            SetAsset(go, false);
            if (parent != null)
            {
                go.transform.m_parent = parent;
                parent.m_children.Add(go.transform);
            }
            else AddRoot(go);
            if (go.activeInHierarchy) Activate(go);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c.gameObject.m_isAsset || !c.gameObject.activeInHierarchy) return;
            Awake(c);
            if (!c.m_destroyed) Enable(c);
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || go.m_isAsset) return;
            if (now) Activate(go); else Deactivate(go);
        }

        static void Activate(GameObject root)
        {
            var objects = new List<GameObject>();
            foreach (var go in root.transform.Walk()) if (go.activeInHierarchy) objects.Add(go);
            foreach (var go in objects)
                foreach (var c in go.LiveComponents())
                {
                    if (c.m_destroyed || !go.activeInHierarchy) continue;
                    Awake(c);
                    if (!c.m_destroyed && go.activeInHierarchy) Enable(c);
                }
        }

        static void Deactivate(GameObject root)
        {
            foreach (var go in root.transform.Walk())
                foreach (var c in go.LiveComponents())
                {
                    Disable(c);
                    var mb = c as MonoBehaviour;
                    if (mb != null) foreach (var co in mb.m_coroutines) co.m_stopped = true;
                }
        }

        static void Awake(Component c)
        {
            if (c.m_awoken) return;
            c.m_awoken = true;
            var mb = c as MonoBehaviour;
            if (mb != null) s_behaviours.Add(mb);
            Call(c, "Awake");
        }

        static void Enable(Component c)
        {
            var b = c as Behaviour;
            if (b == null || !b.m_Enabled || b.m_onEnabled || !b.m_awoken) return;
            b.m_onEnabled = true;
            Call(b, "OnEnable");
        }

        static void Disable(Component c)
        {
            var b = c as Behaviour;
            if (b == null || !b.m_onEnabled) return;
            b.m_onEnabled = false;
            Call(b, "OnDisable");
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || b.gameObject.m_isAsset || !b.gameObject.activeInHierarchy) return;
            if (b.m_Enabled) { Awake(b); Enable(b); } else Disable(b);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            foreach (var d in s_destroys) if (ReferenceEquals(d.Value, obj) && d.Key <= s_time + delay) return;
            s_destroys.Add(new KeyValuePair<float, Object>(s_time + delay, obj));
        }

        static void RunDestroys()
        {
            var due = s_destroys.FindAll(d => d.Key <= s_time + 1e-5f);
            s_destroys.RemoveAll(d => d.Key <= s_time + 1e-5f);
            foreach (var d in due) if (Object.IsAlive(d.Value)) DestroyNow(d.Value);
        }

        internal static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                var objects = new List<GameObject>(go.transform.Walk());
                foreach (var g in objects) foreach (var c in g.LiveComponents()) Disable(c);
                foreach (var g in objects) foreach (var c in g.LiveComponents()) DestroyComponent(c);
                foreach (var g in objects) g.m_destroyed = true;
                if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
                else RemoveRoot(go);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                Disable(comp);
                DestroyComponent(comp);
                comp.gameObject.m_components.Remove(comp);
                return;
            }
            obj.m_destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_destroyed) return;
            if (c.m_awoken) Call(c, "OnDestroy");
            c.m_destroyed = true;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                s_behaviours.Remove(mb);
                foreach (var co in mb.m_coroutines) co.m_stopped = true;
            }
        }

        // ------------------------------------------------------------------ messages

        internal static MethodInfo FindMethod(Type type, string name, Type argType = null)
        {
            string key = type.FullName + ":" + name + ":" + (argType == null ? "" : argType.Name);
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 || (argType != null && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType)))
                    {
                        if (found == null || ps.Length > 0) found = m;
                    }
                }
                if (found != null) break;
            }
            s_methods[key] = found;
            return found;
        }

        static void Call(Component c, string name, object arg = null)
        {
            var m = FindMethod(c.GetType(), name, arg == null ? null : arg.GetType());
            if (m == null) return;
            try
            {
                var result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
                var routine = result as IEnumerator;
                // Any message that returns IEnumerator is started as a coroutine, Update and
                // OnEnable included; Unity does this for Start and some event messages but rejects
                // a coroutine Update.
                if (routine != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, routine);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException, c); }
        }

        static void CallStart(MonoBehaviour b) { Call(b, "Start"); }

        internal static void SendMessage(GameObject go, string name, object arg)
        {
            foreach (var c in go.LiveComponents()) Call(c, name, arg);
        }

        internal static void LogException(Exception e, Object context)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + (context != null ? " (in " + context.GetType().Name + ")" : "") + "\n" + e.StackTrace);
        }

        // ------------------------------------------------------------------ coroutines and invokes

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var co = new Coroutine(owner, routine);
            owner.m_coroutines.Add(co);
            s_coroutines.Add(co);
            co.Step();
            return co;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_coroutines.ToArray())
            {
                if (co.IsDone) continue;
                if (co.m_owner == null || !co.m_owner.gameObject.activeInHierarchy) { co.m_stopped = true; continue; }
                if (co.Ready(endOfFrame)) co.Step();
            }
            s_coroutines.RemoveAll(c => c.IsDone);
            foreach (var b in s_behaviours) b.m_coroutines.RemoveAll(c => c.IsDone);
        }

        internal static bool InEndOfFrame { get { return s_inEndOfFrame; } }

        internal static void Invoke(MonoBehaviour target, string method, float time, float repeat)
        {
            s_invokes.Add(new InvokeEntry { target = target, method = method, time = s_time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return s_invokes.Exists(i => i.target == target && i.method == method);
        }

        static void RunInvokes()
        {
            foreach (var inv in s_invokes.ToArray())
            {
                if (inv.time > s_time + 1e-5f) continue;
                if (inv.repeat > 0) inv.time += inv.repeat; else s_invokes.Remove(inv);
                if (inv.target == null) { s_invokes.Remove(inv); continue; }
                Call(inv.target, inv.method);
            }
        }

        // ------------------------------------------------------------------ queries

        /// <summary>Every live component in the scene (active ones only, unless asked).</summary>
        public static IEnumerable<Component> AllComponents(bool includeInactive)
        {
            foreach (var root in s_roots.ToArray())
                foreach (var go in root.transform.Walk())
                {
                    if (!includeInactive && !go.activeInHierarchy) continue;
                    foreach (var c in go.LiveComponents()) yield return c;
                }
        }

        public static IEnumerable<GameObject> AllObjects(bool includeInactive)
        {
            foreach (var root in s_roots.ToArray())
                foreach (var go in root.transform.Walk())
                    if (includeInactive || go.activeInHierarchy) yield return go;
        }

        internal static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                foreach (var root in s_roots)
                {
                    if (!root.activeInHierarchy || root.name != path.Substring(0, slash)) continue;
                    var t = root.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var go in AllObjects(false)) if (go.name == name) return go;
            return null;
        }

        internal static GameObject[] FindWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in AllObjects(false)) if (go.tag == tag) list.Add(go);
            return list.ToArray();
        }

        internal static Object Clone(Object original, Transform parent)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Serialization.Clone(original, parent);
        }
    }
}
