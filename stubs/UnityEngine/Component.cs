// Part of the stand-in for Unity's engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject mGameObject;
        internal bool mAwoken, mEnableCalled, mStarted, mQueued;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.mTransform; } }
        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }

        internal override string GetName() { return mGameObject != null ? mGameObject.name : mName; }
        internal override void SetName(string value) { if (mGameObject != null) mGameObject.name = value; else mName = value; }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value)
                    return;
                mEnabled = value;
                if (mGameObject != null)
                    EngineHost.Activate(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
        /// <summary>
        /// Only starting is offered; Unity's MonoBehaviour also has StopCoroutine and
        /// StopAllCoroutines, while here a coroutine ends when it finishes or throws, when its
        /// object goes inactive, or when its component is destroyed.
        /// </summary>
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = Messages.FindMethod(GetType(), methodName, true);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            return Coroutine.Start(this, (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null), methodName);
        }

        // ---- Invoke (scaled time; goes on while the object is inactive, as Unity's) ----
        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // A repeatRate of 0 or less makes a one-shot call here, and Invoke relies on that;
            // Unity's InvokeRepeating throws for a rate at or below 0.00001.
            EngineHost.sInvokes.Add(new EngineHost.InvokeEntry { Owner = this, Method = methodName, Due = Time.time + time, Rate = repeatRate });
        }

        public void CancelInvoke(string methodName) { EngineHost.sInvokes.RemoveAll(e => ReferenceEquals(e.Owner, this) && e.Method == methodName); }
        public void CancelInvoke() { EngineHost.sInvokes.RemoveAll(e => ReferenceEquals(e.Owner, this)); }
    }
}
