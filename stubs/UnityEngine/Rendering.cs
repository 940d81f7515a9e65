// Part of the stand-in for Unity's engine: renderers, materials, meshes, textures, text and GUI (nothing is drawn).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Behaviour
    {
        public Material sharedMaterial;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        [NonSerialized] private bool mOwnMaterial;   // a copy made by Instantiate makes its own again

        // The renderer's own copy of its material, made on first use.
        public Material material
        {
            get
            {
                if (!mOwnMaterial && sharedMaterial != null)
                    sharedMaterial = new Material(sharedMaterial);
                mOwnMaterial = true;
                return sharedMaterial;
            }
            set { sharedMaterial = value; mOwnMaterial = true; }
        }

        // Whether the object's position is in the view of a camera that draws its layer.
        public bool isVisible
        {
            get
            {
                return mEnableCalled && Camera.allCameras.Any(c =>
                {
                    Vector3 v = c.WorldToViewportPoint(transform.position);
                    return (c.cullingMask & (1 << gameObject.layer)) != 0 && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1 && v.z >= c.nearClipPlane && v.z <= c.farClipPlane;
                });
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public void BakeMesh(Mesh mesh) { mesh.vertices = sharedMesh != null ? (Vector3[])sharedMesh.vertices.Clone() : new Vector3[0]; }
    }

    public class MeshFilter : Component { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public int renderQueue = 2000;
        private Dictionary<string, Color> mColors = new Dictionary<string, Color>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            mColors = new Dictionary<string, Color>(source.mColors);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Color GetColor(string property) { Color c; return mColors.TryGetValue(property, out c) ? c : new Color(0, 0, 0, 0); }
        public void SetColor(string property, Color value) { mColors[property] = value; }

        public void Lerp(Material start, Material end, float t)
        {
            foreach (string p in start.mColors.Keys.Union(end.mColors.Keys))
                SetColor(p, Color.Lerp(start.GetColor(p), end.GetColor(p), t));
        }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public int width, height;
        internal Color[] Pixels;
        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            Pixels = new Color[width * height];
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) : base(width, height) { }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : base(width, height) { }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color; }
        public void Apply() { }

        // Copies a block of the active render texture to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (rt != null && sx < rt.width && sy < rt.height)
                        SetPixel(destX + x, destY + y, rt.Pixels[sy * rt.width + sx]);
                }
        }

        // Baseline JPEG, 4:4:4, one uniform quantiser; Huffman codes of fixed length (4 bits DC, 8 bits AC).
        public byte[] EncodeToJPG()
        {
            const int Q = 4;
            List<byte> ac = new List<byte> { 0x00, 0xF0 };
            for (int r = 0; r < 16; r++)
                for (int sz = 1; sz <= 10; sz++)
                    ac.Add((byte)(r << 4 | sz));
            int[] acCode = new int[256];
            for (int i = 0; i < ac.Count; i++) acCode[ac[i]] = i;
            MemoryStream o = new MemoryStream();
            void Segment(int marker, params byte[] data)
            {
                o.Write(new byte[] { 0xFF, (byte)marker, (byte)((data.Length + 2) >> 8), (byte)(data.Length + 2) }, 0, 4);
                o.Write(data, 0, data.Length);
            }
            o.Write(new byte[] { 0xFF, 0xD8 }, 0, 2);
            byte[] dqt = new byte[65];
            Array.Fill(dqt, (byte)Q, 1, 64);
            Segment(0xDB, dqt);
            Segment(0xC0, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x11, 0, 2, 0x11, 0, 3, 0x11, 0);
            byte[] dht = new byte[17 + 12 + 17 + ac.Count];
            dht[4] = 12;
            for (int i = 0; i < 12; i++) dht[17 + i] = (byte)i;
            dht[29] = 0x10;
            dht[29 + 8] = (byte)ac.Count;
            ac.CopyTo(dht, 46);
            Segment(0xC4, dht);
            Segment(0xDA, 3, 1, 0, 2, 0, 3, 0, 0, 63, 0);
            int bits = 0, nbits = 0;
            void Put(int value, int n)
            {
                for (int i = n - 1; i >= 0; i--)
                {
                    bits = bits << 1 | (value >> i & 1);
                    if (++nbits == 8)
                    {
                        o.WriteByte((byte)bits);
                        if (bits == 0xFF) o.WriteByte(0);
                        bits = nbits = 0;
                    }
                }
            }
            void Coef(int v, out int size, out int code)
            {
                size = 0;
                for (int a = Math.Abs(v); a > 0; a >>= 1) size++;
                code = v < 0 ? v + (1 << size) - 1 : v;
            }
            int[] zz = { 0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
                35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };
            int[] prev = new int[3];
            double[] f = new double[64], t = new double[64], dct = new double[64], cs = new double[64];
            for (int i = 0; i < 64; i++) cs[i] = Math.Cos((2 * (i % 8) + 1) * (i / 8) * Math.PI / 16);
            for (int by = 0; by < height; by += 8)
                for (int bx = 0; bx < width; bx += 8)
                    for (int comp = 0; comp < 3; comp++)
                    {
                        for (int i = 0; i < 64; i++)
                        {
                            Color c = Pixels[(height - 1 - Math.Min(by + i / 8, height - 1)) * width + Math.Min(bx + i % 8, width - 1)];
                            float R = Mathf.Clamp01(c.r) * 255, G = Mathf.Clamp01(c.g) * 255, B = Mathf.Clamp01(c.b) * 255;
                            f[i] = comp == 0 ? 0.299 * R + 0.587 * G + 0.114 * B - 128 : comp == 1 ? -0.168736 * R - 0.331264 * G + 0.5 * B : 0.5 * R - 0.418688 * G - 0.081312 * B;
                        }
                        // separable DCT: along y into t[v * 8 + x], then along x into dct[v * 8 + u]
                        for (int i = 0; i < 64; i++)
                        {
                            t[i] = 0;
                            for (int k = 0; k < 8; k++) t[i] += f[k * 8 + i % 8] * cs[i / 8 * 8 + k];
                        }
                        for (int i = 0; i < 64; i++)
                        {
                            dct[i] = 0;
                            for (int k = 0; k < 8; k++) dct[i] += t[i / 8 * 8 + k] * cs[i % 8 * 8 + k];
                        }
                        int run = 0;
                        for (int k = 0; k < 64; k++)
                        {
                            int u = zz[k] % 8, v = zz[k] / 8, size, code;
                            int q = (int)Math.Round(dct[zz[k]] * (u == 0 ? Math.Sqrt(0.5) : 1) * (v == 0 ? Math.Sqrt(0.5) : 1) / 4 / Q);
                            if (k == 0)
                            {
                                Coef(q - prev[comp], out size, out code);
                                prev[comp] = q;
                                Put(size, 4);
                                Put(code, size);
                            }
                            else if (q == 0)
                                run++;
                            else
                            {
                                for (; run > 15; run -= 16) Put(acCode[0xF0], 8);
                                Coef(q, out size, out code);
                                Put(acCode[run << 4 | size], 8);
                                Put(code, size);
                                run = 0;
                            }
                        }
                        if (run > 0) Put(0, 8);
                    }
            if (nbits > 0) Put(0x7F, 8 - nbits);
            o.Write(new byte[] { 0xFF, 0xD9 }, 0, 2);
            return o.ToArray();
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Canvas : Behaviour { }

    // The screen is the console: a label is printed when it appears (it was not drawn the frame before).
    public static class GUI
    {
        private static int sFrame = -1;
        private static HashSet<string> sDrawn = new HashSet<string>(), sBefore = new HashSet<string>();

        public static void Label(Rect position, string text)
        {
            if (Time.frameCount != sFrame)
            {
                sBefore = Time.frameCount == sFrame + 1 ? sDrawn : new HashSet<string>();
                sDrawn = new HashSet<string>();
                sFrame = Time.frameCount;
            }
            if (sDrawn.Add(text) && !sBefore.Contains(text))
                Console.WriteLine("[GUI] " + text);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }
}
