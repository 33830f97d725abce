// Stand-in for Unity's engine: objects, game objects, components, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

[Flags]
public enum HideFlags { HideAndDontSave = 61 }

public enum KeyCode
{
    Escape = 27,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
}

public class SerializeField : Attribute { }
public class HideInInspector : Attribute { }
public class ExecuteInEditMode : Attribute { }

public class Object
{
    internal bool dead;
    string objName;
    public HideFlags hideFlags;

    public virtual string name { get => objName; set => objName = value; }

    public static bool operator ==(Object a, Object b) => a && b ? ReferenceEquals(a, b) : (bool)a == (bool)b;
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => (object)o != null && !o.dead;

    public static void DestroyImmediate(Object obj) => Destroy(obj);

    /// <summary>
    /// Destruction happens at once in this stub, so DestroyImmediate is the same call. In Unity,
    /// Destroy is delayed until after the current frame's update loop.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (!obj)
            return;
        if (obj is GameObject g)
            g.Kill(true);
        else if (obj is Transform)
            Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
        else if (obj is Component c)
        {
            c.Kill();
            c.go.comps.Remove(c);
        }
        else
            obj.dead = true;
    }

    public static void DontDestroyOnLoad(Object obj)
    {
        GameObject g = obj is Component c ? c.go : obj as GameObject;
        // For a child object this stub keeps its whole root hierarchy. Unity accepts only root
        // game objects, or components on them, and warns otherwise.
        if (g)
            g.tr.root.go.keep = true;
    }

    /// <summary>
    /// Only components are gathered, so FindObjectsOfType&lt;GameObject&gt;() gives an empty array
    /// in this stub. Unity returns the active game objects.
    /// </summary>
    public static T[] FindObjectsOfType<T>() where T : Object
    {
        List<T> list = new List<T>();
        foreach (GameObject g in Engine.objects)
            if (!g.dead && g.activeInHierarchy)
                list.AddRange(g.GetComponents<T>());
        return list.ToArray();
    }

    public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

    public static T Instantiate<T>(T original, Transform parent) where T : Object
    {
        Component sc = original as Component;
        GameObject src = sc ? sc.go : original as GameObject;
        if (!src)
        {
            Object o = (Object)original.MemberwiseClone();
            o.dead = false;
            return (T)o;
        }
        Dictionary<Object, Object> map = new Dictionary<Object, Object>();
        GameObject copy = CloneTree(src, null, map);
        // Every instance field declared on a copied component's own classes is copied, private
        // ones included, and references to objects in the copied tree are pointed at their copies.
        // Unity's Instantiate copies only the fields it serializes.
        foreach (KeyValuePair<Object, Object> pair in map)
            for (Type t = pair.Key.GetType(); pair.Key is Component && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map, true));
        copy.name = src.name + "(Clone)";
        if (parent)
            copy.tr.SetParent(parent, false);
        copy.Sync();
        return sc ? (T)map[sc] : (T)(Object)copy;
    }

    static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
    {
        GameObject g = new GameObject(src.name, src.tr is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
        g.self = src.self;
        g.tag = src.tag;
        g.hideFlags = src.hideFlags;
        g.tr.lp = src.tr.lp;
        g.tr.lr = src.tr.lr;
        g.tr.ls = src.tr.ls;
        map[src] = g;
        map[src.tr] = g.tr;
        if (parent)
        {
            g.tr.parentT = parent;
            parent.children.Add(g.tr);
        }
        for (int i = 1; i < src.comps.Count; i++)
        {
            Component c = g.Add(src.comps[i].GetType());
            if (c is Behaviour b)
                b.on = ((Behaviour)src.comps[i]).on;
            map[src.comps[i]] = c;
        }
        foreach (Transform t in src.tr.children)
            CloneTree(t.go, g.tr, map);
        return g;
    }

    static object Remap(object v, Dictionary<Object, Object> map, bool deep)
    {
        if (v is Object o)
            return map.TryGetValue(o, out Object m) ? m : v;
        if (!deep || v == null || v is string)
            return v;
        if (v is Array a && a.Rank == 1)
        {
            Array c = (Array)a.Clone();
            for (int i = 0; i < c.Length; i++)
                c.SetValue(Remap(c.GetValue(i), map, false), i);
            return c;
        }
        Type t = v.GetType();
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            IList c = (IList)Activator.CreateInstance(t);
            foreach (object e in (IList)v)
                c.Add(Remap(e, map, false));
            return c;
        }
        return v is ICloneable k ? k.Clone() : v;
    }
}

