// Part of the stand-in for Unity's engine: Transform (hierarchy and local/world position, rotation, scale).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        internal Vector3 mLocalPosition = Vector3.zero;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;

        internal Transform() { }

        // ---- hierarchy ----
        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        /// <summary>
        /// Only this two-argument form is here; Unity also has SetParent(parent), which keeps the
        /// world position.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || (p != null && p.IsBelow(this)))
            {
                Debug.LogError("Cannot make " + name + " a child of itself or of its own child.");
                return;
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = mGameObject.activeInHierarchy;
            if (mParent != null)
                mParent.mChildren.Remove(this);
            mParent = p;
            if (p != null)
                p.mChildren.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                mLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            EngineHost.Reparented(mGameObject, was);
        }

        private bool IsBelow(Transform t)
        {
            for (Transform x = this; x != null; x = x.mParent)
                if (ReferenceEquals(x, t))
                    return true;
            return false;
        }

        public int childCount { get { return mChildren.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= mChildren.Count)
                throw new UnityException("Transform child out of bounds");
            return mChildren[index];
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.mChildren.Find(c => c.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }

        public void DetachChildren()
        {
            foreach (Transform c in mChildren.ToArray())
                c.SetParent(null, true);
        }

        // Walks the children by index, as Unity's enumerator does.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < mChildren.Count; i++)
                yield return mChildren[i];
        }

        // ---- local values ----
        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
        public Vector3 localEulerAngles { get { return mLocalRotation.eulerAngles; } set { mLocalRotation = Quaternion.Euler(value); } }

        // ---- world values ----
        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        /// <summary>
        /// Internal here, so game code cannot read it, unlike Unity, where lossyScale is public.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
        }

        /// <summary>
        /// Internal here, as is InverseTransformPoint below, unlike Unity, where both are public.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = mLocalRotation * Vector3.Scale(p, mLocalScale) + mLocalPosition;
            return mParent == null ? v : mParent.TransformPoint(v);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = (mParent == null ? p : mParent.InverseTransformPoint(p)) - mLocalPosition;
            Vector3 v = Quaternion.Inverse(mLocalRotation) * q;
            return new Vector3(Div(v.x, mLocalScale.x), Div(v.y, mLocalScale.y), Div(v.z, mLocalScale.z));
        }

        // ---- moves ----
        public void Rotate(Vector3 eulers) { mLocalRotation = Normalize(mLocalRotation * Quaternion.Euler(eulers)); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
        public void Rotate(Vector3 axis, float angle) { mLocalRotation = Normalize(mLocalRotation * Quaternion.AngleAxis(angle, axis)); }

        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.x != 0f || dir.y != 0f || dir.z != 0f)
                rotation = Quaternion.LookRotation(dir, Vector3.up);
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        private static Quaternion Normalize(Quaternion q)
        {
            float n = (float)Math.Sqrt(Quaternion.Dot(q, q));
            return n == 0f ? q : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
