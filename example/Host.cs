// The host's commands: the player's fingers, keys and buttons, and a text stand-in for the screen.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    // Set: frames keep to the clock (1/30 s each) as on a device, so downloads end within a wait.
    public static bool realTime;
    /// <summary>
    /// Paces frames: next is when the following frame is due, in milliseconds on this clock, and is
    /// only slept towards when realTime is set.
    /// </summary>
    static Stopwatch clock = Stopwatch.StartNew();
    static double next;

    public static void Start(string server)
    {
        // A trailing "/" on server is dropped, so the catalogue path is joined with exactly one
        // slash.
        Jsonkey.headUrl = server.TrimEnd('/') + "/services/voxelColoring3D/items?endCursor=";
        // The scene builders go to Engine before LoadScene names the first scene; six frames then
        // run.
        Scenes.Register();
        SceneManager.LoadScene("Loading");
        Frames(6);
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            Engine.Frame();
            // The due time moves on about 33.3 ms (1000/30) a frame but never lags the clock:
            // after a 50 ms frame, next becomes now and no sleep follows, so lost time is not
            // caught up later by faster frames.
            next = Math.Max(next + 1000.0 / 30, clock.Elapsed.TotalMilliseconds);
            if (realTime)
            {
                Thread.Sleep((int)Math.Max(0, next - clock.Elapsed.TotalMilliseconds));
            }
        }
    }

    /// <summary>
    /// Invariant culture, so "0.5" is a half on any locale; a bad number throws FormatException,
    /// which Do reports as a bad command.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // Runs a command line; returns what to print, null for quit.
    public static string Do(string line)
    {
        string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string result = "ok";
        try
        {
            switch (a.Length == 0 ? "" : a[0])
            {
                case "": return "";
                // Seconds become frames at 30 a second, rounded up, less 1e-4 so float error just
                // above a whole count adds no frame: "wait 0.01" runs one frame, "wait 2" sixty.
                // No settling frames follow.
                case "wait": Frames((int)Math.Ceiling(F(a[1]) * 30 - 1e-4)); return result;
                case "tap": Touch(F(a[1]), F(a[2]), 0, null); break;
                case "longpress": Touch(F(a[1]), F(a[2]), 30, null); break;
                case "drag": Touch(F(a[1]), F(a[2]), 0, new Vector2(F(a[3]), F(a[4]))); break;
                case "scroll": Input.SetScroll(F(a[1])); break;
                case "tapvoxel": result = TapVoxel($"Voxel ({a[1]}, {a[2]}, {a[3]})"); break;
                // Everything after the five letters of "press" is the name, so a name or path may
                // contain spaces.
                case "press": result = Press(line.Trim().Substring(5).Trim()); break;
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); break;
                case "pause": Engine.Pause(true); break;
                case "resume": Engine.Pause(false); break;
                case "tree": return Tree();
                case "quit": return null;
                default: return "unknown command: " + line;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            // Missing arguments, unparsable numbers and unknown key names end here; any other
            // exception reaches the caller.
            return "bad command: " + line;
        }
        // Input commands get three more frames so their effect shows before the reply.
        Frames(3);
        return result;
    }

    // Finger down at (x, y), held `hold` frames, moved to `to` in ten frames if given, then up.
    static void Touch(float x, float y, int hold, Vector2? to)
    {
        // The pointer moves before the button goes down, so the press frame already has the
        // position; Frames(1 + hold) is that frame plus the hold.
        Input.SetPointer(x, y);
        Input.SetButton(true);
        Frames(1 + hold);
        for (int i = 1; to != null && i <= 10; i++)
        {
            // Step i is i tenths of the way: from (0, 0) to (100, 50) the finger passes (10, 5),
            // (20, 10) and on to (100, 50), one frame each.
            Input.SetPointer(x + (to.Value.x - x) * i / 10, y + (to.Value.y - y) * i / 10);
            Frames(1);
        }
        Input.SetButton(false);
        Frames(1);
    }

    // Taps the voxel where the camera sees it: its centre, else a face's middle.
    static string TapVoxel(string name)
    {
        GameObject v = GameObject.Find(name);
        Camera cam = Camera.main;
        Vector3[] offsets = { Vector3.zero, Vector3.up, Vector3.down, Vector3.left, Vector3.right, Vector3.forward, Vector3.back };
        string seen = "nothing";
        for (int i = 0; v != null && cam != null && i < offsets.Length; i++)
        {
            // Face points lie 0.45 from the centre along world axes, not the voxel's own, and are
            // tried only after the centre fails.
            Vector3 p = cam.WorldToScreenPoint(v.transform.position + offsets[i] * 0.45f);
            RaycastHit hit;
            // Tapped only when the point is in front of the camera and the ray through it hits
            // this voxel's collider first.
            if (p.z > 0 && Physics.Raycast(cam.ScreenPointToRay(p), out hit))
            {
                if (hit.collider.gameObject == v)
                {
                    Touch(p.x, p.y, 0, null);
                    return $"tapped {name} at ({p.x:0}, {p.y:0})";
                }
                // Only the centre's blocker is reported.
                seen = i == 0 ? hit.collider.name : seen;
            }
        }
        return name + (v == null ? ": not found" : ": behind " + seen + ", not tapped");
    }

    // An active object by name or path; a path part may be a child index, and "(Clone)" may be left out.
    public static GameObject Find(string path)
    {
        // "(Clone)" is tried only after the exact string fails and is added to the whole string,
        // so in a path it attaches to the last part.
        GameObject g = GameObject.Find(path) ?? GameObject.Find(path + "(Clone)");
        string[] parts = path.Split('/');
        // Otherwise the first part is resolved through this method, so it must be active, and the
        // rest is walked as child names or, failing that, child indexes: "HomeCanvas/AllList/0" is
        // AllList's first child.
        Transform t = g?.transform ?? (parts.Length > 1 ? Find(parts[0])?.transform : null);
        for (int i = 1; g == null && t != null && i < parts.Length; i++)
        {
            int n;
            t = t.Find(parts[i]) ?? (int.TryParse(parts[i], out n) && n < t.childCount ? t.GetChild(n) : null);
        }
        // Transform.Find and GetChild also reach inactive children, hence the activeInHierarchy
        // check.
        return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
    }

    static bool Hidden(Transform t) => t != null && (t.GetComponent<Canvas>()?.enabled == false || Hidden(t.parent));

    // Presses the Button (if interactable) or Toggle (on if in a group, else flipped) of an object on screen.
    public static string Press(string name)
    {
        GameObject g = Find(name);
        Button b = g?.GetComponent<Button>();
        Toggle toggle = g?.GetComponent<Toggle>();
        if (g == null || Hidden(g.transform))
        {
            return name + ": not on screen";
        }
        if (b != null && b.interactable)
        {
            b.onClick.Invoke();
            return "pressed " + name;
        }
        if (toggle != null)
        {
            // Changing isOn raises the toggle's value-changed event, which a Wire on it listens
            // to; a grouped toggle that is already on stays on and raises nothing.
            toggle.isOn = toggle.group != null || !toggle.isOn;
            return name + (toggle.isOn ? " on" : " off");
        }
        return name + (b != null ? ": not interactable" : ": no button or toggle");
    }

    // The screen: every active object, indented, with its notable state.
    public static string Tree()
    {
        StringBuilder sb = new StringBuilder();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
        {
            Node(t, 0, sb);
        }
        return sb.ToString().TrimEnd();
    }

    static void Node(Transform t, int depth, StringBuilder sb)
    {
        T C<T>() => t.GetComponent<T>();
        Text text = C<Text>();
        Toggle toggle = C<Toggle>();
        Color c = C<Image>()?.color ?? Color.white;
        Sprite sprite = C<Image>()?.sprite;
        Texture tex = C<RawImage>()?.texture;
        ListItemBase cell = C<ListItemBase>();
        // A switched-off Canvas keeps its own line, marked "(canvas off)", but lists no children.
        bool hidden = C<Canvas>()?.enabled == false;
        // An inactive object prints nothing, and neither does its branch.
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        // Each part shows only when it applies; colour channels go through (int)(c * 255), so r 1,
        // g 0.5, b 0 prints #FF7F00.
        sb.Append(' ', depth * 2).Append(t.name)
            .Append(text == null || text.text == "" ? "" : " \"" + text.text + "\"")
            .Append(toggle == null ? "" : toggle.isOn ? " [on]" : " [off]")
            .Append(C<Button>() == null ? "" : C<Button>().interactable ? " [button]" : " [button, disabled]")
            .Append(c == Color.white ? "" : string.Format(" color=#{0:X2}{1:X2}{2:X2}", (int)(c.r * 255), (int)(c.g * 255), (int)(c.b * 255)))
            .Append(sprite == null ? "" : " sprite=" + sprite.name)
            .Append(tex == null ? "" : " texture=" + tex.width + "x" + tex.height)
            .Append(C<CanvasGroup>() == null ? "" : " alpha=" + C<CanvasGroup>().alpha.ToString("0.##", CultureInfo.InvariantCulture))
            .Append(cell == null ? "" : " item=" + ((Scenes.Field(cell.GetType(), "_info").GetValue(cell) as ItemInfo)?.RawName ?? "none"))
            .Append(hidden ? " (canvas off)" : "");
        // Inactive children count as "hidden" and groups are sorted by name, e.g. counts 3 and 5
        // print "3 A, 5 B"; setting hidden is what stops the per-voxel lines.
        if (t.GetComponent<MVVoxModel>() != null)
        {
            // A model: its voxels counted by material, not a line each.
            sb.Append(" voxels: " + string.Join(", ", t.Cast<Transform>().GroupBy(v => v.gameObject.activeSelf ? v.GetComponent<Renderer>().material.name : "hidden")
                .OrderBy(g => g.Key).Select(g => g.Count() + " " + g.Key)));
            hidden = true;
        }
        sb.AppendLine();
        foreach (Transform child in t)
        {
            if (!hidden)
            {
                Node(child, depth + 1, sb);
            }
        }
    }
}
