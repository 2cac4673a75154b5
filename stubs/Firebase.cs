// Stand-in for Firebase Realtime Database (namespaces Firebase, Firebase.Database, Firebase.Unity.Editor,
// Firebase.Extensions):
// the game's server can't be had here, so each database is a tree of values in this process's memory,
// named by the first label of its URL's host. Listeners get their events on the engine's loop, in the order
// of the writes, each with the snapshot of its write. Other devices are played by writing into it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public sealed class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
        internal string databaseUrl = string.Empty;
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation) { return Engine.OnLoop(task, continuation); }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url) { app.databaseUrl = url; }
        public static string GetEditorDatabaseUrl(this FirebaseApp app) { return app.databaseUrl; }
    }
}

namespace Firebase.Database
{
    public class DatabaseError
    {
        public string Message;
    }

    public class ChildChangedEventArgs : EventArgs
    {
        public ChildChangedEventArgs(DataSnapshot snapshot) { Snapshot = snapshot; }
        public DataSnapshot Snapshot { get; }
        /// <summary>
        /// Never set in this stub, so it is always null. Firebase fills it in when a listener is
        /// cancelled.
        /// </summary>
        public DatabaseError DatabaseError { get; }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(DataSnapshot snapshot) { Snapshot = snapshot; }
        public DataSnapshot Snapshot { get; }
        /// <summary>
        /// Always null here too, as on ChildChangedEventArgs.
        /// </summary>
        public DatabaseError DatabaseError { get; }
    }

    /// <summary>A node of the tree: children in Realtime Database's key order (whole numbers first, then text).</summary>
    sealed class Node : SortedDictionary<string, object>
    {
        static readonly Comparer<string> order = Comparer<string>.Create((a, b) =>
        {
            int x, y;
            bool ia = int.TryParse(a, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out x);
            bool ib = int.TryParse(b, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out y);
            return ia && ib ? x.CompareTo(y) : ia ? -1 : ib ? 1 : string.CompareOrdinal(a, b);
        });
        public Node() : base(order) { }
        public Node(Node n) : base(n, order) { }
    }

    public class DataSnapshot
    {
        readonly object data;
        internal DataSnapshot(string key, object data) { Key = key; this.data = data; }

        public string Key { get; }
        /// <summary>long, double, string or bool for a leaf, a dictionary for a node, null where nothing is.</summary>
        public object Value { get { return Plain(data); } }
        public long ChildrenCount { get { return data is Node n ? n.Count : 0; } }
        public IEnumerable<DataSnapshot> Children { get { return data is Node n ? n.Select(kv => new DataSnapshot(kv.Key, kv.Value)).ToArray() : new DataSnapshot[0]; } }
        public DataSnapshot Child(string path) { string[] p = FirebaseDatabase.Split(path); return new DataSnapshot(p.Length > 0 ? p[p.Length - 1] : Key, FirebaseDatabase.Get(data, p)); }
        public bool HasChild(string path) { return Child(path).data != null; }
        public string GetRawJsonValue() { return JsonSerializer.Serialize(Value); }

        /// <summary>
        /// Gives a dictionary for every node, including one whose keys are 0, 1, 2 and so on.
        /// Firebase instead gives a List&lt;object&gt; for a node whose keys look like array
        /// indices.
        /// </summary>
        static object Plain(object v) { return v is Node n ? n.ToDictionary(kv => kv.Key, kv => Plain(kv.Value)) : v; }
    }

    public class FirebaseDatabase
    {
        static readonly Dictionary<string, FirebaseDatabase> databases = new Dictionary<string, FirebaseDatabase>();
        /// <summary>Host side: the game time GetValueAsync takes to answer, as a slow connection would.</summary>
        public static float answerDelay;
        internal object root;
        public bool online { get; private set; } = true;
        readonly List<Listener> listeners = new List<Listener>();

        internal enum Kind { Value, Added, Changed, Removed }
        internal class Listener { public string[] path; public Kind kind; public Delegate handler; }

        /// <summary>The database the app's URL names at the moment of the call.</summary>
        public static FirebaseDatabase DefaultInstance
        {
            get
            {
                string url = FirebaseApp.DefaultInstance.databaseUrl, name;
                Uri uri;
                name = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.Host.Split('.')[0] : string.Empty;
                FirebaseDatabase db;
                if (!databases.TryGetValue(name, out db)) databases[name] = db = new FirebaseDatabase();
                return db;
            }
        }

