// Part of the stand-in for Unity's engine: renderers, materials, meshes, textures, text and GUI (nothing is drawn).
using System;
using System.Collections.Generic;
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
                // Only the object's position point is tested, not its bounds, so an object whose
                // centre is off screen counts as invisible even when part of it would show; Unity
                // uses the renderer's bounds.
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
        /// <summary>
        /// This never returns null, so a misspelt name still gives a shader, where Unity returns
        /// null for a shader it cannot find.
        /// </summary>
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
        /// <summary>
        /// The format and mipChain arguments are ignored, and every texture stores full Color
        /// pixels.
        /// </summary>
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
                    // With no active render texture nothing is copied, while Unity reads from the
                    // screen.
                    if (rt != null && sx < rt.width && sy < rt.height)
                        SetPixel(destX + x, destY + y, rt.Pixels[sy * rt.width + sx]);
                }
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
