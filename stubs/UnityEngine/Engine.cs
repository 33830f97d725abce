// Stand-in for Unity's engine: the frame loop, messages, time, input and scene loading, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static List<string> Log = new List<string>();
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static int building, frameCount;
        static Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        public static void AddScene(string name, Action build) => scenes.Add(new KeyValuePair<string, Action>(name, build));

        public static void Frame()
        {
            WWW.Settle();
            frameCount++;
            Time.now += Time.deltaTime;
            AsyncOperation op = loads.Find(o => o.allowSceneActivation);
            if (op != null)
                Activate(op);
            Each("Start");
            Each("FixedUpdate");
            Each("Update");
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.dead && b.go.activeInHierarchy)
                    foreach (Coroutine c in b.routines.ToArray())
                        if (c.frame != frameCount)
                            c.Step();
            Each("LateUpdate");
            Camera.RenderAll();
            Input.EndFrame();
            objects.RemoveAll(g => g.dead);
            behaviours.RemoveAll(b => b.dead);
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.live && !b.dead && b.started != (message == "Start"))
                {
                    b.started = true;
                    Send(b, message);
                }
        }

        public static void Pause(bool paused)
        {
            MonoBehaviour[] all = behaviours.FindAll(b => b.awoken && !b.dead && b.go.activeInHierarchy).ToArray();
            foreach (MonoBehaviour b in all)
                Send(b, "OnApplicationPause", paused);
            foreach (MonoBehaviour b in all)
                Send(b, "OnApplicationFocus", !paused);
        }

        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.dead = true;
                g.comps.ForEach(c => c.dead = true);
            }
            objects.Clear();
            behaviours.Clear();
            scenes.Clear();
            loads.Clear();
            building = frameCount = 0;
            Time.now = 0;
            Time.timeScale = 1;
            Input.EndFrame();
            Input.Reset();
            Log.Clear();
            PlatformState.Reset();
        }

        internal static AsyncOperation Load(int index, string name = null)
        {
            if (index < 0 || index >= scenes.Count)
                throw new ArgumentException("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
            AsyncOperation op = new AsyncOperation { scene = index };
            loads.Add(op);
            return op;
        }

        internal static AsyncOperation Load(string name) => Load(scenes.FindIndex(s => s.Key == name), name);

        static void Activate(AsyncOperation op)
        {
            loads.Remove(op);
            foreach (GameObject g in objects.ToArray())
                if (!g.tr.parentT && !g.keep)
                    g.Kill(false);
            building++;
            try
            {
                scenes[op.scene].Value();
            }
            finally
            {
                building--;
            }
            foreach (GameObject g in objects.ToArray())
                if (!g.tr.parentT)
                    g.Sync();
            op.isDone = true;
        }

        internal static bool Send(object target, string method, params object[] args)
        {
            args = args ?? new object[1];
            (Type, string, int) key = (target.GetType(), method, args.Length);
            if (!cache.TryGetValue(key, out MethodInfo m))
                for (Type t = key.Item1; t != null && m == null; t = t.BaseType)
                    cache[key] = m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        mi => mi.Name == method && !mi.ContainsGenericParameters && mi.GetParameters().Length == args.Length);
            if (m == null)
                return false;
            try
            {
                if (m.Invoke(target, args) is IEnumerator r && target is MonoBehaviour b)
                    b.StartCoroutine(r);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
            return true;
        }
    }

    public static class Time
    {
        internal const float Step = 1f / 30f;
        internal static double now;
        public static float timeScale = 1;

        /// <summary>
        /// deltaTime is always the fixed 1/30 s step times timeScale, and unscaledDeltaTime is
        /// always that step, unlike Unity, which measures both from real frame time.
        /// </summary>
        public static float deltaTime => Step * timeScale;
        public static float unscaledDeltaTime => Step;
    }

    public static class Input
    {
        static bool held, pressed;
        static float scroll;
        static List<KeyCode> keys = new List<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta => new Vector2(0, scroll);

        /// <summary>
        /// Only button 0 is ever reported down in this stub, unlike Unity, which also tracks the
        /// right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && pressed;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        public static void SetPointer(float x, float y) => mousePosition = new Vector3(x, y, 0);
        public static void PressKey(KeyCode key) => keys.Add(key);
        public static void SetScroll(float delta) => scroll = delta;

        public static void SetButton(bool down)
        {
            pressed |= down && !held;
            held = down;
        }

        internal static void EndFrame()
        {
            pressed = false;
            scroll = 0;
            keys.Clear();
        }

        internal static void Reset()
        {
            held = false;
            mousePosition = Vector3.zero;
        }
    }

    public class AsyncOperation
    {
        internal int scene;
        public bool allowSceneActivation = true;

        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.Load(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Engine.Load(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.Load(sceneName);
    }
}