        /// <summary>Host side: no databases, no delay, no URL.</summary>
        public static void Reset()
        {
            databases.Clear();
            answerDelay = 0;
            FirebaseApp.DefaultInstance.databaseUrl = string.Empty;
        }

        public DatabaseReference RootReference { get { return new DatabaseReference(this, new string[0]); } }
        public DatabaseReference GetReference(string path) { return new DatabaseReference(this, Split(path)); }
        /// <summary>
        /// Only sets the flag, and nothing in this stub reads it, so writes, reads and events go on
        /// as they do while online. Firebase drops its server connection and serves just its local
        /// cache.
        /// </summary>
        public void GoOnline() { online = true; }
        public void GoOffline() { online = false; }
        /// <summary>
        /// Does nothing, because every write here lands at once and none is ever pending. Firebase
        /// removes the writes the server has not yet acknowledged and fails their tasks.
        /// </summary>
        public void PurgeOutstandingWrites() { }

        internal static string[] Split(string path) { return (path ?? string.Empty).Split('/').Where(s => s != string.Empty).ToArray(); }

        internal static object Get(object node, string[] path)
        {
            foreach (string s in path)
            {
                object child = null;
                if (!(node is Node n) || !n.TryGetValue(s, out child)) return null;
                node = child;
            }
            return node;
        }

        static object With(object node, string[] path, int i, object value)
        {
            if (i == path.Length) return value;
            Node copy = node is Node n ? new Node(n) : new Node();
            object child, changed;
            copy.TryGetValue(path[i], out child);
            changed = With(child, path, i + 1, value);
            if (changed == null) copy.Remove(path[i]); else copy[path[i]] = changed;
            return copy.Count == 0 ? null : copy;
        }

        static bool Same(object a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is Node x && b is Node y)
            {
                object v;
                return x.Count == y.Count && x.All(kv => y.TryGetValue(kv.Key, out v) && Same(kv.Value, v));
            }
            return a != null && a.Equals(b);
        }

        internal void Write(string[] path, object value)
        {
            object before = root;
            root = With(root, path, 0, value);
            foreach (Listener l in listeners.ToArray())
            {
                object was = Get(before, l.path), now = Get(root, l.path);
                if (Same(was, now)) continue;
                string key = l.path.Length > 0 ? l.path[l.path.Length - 1] : null;
                if (l.kind == Kind.Value) { Raise(l, new DataSnapshot(key, now)); continue; }
                Node o = was as Node ?? new Node(), n = now as Node ?? new Node();
                foreach (var kv in l.kind == Kind.Removed ? o : n)
                {
                    object other;
                    bool there = (l.kind == Kind.Removed ? n : o).TryGetValue(kv.Key, out other);
                    if (l.kind == Kind.Changed ? there && !Same(kv.Value, other) : !there) Raise(l, new DataSnapshot(kv.Key, kv.Value));
                }
            }
        }

        internal void Listen(string[] path, Kind kind, Delegate handler, bool add)
        {
            if (!add)
            {
                listeners.RemoveAll(l => l.kind == kind && l.handler == handler && l.path.SequenceEqual(path));
                return;
            }
            Listener listener = new Listener { path = path, kind = kind, handler = handler };
            listeners.Add(listener);
            object now = Get(root, path);
            if (kind == Kind.Value) Raise(listener, new DataSnapshot(path.Length > 0 ? path[path.Length - 1] : null, now));
            else if (kind == Kind.Added && now is Node n) foreach (var kv in n) Raise(listener, new DataSnapshot(kv.Key, kv.Value));
        }

        /// <summary>Delivers on the engine's loop, unless the handler's object has been destroyed by then.</summary>
        void Raise(Listener l, DataSnapshot snapshot)
        {
            Engine.Post(() =>
            {
                if (!listeners.Contains(l) || (l.handler.Target is UnityEngine.Object o && o == null)) return;
                if (l.kind == Kind.Value) ((EventHandler<ValueChangedEventArgs>)l.handler)(this, new ValueChangedEventArgs(snapshot));
                else ((EventHandler<ChildChangedEventArgs>)l.handler)(this, new ChildChangedEventArgs(snapshot));
            });
        }

