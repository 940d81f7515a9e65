/*
 * Declares the internal callback contract that delivers interstitial ad lifecycle events, with one
 * argument-less Fire method per event.
 */
namespace Batch.Internal {
	/// <summary>
	/// Internal, so only code in the same assembly can implement or call it. The methods carry no
	/// ad or placement, so an implementer must track for itself which display each call belongs to.
	/// </summary>
	internal interface IAdDisplayListener {
		/// <summary>
		/// Called when the interstitial was not shown due to various reasons (previous Ad Display process, frequency capping, timeout...)
		///
		/// Note : can be triggered in two occasions, either after calling preload method or calling display method on BAV ad.
		/// </summary>
		void FireNoAdDisplayed();
		
		/// <summary>
		/// Called when the interstitial has been correctly displayed and is now on top of the screen.
		/// 
		/// This method is not called when a BAV Ad is displayed.
		/// </summary>
		void FireAdDisplayed();
		
		/// <summary>
		/// Called when the interstitial has been closed and removed from screen.
		/// </summary>
		void FireAdClosed();
		
		/// <summary>
		/// Called when the interstitial has been closed because a timeout has been fired
		/// (the interstitial has been ignored and eventually the app went into background after launching the ad).
		/// </summary>
		void FireAdCancelled();
		
		/// <summary>
		/// Called when the interstitial has been clicked by user
		/// (which can cause the app to go into background if the clickution URL is not handled inside the app).
		/// </summary>
		void FireAdClicked();
	}
}
