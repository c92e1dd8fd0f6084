// Stand-in for Unity's Resources and asset types. Assets come from Host.ResourcesRoot
// (Assets/Resources next to the binaries): a .csv/.txt/.json/.bytes file is a TextAsset (or a
// ScriptableObject when one is asked for), and prefabs.txt lists prefabs and blank art, one line
// each ("path  Component ..." or "path  Sprite"); a path ending in "/*" stands for every name below it,
// and a line for "prefab/child/..." gives that child of the prefab its components and values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes; } }
        public override string ToString() { return text; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; } = 64;
        public int height { get; protected set; } = 64;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// pivot is ignored in this stub, while Unity stores it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip reports a length of one second here, whereas Unity gives the clip's real
        /// duration in seconds.
        /// </summary>
        public float length { get { return 1f; } }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = Activator.CreateInstance<T>();
            Serialization.FillPlain(so);
            return so;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static List<KeyValuePair<string, string>> s_lines;
        static readonly string[] s_textExtensions = { ".csv", ".txt", ".json", ".bytes" };
        static readonly HashSet<string> s_artTypes = new HashSet<string> { "Sprite", "Texture2D", "AudioClip", "Material", "Font" };

        internal static void Reset()
        {
            s_cache.Clear();
            s_lines = null;
        }

        static string FindLine(string path)
        {
            if (s_lines == null)
            {
                s_lines = new List<KeyValuePair<string, string>>();
                string file = Path.Combine(Host.ResourcesRoot ?? "", "prefabs.txt");
                if (File.Exists(file))
                    foreach (var raw in File.ReadAllLines(file))
                    {
                        string line = raw.Trim();
                        if (line.Length == 0 || line.StartsWith("#")) continue;
                        int sp = line.IndexOfAny(new[] { ' ', '\t' });
                        s_lines.Add(new KeyValuePair<string, string>(sp < 0 ? line : line.Substring(0, sp), line));
                    }
            }
            foreach (var kv in s_lines) if (kv.Key == path) return kv.Value;
            foreach (var kv in s_lines)
                if (kv.Key.EndsWith("/*") && path.StartsWith(kv.Key.Substring(0, kv.Key.Length - 1)))
                    return path + kv.Value.Substring(kv.Key.Length);
            return null;
        }

        static Object LoadAsset(string path, Type type)
        {
            string key = path + "|" + (type == null ? "" : type.Name);
            Object cached;
            if (s_cache.TryGetValue(key, out cached) && Object.IsAlive(cached)) return cached;
            Object asset = Create(path, type);
            if (asset != null) s_cache[key] = asset;
            return asset;
        }

        static Object Create(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            foreach (var ext in s_textExtensions)
            {
                string file = Path.Combine(Host.ResourcesRoot ?? "", path + ext);
                if (!File.Exists(file)) continue;
                if (type != null && typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    var so = (ScriptableObject)Activator.CreateInstance(type);
                    JsonConvert.PopulateObject(File.ReadAllText(file), so, new JsonSerializerSettings { ContractResolver = new UnityContractResolver() });
                    Serialization.FillPlain(so);
                    so.name = name;
                    return so;
                }
                if (type != null && !type.IsAssignableFrom(typeof(TextAsset))) continue;
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            string line = FindLine(path);
            if (line == null) return null;
            var tokens = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string kind = tokens.Length > 1 && s_artTypes.Contains(tokens[1]) ? tokens[1] : "GameObject";
            if (type != null && type != typeof(Object) && kind != type.Name && !(kind == "Texture2D" && type == typeof(Texture)))
            {
                // A listed picture can be asked for as a sprite or a texture.
                if (kind == "GameObject" || !(type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type))) return null;
                kind = type == typeof(Sprite) ? "Sprite" : "Texture2D";
            }
            Object asset;
            switch (kind)
            {
                case "Sprite": asset = Blank(typeof(Sprite), name); break;
                case "Texture2D": asset = new Texture2D(64, 64); break;
                case "AudioClip": asset = new AudioClip(); break;
                case "Material": asset = new Material((Shader)null); break;
                case "Font": asset = new Font(); break;
                default:
                    var go = Serialization.BuildFromLine(line, true, s_lines.Where(kv => kv.Key.StartsWith(path + "/") && !kv.Key.EndsWith("/*")).Select(kv => kv.Value));
                    // In a prefab's lines "field=@name/child/..." points at the prefab's own root (named as its last path part).
                    Serialization.Link(new List<GameObject> { go });
                    // A picture prefab shows a blank sprite named after it.
                    var image = go.GetComponent<UI.Image>();
                    if (image != null && image.sprite == null) image.sprite = (Sprite)Blank(typeof(Sprite), name);
                    asset = go;
                    break;
            }
            asset.name = name;
            return asset;
        }

        /// <summary>A blank asset of an art type (Sprite, Font, ...), as a listed placeholder gives.</summary>
        internal static Object Blank(Type type, string name)
        {
            var asset = type == typeof(Sprite) ? Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f))
                : (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        public static Object Load(string path) { return LoadAsset(path, null); }

        public static T Load<T>(string path) where T : Object { return (T)LoadAsset(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance) { return LoadAsset(path, systemTypeInstance); }

        /// <summary>
        /// The asset is loaded at once, before the request is built, whereas Unity loads it in the
        /// background over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest(LoadAsset(path, null)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest(LoadAsset(path, typeof(T))); }

        /// <summary>
        /// Nothing is freed here, unlike Unity, which unloads assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(1, null); }

        /// <summary>
        /// The body is empty, unlike Unity, which frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }

    /// <summary>Reads a ScriptableObject's JSON the way Unity deserializes it: its serialized fields.</summary>
    internal class UnityContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
        {
            var members = new List<System.Reflection.MemberInfo>();
            members.AddRange(Serialization.SerializedFields(objectType));
            return members;
        }

        protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            p.Readable = true;
            p.Writable = true;
            return p;
        }
    }
}
