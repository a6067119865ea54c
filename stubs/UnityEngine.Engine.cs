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
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0; _timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    /// <summary>Input state as the host set it for the frame (see Host.SetKey, SetMouseButton, ...).</summary>
    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        internal static readonly bool[] mouse = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        internal static readonly List<Touch> touchList = new List<Touch>();
        internal static Vector3 mousePos;

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// A button index outside 0 to 2 gives false here, where Unity throws an ArgumentException
        /// for an invalid mouse button index.
        /// </summary>
        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && mouse[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && mouseDown[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && mouseUp[button];
        public static Vector3 mousePosition => mousePos;
        public static int touchCount => touchList.Count;
        public static Touch GetTouch(int index) => touchList[index];
        public static Touch[] touches => touchList.ToArray();

        /// <summary>End of frame: down/up flags clear; began/moved touches become stationary, ended ones go.</summary>
        internal static void EndFrame()
        {
            keysDown.Clear();
            Array.Clear(mouseDown, 0, 3); Array.Clear(mouseUp, 0, 3);
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch t = touchList[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; touchList[i] = t;
            }
        }
        internal static void Reset()
        {
            axes.Clear(); keys.Clear(); keysDown.Clear(); touchList.Clear();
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
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value ?? "";
        public static bool HasKey(string key) => prefs.ContainsKey(key);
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
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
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
            // Only the width and height are read from the PNG or JPEG header; the bytes are stored
            // as given and never decoded into pixels, unlike Unity, which decodes the image into
            // the texture.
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
    }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        AudioClip() { }
    }

    /// <summary>Plays nothing; keeps its state. A clip "plays" for its length of unscaled time.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        [NonSerialized] bool playing;
        [NonSerialized] float playStart, oneShotEnd = -1f;
        /// <summary>
        /// No AudioClip here can get samples or a frequency, so every clip has a length of 0; a
        /// Play without loop therefore reports not playing at once, unlike Unity, where the clip
        /// plays for its real length.
        /// </summary>
        public bool isPlaying =>
            (playing && clip != null && (loop || Time.unscaledTime - playStart < clip.length)) || Time.unscaledTime < oneShotEnd;
        public void Play() { if (clip == null) return; playing = true; playStart = Time.unscaledTime; }
        public void Stop() { playing = false; oneShotEnd = -1f; }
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

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, orthographicSize = 5f;
        public bool orthographic;
        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main =>
            Host.liveObjects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>())
                .FirstOrDefault(c => c != null && c.enabled);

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
    }

    /// <summary>
    /// No members here, unlike Unity's Canvas, which has a render mode, sorting order and other
    /// settings.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1, WindowsPlayer = 2, Android = 11,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        internal static RuntimePlatform RealPlatform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        internal static RuntimePlatform currentPlatform = RealPlatform;
        /// <summary>The real OS unless the host set another (Host.Platform).</summary>
        public static RuntimePlatform platform => currentPlatform;
        /// <summary>Recorded as Host.QuitCalled; the process goes on.</summary>
        public static void Quit() { Host.QuitCalled = true; }
    }

    public static class Screen
    {
        public const int DefaultWidth = 1920, DefaultHeight = 1080;
        public static int width { get; set; } = DefaultWidth;
        public static int height { get; set; } = DefaultHeight;
        internal static void Reset() { width = DefaultWidth; height = DefaultHeight; }
    }

    public enum LogType { Error, Warning, Log, Exception }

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
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
    }

    /// <summary>A real download (HttpClient). isDone when it ends; error holds the failure text, else null.
    /// Usable as a coroutine yield: the coroutine resumes in the next frame, which waits for the download to end.</summary>
    public sealed class WWW : IDisposable
    {
        /// <summary>
        /// Every download here fails after 10 seconds, unlike Unity's WWW, which has no timeout of
        /// its own.
        /// </summary>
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
        public string error { get { Wait(); return _error; } }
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
        private protected AndroidJavaObject(string className, bool record) { this.className = className; }
        public void Call(string methodName, params object[] args) => Host.AndroidCalls.Add(new Host.AndroidCall(className, methodName, args, false));
        public void CallStatic(string methodName, params object[] args) => Host.AndroidCalls.Add(new Host.AndroidCall(className, methodName, args, true));
        public T CallStatic<T>(string methodName, params object[] args) { CallStatic(methodName, args); return Answer<T>(methodName); }
        // The device's answer: the default value, unless a test set one in Host.AndroidAnswers.
        static T Answer<T>(string methodName) => Host.AndroidAnswers.TryGetValue(methodName, out object v) ? (T)v : default;
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, false) { }
    }
}
