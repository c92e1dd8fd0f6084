// Stand-in for the rest of the engine surface the game calls: Debug (stdout), Time (simulated),
// PlayerPrefs (a file under persistentDataPath), Application, Input, attributes, and the
// renderers and devices (Animator, ParticleSystem, Camera, Renderer, ...) that only record what
// they were told. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Always true here; Unity gives true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("[Warning] " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { LogError(exception); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }
        /// <summary>
        /// DrawLine and Break do nothing here; in Unity's editor DrawLine draws in the Scene view
        /// and Break pauses the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void Break() { }
    }

    public static class Time
    {
        static float s_timeScale = 1f;
        public static float time { get { return Host.s_time; } }
        public static float deltaTime { get { return Host.s_deltaTime; } }
        public static float unscaledDeltaTime { get { return Host.FrameTime; } }
        public static float unscaledTime { get { return Host.s_unscaledTime; } }
        /// <summary>
        /// Follows the simulated unscaled clock rather than the wall clock Unity uses, so each
        /// frame adds exactly Host.FrameTime however long it really took.
        /// </summary>
        public static float realtimeSinceStartup { get { return Host.s_unscaledTime; } }
        public static float timeSinceLevelLoad { get { return Host.s_time; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get { return Host.s_frame; } }
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = Mathf.Max(0f, value); } }
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values = new Dictionary<string, object>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            s_values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            var raw = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(File.ReadAllText(FilePath));
            foreach (var kv in raw)
            {
                string type = kv.Value[0], v = kv.Value[1];
                s_values[kv.Key] = type == "i" ? int.Parse(v) : type == "f" ? (object)float.Parse(v, CultureInfo.InvariantCulture) : v;
            }
        }

        public static void Save()
        {
            var raw = new Dictionary<string, string[]>();
            foreach (var kv in s_values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                raw[kv.Key] = new[] { type, Convert.ToString(kv.Value, CultureInfo.InvariantCulture) };
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(raw, Formatting.Indented));
        }

        /// <summary>
        /// Unity keeps changes in memory until Save or quit; here each set is written to disk at
        /// once.
        /// </summary>
        static void Set(string key, object value) { s_values[key] = value; Save(); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return s_values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return s_values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return s_values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static bool HasKey(string key) { return s_values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (s_values.Remove(key)) Save(); }
        public static void DeleteAll() { s_values.Clear(); Save(); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WSAPlayerX86 = 19, WSAPlayerX64 = 20, WSAPlayerARM = 21, tvOS = 31
    }

    public enum SystemLanguage
    {
        Chinese = 6, English = 10, Japanese = 22, Korean = 23, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        internal static string s_persistentDataPath = Path.Combine(Path.GetTempPath(), "senia");
        public static string persistentDataPath { get { return s_persistentDataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(Host.ResourcesRoot ?? "", "..", "StreamingAssets"); } }
        public static string dataPath { get { return Path.Combine(Host.ResourcesRoot ?? "", ".."); } }
        public static string identifier { get { return "com.example.senia"; } }
        public static string version { get { return "1.0.0"; } }
        public static string productName { get { return "Senia"; } }
        /// <summary>
        /// Fixed values, where Unity reports the real platform and whether it runs in the editor.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>Set SENIA_LANGUAGE (English, Japanese, ...) to choose the device language.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                SystemLanguage lang;
                return Enum.TryParse(Environment.GetEnvironmentVariable("SENIA_LANGUAGE") ?? "", out lang) ? lang : SystemLanguage.English;
            }
        }
        /// <summary>A headless run has no network unless SENIA_OFFLINE is unset; the stand-in servers are in process.</summary>
        public static NetworkReachability internetReachability
        {
            get { return Environment.GetEnvironmentVariable("SENIA_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }
        public static bool genuineCheckAvailable { get { return false; } }
        public static bool genuine { get { return true; } }

        public static void Quit()
        {
            // Unity's player closes the application; here it logs, lets active behaviours hear
            // OnApplicationQuit and sets Host.QuitRequested, which stops Host.RunFrames.
            Debug.Log("Application.Quit");
            Host.ApplicationQuit();
        }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13 }

    /// <summary>Keys come only from the host (a test or the player); nothing reads a keyboard.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        static int s_frame;
        internal static void Reset() { s_down.Clear(); }
        public static void PressKey(KeyCode key) { s_down.Add(key); s_frame = Host.s_frame + 1; }
        public static bool GetKeyDown(KeyCode key)
        {
            if (Host.s_frame > s_frame) s_down.Clear();
            return s_down.Contains(key);
        }
        /// <summary>
        /// Unity's GetKey stays true while a key is held; here it gives the same answer as
        /// GetKeyDown, true only until the frame after the press has run.
        /// </summary>
        public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
    }

    public static class QualitySettings
    {
        public static void SetQualityLevel(int index) { }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.GetEnvironmentVariable("SENIA_DEVICE_ID") ?? "headless-device"; } }
        public static string deviceModel { get { return "headless"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: " + path);
            return true;
        }
        public static void Vibrate() { }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None,
                new JsonSerializerSettings { ContractResolver = new UnityContractResolver() });
        }
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { ContractResolver = new UnityContractResolver() });
        }
    }

    // -------------------------------------------------------------------- attributes

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    // -------------------------------------------------------------------- renderers and devices

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public enum HorizontalWrapMode { Wrap, Overflow }

    public enum VerticalWrapMode { Truncate, Overflow }

    public struct CharacterInfo
    {
        public int advance;
    }

    public class Font : Object
    {
        public int fontSize { get; set; } = 14;
        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            // Unity reads advances from the font's glyphs; here a character below 128 advances
            // half the size and any other the full size, so at size 20 'A' gives 10 and a CJK
            // character 20.
            info = new CharacterInfo { advance = ch < 128 ? size / 2 : size };
            return true;
        }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style) { return GetCharacterInfo(ch, out info, size); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            int id;
            if (!s_ids.TryGetValue(name, out id)) { id = s_ids.Count + 1; s_ids[name] = id; }
            return id;
        }
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<int, Color> m_colors = new Dictionary<int, Color>();
        public Material(Shader shader) { }
        /// <summary>
        /// Neither constructor keeps anything: Unity's new Material(source) copies the source's
        /// shader and properties, and new Material(shader) uses that shader.
        /// </summary>
        public Material(Material source) { }
        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public void SetColor(int nameID, Color value) { m_colors[nameID] = value; }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public Color GetColor(int nameID) { Color c; return m_colors.TryGetValue(nameID, out c) ? c : Color.white; }
        public void SetFloat(string name, float value) { }
    }

    public class Renderer : Component
    {
        [SerializeField] internal Material m_material;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material
        {
            // Unity's material getter makes a per-renderer copy of the shared material; here
            // material and sharedMaterial are one object.
            get { if (m_material == null) m_material = new Material((Shader)null); return m_material; }
            set { m_material = value; }
        }
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] internal Sprite m_Sprite;
        [SerializeField] internal Color m_Color = Color.white;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public static Camera main { get { var go = GameObject.FindWithTag("MainCamera"); return go != null ? go.GetComponent<Camera>() : null; } }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; }
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public struct AnimatorStateInfo
    {
        internal int m_hash;
        internal float m_length, m_elapsed;
        public float length { get { return m_length; } }
        public int nameHash { get { return m_hash; } }
        public int shortNameHash { get { return m_hash; } }
        public int fullPathHash { get { return m_hash; } }
        public float normalizedTime { get { return m_length > 0 ? m_elapsed / m_length : 1f; } }
        public bool IsName(string name) { return Animator.StringToHash(name) == m_hash; }
    }

    /// <summary>Records the state it is told to play and the parameters it is given; a state lasts StateLength.</summary>
    public class Animator : Behaviour
    {
        public const float StateLength = 0.5f;
        static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();
        readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
        int m_state;
        float m_stateStart;

        public float speed { get; set; } = 1f;
        public Vector3 rootPosition { get { return transform.position; } }
        public bool applyRootMotion { get; set; }

        public static int StringToHash(string name)
        {
            int h = 17;
            // Not Unity's hash, so hash numbers taken from Unity won't match; h wraps on overflow,
            // and "A" gives 17 * 31 + 65 = 592.
            foreach (char ch in name) h = h * 31 + ch;
            s_names[h] = name;
            return h;
        }

        /// <summary>The name of the state playing now (for the player's screen and tests).</summary>
        public string CurrentStateName { get { string n; return s_names.TryGetValue(m_state, out n) ? n : ""; } }

        public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            m_state = stateNameHash;
            m_stateStart = Time.time - normalizedTime * StateLength;
        }
        public void Play(string stateName) { Play(StringToHash(stateName)); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        /// <summary>
        /// The transition duration is ignored: the state switches at once instead of blending as in
        /// Unity.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        public void CrossFade(int stateNameHash, float transitionDuration) { Play(stateNameHash); }

        /// <summary>
        /// Stays set until ResetTrigger; Unity clears a trigger when a transition consumes it.
        /// </summary>
        public void SetTrigger(int id) { m_params[id] = true; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_params.Remove(id); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void SetBool(int id, bool value) { m_params[id] = value; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public bool GetBool(int id) { object v; return m_params.TryGetValue(id, out v) && v is bool && (bool)v; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public void SetFloat(string name, float value) { m_params[StringToHash(name)] = value; }
        public void SetInteger(string name, int value) { m_params[StringToHash(name)] = value; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // The layer is ignored and elapsed time is capped at StateLength, so normalizedTime
            // stops at 1, where Unity's keeps rising past 1 on a looping state.
            return new AnimatorStateInfo { m_hash = m_state, m_length = StateLength, m_elapsed = Mathf.Min(Time.time - m_stateStart, StateLength) };
        }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string animation) { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }
        public float duration { get { return 1f; } }
        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren) { isPlaying = false; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        /// <summary>
        /// Unity's IsAlive stays true while particles remain after Stop; here it just mirrors
        /// isPlaying.
        /// </summary>
        public bool IsAlive() { return isPlaying; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Nothing plays, and isPlaying stays true until Stop, where Unity clears it once a
        /// non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
    }

    // -------------------------------------------------------------------- Android bridge (logged; channel billing: stubs/ChannelBilling)

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string m_className;
        public AndroidJavaObject(string className, params object[] args) { m_className = className; }
        public void Call(string methodName, params object[] args) { Debug.Log("AndroidJava: " + m_className + "." + methodName); }
        /// <summary>
        /// Unity calls the Java method through JNI; here the call is only logged and default(T) is
        /// returned.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return default(T); }
        public void CallStatic(string methodName, params object[] args) { if (!ChannelBilling.StandInChannelBilling.CallStatic(m_className, methodName, args)) Debug.Log("AndroidJava: " + m_className + "." + methodName + "(" + string.Join(", ", args) + ")"); }
        public T CallStatic<T>(string methodName, params object[] args) { CallStatic(methodName, args); return default(T); }
        public T GetStatic<T>(string fieldName) { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(m_className + "." + fieldName) : default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
