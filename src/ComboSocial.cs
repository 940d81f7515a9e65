/*
 * Singleton exposing login events: FbIdSucceeded carries the fetched profile in
 * FacebookUserDataEventArgs, and FbIdFailed carries a MessageEventArgs. Subscribers reach it
 * through Get once Awake has set the instance.
 */
using Prime31;
using UnityEngine;

/// <summary>
/// Wraps one profile for the success event and exposes it read-only.
/// </summary>
public class FacebookUserDataEventArgs : System.EventArgs
{
	private FacebookUserData mData;

	public FacebookUserData FacebookUserData
	{
		get
		{
			return mData;
		}
	}

	public FacebookUserDataEventArgs(FacebookUserData data)
	{
		mData = data;
	}
}
public class ComboSocial : MonoBehaviour
{
	public delegate void EventHandlerFbId(object sender, FacebookUserDataEventArgs e);

	public delegate void EventHandlerMessage(object sender, MessageEventArgs e);

	private const string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";

	private static ComboSocial sInstance;

	public static ComboSocial Get
	{
		get
		{
			return sInstance;
		}
	}

	public event EventHandlerFbId FbIdSucceeded;

	public event EventHandlerMessage FbIdFailed;

	private void Awake()
	{
		sInstance = this;
	}

	private void Start()
	{
	}

	public void Logout()
	{
	}
}
