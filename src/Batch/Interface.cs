/*
 * Declares the public delegate and enum types the Batch SDK uses for its callbacks. These cover ad
 * availability per placement, ad errors, notification types for each platform, and the outcomes of
 * redeeming codes, redeem URLs and restores. Failure callbacks pass a FailReason and, for codes
 * and URLs, a CodeErrorInfo; success callbacks pass an Offer or the list of restored Features.
 * FailReason and CodeErrorInfoType have no explicit values, so they number from 0 in declaration
 * order (0 to 5 and 0 to 10); inserting or reordering members changes those numbers.
 */
using System.Collections.Generic;

namespace Batch {
	/// <summary>
	/// Called when an ad becomes available for a placement.
	/// </summary>
	public delegate void AdAvailableForPlacementHandler(string placement);

	/// <summary>
	/// Called when no ad could be loaded for a placement.
	/// </summary>
	public delegate void FailedToLoadAdForPlacementHandler(string placement);

	/// <summary>
	/// Represents the reasons an ad operation can fail.
	/// </summary>
	public enum AdsError
	{
		/// <summary>
		/// Explicit values keep each error's number fixed regardless of member order.
		/// </summary>
		NETWORK_ERROR = 0,
		NO_AD_AVAILABLE = 1,
		UNKNOWN_PLACEMENT = 2,
		UNEXPECTED_ERROR = 3
	}

	/// <summary>
	/// Notification types on Android.
	/// </summary>
	public enum AndroidNotificationType
	{
		/// <summary>
		/// Each value is a separate bit, so types can be combined: Sound | Vibrate is 3, and all
		/// four together are 15. The enum has no Flags attribute, so ToString on a combined value
		/// prints the number.
		/// </summary>
		None = 0,
		Sound = 1,
		Vibrate = 2,
		Lights = 4,
		Alert = 8
	}

	/// <summary>
	/// Notification types on iOS.
	/// </summary>
	public enum IOSNotificationType
	{
		/// <summary>
		/// Same bit layout as the Android type but with its own members; for example, Badge | Alert
		/// is 5.
		/// </summary>
		None = 0,
		Badge = 1,
		Sound = 2,
		Alert = 4
	}

	/// <summary>
	/// Represents the reasons a redeem operation can fail.
	/// </summary>
	public enum FailReason
	{
		/// <summary>
		/// This error happens when Batch is not able to reach its servers.
		/// </summary>
		NETWORK_ERROR,
		/// <summary>
		/// Developers can reach this error when the API Key that is used is invalid.
		/// </summary>
		INVALID_API_KEY,
		/// <summary>
		/// Developers can reach this error when the API Key has been explicitely invalidated due to, for example, a service violation.
		/// </summary>
		DEACTIVATED_API_KEY,
		/// <summary>
		/// This error happens when the reward code you tried to redeem has a wrong syntax and cannot be valid.
		/// </summary>
		INVALID_CODE,
		/// <summary>
		/// An unexpected error happened on the Batch SDK. In this case, report us the <see cref="CodeErrorInfo"/> to help us identifying the issue.
		/// </summary>
		UNEXPECTED_ERROR,
		/// <summary>
		/// This error happens when the code was successfully checked by our servers but could not be applied to the user due to conditions not being met.
		/// Check that campaign has not expired since or that user is in the target set.
		/// </summary>
		MISMATCH_CONDITIONS
	}

	/// <summary>
	/// Detailed reasons a code could not be redeemed.
	/// </summary>
	public enum CodeErrorInfoType
	{
		/// <summary>
		/// This campaign is paused and cannot be reedemed now.
		/// </summary>
		OFFER_PAUSED,
		/// <summary>
		/// This user has already acquired this campaign unlock on this device.
		/// </summary>
		OFFER_ALREADY_ACQUIRED,
		/// <summary>
		/// This one-time reward code has already been consumed.
		/// </summary>
		ALREADY_CONSUMED,
		/// <summary>
		/// This campaign has reach its global capping rule and cannot be redeemed anymore.
		/// </summary>
		OFFER_CAPPED,
		/// <summary>
		/// This campaign has expired.
		/// </summary>
		OFFER_EXPIRED,
		/// <summary>
		/// This one-time reward code could not be found.
		/// </summary>
		UNKNOWN_CODE,
		/// <summary>
		/// This campaign targets a set of conditions that the user did not meet when trying to redeem it.
		/// </summary>
		MISSING_CONDITIONS,
		/// <summary>
		/// This campaign has the "opened on store" flag, but the user does not have the Store App installed.
		/// </summary>
		OFFER_UNSUPPORTED,
		/// <summary>
		/// This campaign has not started yet.
		/// </summary>
		OFFER_NOT_STARTED,
		/// <summary>
		/// This user is not in the campaign's target set of users.
		/// </summary>
		USER_NOT_TARGETED,
		/// <summary>
		/// The server encountered an error while trying to verify the reedeming request.
		/// </summary>
		SERVER_ERROR
	}

	/// <summary>
	/// Called when an offer is redeemed automatically.
	/// </summary>
	public delegate void RedeemAutomaticOfferHandler(Offer offer);

	/// <summary>
	/// Called when a code redeem request failed.
	/// </summary>
	public delegate void RedeemCodeFailedHandler(string code, FailReason reason, CodeErrorInfo infos);

	/// <summary>
	/// Called when a code check succeeds.
	/// </summary>
	public delegate void RedeemCodeSuccessHandler(string code, Offer offer);

	/// <summary>
	/// Called when the URL associated with a reward code is opened.
	/// </summary>
	public delegate void RedeemURLCodeFoundHandler(string code);

	/// <summary>
	/// Called when a redeem URL operation failed.
	/// </summary>
	public delegate void RedeemURLFailedHandler(string code, FailReason reason, CodeErrorInfo infos);

	/// <summary>
	/// Called when a redeem URL operation succeeded.
	/// </summary>
	public delegate void RedeemURLSuccessHandler(string code, Offer offer);

	/// <summary>
	/// Called when a restore operation failed.
	/// </summary>
	public delegate void RestoreFailedHandler(FailReason reason);

	/// <summary>
	/// Called when a restore operation succeeded with the restored features.
	/// </summary>
	public delegate void RestoreSuccessHandler(List<Feature> features);
}
