// Part of the stand-in for Unity's engine: the host (not Unity API) that the player and tests drive,
// with the object lifecycle and the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    // Message methods of a component type, found by reflection whatever their access.
    internal sealed class Messages
    {
        private static readonly Dictionary<Type, Messages> sCache = new Dictionary<Type, Messages>();
        private static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();

        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnGUI, OnDisable, OnDestroy;
        public bool Ticks;

        public static Messages Of(Type t)
        {
            Messages m;
            if (!sCache.TryGetValue(t, out m))
            {
                m = new Messages
                {
                    Awake = FindMethod(t, "Awake", false), OnEnable = FindMethod(t, "OnEnable", false),
                    Start = FindMethod(t, "Start", false), Update = FindMethod(t, "Update", false),
                    LateUpdate = FindMethod(t, "LateUpdate", false), FixedUpdate = FindMethod(t, "FixedUpdate", false),
                    OnGUI = FindMethod(t, "OnGUI", false), OnDisable = FindMethod(t, "OnDisable", false),
                    OnDestroy = FindMethod(t, "OnDestroy", false)
                };
                m.Ticks = m.Start != null || m.Update != null || m.LateUpdate != null || m.FixedUpdate != null || m.OnGUI != null;
                sCache[t] = m;
            }
            return m;
        }

        // A method with no parameter (or one, preferred when oneParam) declared on the type or a base class.
        public static MethodInfo FindMethod(Type type, string name, bool oneParam)
        {
            string key = type.AssemblyQualifiedName + ":" + name + oneParam;
            MethodInfo found;
            if (sMethods.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && !m.IsGenericMethod && (m.GetParameters().Length == 0 || (oneParam && m.GetParameters().Length == 1)))
                        if (found == null || (m.GetParameters().Length == 1) == oneParam)
                            found = m;
            sMethods[key] = found;
            return found;
        }
    }

    public static class EngineHost
    {
        // ---- settings ----
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "standin-persistent");
        public static string ResourcesPath = Path.GetFullPath(Path.Combine("Assets", "Resources"));
        public static float DeltaTime = 1f / 60f;
        public static int ScreenWidth = 640, ScreenHeight = 1136;
        public static int? RandomSeed; // set by tests so that each run draws the same numbers after Reset

        // ---- state ----
        internal static readonly List<GameObject> sObjects = new List<GameObject>();
        internal static readonly List<Component> sTicking = new List<Component>();
        internal static readonly List<Object> sPendingDestroys = new List<Object>();
        internal static readonly List<InvokeEntry> sInvokes = new List<InvokeEntry>();
        internal static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> sAssets = new Dictionary<string, Object>();
        internal static readonly List<AsyncOperation> sLoads = new List<AsyncOperation>();
        private static List<Component> sDeferred = new List<Component>();
        private static int sDefer;
        internal static bool sInFrame;
        private static float sFixedAccumulator;

        internal sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due, Rate;
        }

        // ---- registration ----
        public static void RegisterScene(string name, Action build)
        {
            sScenes[name] = build;
        }

        public static void RegisterAsset(string path, Object asset)
        {
            if (string.IsNullOrEmpty(asset.mName))
                asset.mName = Path.GetFileName(path);
            sAssets[path] = asset;
        }

        // A GameObject that is an asset: never in the scene and never woken; Instantiate gives live copies.
        // Objects parented under it (best inside BuildObjects) become part of the asset.
        public static GameObject NewPrefab(string name)
        {
            return new GameObject(name, GameObject.ASSET);
        }

        // Runs build with Awake/OnEnable of what it creates held back until it returns, as for a loaded scene.
        public static void BuildObjects(Action build)
        {
            sDefer++;
            try
            {
                build();
            }
            finally
            {
                if (--sDefer == 0)
                {
                    List<Component> list = sDeferred;
                    sDeferred = new List<Component>();
                    foreach (Component c in list)
                    {
                        c.mQueued = false;
                        Activate(c);
                    }
                }
            }
        }

        // ---- input for the next frame ----
        public static void SetMousePosition(Vector3 position) { Input.sMousePosition = position; }
        public static void PressMouse(int button) { Input.sPendingDown[button] = true; }
        public static void ReleaseMouse(int button) { Input.sPendingUp[button] = true; }
        public static void PressKey(KeyCode key) { Input.sPendingKeysDown.Add(key); }
        public static void ReleaseKey(KeyCode key) { Input.sPendingKeysUp.Add(key); }
        public static void SetAxis(string axis, float value) { Input.sPendingAxes[axis] = value; }

        // ---- frames ----
        public static void RunFor(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / DeltaTime - 1e-4);
            for (int i = 0; i < frames; i++)
                Step();
        }

        public static void Step()
        {
            sInFrame = true;
            try
            {
                Input.BeginFrame();
                Time.Advance(DeltaTime);
                RunStarts();
                sFixedAccumulator += Time.deltaTime;
                while (sFixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
                {
                    sFixedAccumulator -= Time.fixedDeltaTime;
                    Time.sInFixedStep = true;
                    Tick(m => m.FixedUpdate);
                    Physics.SimulateTriggers();
                    Time.sInFixedStep = false;
                }
                Tick(m => m.Update);
                RunInvokes();
                Coroutine.Resume();
                Tick(m => m.LateUpdate);
                // OnGUI runs once per frame here; Unity calls it at least twice per frame, for the
                // layout and repaint events, and again for each input event.
                Tick(m => m.OnGUI);
                Object[] dead = sPendingDestroys.ToArray();
                sPendingDestroys.Clear();
                foreach (Object o in dead)
                    DestroyNow(o);
                RunSceneLoads();
            }
            finally
            {
                sInFrame = false;
                Time.sInFixedStep = false;
            }
        }

        private static void RunStarts()
        {
            foreach (Component c in sTicking.ToArray())
                if (c.mEnableCalled && !c.mStarted && !c.mDying)
                    CallStart(c);
        }

        private static void CallStart(Component c)
        {
            c.mStarted = true;
            MethodInfo start = Messages.Of(c.GetType()).Start;
            if (start == null)
                return;
            try
            {
                object r = start.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb)
                    mb.StartCoroutine(e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Tick(Func<Messages, MethodInfo> pick)
        {
            foreach (Component c in sTicking.ToArray())
            {
                MethodInfo m = pick(Messages.Of(c.GetType()));
                if (m == null || !c.mEnableCalled || c.mDying || c.mDestroyed)
                    continue;
                if (!c.mStarted)
                    CallStart(c);
                if (c.mEnableCalled && !c.mDestroyed)
                    Call(c, m, null);
            }
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in sInvokes.ToArray())
            {
                if (!sInvokes.Contains(e) || Time.time < e.Due)
                    continue;
                if (e.Rate > 0f)
                    e.Due += e.Rate;
                else
                    sInvokes.Remove(e);
                MethodInfo m = Messages.FindMethod(e.Owner.GetType(), e.Method, false);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                else
                    Call(e.Owner, m, null);
            }
        }

        private static void RunSceneLoads()
        {
            while (sLoads.Count > 0)
            {
                AsyncOperation op = sLoads[0];
                if (op.mAsync && op.mFrame >= Time.frameCount)
                    break;
                op.progress = 0.9f;
                if (!op.allowSceneActivation)
                    break;
                sLoads.RemoveAt(0);
                LoadSceneNow(op.mScene, op.mAdditive);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        internal static void LoadSceneNow(string name, bool additive)
        {
            Action build;
            if (!sScenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (!additive)
            {
                foreach (GameObject go in sObjects.ToArray())
                    if (go.mTransform.mParent == null && !go.mDontDestroy)
                        DestroyNow(go);
                SceneManagement.SceneManager.sActive = new SceneManagement.Scene(name);
                Time.sTimeSinceLevelLoad = 0f;
            }
            try
            {
                BuildObjects(build);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Raised by Reset: plugin stand-ins forget the listeners and callbacks of the old run.
        public static event Action Resetting;

        // Destroys everything and forgets scenes, assets, prefs, timers and input, for a fresh start.
        public static void Reset()
        {
            Random.sRandom = RandomSeed.HasValue ? new System.Random(RandomSeed.Value) : new System.Random();
            if (Resetting != null)
                Resetting();
            sPendingDestroys.Clear();
            foreach (GameObject go in sObjects.ToArray())
                if (go.mTransform.mParent == null)
                    DestroyNow(go);
            foreach (Object a in sAssets.Values)
                a.mDestroyed = true;
            sObjects.Clear();
            sTicking.Clear();
            sInvokes.Clear();
            Coroutine.sAll.Clear();
            sScenes.Clear();
            sAssets.Clear();
            sLoads.Clear();
            sDeferred.Clear();
            sDefer = 0;
            sFixedAccumulator = 0f;
            SceneManagement.SceneManager.sActive = new SceneManagement.Scene("");
            Time.Reset();
            Input.Reset();
            PlayerPrefs.sPrefs = null;
        }

        // ---- lifecycle ----
        internal static void Call(Component c, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (Messages.Of(c.GetType()).Ticks)
                sTicking.Add(c);
            Activate(c);
        }

        // Wakes the component if its object is active (Awake once), then brings OnEnable/OnDisable up to date.
        internal static void Activate(Component c)
        {
            GameObject go = c.mGameObject;
            if (!Object.Alive(c) || go.mState != GameObject.LIVE)
                return;
            if (!c.mAwoken)
            {
                if (!go.activeInHierarchy)
                    return;
                if (sDefer > 0)
                {
                    if (!c.mQueued)
                    {
                        c.mQueued = true;
                        sDeferred.Add(c);
                    }
                    return;
                }
                c.mAwoken = true;
                MethodInfo awake = Messages.Of(c.GetType()).Awake;
                if (awake != null)
                    Call(c, awake, null);
            }
            Refresh(c);
        }

        private static void Refresh(Component c)
        {
            GameObject go = c.mGameObject;
            bool on = c.mAwoken && !c.mDying && !c.mDestroyed && go.mState == GameObject.LIVE && go.activeInHierarchy
                && (!(c is Behaviour b) || b.mEnabled);
            if (on == c.mEnableCalled)
                return;
            c.mEnableCalled = on;
            Messages msg = Messages.Of(c.GetType());
            MethodInfo m = on ? msg.OnEnable : msg.OnDisable;
            if (m != null)
                Call(c, m, null);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.mState != GameObject.LIVE || wasActive == go.activeInHierarchy)
                return;
            if (wasActive)
                DeactivateTree(go);
            else
                ActivateTree(go);
        }

        private static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
                Activate(c);
            foreach (Transform child in go.mTransform.mChildren.ToArray())
                if (child.mGameObject.mActiveSelf && go.activeInHierarchy)
                    ActivateTree(child.mGameObject);
        }

        // OnDisable down the hierarchy; coroutines of an object that goes inactive stop, as in Unity.
        private static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                Refresh(c);
                if (c is MonoBehaviour mb)
                    Coroutine.Stop(mb, x => true);
            }
            foreach (Transform child in go.mTransform.mChildren.ToArray())
                if (child.mGameObject.mActiveSelf)
                    DeactivateTree(child.mGameObject);
        }

        internal static void Reparented(GameObject go, bool wasActive)
        {
            Transform p = go.mTransform.mParent;
            if (go.mState == GameObject.LIVE && p != null && p.mGameObject.mState == GameObject.ASSET)
                SetState(go, GameObject.ASSET);
            else
                ActiveChanged(go, wasActive);
        }

        private static void SetState(GameObject go, int state)
        {
            go.mState = state;
            if (state == GameObject.LIVE)
            {
                sObjects.Add(go);
                foreach (Component c in go.mComponents)
                    if (Messages.Of(c.GetType()).Ticks)
                        sTicking.Add(c);
            }
            else
            {
                sObjects.Remove(go);
                foreach (Component c in go.mComponents)
                {
                    sTicking.Remove(c);
                    sDeferred.Remove(c);
                    c.mQueued = false;
                }
            }
            foreach (Transform child in go.mTransform.mChildren)
                SetState(child.mGameObject, state);
        }

        // A freshly cloned hierarchy joins the scene and wakes (or waits for the end of BuildObjects).
        internal static void MakeLive(GameObject root)
        {
            SetState(root, GameObject.LIVE);
            ActivateTree(root);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj) || obj.mDying)
                return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                {
                    g.mDying = true;
                    foreach (Component c in g.mComponents)
                        c.mDying = true;
                }
                foreach (GameObject g in all)
                    foreach (Component c in g.mComponents.ToArray())
                        Retire(c);
                foreach (GameObject g in all)
                    foreach (Component c in g.mComponents.ToArray())
                        Bury(c);
                if (go.mTransform.mParent != null)
                    go.mTransform.mParent.mChildren.Remove(go.mTransform);
                foreach (GameObject g in all)
                    g.mDestroyed = true;
                sObjects.RemoveAll(g => g.mDestroyed);
                sTicking.RemoveAll(c => c.mDestroyed);
            }
            else if (obj is Component comp)
            {
                comp.mDying = true;
                Retire(comp);
                Bury(comp);
                comp.mGameObject.mComponents.Remove(comp);
                sTicking.Remove(comp);
            }
            else
                obj.mDestroyed = true;
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform t in go.mTransform.mChildren)
                Collect(t.mGameObject, all);
        }

        private static void Retire(Component c)
        {
            Refresh(c);
            if (c is MonoBehaviour mb)
            {
                Coroutine.Stop(mb, x => true);
                sInvokes.RemoveAll(e => ReferenceEquals(e.Owner, mb));
            }
        }

        private static void Bury(Component c)
        {
            MethodInfo m = Messages.Of(c.GetType()).OnDestroy;
            if (c.mAwoken && m != null)
                Call(c, m, null);
            c.mDestroyed = true;
        }
    }
}
