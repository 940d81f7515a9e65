/*
 * Singleton wrapping AdinCube ads. Start sets the Android key, subscribes to rewarded and
 * interstitial callbacks, initialises interstitials and fetches the first rewarded ad. The Show
 * methods return false when no ad is ready, so callers must handle that case. Library callbacks
 * become this class's events for rewarded completion, rewarded hiding and interstitial hiding.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdsManager : MonoBehaviour
{
	public delegate void EventHandler();

	private static AdsManager sInstance;

	public static AdsManager Get
	{
		get
		{
			return sInstance;
		}
	}

	public event EventHandler RewardedVideoCompleted;

	public event EventHandler RewardedVideoHidden;

	public event EventHandler InterstitialCompleted;

	private void Awake()
	{
		sInstance = this;
	}

	private void Start()
	{
		AdinCube.SetAndroidAppKey("YOUR_ADINCUBE_APP_KEY");
		AdinCubeRewardedEventManager.OnAdCompleted += OnAdCompleted;
		AdinCubeRewardedEventManager.OnAdFetched += OnAdFetched;
		AdinCubeRewardedEventManager.OnAdHidden += OnAdHidden;
		AdinCubeRewardedEventManager.OnFetchError += OnFetchError;
		AdinCubeRewardedEventManager.OnError += OnError;
		AdinCubeInterstitialEventManager.OnAdHidden += OnInterstitialHidden;
		AdinCube.Interstitial.Init();
		AdinCube.Rewarded.Fetch();
	}

	public bool ShowInterstitial(string watchSource)
	{
		if (AdinCube.Interstitial.IsReady())
		{
			AdinCube.Interstitial.Show();
			return true;
		}
		Debug.Log("insterstitial wasn't ready");
		return false;
	}

	public bool ShowRewardedVideo(string watchSource)
	{
		if (AdinCube.Rewarded.IsReady())
		{
			AdinCube.Rewarded.Show();
			return true;
		}
		Debug.Log("rewarded video wasn't ready");
		return false;
	}

	private void OnAdCompleted()
	{
		Debug.Log("Ad Completed.");
		OnRewardedVideoCompleted();
	}

	private void OnAdHidden()
	{
		// A new rewarded ad is fetched each time one closes, so the next ShowRewardedVideo can
		// find one ready.
		AdinCube.Rewarded.Fetch();
		Debug.Log("Ad hidden.");
		OnRewardedVideoHidden();
	}

	private void OnAdFetched()
	{
		Debug.Log("A rewarded ad has been fetched and is now ready to be shown. ");
	}

	private void OnFetchError(string errorCode)
	{
		Debug.Log("No ad could be fetched after a Fetch() call. Error: " + errorCode);
	}

	private void OnError(string errorCode)
	{
		Debug.Log("No ad could be shown after a Show() call. Error: " + errorCode);
	}

	/// <summary>
	/// An interstitial closing is reported as InterstitialCompleted.
	/// </summary>
	private void OnInterstitialHidden()
	{
		Debug.Log("Interstitial hidden.");
		OnInterstitialCompleted();
	}

	/// <summary>
	/// These raisers are public, so the events can also be fired directly; with no subscribers they
	/// do nothing.
	/// </summary>
	public void OnRewardedVideoCompleted()
	{
		if (this.RewardedVideoCompleted != null)
		{
			this.RewardedVideoCompleted();
		}
	}

	public void OnRewardedVideoHidden()
	{
		if (this.RewardedVideoHidden != null)
		{
			this.RewardedVideoHidden();
		}
	}

	public void OnInterstitialCompleted()
	{
		if (this.InterstitialCompleted != null)
		{
			this.InterstitialCompleted();
		}
	}
}
