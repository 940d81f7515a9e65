// Stands in for the AdinCube ads SDK. A fetched rewarded video is ready; an initialised interstitial
// is ready. Showing prints the ad; its events (completed, hidden) come on the next frame, as the
// SDK's callbacks arrive after Show returns.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdinCube
{
    private static readonly List<Action> sPending = new List<Action>();
    private static AdinCubeCallbacks sCallbacks;

    // A fresh engine is a fresh app: the old run's listeners and callbacks are gone.
    static AdinCube()
    {
        EngineHost.Resetting += () =>
        {
            sPending.Clear();
            AdinCubeRewardedEventManager.Clear();
            AdinCubeInterstitialEventManager.Clear();
        };
    }

    // The stand-in needs no key.
    public static void SetAndroidAppKey(string key)
    {
    }

    // Runs the callbacks on a later frame through a hidden object that lives across scenes.
    private static void Later(Action callback)
    {
        if (sCallbacks == null)
        {
            var go = new GameObject("AdinCubeCallbacks");
            UnityEngine.Object.DontDestroyOnLoad(go);
            sCallbacks = go.AddComponent<AdinCubeCallbacks>();
        }
        sPending.Add(callback);
    }

    internal static void RunPending()
    {
        var callbacks = sPending.ToArray();
        sPending.Clear();
        foreach (Action callback in callbacks) callback();
    }

    public static class Interstitial
    {
        private static bool sInitialised;

        public static void Init()
        {
            sInitialised = true;
        }

        public static bool IsReady()
        {
            return sInitialised;
        }

        public static void Show()
        {
            if (!sInitialised)
            {
                return;
            }
            Console.WriteLine("[Ad] interstitial shown");
            Later(AdinCubeInterstitialEventManager.RaiseAdHidden);
        }
    }

    public static class Rewarded
    {
        private static bool sFetched;

        public static void Fetch()
        {
            sFetched = true;
            AdinCubeRewardedEventManager.RaiseAdFetched();
        }

        public static bool IsReady()
        {
            return sFetched;
        }

        public static void Show()
        {
            if (!sFetched)
            {
                AdinCubeRewardedEventManager.RaiseError("no rewarded video fetched");
                return;
            }
            sFetched = false;
            Console.WriteLine("[Ad] rewarded video shown");
            Later(AdinCubeRewardedEventManager.RaiseAdCompleted);
            Later(AdinCubeRewardedEventManager.RaiseAdHidden);
        }
    }
}

public class AdinCubeCallbacks : MonoBehaviour
{
    void Update()
    {
        AdinCube.RunPending();
    }
}

public static class AdinCubeRewardedEventManager
{
    public static event Action OnAdFetched;
    public static event Action OnAdCompleted;
    public static event Action OnAdHidden;
    public static event Action<string> OnFetchError;
    public static event Action<string> OnError;

    internal static void RaiseAdFetched() { if (OnAdFetched != null) OnAdFetched(); }
    internal static void RaiseAdCompleted() { if (OnAdCompleted != null) OnAdCompleted(); }
    internal static void RaiseAdHidden() { if (OnAdHidden != null) OnAdHidden(); }
    internal static void RaiseError(string error) { if (OnError != null) OnError(error); }
    internal static void Clear() { OnAdFetched = OnAdCompleted = OnAdHidden = null; OnFetchError = OnError = null; }
}

public static class AdinCubeInterstitialEventManager
{
    public static event Action OnAdHidden;

    internal static void RaiseAdHidden() { if (OnAdHidden != null) OnAdHidden(); }
    internal static void Clear() { OnAdHidden = null; }
}