        internal static object Normalize(object value)
        {
            switch (value)
            {
                case null: return null;
                case string _: case bool _: case long _: return value;
                case int i: return (long)i;
                case float f: return Normalize((double)f);
                case double d: return d == Math.Floor(d) && Math.Abs(d) < 9e15 ? (object)(long)d : d;
                case JsonElement e: return FromJson(e);
                case System.Collections.IDictionary dict:
                    Node n = new Node();
                    foreach (System.Collections.DictionaryEntry kv in dict) { object v = Normalize(kv.Value); if (v != null) n[kv.Key.ToString()] = v; }
                    return n.Count == 0 ? null : n;
                default: return Normalize(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
        }

        static object FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return Normalize(e.EnumerateObject().ToDictionary(p => p.Name, p => (object)p.Value));
                case JsonValueKind.Array: return Normalize(e.EnumerateArray().Select((v, i) => (i, v)).ToDictionary(p => p.i.ToString(), p => (object)p.v));
                case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? l : Normalize(e.GetDouble());
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }

    public class MutableData
    {
        public object Value { get; set; }
    }

    public class TransactionResult
    {
        internal bool success;
        /// <summary>
        /// The argument is ignored. RunTransaction writes back the MutableData it handed to the
        /// handler, so changes made to any other MutableData are lost, whereas Firebase commits the
        /// one given here.
        /// </summary>
        public static TransactionResult Success(MutableData resultData) { return new TransactionResult { success = true }; }
    }

    public class DatabaseReference
    {
        readonly FirebaseDatabase db;
        readonly string[] path;
        internal DatabaseReference(FirebaseDatabase db, string[] path) { this.db = db; this.path = path; }

        public string Key { get { return path.Length > 0 ? path[path.Length - 1] : null; } }
        public DatabaseReference Child(string pathString) { return new DatabaseReference(db, path.Concat(FirebaseDatabase.Split(pathString)).ToArray()); }

        /// <summary>
        /// The tree changes before this returns and the task is already completed, while Firebase
        /// completes it only once the server accepts the write. Listeners still hear of the write
        /// later, on the loop.
        /// </summary>
        public Task SetValueAsync(object value) { db.Write(path, FirebaseDatabase.Normalize(value)); return Task.CompletedTask; }
        public Task SetRawJsonValueAsync(string jsonValue)
        {
            using (JsonDocument doc = JsonDocument.Parse(jsonValue)) db.Write(path, FirebaseDatabase.Normalize(doc.RootElement.Clone()));
            return Task.CompletedTask;
        }
        public Task RemoveValueAsync() { db.Write(path, null); return Task.CompletedTask; }

        /// <summary>Completes on the engine's loop with the value as it is then.</summary>
        public Task<DataSnapshot> GetValueAsync()
        {
            var answer = new TaskCompletionSource<DataSnapshot>();
            Engine.Post(() => answer.SetResult(new DataSnapshot(Key, FirebaseDatabase.Get(db.root, path))), FirebaseDatabase.answerDelay);
            return answer.Task;
        }

        /// <summary>Reads, changes and writes the value in one step on the loop, so no other write comes between.</summary>
        public Task<DataSnapshot> RunTransaction(Func<MutableData, TransactionResult> transaction)
        {
            var answer = new TaskCompletionSource<DataSnapshot>();
            Engine.Post(() =>
            {
                MutableData data = new MutableData { Value = new DataSnapshot(Key, FirebaseDatabase.Get(db.root, path)).Value };
                // The handler runs exactly once, with the current value. Firebase may call it
                // several times, first with its cached value, which can be null, and again after
                // conflicting writes.
                if (transaction(data).success) db.Write(path, FirebaseDatabase.Normalize(data.Value));
                answer.SetResult(new DataSnapshot(Key, FirebaseDatabase.Get(db.root, path)));
            }, FirebaseDatabase.answerDelay);
            return answer.Task;
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged { add { db.Listen(path, FirebaseDatabase.Kind.Value, value, true); } remove { db.Listen(path, FirebaseDatabase.Kind.Value, value, false); } }
        public event EventHandler<ChildChangedEventArgs> ChildAdded { add { db.Listen(path, FirebaseDatabase.Kind.Added, value, true); } remove { db.Listen(path, FirebaseDatabase.Kind.Added, value, false); } }
        public event EventHandler<ChildChangedEventArgs> ChildChanged { add { db.Listen(path, FirebaseDatabase.Kind.Changed, value, true); } remove { db.Listen(path, FirebaseDatabase.Kind.Changed, value, false); } }
        public event EventHandler<ChildChangedEventArgs> ChildRemoved { add { db.Listen(path, FirebaseDatabase.Kind.Removed, value, true); } remove { db.Listen(path, FirebaseDatabase.Kind.Removed, value, false); } }
    }
}
