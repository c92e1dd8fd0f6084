// Stand-in for the Firebase Realtime Database (Firebase.Database): one JSON tree held in memory and
// kept in firebase_db.json under Application.persistentDataPath, so a save of one run is read in the next.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.Database
{
    public class DataSnapshot
    {
        readonly JToken m_value;
        internal DataSnapshot(JToken value) { m_value = value; }
        public bool Exists { get { return m_value != null; } }
        public string GetRawJsonValue() { return m_value == null ? null : m_value.ToString(Formatting.None); }
    }

    public class Query
    {
        internal readonly string[] m_path;
        internal Query(string[] path) { m_path = path; }

        public MainThreadTask<DataSnapshot> GetValueAsync()
        {
            var value = FirebaseDatabase.Read(m_path);
            return new MainThreadTask<DataSnapshot>(() => new DataSnapshot(value));
        }
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(string[] path) : base(path) { }

        public DatabaseReference Child(string pathString)
        {
            var parts = pathString.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var path = new string[m_path.Length + parts.Length];
            m_path.CopyTo(path, 0);
            parts.CopyTo(path, m_path.Length);
            return new DatabaseReference(path);
        }

        public MainThreadTask SetRawJsonValueAsync(string jsonValue)
        {
            JToken value;
            try { value = jsonValue == null ? null : FirebaseDatabase.Parse(jsonValue); }
            catch (JsonException e) { return new MainThreadTask(e); }
            FirebaseDatabase.Write(m_path, value);
            return new MainThreadTask(null);
        }

        public MainThreadTask SetValueAsync(object value)
        {
            FirebaseDatabase.Write(m_path, value == null ? null : JToken.FromObject(value));
            return new MainThreadTask(null);
        }
    }

    public class FirebaseDatabase
    {
        static FirebaseDatabase s_default;
        static JObject s_root;

        static FirebaseDatabase() { Host.Resetting += () => { s_default = null; s_root = null; }; }

        public static FirebaseDatabase DefaultInstance { get { return s_default ?? (s_default = new FirebaseDatabase()); } }

        public DatabaseReference RootReference { get { return new DatabaseReference(new string[0]); } }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "firebase_db.json"); } }

        static JObject Root
        {
            get
            {
                if (s_root == null) s_root = File.Exists(FilePath) ? (JObject)Parse(File.ReadAllText(FilePath)) : new JObject();
                return s_root;
            }
        }

        /// <summary>Parses JSON keeping date-like strings as strings, as the server stores them.</summary>
        internal static JToken Parse(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }

        internal static JToken Read(string[] path)
        {
            JToken node = Root;
            foreach (var key in path)
            {
                node = node is JObject o ? o[key] : null;
                if (node == null) return null;
            }
            return node == Root && !Root.HasValues ? null : node.DeepClone();
        }

        /// <summary>Sets the value at the path (null removes it), making the parents it needs.</summary>
        internal static void Write(string[] path, JToken value)
        {
            if (path.Length == 0) s_root = value as JObject ?? new JObject();
            else
            {
                JObject parent = Root;
                for (int i = 0; i < path.Length - 1; i++)
                {
                    var child = parent[path[i]] as JObject;
                    if (child == null) parent[path[i]] = child = new JObject();
                    parent = child;
                }
                // Removing a key leaves its now-empty parents in place, and an empty object
                // written at a key is kept, so a later Read there finds an empty object and the
                // snapshot Exists; the real database keeps no empty nodes and reports such a path
                // as absent.
                if (value == null || value.Type == JTokenType.Null) parent.Remove(path[path.Length - 1]);
                else parent[path[path.Length - 1]] = value.DeepClone();
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, Root.ToString(Formatting.Indented));
        }
    }
}
