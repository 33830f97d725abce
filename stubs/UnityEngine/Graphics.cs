// Stand-in for Unity's engine: textures, meshes, cameras, raycasts and the plain renderer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public class Texture : Object
    {
        internal Color[] px;
        internal Color fill;

        public int width { get; internal set; }
        public int height { get; internal set; }

        internal Color Get(int x, int y) { return px == null ? fill : px[y * width + x]; }

        internal Color[] Pixels()
        {
            if (px == null)
            {
                px = new Color[width * height];
                Array.Fill(px, fill);
            }
            return px;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The format and mipChain arguments are ignored, unlike Unity, which uses them to choose
        /// the pixel layout and whether mipmaps exist.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public Color GetPixel(int x, int y) { return Get((x % width + width) % width, (y % height + height) % height); }
        public Color[] GetPixels() { return (Color[])Pixels().Clone(); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels(), width * height); }
        /// <summary>
        /// Apply does nothing here, unlike Unity, where it uploads changed pixels to the GPU; this
        /// stub's pixels are read directly, so edits show at once.
        /// </summary>
        public void Apply() { }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) Pixels()[y * width + x] = color;
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; rt != null && y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int rx = (int)source.x + x, ry = (int)source.y + y;
                    if (rx >= 0 && ry >= 0 && rx < rt.width && ry < rt.height) SetPixel(destX + x, destY + y, rt.Get(rx, ry));
                }
            }
        }

        byte[] Encode(int quality)
        {
            byte[] raw = new byte[width * height * 4];
            for (int i = 0; i < raw.Length; i++)
            {
                Color c = Get(i / 4 % width, height - 1 - i / 4 / width);
                raw[i] = (byte)(Mathf.Clamp01(i % 4 == 0 ? c.r : i % 4 == 1 ? c.g : i % 4 == 2 ? c.b : c.a) * 255f + 0.5f);
            }
            MemoryStream ms = new MemoryStream();
            if (quality == 0) new ImageWriter().WritePng(raw, width, height, ColorComponents.RedGreenBlueAlpha, ms);
            else new ImageWriter().WriteJpg(raw, width, height, ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }

        public byte[] EncodeToPNG() { return Encode(0); }
        public byte[] EncodeToJPG(int quality = 75) { return Encode(Math.Max(quality, 1)); }

        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult img;
            try
            {
                img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            width = img.Width;
            height = img.Height;
            px = new Color[width * height];
            for (int i = 0; i < px.Length; i++)
            {
                int j = ((height - 1 - i / width) * width + i % width) * 4;
                px[i] = new Color(img.Data[j] / 255f, img.Data[j + 1] / 255f, img.Data[j + 2] / 255f, img.Data[j + 3] / 255f);
            }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, null); }

        /// <summary>
        /// The material is ignored and the source is only rescaled into dest, unlike Unity, which
        /// draws through the material's shader.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            if (dest == null || source == null) return;
            dest.fill = source.fill;
            dest.px = source.px == null ? null : new Color[dest.width * dest.height];
            for (int i = 0; dest.px != null && i < dest.px.Length; i++)
            {
                dest.px[i] = source.Get(i % dest.width * source.width / dest.width, i / dest.width * source.height / dest.height);
            }
        }
    }

    public class Shader : Object
    {
        internal static Dictionary<string, float> globals = new Dictionary<string, float>();

        public bool isSupported { get { return true; } }
        /// <summary>
        /// Any name yields a new shader here, unlike Unity, which returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
        public static float GetGlobalFloat(string name) { float v; globals.TryGetValue(name, out v); return v; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { }
    }

    public class Sprite : Object { }

    public class Mesh : Object
    {
        Vector3[] v = new Vector3[0];
        Color[] c = new Color[0];

        public Vector3[] vertices { get { return (Vector3[])v.Clone(); } set { v = (Vector3[])value.Clone(); } }
        public Color[] colors { get { return (Color[])c.Clone(); } set { c = (Color[])value.Clone(); } }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>
        /// Only BoxColliders are tested and there is no distance limit, unlike Unity, which tests
        /// every collider type.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            foreach (BoxCollider b in Object.FindObjectsOfType<BoxCollider>())
            {
                Transform tr = b.transform;
                Quaternion inv = Quaternion.Inverse(tr.rotation);
                Vector3 o = inv * (ray.origin - tr.position), d = inv * ray.direction;
                Vector3 lo = Vector3.Scale(b.center - b.size * 0.5f, tr.lossyScale), hi = Vector3.Scale(b.center + b.size * 0.5f, tr.lossyScale);
                float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, ll = { lo.x, lo.y, lo.z }, hh = { hi.x, hi.y, hi.z };
                float near = float.NegativeInfinity, far = b.enabled ? Mathf.Infinity : -1;
                for (int k = 0; k < 3; k++)
                {
                    float t1 = (ll[k] - oo[k]) / dd[k], t2 = (hh[k] - oo[k]) / dd[k];
                    if (dd[k] == 0 && (oo[k] - ll[k]) * (oo[k] - hh[k]) > 0) far = -1;
                    if (dd[k] == 0) continue;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near >= 0 && near <= far && (hitInfo.collider == null || near < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = b, distance = near, point = ray.origin + ray.direction * near };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;
        public float nearClipPlane = 0.3f;
        RenderTexture source;

        public static Camera main
        {
            get { return Array.Find(FindObjectsOfType<Camera>(), c => c.enabled && c.gameObject.tag == "MainCamera"); }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        float Tan { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 dir = transform.rotation * new Vector3((2f * pos.x / pixelWidth - 1f) * Tan * pixelWidth / pixelHeight, (2f * pos.y / pixelHeight - 1f) * Tan, 1f);
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((l.x * pixelHeight / (l.z * Tan * pixelWidth) + 1f) * 0.5f * pixelWidth, (l.y / (l.z * Tan) + 1f) * 0.5f * pixelHeight, l.z);
        }

        /// <summary>
        /// Only the background colour is drawn and meshes are never rendered, unlike Unity.
        /// </summary>
        public void Render()
        {
            if (source == null || source.width != pixelWidth || source.height != pixelHeight) source = new RenderTexture(pixelWidth, pixelHeight, 24);
            source.px = null;
            source.fill = backgroundColor;
            bool sent = false;
            foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
            {
                if (b.enabled && b.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
                {
                    sent = true;
                    Engine.Send(b, "OnRenderImage", source, targetTexture);
                }
            }
            if (!sent) Graphics.Blit(source, targetTexture);
        }

        internal static void RenderAll()
        {
            foreach (Camera c in FindObjectsOfType<Camera>())
            {
                if (c.enabled) c.Render();
            }
        }
    }
}
