// Stand-in for the Unity engine (UnityEngine): Time, Input, Screen, Application, PlayerPrefs, Camera, Rigidbody2D, AudioSource and the Android bridge (prints calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Runtime.deltaTime;
        public static float unscaledDeltaTime => Runtime.unscaledDeltaTime;
        public static float timeScale { get => Runtime.timeScale; set => Runtime.timeScale = Math.Max(0f, value); }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Runtime.inFrame && Runtime.keys.Contains(key);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280, whereas Unity reports the real screen or window size.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
        public static float dpi => 0f; // unknown, as on devices that cannot tell
    }

    public enum SystemLanguage
    {
        Arabic = 1, Chinese = 6, Dutch = 9, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23,
        Portuguese = 28, Russian = 30, Spanish = 34, Turkish = 37, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        static readonly Dictionary<string, SystemLanguage> sLanguages = new Dictionary<string, SystemLanguage>
        {
            ["ko"] = SystemLanguage.Korean, ["ja"] = SystemLanguage.Japanese, ["zh-Hans"] = SystemLanguage.ChineseSimplified,
            ["zh-Hant"] = SystemLanguage.ChineseTraditional, ["zh"] = SystemLanguage.Chinese, ["ar"] = SystemLanguage.Arabic,
            ["it"] = SystemLanguage.Italian, ["de"] = SystemLanguage.German, ["fr"] = SystemLanguage.French, ["tr"] = SystemLanguage.Turkish,
            ["nl"] = SystemLanguage.Dutch, ["pt"] = SystemLanguage.Portuguese, ["ru"] = SystemLanguage.Russian, ["es"] = SystemLanguage.Spanish,
            ["en"] = SystemLanguage.English
        };

        public static int targetFrameRate { get; set; } = -1;
        public static bool isEditor => false;
        public static void LoadLevel(int index) => Runtime.LoadLevel(index);
        public static void Quit() { PlayerPrefs.Save(); EngineHost.QuitRequested = true; }
        /// <summary>
        /// Only prints the address, whereas Unity opens it in the device's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("[url] " + url);

        // PERSISTENT_DATA_PATH, else a "persistent" folder beside the running program; created when missing.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                path = Path.GetFullPath(string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "persistent") : path);
                Directory.CreateDirectory(path);
                return path.TrimEnd(Path.DirectorySeparatorChar);
            }
        }

        // From CultureInfo.CurrentUICulture: the culture or its nearest parent that names a language.
        public static SystemLanguage systemLanguage
        {
            get
            {
                for (CultureInfo c = CultureInfo.CurrentUICulture; c.Name != ""; c = c.Parent)
                    if (sLanguages.TryGetValue(c.Name, out SystemLanguage language)) return language;
                return SystemLanguage.Unknown;
            }
        }
    }

    // Kept in persistentDataPath/PlayerPrefs.json; every change is written through; read again when the path changes.
    public static class PlayerPrefs
    {
        static string sPath;
        static Dictionary<string, object> sValues;

        static Dictionary<string, object> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (sValues != null && path == sPath) return sValues;
                sPath = path;
                sValues = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(path))
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                                sValues[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                return sValues;
            }
        }

        internal static void Forget() => sValues = null;
        static void Set(string key, object value) { Values[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            if (sValues != null) File.WriteAllText(sPath, JsonSerializer.Serialize(sValues));
        }
    }

    // Nothing is drawn: Render() does nothing. Camera.main is the first active camera.
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public void Render() { }
        public static Camera main
        {
            get
            {
                // Any enabled camera on an active object qualifies, whereas Unity's Camera.main
                // takes only a camera tagged MainCamera.
                var cameras = Runtime.roots.ToArray().SelectMany(r => r.GetComponentsInChildren<Camera>()).Where(c => c.enabled).ToList();
                return cameras.FirstOrDefault();
            }
        }
    }

    public class ParticleSystem : Component { }

    // No physics is simulated: the body keeps what it is given.
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
    }

    // Play prints "[sound] <clip name>".
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        public void Play()
        {
            if (clip == null) return;
            Console.Out.WriteLine("[sound] " + clip.name);
        }
        /// <summary>
        /// Does nothing because nothing plays, whereas Unity's Stop halts playback.
        /// </summary>
        public void Stop() { }
        internal override void EngineEnable() { if (playOnAwake) Play(); }
    }

    // No device is here: each call that would reach it prints "[share] <object>.<method>(<arguments>)"; GetStatic<string> gives the field's name.
    public class AndroidJavaObject
    {
        readonly string mText;
        /// <summary>
        /// Constructor arguments are ignored and only the class name is kept for printing, whereas
        /// Unity passes them to the Java constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { mText = className; }

        string Print(string method, object[] args)
        {
            string call = mText + "." + method + "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject o ? o.mText : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
            Console.Out.WriteLine("[share] " + call);
            return call;
        }
        /// <summary>
        /// Result types other than AndroidJavaObject or string come back as their default, so
        /// Call&lt;int&gt; gives 0 and Call&lt;bool&gt; gives false, whereas Unity returns what the
        /// Java call returns.
        /// </summary>
        static T Result<T>(string text) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(text) : typeof(T) == typeof(string) ? (T)(object)text : default(T);

        public void Call(string methodName, params object[] args) => Print(methodName, args);
        public T Call<T>(string methodName, params object[] args) => Result<T>(Print(methodName, args));
        public T CallStatic<T>(string methodName, params object[] args) => Result<T>(Print(methodName, args));
        public T GetStatic<T>(string fieldName) => Result<T>(typeof(T) == typeof(string) ? fieldName : mText + "." + fieldName);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
