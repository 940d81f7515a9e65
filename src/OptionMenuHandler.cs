/*
 * Runs the options screen. Init, called by MenuManager on entering Options, loads the saved SFX
 * and music volumes into the sliders, or falls back to Sound's current volumes. Slider callbacks
 * pass each change to Sound, and OnDisable writes the slider values to PlayerPrefs once Init has
 * run. The other buttons play a click and hand off to ReviewManager, MenuManager or ChouchouData's
 * custom saves.
 */
using UnityEngine;

public class OptionMenuHandler : MonoBehaviour
{
	public UISlider SFXVolume;
	public UISlider MusicVolume;

	/// <summary>
	/// Stops OnDisable from saving slider values that Init has not loaded yet, for example when the
	/// menu is disabled before ever being opened.
	/// </summary>
	private bool mInit = false;

	private static OptionMenuHandler sInstance;
	public static OptionMenuHandler Get { get { return sInstance; } }

	// -------- MonoBehaviour methods --------
	void Awake()
	{
		sInstance = this;
	}

	void OnEnable()
	{

	}

	// Event OnDisable when we close the options menu
	void OnDisable()
	{
		if (mInit)
		{
			// PauseMenuHandler reads and writes the same "SFX" and "MUSIC" keys, so both screens
			// share these settings.
			PlayerPrefs.SetFloat("SFX", SFXVolume.value);
			PlayerPrefs.SetFloat("MUSIC", MusicVolume.value);
		}
    }

	// -------- Public methods --------
	public void Init()
	{
		// SOUND
		if (PlayerPrefs.HasKey("SFX"))
		{
			SFXVolume.value = PlayerPrefs.GetFloat("SFX");
		}
		else
		{
			SFXVolume.value = Sound.Get.GetSFXVolume();
		}

		if(PlayerPrefs.HasKey("MUSIC"))
		{
			MusicVolume.value = PlayerPrefs.GetFloat("MUSIC");
		}
		else
		{
			MusicVolume.value = Sound.Get.GetMusicVolume();
		}

		mInit = true;
	}

	// -------- UI Input methods --------

	public void ChangeSFXVolume(float value)
    {
        Sound.Get.ChangeSFXVolume(value);
    }

    public void ChangeMusicVolume(float value)
    {
        Sound.Get.ChangeMusicVolume(value);
    }

    public void Review()
    {
		Sound.Get.Play("GUI_Click");
		ReviewManager.Get.ShowReviewDialog();
    }

	public void Contact()
	{
        Sound.Get.Play("GUI_Click");
        ReviewManager.Get.ShowContactDialog();
	}

	public void Credits()
	{
        Sound.Get.Play("GUI_Click");
		MenuManager.Get.GoToMenu(MenuManager.MenuType.Credits);
    }

	public void OpenFacebookPage()
	{
		Application.OpenURL("https://www.facebook.com/ExampleGamePage");
	}

    public void LoadCustomSave1()
    {
        Sound.Get.Play("GUI_Click");
        // Buttons 1 to 3 load custom save indices 0 to 2.
        ChouchouData.Get.LoadCustomSave(0);
    }

    public void LoadCustomSave2()
    {
        Sound.Get.Play("GUI_Click");
        ChouchouData.Get.LoadCustomSave(1);
    }

    public void LoadCustomSave3()
    {
        Sound.Get.Play("GUI_Click");
        ChouchouData.Get.LoadCustomSave(2);
    }

    public void ShowEULA()
    {
		Sound.Get.Play("GUI_Click");
    }

    public void ShowPrivacyPolicy()
    {
		Sound.Get.Play("GUI_Click");
    }

    // -------- Private methods --------
    private void LoadCustomSave(int index)
    {
        ChouchouData.Get.LoadCustomSave(index);
    }
}
