/*
 * Debug panel handlers: each public button method plays a click sound, then forwards to
 * DebugSettings or another singleton. At Start the object destroys itself unless debug mode is on,
 * and it remembers its first child, which Show toggles on and off. Resetting progress goes through
 * a yes/no dialog, and DoReset only runs when that dialog raises Yes.
 */
using UnityEngine;
using Prime31;

public class DebugObject : MonoBehaviour
{
    private Transform   mButtonDebug;

	// Use this for initialization
	void Start ()
    {
        if (!DebugSettings.Get.DebugMode)
        {
            // Destroy takes effect at the end of the frame, so the return keeps Start from reading
            // the children of a doomed object.
            Destroy(gameObject);
            return;
        }

        if (transform.childCount > 0)
        {
            mButtonDebug    = transform.GetChild(0);
        }
	}
	
    public void ToggleQuickMove()
    {
        Sound.Get.Play("GUI_Click");
        DebugSettings.Get.ToggleQuickMove();
    }

    public void ToggleGodMode()
    {
        Sound.Get.Play("GUI_Click");
        DebugSettings.Get.ToggleGodMode();
    }

    public void ToggleTimeScale()
    {
        Sound.Get.Play("GUI_Click");
        DebugSettings.Get.ToggleTimeScale();
    }

    public void ResetProgress()
    {
        Sound.Get.Play("GUI_Click");
        YesNoDialog.Get.DebugShow("Vous allez perdre toute votre progression. Êtes-vous sûr ?", "OK", "Annuler");
        // The reset is not done here. It waits for the dialog's Yes event.
        YesNoDialog.Get.Yes += DoReset;
    }

    /// <summary>
    /// Clears the saved player data and the chapter state, then leaves the current menu so stale
    /// screens are not left showing.
    /// </summary>
    private void DoReset(object sender, System.EventArgs e)
    {
        ChouchouData.Get.Reset();
        ChapterSelection.Get.Reset();
        MenuManager.Get.GoBack();
        Debug.Log("Deleted SaveData.xml");
    }

    public void UnlockAllLevels()
    {
        Sound.Get.Play("GUI_Click");
        DebugSettings.Get.UnlockAllLevels();
        if (MenuManager.Get.CurrentMenu != MenuManager.MenuType.ChapterSelection)
        {
            MenuManager.Get.GoBack();
        }
    }

    public void GiveXp()
    {
        Sound.Get.Play("GUI_Click");
        DebugSettings.Get.GiveXp();
    }

    public void GiveGold()
    {
        Sound.Get.Play("GUI_Click");
        DebugSettings.Get.GiveGold();
    }

    public void CompleteLevel()
    {
        Sound.Get.Play("GUI_Click");
        // Ends the level by showing the end-of-level screen directly, without winning it.
        EndLevel.Get.Show();
    }

    public void SpellKillItem()
    {
        Sound.Get.Play("GUI_Click");
        DebugSettings.Get.UseSpellKillItem();
    }

    public void SpellTeleport()
    {
        Sound.Get.Play("GUI_Click");
        DebugSettings.Get.UseSpellTeleport();
    }

    public void Show()
    {
        // mButtonDebug stays null when the object had no children, and then Show does nothing.
        if (mButtonDebug)
        {
            mButtonDebug.gameObject.SetActive(!mButtonDebug.gameObject.activeSelf);
        }
    }
}
