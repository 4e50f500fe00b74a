// Stand-in for Unity: Time, Application, Debug, Screen, Input, SystemInfo, PlayerPrefs, Resources and the attributes src uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 0.3333333f;
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static float fixedTime { get { return time; } }
        public static int frameCount { get; private set; }
        static float levelLoadTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void LevelLoaded() { levelLoadTime = time; }
        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = levelLoadTime = 0f;
            frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum SystemLanguage { English = 10, Unknown = 42 }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Log(string message, string stack, LogType type) { logMessageReceived?.Invoke(message, stack, type); }

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>The device's network state; the start or a test sets it.</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static int targetFrameRate = -1;
        public static bool runInBackground;
        public static string version = "1.0";
        public static string bundleIdentifier = "com.example.racingwars";
        public static string identifier { get { return bundleIdentifier; } }
        public static string productName = "Racing Wars";
        public static string companyName = "";
        public static string unityVersion { get { return "5.6.0f3"; } }
        public static int streamedBytes { get { return 0; } }
        public static bool HasProLicense() { return false; }

        static string Folder(string env, string sub)
        {
            var d = Environment.GetEnvironmentVariable(env);
            if (string.IsNullOrEmpty(d)) d = Path.Combine(Directory.GetCurrentDirectory(), sub);
            Directory.CreateDirectory(d);
            return d;
        }
        /// <summary>UNITY_PERSISTENT_DATA, default ./persistent: the app's private files.</summary>
        public static string persistentDataPath { get { return Folder("UNITY_PERSISTENT_DATA", "persistent"); } }
        public static string temporaryCachePath { get { return Folder("UNITY_PERSISTENT_DATA", "persistent"); } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static int loadedLevel { get { return SceneManagement.SceneManager.GetActiveScene().buildIndex; } }
        public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }
        public static bool isLoadingLevel { get { return SceneManagement.SceneManager.Loading; } }
        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static AsyncOperation LoadLevelAsync(int index) { return SceneManagement.SceneManager.LoadSceneAsync(index); }
        public static AsyncOperation LoadLevelAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name); }

        public static readonly List<string> openedUrls = new List<string>();
        public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    public static partial class Debug
    {
        public static bool isDebugBuild { get { return false; } }
        static void Write(object message, LogType type, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            Application.Log(text, "", type);
        }
        public static void Log(object message) { Write(message, LogType.Log, null); }
        public static void Log(object message, Object context) { Write(message, LogType.Log, context); }
        public static void LogWarning(object message) { Write(message, LogType.Warning, null); }
        public static void LogWarning(object message, Object context) { Write(message, LogType.Warning, context); }
        public static void LogError(object message) { Write(message, LogType.Error, null); }
        public static void LogError(object message, Object context) { Write(message, LogType.Error, context); }
        public static void LogException(Exception e) { Write(e, LogType.Exception, null); }
        public static void LogException(Exception e, Object context) { Write(e, LogType.Exception, context); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
    }

    public partial struct Resolution { public int width, height, refreshRate; }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public static partial class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static float dpi = 320f;
        public static bool fullScreen = true;
        public static int sleepTimeout;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft = true, autorotateToLandscapeRight = true;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public partial struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow, LeftShift = 304, Mouse0 = 323, Mouse1, Mouse2 }

    /// <summary>The device's input: plain values that the start or a test sets. What was pressed or released
    /// "this frame" (keysDown, buttonsUp, mouseDown, ...) holds for the next frame only.</summary>
    public static partial class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<string> buttonsHeld = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
        public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        public static readonly HashSet<int> mouseHeld = new HashSet<int>(), mouseDown = new HashSet<int>(), mouseUp = new HashSet<int>();
        public static readonly List<Touch> touches = new List<Touch>();
        public static readonly List<string> joystickNames = new List<string>();
        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        static int pressedFrame = -1;
        // Called by the driver at the end of each frame: a press lasts the frame after it was made.
        internal static void EndFrame()
        {
            if (pressedFrame < 0) pressedFrame = Time.frameCount;
            if (Time.frameCount <= pressedFrame) return;
            buttonsDown.Clear(); buttonsUp.Clear(); keysDown.Clear(); keysUp.Clear(); mouseDown.Clear(); mouseUp.Clear();
            pressedFrame = -1;
        }
        static KeyCode Key(string name) { return Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None; }
        public static float GetAxis(string name) { return axes.TryGetValue(name, out var v) ? v : 0f; }
        public static float GetAxisRaw(string name) { return GetAxis(name); }
        public static bool GetButton(string name) { return buttonsHeld.Contains(name); }
        public static bool GetButtonDown(string name) { return buttonsDown.Contains(name); }
        public static bool GetButtonUp(string name) { return buttonsUp.Contains(name); }
        public static bool GetKey(KeyCode k) { return keysHeld.Contains(k); }
        public static bool GetKey(string k) { return keysHeld.Contains(Key(k)); }
        public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }
        public static bool GetKeyDown(string k) { return keysDown.Contains(Key(k)); }
        public static bool GetKeyUp(KeyCode k) { return keysUp.Contains(k); }
        public static bool GetKeyUp(string k) { return keysUp.Contains(Key(k)); }
        public static bool GetMouseButtonDown(int b) { return mouseDown.Contains(b); }
        public static bool GetMouseButtonUp(int b) { return mouseUp.Contains(b); }
        public static string[] GetJoystickNames() { return joystickNames.ToArray(); }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int i) { return touches[i]; }
    }

    public static partial class SystemInfo
    {
        public static string deviceUniqueIdentifier = "00000000-0000-0000-0000-000000000001";
        public static string deviceName = "Android";
        public static DeviceType deviceType = DeviceType.Handheld;
        public static int systemMemorySize = 4096;
    }

    public static partial class QualitySettings
    {
        public static int masterTextureLimit;
        static int level = 2;
        public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
    }

    /// <summary>PlayerPrefs kept in a file, prefs.json, in the folder UNITY_PLAYERPREFS_DIR names (default: the working folder).</summary>
    public static partial class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath
        {
            get
            {
                var d = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_DIR");
                if (string.IsNullOrEmpty(d)) d = Directory.GetCurrentDirectory();
                Directory.CreateDirectory(d);
                return Path.Combine(d, "prefs.json");
            }
        }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    var f = FilePath;
                    values = File.Exists(f) ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(f)) : null;
                    values = values ?? new Dictionary<string, string>();
                }
                return values;
            }
        }
        /// <summary>Forgets what is in memory; the next read loads the file of the current folder.</summary>
        internal static void Reload() { values = null; }
        static void Put(string key, string v) { Values[key] = v; Save(); }
        public static void Save() { File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(Values)); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void SetInt(string key, int v) { Put(key, "i:" + v); }
        public static void SetFloat(string key, float v) { Put(key, "f:" + v.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string v) { Put(key, "s:" + v); }
        static string Get(string key, char kind) { return Values.TryGetValue(key, out var s) && s.Length > 1 && s[0] == kind ? s.Substring(2) : null; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { var s = Get(key, 'i'); return s != null ? int.Parse(s) : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { var s = Get(key, 'f'); return s != null ? float.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
    }

    /// <summary>Resources.Load(path) reads the game's data files and placeholders from the Resources folder shipped beside the build (src/Resources).</summary>
    public static partial class Resources
    {
        /// <summary>Where the Resources folder is; the build copies src/Resources next to the game's assembly.</summary>
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            var dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(path);
            foreach (var file in Directory.GetFiles(dir, name + ".*").OrderBy(f => f))
            {
                var key = file + "|" + type.Name;
                if (loaded.TryGetValue(key, out var o) && o) return o;
                o = Read(file, name, type);
                if (o != null) { loaded[key] = o; return o; }
            }
            return null;
        }
        static Object Read(string file, string name, Type type)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".txt": case ".xml": case ".json": case ".bytes": case ".csv":
                    return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(File.ReadAllBytes(file)) { name = name } : null;
                case ".png": case ".jpg":
                    var tex = new Texture2D(2, 2) { name = name };
                    tex.LoadImage(File.ReadAllBytes(file));
                    if (type.IsAssignableFrom(typeof(Texture2D))) return tex;
                    return type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : null;
                case ".prefab":
                    if (!type.IsAssignableFrom(typeof(GameObject)) && !typeof(Component).IsAssignableFrom(type)) return null;
                    var go = new GameObject(name, true);
                    return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
            }
            return null;
        }
        public static AsyncOperation UnloadUnusedAssets() { var a = new AsyncOperation(); a.Complete(); return a; }
    }

    public partial class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] data) { this.data = data; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return data; } }
    }

    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type t)
        {
            var o = (ScriptableObject)Activator.CreateInstance(t, true);
            var m = t.GetMethod("OnEnable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            m?.Invoke(o, null);
            return o;
        }
    }

    public partial struct LayerMask
    {
        public int value;
        // Unity's built-in layers, then the project's "Player" on 19 (ProximityMineObject's player layer) and
        // "AIDetectorLayer" on 8, a user layer no script uses for anything else.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "AIDetectorLayer", "", "", "", "", "", "", "", "", "", "", "Player" };
        public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
    }

    public static partial class Gizmos
    {
        public static Color color;
        public static Matrix4x4 matrix;
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawSphere(Vector3 c, float r) { }
        public static void DrawWireSphere(Vector3 c, float r) { }
        public static void DrawCube(Vector3 c, Vector3 s) { }
        public static void DrawWireCube(Vector3 c, Vector3 s) { }
    }

    public partial struct Matrix4x4
    {
        public static Matrix4x4 identity { get { return new Matrix4x4(); } }
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) { return new Matrix4x4(); }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)] public abstract partial class PropertyAttribute : Attribute { public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public partial class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public partial class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public partial class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Method)] public partial class ContextMenu : Attribute { public ContextMenu(string name) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public partial class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type t, Type t2) { } }
    [AttributeUsage(AttributeTargets.Class)] public partial class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } public AddComponentMenu(string menu, int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public partial class ExecuteInEditMode : Attribute { }
}
