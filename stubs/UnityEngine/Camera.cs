// Part of the stand-in for Unity's engine: Camera (perspective/orthographic projection from its transform).
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;

        public static Camera main { get { return Array.Find(allCameras, c => c.gameObject.tag == "MainCamera"); } }

        // Enabled cameras of active objects, by depth.
        public static Camera[] allCameras
        {
            get { return Object.FindObjectsOfType<Camera>().Where(c => c.mEnableCalled).OrderBy(c => c.depth).ToArray(); }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        /// <summary>
        /// aspect is only computed from the pixel size here; Unity's Camera.aspect also has a
        /// setter, which keeps the set ratio until ResetAspect is called.
        /// </summary>
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        // Half extents of the view at distance z from the camera.
        private Vector2 HalfView(float z)
        {
            float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * z;
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 half = HalfView(l.z);
            return new Vector3((l.x / half.x + 1) / 2, (l.y / half.y + 1) / 2, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 half = HalfView(v.z);
            return transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * half.x, (v.y * 2 - 1) * half.y, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }

        // From the near plane, through the screen point.
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(near, orthographic ? transform.forward : near - transform.position);
        }

        // Nothing is drawn; a target texture is cleared to the background colour.
        public void Render()
        {
            if (targetTexture != null)
                Array.Fill(targetTexture.Pixels, backgroundColor);
        }
    }
}
