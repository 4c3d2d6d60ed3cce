// Stand-in for the Unity engine: time, input, application and scenes, player prefs, resources, WWW, debug and attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        internal static void ResetState()
        {
            scale = 1f;
            deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
        }
    }

    public enum KeyCode { None = 0, Alpha6 = 54, A = 97, B = 98, J = 106, K = 107, L = 108, S = 115 }

    /// <summary>Input as the host sets it with Engine.SetMouse and Engine.SetKey.</summary>
    public static class Input
    {
        internal static Vector3 mousePositionValue;
        internal static readonly bool[] mouseHeld = new bool[3];
        static readonly bool[] mouseBefore = new bool[3];
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysBefore = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return mousePositionValue; } }
        public static bool GetMouseButton(int button) { return mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseHeld[button] && !mouseBefore[button]; }
        public static bool GetMouseButtonUp(int button) { return !mouseHeld[button] && mouseBefore[button]; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !keysBefore.Contains(key); }

        internal static void EndFrame()
        {
            Array.Copy(mouseHeld, mouseBefore, 3);
            keysBefore.Clear();
            keysBefore.UnionWith(keys);
        }

        internal static void ResetState()
        {
            mousePositionValue = Vector3.zero;
            Array.Clear(mouseHeld, 0, 3);
            Array.Clear(mouseBefore, 0, 3);
            keys.Clear();
            keysBefore.Clear();
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    /// <summary>The player's settings, settable by the host, and the build list of scenes.</summary>
    public static class Application
    {
        public static bool isEditor { get; set; }
        public static bool isPlaying { get; set; } = true;
        public static bool isWebPlayer { get; set; }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// Defaults to a folder in the system temp directory named by process id, so data written
        /// there is not found by a later run, unlike Unity's per-application folder, which lasts
        /// between runs.
        /// </summary>
        public static string persistentDataPath { get; set; } = DefaultDataPath();
        public static int loadedLevel { get; internal set; } = -1;
        public static string loadedLevelName { get; internal set; } = "";
        public static int levelCount { get { return Engine.scenes.Count; } }

        public static void LoadLevel(string name) { Engine.RequestLoad(Engine.SceneIndex(name)); }
        public static void LoadLevel(int index) { Engine.RequestLoad(index); }
        public static void LoadLevelAdditive(string name) { Engine.LoadNow(Engine.SceneIndex(name), true); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoadAsync(Engine.SceneIndex(name)); }
        public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLoadAsync(index); }

        static string DefaultDataPath() { return Path.Combine(Path.GetTempPath(), "standin-persistent-" + Environment.ProcessId); }

        internal static void ResetState()
        {
            isEditor = isWebPlayer = false;
            isPlaying = true;
            systemLanguage = SystemLanguage.English;
            persistentDataPath = DefaultDataPath();
            loadedLevel = -1;
            loadedLevelName = "";
        }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static void SetFloat(string key, float value) { values[key] = value; }
    }

    /// <summary>Assets the host registered (Engine.RegisterAsset), and text files under the game's
    /// Resources folder beside the build, loaded as TextAsset.</summary>
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (Engine.assets.TryGetValue(path, out Object asset))
                return asset != null && type.IsInstanceOfType(asset) ? asset : null;
            // Only TextAsset or a base type of it is read from disk, so every other asset type not
            // registered by the host gives null here, whereas Unity also loads textures, prefabs
            // and other assets from Resources.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder)) return null;
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            return null;
        }

        /// <summary>
        /// Only records the asset and frees nothing, unlike Unity, which unloads the asset's data
        /// from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { Engine.unloadedAssets.Add(asset); }
        /// <summary>
        /// Returns an operation that is already done and unloads nothing, unlike Unity, which
        /// searches for unreferenced assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    /// <summary>No network: the URL's host and path name a file under the folder that the environment
    /// variable WWW_ROOT names; no folder or no file gives an error.</summary>
    public class WWW : YieldInstruction, IDisposable
    {
        public string url { get; }
        public string text { get; }
        public string error { get; }
        public bool isDone { get; } = true;
        /// <summary>
        /// Re-encodes the decoded text as UTF-8 rather than giving the bytes as downloaded, so
        /// binary content does not survive, and a failed request gives an empty array.
        /// </summary>
        public byte[] bytes { get { return text == null ? new byte[0] : System.Text.Encoding.UTF8.GetBytes(text); } }

        public WWW(string url)
        {
            this.url = url;
            string root = Environment.GetEnvironmentVariable("WWW_ROOT");
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                error = "Cannot resolve destination host";
                return;
            }
            // The scheme, port and query are ignored, so http and https URLs, or two queries of
            // one page, read the same file, where a real server could answer each differently.
            string file = Path.Combine(root, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
            if (Directory.Exists(file)) file = Path.Combine(file, "index.html");
            if (!File.Exists(file)) { error = "404 Not Found"; return; }
            // The file is read at once in the constructor, so the request is done before the
            // caller yields, unlike Unity's WWW, which downloads over later frames.
            text = File.ReadAllText(file);
        }

        public void Dispose() { }
    }

    public static class Debug
    {
        static void Write(string kind, object message)
        {
            string line = kind + ": " + message;
            Engine.logs.Add(line);
            if (Engine.echo) Console.WriteLine(line);
        }

        public static void Log(object message) { Write("Log", message); }
        public static void Log(object message, Object context) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarning(object message, Object context) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { DrawLine(start, end, Color.white); }
        /// <summary>
        /// The duration is ignored and the line is only recorded, unlike Unity, which draws it in
        /// the Scene view for that many seconds.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { Engine.debugLines.Add((start, end, color)); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public class PropertyAttribute : Attribute { }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8f; }
        public SpaceAttribute(float height) { this.height = height; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    /// <summary>Adding a script also adds the components it requires.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
        public AddComponentMenu(string menuName, int order) { }
    }
}
