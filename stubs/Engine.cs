// Stand-in for the Unity engine's player loop and scene loading (UnityEngine, UnityEngine.SceneManagement):
// lifecycle calls by name (Awake, OnEnable, Start, Update, OnTrigger*, OnDestroy), Invoke timers, rigidbody motion and
// trigger overlaps, destruction at the end of the frame, scenes built by code registered under an index,
// and a task scheduler that runs the script callbacks, in order, on the loop's thread. As in Unity, a task
// continuation goes to the thread pool unless it asks for the main thread, and main-thread-only members
// throw on any other thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>The host's side of the engine: the start and the tests run frames and press keys through it.</summary>
    public static class Engine
    {
        public const float step = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly LoopScheduler scheduler = new LoopScheduler();
        static long sequence;
        static Thread main;
        internal static bool loading;
        internal static int? sceneToLoad;
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        internal class Invocation { public MonoBehaviour target; public string method; public float due, repeat; public long seq; }

        sealed class LoopScheduler : TaskScheduler
        {
            readonly Queue<Task> queue = new Queue<Task>();
            protected override void QueueTask(Task task) { lock (queue) queue.Enqueue(task); }
            protected override bool TryExecuteTaskInline(Task task, bool previouslyQueued) { return false; }
            protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }
            public void Drain()
            {
                while (true)
                {
                    Task t;
                    lock (queue) { if (queue.Count == 0) return; t = queue.Dequeue(); }
                    TryExecuteTask(t);
                    if (t.IsFaulted) Debug.LogError(t.Exception.InnerException);
                }
            }
        }

        /// <summary>Runs the action on the loop, as a script callback, with all that it queues.</summary>
        public static void Do(Action action)
        {
            main = Thread.CurrentThread;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Post(action);
            scheduler.Drain();
        }

        /// <summary>Queues an action on the loop, after what is queued already, or after a delay in game time.</summary>
        public static void Post(Action action, float delay = 0)
        {
            if (delay > 0) timers.Add(new KeyValuePair<float, Action>(Time.time + delay, action));
            else Task.Factory.StartNew(() => Guard(action), CancellationToken.None, TaskCreationOptions.HideScheduler, scheduler);
        }

        /// <summary>Runs the continuation on the loop, after what is queued already.</summary>
        internal static Task OnLoop<T>(Task<T> task, Action<Task<T>> continuation)
        {
            return task.ContinueWith(continuation, CancellationToken.None, TaskContinuationOptions.HideScheduler, scheduler);
        }

        /// <summary>What Unity does when a main-thread-only member is called from another thread.</summary>
        internal static void MainThreadOnly(string member)
        {
            if (main != null && Thread.CurrentThread != main) throw new InvalidOperationException(member + " can only be called from the main thread.");
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogError(e); }
        }

        /// <summary>Presses and releases a key within the next frame.</summary>
        public static void Press(KeyCode key) { pressed.Add(key); }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / step); n > 0; n--) Frame();
        }

        public static void Frame()
        {
            // deltaTime here is always step, 0.02 s, where Unity measures the real length of each
            // frame.
            Time.deltaTime = step;
            Input.down.UnionWith(pressed); Input.up.UnionWith(pressed); pressed.Clear();
            Do(() =>
            {
                foreach (MonoBehaviour m in Live().ToArray()) if (!m.started && Alive(m)) { m.started = true; Call(m, "Start"); }
                Physics();
                foreach (var t in timers.Where(t => t.Key <= Time.time + step / 2).ToArray()) { timers.Remove(t); Guard(t.Value); }
                foreach (Invocation i in invokes.Where(i => i.due <= Time.time + step / 2).OrderBy(i => i.due).ThenBy(i => i.seq).ToArray())
                {
                    if (!invokes.Contains(i)) continue;
                    if (i.repeat > 0) i.due += i.repeat; else invokes.Remove(i);
                    Call(i.target, i.method);
                }
                foreach (MonoBehaviour m in Live().ToArray()) if (m.started && Alive(m)) Call(m, "Update");
            });
            Input.down.Clear(); Input.up.Clear();
            EndOfFrame();
            Time.time += step;
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (GameObject g in objects)
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (Component c in g.components) if (c is MonoBehaviour m && m.enabled) yield return m;
        }

        static bool Alive(Component c) { return !c.destroyed && !c.go.destroyed && c.go.activeInHierarchy && !toDestroy.Contains(c.go); }

        static void Physics()
        {
            foreach (GameObject g in objects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                Rigidbody rb = g.GetComponent<Rigidbody>();
                if (rb == null) continue;
                g.transform.position += rb.velocity * step;
                rb.velocity = rb.velocity * Math.Max(0, 1 - rb.drag * step);
            }
            List<Collider> cols = new List<Collider>();
            foreach (GameObject g in objects)
                if (!g.destroyed && g.activeInHierarchy && !toDestroy.Contains(g))
                    foreach (Component c in g.components) if (c is Collider col && col.enabled) cols.Add(col);
            var now = new List<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Vector3 a = cols[i].transform.position, b = cols[j].transform.position;
                    float dx = a.x - b.x, dz = a.z - b.z, r = cols[i].radius + cols[j].radius;
                    // Unlike Unity, overlap here is only a flat check: the x and z distance
                    // against the sum of the radii, with height ignored and no Rigidbody needed on
                    // either side for trigger messages.
                    if (cols[i].go != cols[j].go && dx * dx + dz * dz < r * r) now.Add((cols[i], cols[j]));
                }
            foreach (var p in now)
            {
                string msg = touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter";
                if (Alive(p.Item1) && Alive(p.Item2)) { Send(p.Item1.go, msg, p.Item2); Send(p.Item2.go, msg, p.Item1); }
            }
            foreach (var p in touching)
                if (!now.Contains(p) && cols.Contains(p.Item1) && cols.Contains(p.Item2)) { Send(p.Item1.go, "OnTriggerExit", p.Item2); Send(p.Item2.go, "OnTriggerExit", p.Item1); }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Send(GameObject g, string message, Collider other)
        {
            foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour && Alive(c)) Call(c, message, other);
        }

        static void EndOfFrame()
        {
            while (toDestroy.Count > 0)
            {
                Object o = toDestroy[0];
                toDestroy.RemoveAt(0);
                if (o is GameObject g) Kill(g);
                else if (o is Component c) { c.destroyed = true; c.go.components.Remove(c); invokes.RemoveAll(i => ReferenceEquals(i.target, c)); }
            }
            if (sceneToLoad.HasValue)
            {
                int index = sceneToLoad.Value;
                sceneToLoad = null;
                foreach (GameObject g in objects.ToArray()) Kill(g);
                objects.Clear();
                invokes.Clear();
                timers.Clear();
                touching.Clear();
                SceneManagement.SceneManager.current = index;
                Build(SceneManagement.SceneManager.scenes[index]);
            }
        }

        /// <summary>Builds a scene: every object is wired before any Awake runs.</summary>
        public static void Build(Action build)
        {
            loading = true;
            int first = objects.Count;
            try { Do(build); }
            finally { loading = false; }
            Do(() => { foreach (GameObject g in objects.Skip(first).ToArray()) if (g.transform.parent == null && g.activeInHierarchy) Activate(g); });
        }

        static void Kill(GameObject g)
        {
            foreach (Transform child in g.transform.children.ToArray()) Kill(child.gameObject);
            // Unlike Unity, no OnDisable is sent before OnDestroy here, and OnDestroy reaches
            // scripts whose object was never active, where Unity calls it only for objects that
            // were active before.
            foreach (Component c in g.components) if (c is MonoBehaviour) Call(c, "OnDestroy");
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            invokes.RemoveAll(i => ReferenceEquals(i.target.go, g));
            objects.Remove(g);
            if (g.transform.parent != null && !g.transform.parent.destroyed) g.transform.parent.children.Remove(g.transform);
        }

        internal static void Register(GameObject g)
        {
            g.inScene = true;
            objects.Add(g);
        }

        /// <summary>Host side: takes an object and its children out of the scene, to serve as a prefab.</summary>
        public static GameObject Prefab(GameObject g)
        {
            foreach (Transform child in g.transform.children) Prefab(child.gameObject);
            g.inScene = false;
            objects.Remove(g);
            return g;
        }

        internal static void Activate(GameObject g)
        {
            if (!g.inScene || loading || !g.activeInHierarchy) return;
            foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour m) Wake(m);
            foreach (Transform child in g.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void Wake(MonoBehaviour m)
        {
            if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
            if (m.enabled && m.go.activeInHierarchy) Call(m, "OnEnable");
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { target = target, method = method, due = Time.time + time, repeat = repeat, seq = sequence++ });
        }

        /// <summary>Calls a method by name, public or not, logging what it throws, as Unity does.</summary>
        internal static void Call(object target, string name, params object[] args)
        {
            Type type = target.GetType();
            MethodInfo m;
            if (!methods.TryGetValue((type, name), out m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[(type, name)] = m;
            }
            if (m == null) return;
            try { m.Invoke(target, m.GetParameters().Length == 0 ? null : args.Length > 0 ? args : new object[] { null }); }
            catch (TargetInvocationException e) { Debug.LogError(name + ": " + e.InnerException); }
        }

        /// <summary>Clones a hierarchy with its components; fields that point inside it point at the clone's own parts.</summary>
        internal static T Clone<T>(GameObject source, T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Copy(source, null, map);
            foreach (var pair in map.ToArray())
                if (pair.Value is Component c && !(c is Transform))
                {
                    for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            f.SetValue(c, Remap(f.GetValue(c), map));
                    c.Cloned();
                }
            copy.name = source.name + "(Clone)";
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            Activate(copy);
            return (T)map[original];
        }

        static GameObject Copy(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject n = new GameObject(g.name) { tag = g.tag, active = g.active };
            map[g] = n;
            Transform t = n.transform;
            t.localPosition = g.transform.localPosition; t.localRotation = g.transform.localRotation; t.localScale = g.transform.localScale;
            map[g.transform] = t;
            if (parent != null) { t.parentT = parent; parent.children.Add(t); }
            foreach (Component c in g.components.Skip(1))
            {
                // Unlike Unity's Instantiate, which copies only serialized fields and gives the
                // clone arrays of its own, MemberwiseClone copies every field, private ones too.
                // Arrays of non-Object values and other reference fields stay shared with the
                // source unless Remap below replaces them.
                Component k = (Component)c.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
                k.go = n;
                if (k is MonoBehaviour m) { m.awoken = false; m.started = false; }
                n.components.Add(k);
                map[c] = k;
            }
            foreach (Transform child in g.transform.children) Copy(child.gameObject, t, map);
            return n;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object o) return map.TryGetValue(o, out mapped) ? mapped : o;
            if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
                return n;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) n.Add(Remap(item, map));
                return n;
            }
            return value;
        }

        /// <summary>Host side: a fresh process state, for a test: no scene, no timers, time at 0.</summary>
        public static void Reset()
        {
            main = Thread.CurrentThread;
            foreach (GameObject g in objects.ToArray()) Kill(g);
            objects.Clear(); invokes.Clear(); timers.Clear(); touching.Clear(); toDestroy.Clear(); pressed.Clear();
            sceneToLoad = null;
            Time.time = 0;
            Application.quitRequested = false;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            PlayerPrefs.DeleteAll();
            scheduler.Drain();
        }

        /// <summary>Host side: the active objects of the scene, in creation order.</summary>
        public static IEnumerable<GameObject> Objects() { return objects.Where(g => !g.destroyed && g.activeInHierarchy).ToArray(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Host side: the code that builds each scene, by build index.</summary>
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        public static int current = -1;

        /// <summary>At the end of the frame every object of the scene goes and the scene under that index is built.</summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.MainThreadOnly("LoadScene"); Engine.sceneToLoad = sceneBuildIndex; }
    }
}
