// Stand-in for the Unity engine's player loop, input, time, screen, application and storage: Unity can't run here.
// Engine is the stand-in's own API: the host runs frames and feeds touches and keys through it.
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
    public static class Engine
    {
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Every live object, in the order of creation.</summary>
        public static IReadOnlyList<GameObject> objects => GameObject.all;

        /// <summary>Runs one frame of 1/60 s with these touches and this key pressed.</summary>
        public static void Frame(Touch[] touches = null, KeyCode key = KeyCode.None)
        {
            // Every frame lasts exactly 1/60 s, so Time advances the same on every run, where
            // Unity measures the real time between frames.
            Time.deltaTime = 1f / 60f;
            Time.time += Time.deltaTime;
            Input.current = touches ?? new Touch[0];
            Input.key = key;
            SceneManagement.SceneManager.Tick();
            MonoBehaviour[] live = GameObject.all.ToArray().SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.running).ToArray();
            foreach (MonoBehaviour b in live.Where(b => !b.started && b.running))
            {
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine)
                    b.StartCoroutine(routine);
            }
            // OnGUI is called once a frame here, where Unity may call it several times a frame,
            // once per GUI event.
            foreach (string message in new[] { "Update", null, "LateUpdate", "OnGUI" })
            {
                foreach (MonoBehaviour b in live.Where(b => b.started && b.running))
                {
                    if (message == null)
                        b.StepCoroutines();
                    else
                        Call(b, message);
                }
            }
            foreach (GameObject go in destroyQueue.ToArray())
                DestroyNow(go);
            destroyQueue.Clear();
            Input.current = new Touch[0];
            Input.key = KeyCode.None;
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * 60); i++)
                Frame();
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
                return;
            foreach (Transform child in go.transform.children.ToArray())
                DestroyNow(child.gameObject);
            foreach (Behaviour b in go.components.OfType<Behaviour>())
            {
                b.Sync(false);
                if (b.awoken)
                    Call(b, "OnDestroy");
            }
            go.destroyed = true;
            GameObject.all.Remove(go);
            go.transform.parentT?.children.Remove(go.transform);
        }

        internal static object Call(object target, string name)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(Object); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = m;
            }
            return m == null ? null : Invoke(m, target, null);
        }

        /// <summary>Like Unity, an exception in the game's code is logged and the frame goes on.</summary>
        internal static object Invoke(MethodBase m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed public fields, 1080 by 1920, where Unity's Screen reports the real display and
        /// can't be assigned.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;

        public static Resolution currentResolution => new Resolution { width = width, height = height };
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// Only three key codes exist here; Unity's KeyCode has one for every key.
    /// </summary>
    public enum KeyCode { None, Escape, S }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static Touch[] current = new Touch[0];
        internal static KeyCode key;

        public static int touchCount => current.Length;

        public static Touch[] touches => current;

        public static Touch GetTouch(int index) => current[index];

        public static bool GetKeyDown(KeyCode k) => key == k;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public enum RuntimePlatform { Android, IPhonePlayer }

    public enum SystemLanguage { Chinese, English, Unknown }

    public static class Application
    {
        /// <summary>PERSISTENT_DATA_PATH points it at another folder, so a run can start fresh.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "hex-puzzle");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath => AppContext.BaseDirectory;

        /// <summary>
        /// Always Android, where Unity gives the platform the player runs on; isShowingSplashScreen
        /// below is likewise always false.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static bool isShowingSplashScreen => false;

        public static SystemLanguage systemLanguage
        {
            get
            {
                string language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                // The culture's English name picks the value, such as English for en; any language
                // but the three here gives Unknown, where Unity's enum names many more.
                return language == "iv" || !Enum.TryParse(new CultureInfo(language).EnglishName, out SystemLanguage l) ? SystemLanguage.Unknown : l;
            }
        }

        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    /// <summary>Kept as a JSON object of strings in a file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;

        static string file => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, string> Data => data ??= File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;

        public static void SetInt(string key, int value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));

        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetString(string key, string value)
        {
            Data[key] = value;
            // Each change is written to disk at once, where Unity keeps changes in memory until
            // Save is called or the app quits.
            Save();
        }

        public static void DeleteKey(string key)
        {
            Data.Remove(key);
            Save();
        }

        public static void Save() => File.WriteAllText(file, JsonSerializer.Serialize(Data));
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>
        /// A TextAsset from the Resources folder beside the build, or a template that the host put
        /// under its inactive "Resources" object.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
                return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) };
            }
            GameObject root = GameObject.all.FirstOrDefault(g => g.name == "Resources" && g.transform.parentT is null);
            return root?.transform.Find(path)?.gameObject;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// The first Camera found, whatever its tag, where Unity's Camera.main is the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => (Camera)Object.FindObjectOfType(typeof(Camera));

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>Orthographic: the screen's middle is the camera's position.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect, c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }
    }

    public class Canvas : Behaviour
    {
    }

    /// <summary>There is no sign-in service here: Authenticate answers false at once.</summary>
    public class LocalUser
    {
        public void Authenticate(Action<bool> callback) => callback(false);
    }

    public static class Social
    {
        public static LocalUser localUser = new LocalUser();
    }

    public enum TextAnchor { UpperLeft }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>No renderer: a label is kept for the host to print.</summary>
    public static class GUI
    {
        public static string lastLabel;

        public static void Label(Rect position, string text, GUIStyle style) => lastLabel = text;
    }

    /// <summary>No renderer: writes a blank image; a relative path is under persistentDataPath, as on a phone.</summary>
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename, int superSize)
        {
            string path = Path.Combine(Application.persistentDataPath, filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            int w = Screen.width * superSize, h = Screen.height * superSize;
            // The file is written before the call returns, where Unity writes it at the end of the
            // current frame.
            using (FileStream stream = File.Create(path))
                new StbImageWriteSharp.ImageWriter().WritePng(new byte[w * h * 4], w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            Debug.Log("Screenshot saved to " + path);
        }
    }

    public enum TextureFormat { RGBA32 }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = false)
        {
            this.width = width;
            this.height = height;
        }

        public bool LoadImage(byte[] data)
        {
            // Only the size is kept, no pixels; data StbImageSharp can't read throws here, where
            // Unity's LoadImage returns false.
            StbImageSharp.ImageResult image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            width = image.Width;
            height = image.Height;
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is dropped, where Unity keeps it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = "sprite" };
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>No sound device: only the state.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        bool paused;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            paused = false;
        }

        public void Stop() => isPlaying = paused = false;

        public void Pause()
        {
            paused = isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying |= paused;
            paused = false;
        }
    }

    /// <summary>The phone's Java side is not here: plain objects.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string name;

        public AndroidJavaObject(string name)
        {
            this.name = name;
        }

        public T GetStatic<T>(string field) => (T)(object)new AndroidJavaObject(name + "." + field);

        public T CallStatic<T>(string method, params object[] args) => (T)(object)new AndroidJavaObject(name + "." + method + "()");

        public void Call(string method, params object[] args)
        {
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
