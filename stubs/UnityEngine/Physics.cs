// Part of the stand-in for Unity's engine: box colliders, rigidbodies, raycasts, trigger messages, 2D point tests and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float distance;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public abstract class Collider : Behaviour
    {
        public bool isTrigger;

        // The world box: center, unit axes and half sizes along them.
        internal abstract void GetBox(out Vector3 center, Vector3[] axes, float[] half);

        internal bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 c;
            Vector3[] ax = new Vector3[3];
            float[] h = new float[3];
            GetBox(out c, ax, h);
            float tIn = float.NegativeInfinity, tOut = float.PositiveInfinity;
            int face = -1;
            float faceSign = 0;
            for (int i = 0; i < 3; i++)
            {
                float o = Vector3.Dot(ray.origin - c, ax[i]), d = Vector3.Dot(ray.direction, ax[i]);
                if (Math.Abs(d) < 1e-9f)
                {
                    if (Math.Abs(o) > h[i])
                        return false;
                    continue;
                }
                float t1 = (-h[i] - o) / d, t2 = (h[i] - o) / d;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tIn) { tIn = t1; face = i; faceSign = -Math.Sign(d); }
                tOut = Math.Min(tOut, t2);
                if (tIn > tOut)
                    return false;
            }
            if (tIn < 0 || face < 0)
                return false;   // rays starting inside a collider don't hit it
            hit.collider = this;
            hit.distance = tIn;
            hit.point = ray.GetPoint(tIn);
            hit.normal = ax[face] * faceSign;
            return true;
        }

        // Separating axis test of two boxes; touching faces don't count.
        internal bool Overlaps(Collider other)
        {
            Vector3 ca, cb;
            Vector3[] a = new Vector3[3], b = new Vector3[3];
            float[] ha = new float[3], hb = new float[3];
            GetBox(out ca, a, ha);
            other.GetBox(out cb, b, hb);
            List<Vector3> axes = new List<Vector3>(a);
            axes.AddRange(b);
            foreach (Vector3 u in a)
                foreach (Vector3 v in b)
                {
                    Vector3 n = Vector3.Cross(u, v);
                    if (n.sqrMagnitude > 1e-6f)
                        axes.Add(n.normalized);
                }
            foreach (Vector3 n in axes)
            {
                float ra = 0, rb = 0;
                for (int i = 0; i < 3; i++)
                {
                    ra += ha[i] * Math.Abs(Vector3.Dot(a[i], n));
                    rb += hb[i] * Math.Abs(Vector3.Dot(b[i], n));
                }
                if (Math.Abs(Vector3.Dot(cb - ca, n)) >= ra + rb - 1e-4f)
                    return false;
            }
            return true;
        }
    }

    // Only marks a moving body: trigger messages need one on either collider's object or a parent.
    public class Rigidbody : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override void GetBox(out Vector3 c, Vector3[] axes, float[] half)
        {
            Transform t = transform;
            Quaternion r = t.rotation;
            Vector3 s = t.lossyScale;
            c = t.TransformPoint(center);
            axes[0] = r * Vector3.right;
            axes[1] = r * Vector3.up;
            axes[2] = r * Vector3.forward;
            for (int i = 0; i < 3; i++)
                half[i] = Math.Abs(size[i] * s[i]) / 2;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        private static readonly Dictionary<(int, int), (Collider, Collider)> sTouching = new Dictionary<(int, int), (Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        // Sorted nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            // The hits come back sorted nearest first, unlike Unity's RaycastAll, whose result
            // order is undefined.
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.mEnableCalled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out RaycastHit hit) && hit.distance <= maxDistance)
                    hits.Add(hit);
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        // Called by the frame loop after each fixed step: OnTriggerEnter/Stay/Exit to both objects of each pair.
        internal static void SimulateTriggers()
        {
            List<Collider> live = new List<Collider>(Object.FindObjectsOfType<Collider>());
            live.RemoveAll(c => !c.mEnableCalled);
            HashSet<(int, int)> now = new HashSet<(int, int)>();
            List<(Collider, Collider, string)> events = new List<(Collider, Collider, string)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    // Pairs are not filtered by layer here, while Unity skips trigger pairs whose
                    // layers are unchecked in the layer collision matrix.
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !a.Overlaps(b))
                        continue;
                    if (a.GetComponentInParent<Rigidbody>() == null && b.GetComponentInParent<Rigidbody>() == null)
                        continue;
                    (int, int) key = a.mInstanceID < b.mInstanceID ? (a.mInstanceID, b.mInstanceID) : (b.mInstanceID, a.mInstanceID);
                    now.Add(key);
                    events.Add((a, b, sTouching.ContainsKey(key) ? "OnTriggerStay" : "OnTriggerEnter"));
                    sTouching[key] = (a, b);
                }
            foreach ((int, int) key in new List<(int, int)>(sTouching.Keys))
                if (!now.Contains(key))
                {
                    events.Add((sTouching[key].Item1, sTouching[key].Item2, "OnTriggerExit"));
                    sTouching.Remove(key);
                }
            foreach ((Collider a, Collider b, string message) in events)
            {
                if (a) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
                if (b) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    // A box of the given size around offset, in the object's local XY plane.
    public class Collider2D : Behaviour
    {
        public Vector2 offset = Vector2.zero;
        public Vector2 size = new Vector2(1, 1);
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point)
        {
            // Every enabled Collider2D is tested with no layer mask, and the first match in
            // FindObjectsOfType order is returned; Unity's OverlapPoint filters by
            // DefaultRaycastLayers unless another mask is passed.
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.mEnableCalled)
                    continue;
                Vector3 p = c.transform.InverseTransformPoint(new Vector3(point.x, point.y, c.transform.position.z));
                if (Math.Abs(p.x - c.offset.x) <= c.size.x / 2 && Math.Abs(p.y - c.offset.y) <= c.size.y / 2)
                    return c;
            }
            return null;
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers; other names take the next free user layer the first time they are asked for.
        private static readonly List<string> sNames = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a name that is not defined in the project. Here such a name is
            // added instead. Only when all 32 slots are full does an unknown name give -1.
            if (!sNames.Contains(layerName) && sNames.Count < 32)
                sNames.Add(layerName);
            return sNames.IndexOf(layerName);
        }
    }
}
