// Stand-in for Unity's engine: transforms with their parent chain, and UI rect transforms.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Stores the local pose of each transform and derives the world pose through the parent chain;
/// SetParent moves the transform between child lists, optionally keeps its world pose, then syncs
/// its game object.
/// </summary>
public class Transform : Component, IEnumerable
{
    internal Transform parentT;
    internal List<Transform> children = new List<Transform>();
    internal Vector3 lp, ls = Vector3.one;
    internal Quaternion lr = Quaternion.identity;

    public Transform parent => parentT;
    public Transform root => parentT ? parentT.root : this;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    public void SetParent(Transform p) => SetParent(p, true);

    public void SetParent(Transform p, bool worldPositionStays)
    {
        Vector3 wp = position, sc = lossyScale;
        Quaternion wr = rotation;
        if (parentT)
            parentT.children.Remove(this);
        parentT = p ? p : null;
        if (p)
            p.children.Add(this);
        if (worldPositionStays)
        {
            position = wp;
            rotation = wr;
            ls = Div(sc, p ? p.lossyScale : Vector3.one);
        }
        go.Sync();
    }

    static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z);

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 lossyScale => parentT ? Vector3.Scale(parentT.lossyScale, ls) : ls;
    public Vector3 position { get => parentT ? parentT.TransformPoint(lp) : lp; set => lp = parentT ? parentT.InverseTransformPoint(value) : value; }
    public Quaternion rotation { get => parentT ? parentT.rotation * lr : lr; set => lr = parentT ? Quaternion.Inverse(parentT.rotation) * value : value; }
    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 localEulerAngles => lr.eulerAngles;
    public Vector3 forward => rotation * Vector3.forward;

    public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);

    public void RotateAround(Vector3 point, Vector3 axis, float angle)
    {
        Quaternion q = Quaternion.AngleAxis(angle, axis);
        position = point + q * (position - point);
        rotation = q * rotation;
    }

    public Vector3 TransformPoint(Vector3 p)
    {
        p = lp + lr * Vector3.Scale(ls, p);
        return parentT ? parentT.TransformPoint(p) : p;
    }

    public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(lr) * ((parentT ? parentT.InverseTransformPoint(p) : p) - lp), ls);

    public Transform Find(string path)
    {
        Transform t = this;
        foreach (string part in path.Split('/'))
            if ((t = t.children.Find(c => c.go.name == part)) == null)
                return null;
        return t;
    }
}

public class RectTransform : Transform
{
    /// <summary>
    /// Plain fields here, unlike Unity, where these values are linked through the anchors and
    /// setting one changes the others.
    /// </summary>
    public Vector2 sizeDelta, anchoredPosition, offsetMin, offsetMax;
}
