// Stand-in for the Unity engine (namespace UnityEngine): objects, components, transforms, time, physics
// triggers, the animator, PlayerPrefs, JsonUtility, input and the application, as far as the game's scripts
// call them. It is not Unity: a plain host, written from the scripts' calls, that lets them run. The frame
// loop and scene loading are in Engine.cs, the maths in Maths.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool Gone(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Gone(a) ? Gone(b) : !Gone(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Gone(o); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && Gone(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Gives only the name here, unlike Unity, whose ToString adds the object's type in
        /// brackets after the name.
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            return Engine.Clone(source, original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            return Engine.Clone(source, original, position, rotation);
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!Gone(obj)) Engine.toDestroy.Add(obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, inScene;
        public string tag = "Untagged";

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.Register(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            Engine.MainThreadOnly("SetActive");
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Engine.Activate(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.go = this;
            components.Add(c);
            if (inScene && activeInHierarchy && !Engine.loading && c is MonoBehaviour m) Engine.Wake(m);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToArray()) if (c is MonoBehaviour) Engine.Call(c, methodName);
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.objects.FirstOrDefault(g => !g.destroyed && g.tag == tag && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        /// <summary>Lets a clone take its own copy of what it must not share with the original.</summary>
        internal virtual void Cloned() { }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, 0); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.invokes.RemoveAll(i => ReferenceEquals(i.target, this)); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => ReferenceEquals(i.target, this) && i.method == methodName); }
        public bool IsInvoking(string methodName) { return Engine.invokes.Any(i => ReferenceEquals(i.target, this) && i.method == methodName); }
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return parentT; }
            set
            {
                Vector3 p = position; Quaternion r = rotation;
                bool was = gameObject.activeInHierarchy;
                if (parentT != null) parentT.children.Remove(this);
                parentT = value;
                if (value != null) value.children.Add(this);
                position = p; rotation = r;
                if (!was && gameObject.activeInHierarchy) Engine.Activate(gameObject);
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 position
        {
            // The world position here ignores the parents' localScale, and the parent setter above
            // leaves localScale as it is; Unity scales localPosition by the parents' scale and
            // adjusts localScale on reparenting.
            get { return parentT == null ? localPosition : parentT.position + parentT.rotation * localPosition; }
            set { localPosition = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;
    }

    /// <summary>A trigger volume: a circle of radius on the ground (x, z).</summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
        public bool enabled = true;
    }

    public class CapsuleCollider : Collider { }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        List<KeyValuePair<string, StateMachineBehaviour>> states = new List<KeyValuePair<string, StateMachineBehaviour>>();

        /// <summary>Host side: a state entered when the bool turns true, with its behaviour.</summary>
        public void AddState(string boolName, StateMachineBehaviour behaviour)
        {
            states.Add(new KeyValuePair<string, StateMachineBehaviour>(boolName, behaviour));
        }

        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            bools[name] = value;
            // The matching states' OnStateEnter runs at once, inside SetBool, whenever the bool
            // turns from false to true; Unity runs it only when the animator's own update takes
            // the transition.
            if (value && !was)
                foreach (var s in states.ToArray()) if (s.Key == name) s.Value.OnStateEnter(this, new AnimatorStateInfo(), 0);
        }

        public void Rebind() { bools.Clear(); }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (var s in states) if (s.Value is T t) return t;
            return null;
        }

        internal override void Cloned()
        {
            bools = new Dictionary<string, bool>(bools);
            states = states.Select(s => new KeyValuePair<string, StateMachineBehaviour>(s.Key, (StateMachineBehaviour)Activator.CreateInstance(s.Value.GetType()))).ToList();
        }
    }

    /// <summary>Nothing is drawn or heard here.</summary>
    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    public class AudioSource : Behaviour
    {
        public void Play() { }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class Sprite : Object { }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
    }

    /// <summary>Unity's rules: an int range leaves out max, a float range takes it in.</summary>
    public static class Random
    {
        public static System.Random generator = new System.Random();
        public static int Range(int min, int max) { Engine.MainThreadOnly("Range"); return max <= min ? min : generator.Next(min, max); }
        public static float Range(float min, float max) { Engine.MainThreadOnly("Range"); return min + (float)generator.NextDouble() * (max - min); }
    }

    public static class Debug
    {
        /// <summary>Where the log goes; the start prints it, the tests keep it quiet.</summary>
        public static TextWriter writer = Console.Out;
        public static void Log(object message) { writer.WriteLine(message); }
        public static void LogError(object message) { writer.WriteLine("Error: " + message); }
    }

    /// <summary>Typed as in Unity: GetInt of a key saved with SetString gives the default.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> stored = new Dictionary<string, object>();
        static Dictionary<string, object> values { get { Engine.MainThreadOnly("PlayerPrefs"); return stored; } }
        /// <summary>Where Save keeps them between runs; none keeps them in memory only.</summary>
        static string file;

        public static int GetInt(string key, int defaultValue = 0) { object v; return values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { object v; return values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }

        public static void Save()
        {
            if (file == null) return;
            File.WriteAllLines(file, values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + kv.Key + "\t"
                + Convert.ToString(kv.Value, CultureInfo.InvariantCulture).Replace("\n", " ")));
        }

        /// <summary>Host side: keeps the prefs in this file, loading what it holds.</summary>
        public static void UseFile(string path)
        {
            file = path;
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                values[p[1]] = p[0] == "i" ? int.Parse(p[2], CultureInfo.InvariantCulture) : p[0] == "f" ? (object)float.Parse(p[2], CultureInfo.InvariantCulture) : p[2];
            }
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json also writes public properties and dictionaries, which Unity's
        /// JsonUtility leaves out.
        /// </summary>
        static readonly JsonSerializerOptions fields = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>The public fields of the object, by name, numbers as numbers.</summary>
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), fields); }
    }

    /// <summary>
    /// Only four keys, numbered 0 to 3, so a KeyCode cast to or from int does not match Unity's
    /// values.
    /// </summary>
    public enum KeyCode { None, Escape, Home, Menu }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// This is a settable field that starts at local-network reach; in Unity it is a read-only
        /// property reporting the device's real state.
        /// </summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool quitRequested;
        /// <summary>
        /// Quit only sets quitRequested and logs, and OpenURL only logs, whereas Unity ends the
        /// player and opens the address.
        /// </summary>
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// This is a fixed, settable width; Unity's Screen.width is read-only and reports the real
        /// screen.
        /// </summary>
        public static int width = 800;
    }
}

namespace UnityEngine.AI
{
    /// <summary>ai.cs names this namespace and uses nothing of it.</summary>
    internal static class Nothing { }
}
