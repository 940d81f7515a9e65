/*
 * The in-game pause panel. Start loads the volume sliders from the shared PlayerPrefs keys and
 * hides the panel. Show closes an open spell grid, deselects the current spell and records whether
 * the HUD was active and input disabled. It then hides the HUD, pauses the game and fills the
 * objective rows. Resume restores what Show recorded. Exit to map and restart first ask for
 * confirmation and act inside the YesNoDialog Yes handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseMenuHandler : MonoBehaviour
{
    private static PauseMenuHandler sInstance;
    public static PauseMenuHandler Get { get { return sInstance; } }

    public List<ObjectiveUIHandler> Objectives;
    public List<PauseObjective> ObjectivesIcons;
    public UISlider SFXVolume;
    public UISlider MusicVolume;

    public SpellGrid SpellGrid;

    /// <summary>
    /// Recorded in Show and restored on leaving pause, so a HUD or input state set before pausing
    /// is kept.
    /// </summary>
    private bool mUIWasEnabled;
    private bool mInputWasDisabled;

    // -------- MonoBehaviour methods --------
    private void Awake()
    {
        sInstance = this;
    }

    private void Start()
    {
        if (PlayerPrefs.HasKey("SFX"))
        {
			SFXVolume.value = PlayerPrefs.GetFloat("SFX");
        }
        else
        {
            SFXVolume.value = Sound.Get.GetSFXVolume();
        }

        if (PlayerPrefs.HasKey("MUSIC"))
        {
			MusicVolume.value = PlayerPrefs.GetFloat("MUSIC");
        }
        else
        {
			MusicVolume.value = Sound.Get.GetMusicVolume();
        }
        
        // Deactivating here also fires OnDisable, which saves the values just loaded.
        gameObject.SetActive(false);

    }

    private void OnDisable()
    {
        // after setting the volume levels, we save them
        PlayerPrefs.SetFloat("SFX", SFXVolume.value);
        PlayerPrefs.SetFloat("MUSIC", MusicVolume.value);
    }

    // -------- public methods --------
    public void Show()
    {
        if (SpellGrid.CurrentState == global::SpellGrid.State.Open)
        {
            SpellGrid.TweenOut();
        }

		Sound.Get.Play("GUI_Pause");
        SpellManager.Get.DeselectedSpell(false);

        gameObject.SetActive(true);
        // Must be read before GameUI.Show(false), otherwise it would always be false.
        mUIWasEnabled = GameUI.Get.gameObject.activeSelf;
        mInputWasDisabled = Game.Get.InputDisabled;
        GameUI.Get.Show(false);
        Game.Get.Pause(true);

        for (int i = 0; i < Objectives.Count; ++i)
        {
            // Rows beyond the game's objectives are hidden together with their icons.
            // ObjectivesIcons needs at least as many entries as Objectives.
            if (i >= Game.Get.Objectives.Count)
            {
                Objectives[i].gameObject.SetActive(false);
				ObjectivesIcons[i].gameObject.SetActive(false);
				continue;
            }

            Objectives[i].gameObject.SetActive(true);
            Objectives[i].Configure(Game.Get.Objectives[i]);
			ObjectivesIcons[i].gameObject.SetActive(true);
			ObjectivesIcons[i].Configure(Game.Get.Objectives[i]);
        }

		// Zeroing both stops any camera shake while paused.
		CameraShake3D.Get.shakeTime = 0;
		CameraShake3D.Get.shakeAmount = 0;
    }

    public void GoLevelSelection()
    {
        // we prompt the player to ask if hes sure
        YesNoDialog.Get.Show("CONFIRM_BACKTOMAP", "CONFIRM_OK", "CONFIRM_CANCEL");
        YesNoDialog.Get.Yes += (sender, e) =>
        {
            Sound.Get.StopGameLoops();
            Sound.Get.Play("GUI_ExitMap");
            ChouchouData.Get.Save();
            Game.Get.Close();
            Game.Get.Resume();
			// Input is restored to its state before the pause, then the map scene is loaded.
			Game.Get.InputDisabled = mInputWasDisabled;
            Loading.Get.LoadLevel("Map3D");			
        };
    }

    public void RestartLevel()
    {
        // we prompt the player to ask if hes sure
        YesNoDialog.Get.Show("CONFIRM_RESTART_LEVEL", "CONFIRM_OK", "CONFIRM_CANCEL");
        YesNoDialog.Get.Yes += (sender, e) =>
        {
            Sound.Get.StopGameLoops();
            Sound.Get.Play("GUI_RestartMap");
            ChouchouData.Get.Save();
            Game.Get.Resume();
			Game.Get.InputDisabled = mInputWasDisabled;
			Game.Get.Close();
			// Restart reloads the active scene by name.
			Loading.Get.LoadLevel(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        };
    }

    public void Resume()
    {
		Sound.Get.Play("GUI_ExitPause");
		// after setting the volume levels, we save them
		PlayerPrefs.SetFloat("SFX", SFXVolume.value);
		PlayerPrefs.SetFloat("MUSIC", MusicVolume.value);
        GameUI.Get.Show(mUIWasEnabled);
        Game.Get.Resume();
		Game.Get.InputDisabled = mInputWasDisabled;
        gameObject.SetActive(false);
    }

    public void ChangeSFXVolume(float value)
    {
        Sound.Get.ChangeSFXVolume(value);
    }

    public void ChangeMusicVolume(float value)
    {
        Sound.Get.ChangeMusicVolume(value);
    }    
}
