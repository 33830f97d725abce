// Stand-in for Unity's engine: platform, log, preferences, remote settings, resources and web requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11 }

    public static class Debug
    {
        static void Write(object message, bool error)
        {
            string line = message == null ? "Null" : message.ToString();
            lock (Engine.Log)
            {
                Engine.Log.Add(line);
            }
            (error ? Console.Error : Console.Out).WriteLine(line);
        }

        public static void Log(object message) { Write(message, false); }
        public static void LogError(object message) { Write(message, true); }
        public static void LogException(Exception exception) { Write(exception, true); }
    }

    public static class Application
    {
        static string data, cache;

        /// <summary>
        /// Always reports Android here, unlike Unity, which reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string persistentDataPath { get { return Made(data ?? Path.Combine(Directory.GetCurrentDirectory(), ".voxel", "data")); } set { data = value; } }
        public static string temporaryCachePath { get { return Made(cache ?? Path.Combine(Directory.GetCurrentDirectory(), ".voxel", "cache")); } set { cache = value; } }
        public static string streamingAssetsPath { get { return Made(Path.Combine(AppContext.BaseDirectory, "StreamingAssets")); } }

        static string Made(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Only logs the URL, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        internal static void Reset() { data = cache = null; }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size and dpi are fixed at 1080 by 1920 and 440 unless set, unlike Unity, which
        /// reports the real display and offers no setters for these.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 440;
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects { get { return true; } }
        public static string deviceModel { get; set; } = "Android device";
    }

    internal static class PlatformState
    {
        internal static void Reset()
        {
            PlayerPrefs.cache = null;
            RemoteSettings.values = new Dictionary<string, object>();
            Screen.width = 1080;
            Screen.height = 1920;
            Screen.dpi = 440;
            SystemInfo.deviceModel = "Android device";
            RenderTexture.active = null;
            Shader.globals.Clear();
            Application.Reset();
        }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> cache;
        static string file;

        static Dictionary<string, string> Prefs
        {
            get
            {
                string f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (cache == null || file != f)
                {
                    cache = new Dictionary<string, string>();
                    file = f;
                    foreach (string line in File.Exists(f) ? File.ReadAllLines(f) : new string[0])
                    {
                        string[] kv = line.Split('\t');
                        cache[Uri.UnescapeDataString(kv[0])] = Uri.UnescapeDataString(kv[1]);
                    }
                }
                return cache;
            }
        }

        static string Get(string key, char type)
        {
            string v;
            return Prefs.TryGetValue(key, out v) && v[0] == type ? v.Substring(1) : null;
        }

        static void Set(string key, string value)
        {
            Prefs[key] = value;
            // Every set writes the whole file at once, unlike Unity, which persists on Save or on
            // quitting.
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
        public static void SetInt(string key, int value) { Set(key, "i" + value); }
        public static void SetString(string key, string value) { Set(key, "s" + value); }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> p in Prefs)
            {
                sb.Append(Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value) + "\n");
            }
            File.WriteAllText(file, sb.ToString());
        }
    }

    public static class RemoteSettings
    {
        /// <summary>
        /// Values come only from this dictionary, unlike Unity, which fetches them from its remote
        /// service.
        /// </summary>
        public static Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue) { object v; return values.TryGetValue(key, out v) ? Convert.ToInt32(v) : defaultValue; }
        public static bool GetBool(string key, bool defaultValue) { object v; return values.TryGetValue(key, out v) ? Convert.ToBoolean(v) : defaultValue; }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset;
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (File.Exists(file + ".txt"))
            {
                return new TextAsset { name = Path.GetFileName(path), text = WWW.Decode(File.ReadAllBytes(file + ".txt")) };
            }
            foreach (string ext in new[] { ".png", ".jpg" })
            {
                Texture2D tex = new Texture2D(2, 2) { name = Path.GetFileName(path) };
                if (File.Exists(file + ext) && tex.LoadImage(File.ReadAllBytes(file + ext)))
                {
                    return tex;
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        /// <summary>
        /// Loads synchronously and is done on return, unlike Unity, where the request completes
        /// over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path), isDone = true }; }
        public static void UnloadUnusedAssets() { }
    }

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<Task> running = new List<Task>();
        volatile bool done;
        byte[] data;
        public string url;
        public string error;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                lock (running)
                {
                    running.Add(Task.Run(Fetch));
                }
                return;
            }
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            try
            {
                data = File.ReadAllBytes(path.StartsWith("//") ? path.TrimStart('/').Insert(0, "/") : path);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }

        async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage r = await client.GetAsync(url))
                {
                    data = await r.Content.ReadAsByteArrayAsync();
                    error = (int)r.StatusCode >= 400 ? (int)r.StatusCode + " " + r.ReasonPhrase : null;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }

        // Each new request gets up to 2 s of real time before the next frame, as a quick network would; a slower one ends later in game time.
        internal static void Settle()
        {
            Task[] all;
            lock (running)
            {
                all = running.ToArray();
                running.Clear();
            }
            Task.WaitAll(all, 2000);
        }

        internal static string Decode(byte[] b) { return Encoding.UTF8.GetString(b).TrimStart('\uFEFF'); }

        public bool isDone { get { return done; } }
        public override bool keepWaiting { get { return !done; } }
        public byte[] bytes { get { return data ?? new byte[0]; } }
        public string text { get { return Decode(bytes); } }
        public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
        public void Dispose() { }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Only logs the event, unlike Unity, which sends it to its analytics service.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, object> p in eventData ?? new Dictionary<string, object>())
            {
                parts.Add(p.Key + "=" + p.Value);
            }
            Debug.Log("Analytics " + customEventName + " " + string.Join(" ", parts));
        }
    }
}
