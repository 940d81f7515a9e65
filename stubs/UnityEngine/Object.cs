// Part of the stand-in for Unity's engine: the base object (fake null, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int sNextID;
        internal int mInstanceID;
        internal string mName = "";
        internal bool mDestroyed;
        internal bool mDying;

        public Object()
        {
            mInstanceID = ++sNextID;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return mName; }
        internal virtual void SetName(string value) { mName = value; }

        internal static bool Alive(Object o) { return (object)o != null && !o.mDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b))
                return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return Alive(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
        public override int GetHashCode() { return mInstanceID; }
        public override string ToString() { return Alive(this) ? name + " (" + GetType().FullName + ")" : "null"; }

        // ---- Destroy ----
        public static void Destroy(Object obj)
        {
            if (Alive(obj))
                EngineHost.sPendingDestroys.Add(obj);
        }
        /// <summary>
        /// The allowDestroyingAssets flag is ignored here, unlike Unity, which refuses to destroy
        /// an asset and logs an error unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { EngineHost.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component c ? c.gameObject : null);
            if (!Alive(go))
                return;
            if (go.transform.parent != null)
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else
                go.mDontDestroy = true;
        }

        // ---- Find ----
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineHost.sObjects)
            {
                if (!Alive(go) || !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go.mComponents)
                    if (type.IsInstanceOfType(c))
                        found.Add(c);
            }
            Array arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
                arr.SetValue(found[i], i);
            return (Object[])arr;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return Clone(original, false, default(Vector3), default(Quaternion)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

        private static Object Clone(Object original, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (!Alive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.mInstanceID = ++sNextID;
                copy.mName = original.mName + "(Clone)";
                CopyFields(original, copy, map, true, 0);
                return copy;
            }
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(srcRoot, null, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                CopyFields(p.Key, p.Value, map, IsEngineType(p.Key.GetType()), 0);
                if (p.Key is Behaviour b)
                    ((Behaviour)p.Value).mEnabled = b.mEnabled;
            }
            root.name = srcRoot.name + "(Clone)";
            root.transform.mLocalPosition = hasPose ? position : srcRoot.transform.position;
            root.transform.mLocalRotation = hasPose ? rotation : srcRoot.transform.rotation;
            EngineHost.MakeLive(root);
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name, GameObject.BUILDING);
            go.tag = src.tag;
            go.layer = src.layer;
            go.mActiveSelf = src.mActiveSelf;
            Transform t = go.transform, st = src.transform;
            t.mLocalPosition = st.mLocalPosition;
            t.mLocalRotation = st.mLocalRotation;
            t.mLocalScale = st.mLocalScale;
            if (parent != null)
            {
                t.mParent = parent;
                parent.mChildren.Add(t);
            }
            map[src] = go;
            map[st] = t;
            foreach (Component c in src.mComponents)
            {
                if (c is Transform)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.mChildren)
                CloneTree(child.gameObject, t, map, pairs);
            return go;
        }

        // Unity copies serialized fields; the stand-in and plugin types copy all their own fields.
        private static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly || t.Assembly.GetName().Name == "Plugins";
        }

        private static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

        private static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] result;
            if (sFields.TryGetValue(type, out result))
                return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool all = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    if (all || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))))
                        list.Add(f);
                }
            }
            sFields[type] = result = list.ToArray();
            return result;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool all, int depth)
        {
            foreach (FieldInfo f in FieldsOf(src.GetType()))
            {
                bool ok;
                object v = CopyValue(f.GetValue(src), map, all, depth, out ok);
                if (ok)
                    f.SetValue(dst, v);
            }
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map, bool all, int depth, out bool ok)
        {
            ok = true;
            // A null field stays null in the copy, whereas Unity's serializer gives the clone a
            // new empty instance for a null array, List or Serializable-class field.
            if (v == null || v is string)
                return v;
            if (v is Object uo)
            {
                Object m;
                return map.TryGetValue(uo, out m) ? m : uo;
            }
            Type t = v.GetType();
            if (t.IsValueType)
                return v;
            if (v is Delegate || depth > 10)
            {
                ok = false;
                return null;
            }
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    bool eok;
                    object e = CopyValue(a.GetValue(i), map, all, depth + 1, out eok);
                    na.SetValue(eok ? e : a.GetValue(i), i);
                }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object o in (IList)v)
                {
                    bool eok;
                    object e = CopyValue(o, map, all, depth + 1, out eok);
                    nl.Add(eok ? e : o);
                }
                return nl;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is IEnumerable))
            {
                // The copy is built from the value's runtime type, so a subclass instance stays a
                // subclass, whereas Unity's serializer rebuilds a plain Serializable field as its
                // declared type.
                object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, n, map, IsEngineType(t), depth + 1);
                return n;
            }
            ok = all;
            return all ? v : null;
        }
    }
}
