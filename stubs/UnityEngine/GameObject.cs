// Part of the stand-in for Unity's engine: GameObject (components, activation, messages, find).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal const int LIVE = 0, ASSET = 1, BUILDING = 2;
        internal int mState;
        internal Transform mTransform;
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mDontDestroy;
        private string mTag = "Untagged";
        /// <summary>
        /// Any int can be stored here, unlike Unity, whose layer setter rejects values outside 0 to
        /// 31 with an error.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, LIVE) { }

        internal GameObject(string name, int state)
        {
            mName = name;
            mState = state;
            mTransform = new Transform();
            Attach(mTransform);
            if (state == LIVE)
                EngineHost.sObjects.Add(this);
        }

        public Transform transform { get { return mTransform; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the tag manager.
        /// </summary>
        public string tag { get { return mTag; } set { mTag = value; } }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return mActiveSelf && (mTransform.mParent == null || mTransform.mParent.mGameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
                return;
            bool was = activeInHierarchy;
            mActiveSelf = value;
            EngineHost.ActiveChanged(this, was);
        }

        // ---- components ----
        internal void Attach(Component c)
        {
            c.mGameObject = this;
            mComponents.Add(c);
            if (mState == LIVE)
                EngineHost.ComponentAdded(c);
        }

        internal Component AddComponent(Type type)
        {
            if (type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type) || type == typeof(Transform))
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!rc.m_Type0.IsAbstract && GetComponent(rc.m_Type0) == null)
                    AddComponent(rc.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in mComponents)
                if (c is T t)
                    return t;
            return default(T);
        }

        public T[] GetComponents<T>() { return Cast<T>(Collect(typeof(T), false, true, false)); }
        public T GetComponentInChildren<T>() { return (T)(object)First(Collect(typeof(T), true, false, true)); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Cast<T>(Collect(typeof(T), true, includeInactive, false)); }

        public T GetComponentInParent<T>()
        {
            for (Transform t = mTransform; t != null; t = t.mParent)
            {
                if (!t.mGameObject.activeInHierarchy)
                    continue;
                T c = t.mGameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        private List<Component> Collect(Type type, bool children, bool includeInactive, bool firstOnly)
        {
            List<Component> found = new List<Component>();
            CollectInto(this, type, children, includeInactive, firstOnly, found);
            return found;
        }

        private static void CollectInto(GameObject go, Type type, bool children, bool includeInactive, bool firstOnly, List<Component> found)
        {
            if (children && !includeInactive && !go.activeInHierarchy)
                return;
            foreach (Component c in go.mComponents)
            {
                if (type.IsInstanceOfType(c))
                {
                    found.Add(c);
                    if (firstOnly)
                        return;
                }
            }
            if (!children)
                return;
            foreach (Transform child in go.mTransform.mChildren)
            {
                CollectInto(child.mGameObject, type, true, includeInactive, firstOnly, found);
                if (firstOnly && found.Count > 0)
                    return;
            }
        }

        private static Component First(List<Component> list) { return list.Count > 0 ? list[0] : null; }

        private static T[] Cast<T>(List<Component> list)
        {
            T[] arr = new T[list.Count];
            for (int i = 0; i < arr.Length; i++)
                arr[i] = (T)(object)list[i];
            return arr;
        }

        // ---- messages ----
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Calls the method on every MonoBehaviour of an active object; false if none has it.
        private bool Deliver(string methodName, object value)
        {
            if (!Alive(this) || mState != LIVE || !activeInHierarchy)
                return false;
            bool any = false;
            foreach (Component c in mComponents.ToArray())
            {
                if (!(c is MonoBehaviour) || !Alive(c))
                    continue;
                MethodInfo m = Messages.FindMethod(c.GetType(), methodName, value != null) ?? Messages.FindMethod(c.GetType(), methodName, true);
                if (m == null)
                    continue;
                any = true;
                ParameterInfo[] ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new object[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
                EngineHost.Call(c, m, args);
            }
            return any;
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                foreach (GameObject go in EngineHost.sObjects)
                {
                    if (go.mTransform.mParent != null || !go.activeInHierarchy || !Alive(go))
                        continue;
                    if (path == go.name)
                        return go;
                    if (path.StartsWith(go.name + "/"))
                    {
                        Transform t = go.mTransform.Find(path.Substring(go.name.Length + 1));
                        if (t != null && t.mGameObject.activeInHierarchy)
                            return t.mGameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in EngineHost.sObjects)
                if (go.name == name && Alive(go) && go.activeInHierarchy)
                    return go;
            return null;
        }
    }
}
