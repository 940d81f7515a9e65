// Part of the stand-in for Unity's engine: Time, Input, Screen, Application and Debug.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        private static float sTime, sDeltaTime = 1f / 60f, sUnscaledDeltaTime = 1f / 60f, sTimeScale = 1f;
        private static int sFrameCount;
        internal static float sTimeSinceLevelLoad;
        internal static bool sInFixedStep;

        public static float time { get { return sTime; } }
        public static float deltaTime { get { return sInFixedStep ? fixedDeltaTime : sDeltaTime; } }
        /// <summary>
        /// This is the plain frame delta, not smoothed over recent frames as in Unity.
        /// </summary>
        public static float smoothDeltaTime { get { return sDeltaTime; } }
        public static float unscaledDeltaTime { get { return sUnscaledDeltaTime; } }
        public static float timeSinceLevelLoad { get { return sTimeSinceLevelLoad; } }
        internal const float fixedDeltaTime = 0.02f;
        public static int frameCount { get { return sFrameCount; } }
        public static float timeScale
        {
            get { return sTimeScale; }
            set { sTimeScale = Math.Max(0f, value); }
        }

        internal static void Advance(float dt)
        {
            sFrameCount++;
            sUnscaledDeltaTime = dt;
            sDeltaTime = dt * sTimeScale;
            sTime += sDeltaTime;
            sTimeSinceLevelLoad += sDeltaTime;
        }

        internal static void Reset()
        {
            sTime = sTimeSinceLevelLoad = 0f;
            sDeltaTime = sUnscaledDeltaTime = EngineHost.DeltaTime;
            sTimeScale = 1f;
            sFrameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0, Space = 32, Escape = 27,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F10 = 291, F12 = 293
    }

    public static class Input
    {
        internal static Vector3 sMousePosition;
        internal static bool[] sHeld = new bool[3], sDown = new bool[3], sUp = new bool[3];
        internal static bool[] sPendingDown = new bool[3], sPendingUp = new bool[3];
        internal static HashSet<KeyCode> sKeys = new HashSet<KeyCode>(), sKeysDown = new HashSet<KeyCode>(), sKeysUp = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> sPendingKeysDown = new HashSet<KeyCode>(), sPendingKeysUp = new HashSet<KeyCode>();
        internal static Dictionary<string, float> sAxes = new Dictionary<string, float>(), sPendingAxes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get { return sMousePosition; } }
        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && sHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && sDown[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && sUp[button]; }
        public static bool GetKey(KeyCode key) { return sKeys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return sKeysDown.Contains(key); }
        public static bool anyKey { get { return sKeys.Count > 0 || Array.IndexOf(sHeld, true) >= 0; } }

        // The axes (the game reads the scroll wheel) as the host gives them for the frame.
        public static float GetAxis(string axisName)
        {
            float value;
            return sAxes.TryGetValue(axisName, out value) ? value : 0f;
        }

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                sDown[i] = sPendingDown[i];
                sUp[i] = sPendingUp[i];
                sHeld[i] = (sHeld[i] || sDown[i]) && !sUp[i];
                sPendingDown[i] = sPendingUp[i] = false;
            }
            sKeysDown = sPendingKeysDown;
            sKeysUp = sPendingKeysUp;
            sKeys.UnionWith(sKeysDown);
            sKeys.ExceptWith(sKeysUp);
            sPendingKeysDown = new HashSet<KeyCode>();
            sPendingKeysUp = new HashSet<KeyCode>();
            sAxes = sPendingAxes;
            sPendingAxes = new Dictionary<string, float>();
        }

        internal static void Reset()
        {
            sMousePosition = new Vector3(0f, 0f, 0f);
            sPendingDown = new bool[3];
            sPendingUp = new bool[3];
            sPendingKeysDown.Clear();
            sPendingKeysUp.Clear();
            sPendingAxes.Clear();
            sKeys.Clear();
            BeginFrame();
            sHeld = new bool[3];
        }
    }

    public static class Screen
    {
        public static int width { get { return EngineHost.ScreenWidth; } }
        public static int height { get { return EngineHost.ScreenHeight; } }
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.PersistentDataPath);
                return EngineHost.PersistentDataPath;
            }
        }

        /// <summary>
        /// The address is only printed; nothing is opened, unlike Unity, which opens it in the
        /// browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }

        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Console.WriteLine("[Log] " + Text(message)); }
        public static void LogWarning(object message) { Console.WriteLine("[Warning] " + Text(message)); }
        /// <summary>
        /// The context object is dropped, so nothing is highlighted, unlike the Unity editor, where
        /// it marks the object.
        /// </summary>
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("[Error] " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.WriteLine("[Exception] " + exception); }

        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