public sealed class GameObject : Object
{
    internal List<Component> comps = new List<Component>();
    internal Transform tr;
    internal bool self = true, keep, dying;
    /// <summary>
    /// Any string can be stored here in this stub. Unity's tag setter throws for a tag that is not
    /// defined in the project.
    /// </summary>
    public string tag = "Untagged";

    public GameObject() : this("New Game Object") { }

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        comps.Add(tr = new Transform());
        tr.go = this;
        Engine.objects.Add(this);
        foreach (Type t in components)
            AddComponent(t);
    }

    public Transform transform => tr;
    public GameObject gameObject => this;
    public bool activeSelf => self;

    public bool activeInHierarchy
    {
        get
        {
            for (Transform t = tr; (object)t != null; t = t.parentT)
                if (!t.go.self)
                    return false;
            return true;
        }
    }

    public void SetActive(bool value)
    {
        if (self != value && !dead)
        {
            self = value;
            Sync();
        }
    }

    internal void Sync()
    {
        if (dead)
            return;
        foreach (Component c in comps.ToArray())
            if (c is MonoBehaviour b)
            {
                Wake(b);
                if (!activeInHierarchy)
                    b.StopAllCoroutines();
            }
        foreach (Transform t in tr.children.ToArray())
            t.go.Sync();
    }

    void Wake(MonoBehaviour b)
    {
        if (!b.awoken && !b.dead && Engine.building == 0 && activeInHierarchy)
        {
            b.awoken = true;
            Engine.Send(b, "Awake");
        }
        b.Refresh();
    }

    internal void Kill(bool detach)
    {
        if (dying)
            return;
        dying = true;
        foreach (Component c in comps.ToArray())
            c.Kill();
        foreach (Transform t in tr.children.ToArray())
            t.go.Kill(false);
        if (detach && tr.parentT)
            tr.parentT.children.Remove(tr);
        dead = true;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        if (type == typeof(RectTransform) && !(tr is RectTransform))
        {
            RectTransform r = new RectTransform { go = this, lp = tr.lp, lr = tr.lr, ls = tr.ls, parentT = tr.parentT, children = tr.children };
            foreach (Transform t in r.children)
                t.parentT = r;
            if (r.parentT)
                r.parentT.children[r.parentT.children.IndexOf(tr)] = r;
            tr.dead = true;
            comps[0] = tr = r;
        }
        if (typeof(Transform).IsAssignableFrom(type))
            return tr;
        Component c = Add(type);
        if (c is MonoBehaviour b)
            Wake(b);
        return c;
    }

    internal Component Add(Type type)
    {
        Component c = (Component)Activator.CreateInstance(type, true);
        c.go = this;
        comps.Add(c);
        if (c is MonoBehaviour b)
            Engine.behaviours.Add(b);
        return c;
    }

    public T GetComponent<T>()
    {
        T[] all = GetComponents<T>();
        return all.Length > 0 ? all[0] : default(T);
    }

    public Component GetComponent(Type type) => comps.Find(c => type.IsInstanceOfType(c) && !c.dead);

    public T[] GetComponents<T>()
    {
        List<T> list = new List<T>();
        foreach (Component c in comps)
            if (c is T t && !c.dead)
                list.Add(t);
        return list.ToArray();
    }

    /// <summary>
    /// This stub sends even when the game object is inactive, and it stays silent when no component
    /// has the method. Unity skips inactive game objects and, by default, logs an error when there
    /// is no receiver.
    /// </summary>
    public void SendMessage(string methodName, object value)
    {
        foreach (Component c in comps.ToArray())
            if (c is MonoBehaviour && !c.dead && !Engine.Send(c, methodName, value))
                Engine.Send(c, methodName);
    }

    public static GameObject Find(string name)
    {
        string[] parts = name.Split('/');
        foreach (GameObject g in Engine.objects.ToArray())
        {
            if (g.dead || !g.activeInHierarchy)
                continue;
            Transform t = g.tr;
            int i = parts.Length - 1;
            for (; i >= 0 && t && parts[i] == t.go.name; i--)
                t = t.parentT;
            if (i < 0 || (i == 0 && parts[0].Length == 0 && !t))
                return g;
        }
        return null;
    }
}

