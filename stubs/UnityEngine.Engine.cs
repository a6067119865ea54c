// Stand-in for the Unity engine: the services. Time, Input (Touch, KeyCode), PlayerPrefs (in memory,
// Save writes PlayerPrefs.json beside the assembly, read again at the next start), Resources
// (TextAssets from the Resources folder beside the assembly, other assets as the host registered
// them), TextAsset, Sprite, Texture2D, AudioClip/AudioSource (silent, keeping their state), Camera,
// Renderer/MeshRenderer/Material, Canvas, Application, Screen, Debug, WWW (a real download with
// HttpClient) and the Android bridge (AndroidJavaObject/AndroidJavaClass: records calls, answers defaults).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>Kept as set; the host loop integrates physics once a frame by the scaled delta.</summary>
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get => _timeScale; set => _timeScale = Math.Max(0f, value); }
        static float _timeScale = 1f;
        /// <summary>The host's unscaled clock (frames are simulated, so it is not the wall clock).</summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        internal static float levelLoadTime;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0; _timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        LeftShift = 304, RightShift = 303, LeftControl = 306, RightControl = 305,
        Mouse0 = 323, Mouse1, Mouse2, Menu = 319,
    }

    /// <summary>Input state as the host set it for the frame (see Host.SetKey, SetMouseButton, ...).</summary>
    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        internal static readonly bool[] mouse = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        internal static readonly List<Touch> touchList = new List<Touch>();
        internal static Vector3 mousePos;

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        public static bool anyKey => keys.Count > 0 || mouse.Any(b => b);
        public static bool anyKeyDown => keysDown.Count > 0 || mouseDown.Any(b => b);
        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && mouse[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && mouseDown[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && mouseUp[button];
        public static Vector3 mousePosition => mousePos;
        public static int touchCount => touchList.Count;
        public static Touch GetTouch(int index) => touchList[index];
        public static Touch[] touches => touchList.ToArray();
        public static bool touchSupported => true;

        /// <summary>End of frame: down/up flags clear; began/moved touches become stationary, ended ones go.</summary>
        internal static void EndFrame()
        {
            keysDown.Clear(); keysUp.Clear();
            Array.Clear(mouseDown, 0, 3); Array.Clear(mouseUp, 0, 3);
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch t = touchList[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; touchList[i] = t;
            }
        }
        internal static void Reset()
        {
            axes.Clear(); keys.Clear(); keysDown.Clear(); keysUp.Clear(); touchList.Clear();
            Array.Clear(mouse, 0, 3); Array.Clear(mouseDown, 0, 3); Array.Clear(mouseUp, 0, 3); mousePos = Vector3.zero;
        }
    }

    /// <summary>Kept in memory; Save writes the file that the next process start reads.</summary>
    public static class PlayerPrefs
    {
        internal static readonly string FilePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static readonly Dictionary<string, object> prefs = Load();

        static Dictionary<string, object> Load()
        {
            var d = new Dictionary<string, object>();
            try
            {
                if (!File.Exists(FilePath)) return d;
                using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    string type = p.Value.GetProperty("type").GetString();
                    JsonElement v = p.Value.GetProperty("value");
                    d[p.Name] = type == "int" ? v.GetInt32() : type == "float" ? (object)v.GetSingle() : v.GetString();
                }
            }
            catch (Exception e) { Console.Error.WriteLine("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
            return d;
        }

        /// <summary>Reads the saved file again, as a new start of the program does.</summary>
        internal static void Reload()
        {
            prefs.Clear();
            foreach (KeyValuePair<string, object> kv in Load()) prefs[kv.Key] = kv.Value;
        }

        public static void Save()
        {
            var o = prefs.ToDictionary(kv => kv.Key, kv => new Dictionary<string, object>
            {
                ["type"] = kv.Value is int ? "int" : kv.Value is float ? "float" : "string", ["value"] = kv.Value
            });
            File.WriteAllText(FilePath, JsonSerializer.Serialize(o, new JsonSerializerOptions { WriteIndented = true }));
        }

        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetFloat(string key, float value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value ?? "";
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteKey(string key) => prefs.Remove(key);
        public static void DeleteAll() => prefs.Clear();
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, TextAsset> textCache = new Dictionary<string, TextAsset>();
        static readonly string[] textExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml" };

        internal static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim().Trim('/');
        internal static void Reset() { registered.Clear(); textCache.Clear(); }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        /// <summary>A registered asset of that type, else a TextAsset from Resources/&lt;path&gt;.json|.txt|.bytes, else null.</summary>
        public static Object Load(string path, Type systemType)
        {
            path = Normalize(path); systemType ??= typeof(Object);
            if (registered.TryGetValue(path, out Object o) && o && systemType.IsInstanceOfType(o)) return o;
            if (!systemType.IsAssignableFrom(typeof(TextAsset))) return null;
            if (textCache.TryGetValue(path, out TextAsset cached)) return cached;
            string baseDir = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (string ext in textExtensions)
            {
                string file = Path.Combine(baseDir, path + ext);
                if (!File.Exists(file)) continue;
                var ta = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                textCache[path] = ta;
                return ta;
            }
            return null;
        }
        public static void UnloadUnusedAssets() { }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public byte[] bytes => (byte[])data.Clone();
        /// <summary>The bytes as UTF-8 (a leading byte-order mark is dropped).</summary>
        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        [NonSerialized] internal byte[] data = new byte[0];
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>Takes PNG or JPEG bytes; the size is read from the image header.</summary>
        public bool LoadImage(byte[] bytes)
        {
            if (bytes == null || !ImageSize(bytes, out int w, out int h)) return false;
            data = bytes; width = w; height = h; return true;
        }
        internal static bool ImageSize(byte[] b, out int w, out int h)
        {
            w = h = 0;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19]; h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                return true;
            }
            if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < b.Length)
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    byte m = b[i + 1];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    { h = b[i + 5] << 8 | b[i + 6]; w = b[i + 7] << 8 | b[i + 8]; return true; }
                    i += 2 + (b[i + 2] << 8 | b[i + 3]);
                }
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture != null ? texture.name : "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    /// <summary>Plays nothing; keeps its state. A clip "plays" for its length of unscaled time.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute, playOnAwake = true;
        public float pitch = 1f;
        float _volume = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] float playStart, oneShotEnd = -1f;
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public bool isPlaying =>
            (playing && clip != null && (loop || Time.unscaledTime - playStart < clip.length)) || Time.unscaledTime < oneShotEnd;
        public float time => playing && clip != null && clip.length > 0 ? (Time.unscaledTime - playStart) % clip.length : 0f;
        public void Play() { if (clip == null) return; playing = true; playStart = Time.unscaledTime; }
        public void Stop() { playing = false; oneShotEnd = -1f; }
        public void Pause() { playing = false; }
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) oneShotEnd = Math.Max(oneShotEnd, Time.unscaledTime + c.length); }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public int renderQueue = 2000;
        public Material() { }
        public Material(Material source) { if (source != null) { color = source.color; renderQueue = source.renderQueue; name = source.name; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        /// <summary>The renderer's own material (a copy of the shared one made on first use).</summary>
        public Material material
        {
            get { if (_instance == null) { _instance = new Material(sharedMaterial) { name = (sharedMaterial?.name ?? "Default") + " (Instance)" }; } return _instance; }
            set { _instance = value; }
        }
        Material _instance;
    }
    public class MeshRenderer : Renderer { }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
        public bool orthographic;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main =>
            Host.liveObjects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>())
                .FirstOrDefault(c => c != null && c.enabled);
        public static Camera[] allCameras =>
            Host.liveObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).ToArray();

        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = Screen.width > 0 ? 2f * p.x / Screen.width - 1f : 0f, ny = Screen.height > 0 ? 2f * p.y / Screen.height - 1f : 0f;
            if (orthographic)
            {
                Vector3 o = transform.TransformPoint(new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane));
                return new Ray(o, transform.forward);
            }
            float th = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = transform.rotation * new Vector3(nx * th * aspect, ny * th, 1f);
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float nx, ny;
            if (orthographic) { nx = l.x / (orthographicSize * aspect); ny = l.y / orthographicSize; }
            else
            {
                float th = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                nx = l.z != 0 ? l.x / (l.z * th * aspect) : 0; ny = l.z != 0 ? l.y / (l.z * th) : 0;
            }
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // p.z is the depth along the camera's forward axis.
            Ray r = ScreenPointToRay(p);
            Vector3 fwd = transform.forward; float cos = Vector3.Dot(r.direction, fwd);
            return orthographic ? r.origin + fwd * (p.z - nearClipPlane) : transform.position + r.direction * (cos != 0 ? p.z / cos : 0);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public float scaleFactor = 1f;
        public bool overrideSorting;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }

    public static class Application
    {
        internal static RuntimePlatform RealPlatform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        internal static RuntimePlatform currentPlatform = RealPlatform;
        /// <summary>The real OS unless the host set another (Host.Platform).</summary>
        public static RuntimePlatform platform => currentPlatform;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => currentPlatform == RuntimePlatform.Android || currentPlatform == RuntimePlatform.IPhonePlayer;
        public static string persistentDataPath => AppContext.BaseDirectory;
        public static string dataPath => AppContext.BaseDirectory;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>Recorded as Host.QuitCalled; the process goes on.</summary>
        public static void Quit() { Host.QuitCalled = true; }
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class Screen
    {
        public const int DefaultWidth = 1920, DefaultHeight = 1080;
        public static int width { get; set; } = DefaultWidth;
        public static int height { get; set; } = DefaultHeight;
        public static float dpi => 96f;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
        internal static void Reset() { width = DefaultWidth; height = DefaultHeight; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    /// <summary>Writes to the console and keeps the lines in Host.LogMessages.</summary>
    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (Host.LogMessages) Host.LogMessages.Add(type == LogType.Log ? text : type + ": " + text);
            if (!Host.EchoLog) return;
            if (type == LogType.Log) Console.WriteLine(text); else Console.Error.WriteLine(type + ": " + text);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
    }

    /// <summary>A real download (HttpClient). isDone when it ends; error holds the failure text, else null.
    /// Usable as a coroutine yield: the coroutine resumes in the next frame, which waits for the download to end.</summary>
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<(byte[] bytes, string error)> task;
        byte[] _bytes = new byte[0];
        string _error;
        bool finished;
        Texture2D _texture;

        public string url { get; }
        public WWW(string url)
        {
            this.url = url;
            task = Task.Run(async () =>
            {
                try
                {
                    if (string.IsNullOrEmpty(url)) return (null, "Empty URL");
                    using HttpResponseMessage r = await client.GetAsync(url).ConfigureAwait(false);
                    byte[] b = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    return r.IsSuccessStatusCode ? (b, (string)null) : (b, (int)r.StatusCode + " " + r.ReasonPhrase);
                }
                catch (Exception e) { return (null, e.InnerException?.Message ?? e.Message); }
            });
        }

        public bool isDone
        {
            get
            {
                if (finished) return true;
                if (!task.IsCompleted) return false;
                (_bytes, _error) = task.Result; _bytes ??= new byte[0]; finished = true;
                return true;
            }
        }
        internal void Wait() { if (!isDone) { try { task.Wait(); } catch { } _ = isDone; } }
        public float progress => isDone ? 1f : 0f;
        public string error { get { Wait(); return _error; } }
        public byte[] bytes { get { Wait(); return _bytes; } }
        public string text { get { Wait(); return Encoding.UTF8.GetString(_bytes); } }
        /// <summary>The downloaded image; an 8x8 texture when the bytes are not an image (as Unity gives).</summary>
        public Texture2D texture
        {
            get
            {
                Wait();
                if (_texture == null) { _texture = new Texture2D(8, 8); _texture.LoadImage(_bytes); }
                return _texture;
            }
        }
        public void Dispose() { }
    }

    /// <summary>The Android bridge: no device here, so calls are recorded (Host.AndroidCalls) and answer default values.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public string className { get; }
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Host.AndroidCalls.Add(new Host.AndroidCall(className, "<init>", args, false));
        }
        private protected AndroidJavaObject(string className, bool record) { this.className = className; }
        public void Call(string methodName, params object[] args) => Host.AndroidCalls.Add(new Host.AndroidCall(className, methodName, args, false));
        public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return Answer<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) => Host.AndroidCalls.Add(new Host.AndroidCall(className, methodName, args, true));
        public T CallStatic<T>(string methodName, params object[] args) { CallStatic(methodName, args); return Answer<T>(methodName); }
        // The device's answer: the default value, unless a test set one in Host.AndroidAnswers.
        static T Answer<T>(string methodName) => Host.AndroidAnswers.TryGetValue(methodName, out object v) ? (T)v : default;
        public T Get<T>(string fieldName) => default;
        public T GetStatic<T>(string fieldName) => default;
        public void Set<T>(string fieldName, T value) { }
        public void SetStatic<T>(string fieldName, T value) { }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, false) { }
    }
}
