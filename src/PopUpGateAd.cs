/*
 * A gate pop-up that selects the next level in the level menu and makes sure a progress record
 * exists for it before showing.
 */
using UnityEngine;

public class PopUpGateAd : MonoBehaviour 
{
    public GameObject ErrorAd;

    public GameObject ObjectsToDisable;

    private static PopUpGateAd sInstance;

    private Level mNextLevel;

    public static PopUpGateAd Get 
    {
        get { return sInstance; }
    }

    void Awake () 
    {
        sInstance = this;
        // Starts hidden; this also plays the back sound during Awake.
        Hide();
    }
    
    public void Show (Level nextLevel)
    {
        mNextLevel = nextLevel;
        LevelMenuHandler.Get.SelectLevel(mNextLevel, false);

        ChouchouData.LevelProgress progress = ChouchouData.Get.FindLevelProgress(mNextLevel.GetRealNumber());
        // When no record exists for the level's real number, the current level from Global is
        // appended to the saved progress list.
        if (progress == null)
        {
            progress = Global.Get.CurrentLevel;
            ChouchouData.Get.Data.Progress.Add(progress);
        }

        gameObject.SetActive(true);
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
    }

    public void ShowErrorAd(bool show)
    {
        // Both objects are toggled only when ErrorAd is assigned: one is shown and the other
        // hidden.
        if (ErrorAd != null)
        {
            ErrorAd.SetActive(show);
            ObjectsToDisable.SetActive(!show);
        }
    }
}