public class Component : Object
{
    internal GameObject go;

    public GameObject gameObject => go;
    public Transform transform => go.tr;
    public override string name { get => go.name; set => go.name = value; }
    public string tag => go.tag;

    public T GetComponent<T>() => go.GetComponent<T>();
    public T[] GetComponents<T>() => go.GetComponents<T>();

    internal virtual void Kill() => dead = true;
}

public class Behaviour : Component
{
    internal bool on = true;

    public bool enabled
    {
        get => on;
        set
        {
            on = value;
            (this as MonoBehaviour)?.Refresh();
        }
    }

    public bool isActiveAndEnabled => on && go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, live, started;
    internal List<Coroutine> routines = new List<Coroutine>();

    internal void Refresh()
    {
        bool want = awoken && on && !dead && go.activeInHierarchy;
        if (want != live)
        {
            live = want;
            Engine.Send(this, want ? "OnEnable" : "OnDisable");
        }
    }

    internal override void Kill()
    {
        if (live)
        {
            live = false;
            Engine.Send(this, "OnDisable");
        }
        StopAllCoroutines();
        if (awoken)
            Engine.Send(this, "OnDestroy");
        dead = true;
    }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (dead || !go.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            return null;
        }
        Coroutine c = new Coroutine { owner = this, frame = Engine.frameCount };
        c.stack.Push(routine);
        routines.Add(c);
        c.Step();
        return c;
    }

    public void StopAllCoroutines()
    {
        foreach (Coroutine c in routines.ToArray())
            c.Stop();
    }
}

public sealed class WaitForSeconds
{
    internal float seconds;

    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public abstract class CustomYieldInstruction
{
    public abstract bool keepWaiting { get; }
}

public sealed class WaitUntil : CustomYieldInstruction
{
    Func<bool> predicate;

    public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

    public override bool keepWaiting => !predicate();
}

public sealed class Coroutine
{
    internal MonoBehaviour owner;
    internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal int frame;
    internal bool done;
    object wait;
    double until;

    internal void Stop()
    {
        done = true;
        owner.routines.Remove(this);
    }

    bool Ready()
    {
        if (wait is WaitForSeconds)
            return Time.now >= until - 1e-6;
        if (wait is CustomYieldInstruction c)
            return !c.keepWaiting;
        if (wait is Coroutine r)
            return r.done;
        return !(wait is AsyncOperation a) || a.isDone;
    }

    internal void Step()
    {
        try
        {
            if (done || !Ready())
                return;
            wait = null;
            while (stack.Count > 0)
            {
                bool more = stack.Peek().MoveNext();
                if (done)
                    return;
                if (!more)
                    stack.Pop();
                else if (stack.Peek().Current is IEnumerator e)
                    stack.Push(e);
                else
                {
                    wait = stack.Peek().Current;
                    if (wait is WaitForSeconds w)
                        until = Time.now + w.seconds;
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
        Stop();
    }
}
