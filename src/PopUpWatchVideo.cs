/*
 * Offers a coin reward for watching a rewarded video. PlayAd mutes sound and subscribes to the ad
 * manager's events only when the video actually starts. Completion grants and saves the gold;
 * hiding the video unsubscribes both handlers and restores sound.
 */
using UnityEngine;

public class PopUpWatchVideo : MonoBehaviour 
{
    public UILabel Label;

    private static PopUpWatchVideo sInstance;
    
    public static PopUpWatchVideo Get 
    {
        get { return sInstance; }
    }

    /// <summary>
    /// The reward is 50 once the highest chapter is above 1, otherwise 25; it is read again when
    /// the video completes.
    /// </summary>
    private int Coins 
    {
        get 
        {
            if (ChapterSelection.Get.MaxChapter > 1)
                return 50;

            return 25; 
        }
    }
    
    void Awake () 
    {
        sInstance = this;
        Hide();
    }
    
    public void Show ()
    {
        gameObject.SetActive(true);
        Label.text = string.Format(TextManager.Get.RequestText("ADS_COINS"), Coins);
    }
    
    public void Hide ()
    {
        Sound.Get.Play("GUI_Back");
        gameObject.SetActive(false);
    }
    
    public bool IsVisible ()
    {
        return gameObject.activeSelf;
    }

    public void PlayAd()
    {
        Sound.Get.Play("GUI_Click");

        if (AdsManager.Get.ShowRewardedVideo("GetCoins"))
        {
            Sound.Get.Mute();
            AdsManager.Get.RewardedVideoCompleted += HandleAdCompleted;
            AdsManager.Get.RewardedVideoHidden += HandleAdHidden;
        }
    }

    private void HandleAdCompleted()
    {
        AnalyticsManager.Get.LogRewarded(Coins, ChouchouData.Get.Data.Level, ChouchouData.Get.GetCurrentLevelNumber());
        AdsManager.Get.RewardedVideoCompleted -= HandleAdCompleted;

        Debug.LogWarning("Gold reward: " + Coins);

        ChouchouData.Get.Data.Gold += Coins;
        ChouchouData.Get.Save();

        // Deactivated directly rather than through Hide, so no back sound plays.
        gameObject.SetActive(false);
    }

    private void HandleAdHidden()
    {
        AdsManager.Get.RewardedVideoCompleted -= HandleAdCompleted;
        AdsManager.Get.RewardedVideoHidden -= HandleAdHidden;
        Sound.Get.Unmute();
    }
}
