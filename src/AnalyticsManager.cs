/*
 * Sends each custom game event to both Unity Analytics and Facebook app events through LogEvent,
 * after Awake starts the Facebook SDK. Each helper builds a property dictionary and passes it,
 * with an optional summed value, to LogEvent. Get stays null until an instance has run Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using Facebook.Unity;

public class AnalyticsManager : MonoBehaviour
{
    static AnalyticsManager sInstance;

    /// <summary>
    /// Returns whichever instance ran Awake last.
    /// </summary>
    public static AnalyticsManager Get { get { return sInstance; } }

    private void Awake()
    {
        sInstance = this;

        // ActivateApp needs an initialized SDK, so on a cold start it waits for Init's callback.
        if (FB.IsInitialized)
            FB.ActivateApp();
        else
           FB.Init(()=>{
               FB.ActivateApp();
           });
    }

    /// <summary>
    /// Only Facebook receives valueToSum; Unity Analytics gets just the name and data.
    /// </summary>
    public void LogEvent(string name, float? valueToSum = null,  Dictionary<string, object> data = null)
    {
        Analytics.CustomEvent(name, data);
        //FB:
        FB.LogAppEvent(name, valueToSum, data);
    }

    // An event with one property and a summed value, such as ("BuyItem", item name, price, level).
    public void LogEvent(string name, string key, string value, int valueToSum)
    {
        LogEvent(name, valueToSum, new Dictionary<string, object>() { { key, value } });
    }

    public void LogPurchase(float priceAmount, string currency, string packageName )
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties["packageName"] = packageName;
    }

    public void LogFinishLevel(int level, string levelName, float time)
    {
        Dictionary<string, object> properties = new Dictionary<string, object>()
        {
            {"Level", level},
            {"Name", levelName}
        };
        // The level time becomes Facebook's summed value, such as 42.5 seconds.
        this.LogEvent("LevelComplete", time, properties);
    }

    public void LogRewarded(int gold, int userLevel ,int level)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>()
        {
            {"UserLevel", userLevel},
            {"Level", level},
        };
        // The int gold converts implicitly to float?, so 150 gold is sent as 150.0.
        this.LogEvent("RewardedVideo", gold, dict);
    }

    public void LogInterstitial(int level)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>()
        {
            {"Level", level},
        };
        this.LogEvent("Interstitial", null, dict);
    }
}
