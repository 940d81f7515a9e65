/*
 * Gates a gold button on an availability flag. Start enables it; a click plays a sound and opens
 * the watch-video popup only while it is available. A rewarded-video availability handler switches
 * both the flag and the sprite tint.
 */
using UnityEngine;
using GameSparks.Core;

public class AddGold : MonoBehaviour
{
    public UISprite ButtonSprite;
    public UISprite ButtonBackgroundSprite;

    bool mAvailable;

    void Start()
    {
        EnableButton(true);
    }
    
    void Destroy()
    {
    }

    void OnClick() 
	{
        if (mAvailable)
        {
            Sound.Get.Play("GUI_Click");
            PopUpWatchVideo.Get.Show();
        }
    }
        
    void HandleRewardedVideoAbilityChanged(object sender, BoolEventArgs e)
    {
        Debug.Log("HandleRewardedVideoAbilityChanged " + e.Value);
        EnableButton(e.Value);
    }
    
    /// <summary>
    /// The tint and mAvailable always change together, so a grey button is one that ignores clicks.
    /// </summary>
    void EnableButton(bool enable)
    {
        mAvailable = enable;
        if (enable)
        {
            ButtonSprite.color = Color.white;
            ButtonBackgroundSprite.color = Color.white;

        }
        else
        {
            ButtonSprite.color = Color.grey;
            ButtonBackgroundSprite.color = Color.grey;
        }
    }
}
