/*
 * Singleton that switches between menu screens and keeps a back-navigation stack. GoToMenu
 * activates only the matching entry in Menus. It also sets the top-bar buttons, title, camera size
 * and audio for that menu, then raises MenuChanged. GoBack closes the shop first if it is open;
 * otherwise it pops the stack and reopens the previous menu without pushing it. Start chooses the
 * first screen depending on whether a level was just played.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MenuManager : MonoBehaviour
{
	public delegate void EventHandler(object sender, EventArgs e);
	/// <summary>
	/// Only values below MENU_COUNT are toggled by GoToMenu's loop. Menus needs at least four
	/// entries in the order ChapterSelection, LevelSelection, Options, Credits, and Shop and
	/// Chouchou are never activated there.
	/// </summary>
	public enum MenuType { ChapterSelection, LevelSelection, Options, Credits, MENU_COUNT, Shop, Chouchou }

	public List<GameObject> Menus;

	public UILabel TopBarTitle;

	public Camera MenuCamera;

	public GameObject Notification;

	public GameObject InAppPurchases;

	private static MenuManager sInstance;
	
	/// <summary>
	/// The top is the current menu. After any visit to ChapterSelection, the bottom is
	/// ChapterSelection.
	/// </summary>
	private Stack<MenuType> mPreviousMenus = new Stack<MenuType>();

	public MenuType CurrentMenu { get; private set; }

	public event EventHandler MenuChanged;

	public static MenuManager Get { get { return sInstance; } }

	private void Awake()
	{
		sInstance = this;
        Global.Get.SawMap = true;
	}

	private void Start()
	{
        ChapterSelection.Get.ComputeMaxChapter(true);
        if (Global.Get.CurrentLevel != null) // means we come from the game, he played / failed / stopped to play 
        {
            // check if we won the content, then we let him notice it on the chapter selection menu, and then we move to the level picked
            if (Global.Get.ContentComplete)
            {
                Global.Get.ContentComplete = false;
                GoToMenu(MenuType.ChapterSelection, true);
            }
            else
            {
                // ChapterSelection is pushed under LevelSelection, giving [ChapterSelection,
                // LevelSelection], so Back leads to the chapter map.
                mPreviousMenus.Push(MenuType.ChapterSelection);
                GoToMenu(MenuType.LevelSelection, true); // always re open on the last level the player went on
            }
        }
        else
        {
            GoToMenu(MenuType.ChapterSelection, true);
        }
	}

	private void Update()
	{
		// Unity reports the Android back button as Escape, so both go back.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GoBack();
		}
	}

	// UI signal
	public void ShowShop(bool levelSelected)
    {
		Sound.Get.StopAmbient();		
        ShopTabs.Get.Show(levelSelected);
    }

	public void ShowInAppPurchases()
	{
		InAppPurchases.SetActive(true);
	}

	public void EnableButtons(bool enable)
    {
		TopBar.Get.ShopButton.Enable(enable);
		TopBar.Get.OptionsButton.Enable(enable);
		TopBar.Get.BackButton.Enable(enable);
	}

	public void GoToMenu(MenuType menu, bool push = true)
	{
		if (push)
		{
			mPreviousMenus.Push(menu);
		}

		// Entering ChapterSelection resets the history to that single entry, which disables Back
		// and makes GoBack return early.
		if (menu == MenuType.ChapterSelection)
		{
			mPreviousMenus.Clear();
			mPreviousMenus.Push(menu);
			TopBar.Get.BackButton.Enable(false);
		}
		else
		{
			TopBar.Get.BackButton.Enable(true);
		}

		TopBar.Get.OptionsButton.gameObject.SetActive(true);
		
		// Every menu switch closes the shop.
		ShopTabs.Get.Hide();

		CurrentMenu = menu;

		for (int i = 0; i < (int)MenuType.MENU_COUNT; ++i)
		{
			if (i == (int)menu)
			{
				Menus[i].SetActive(true);
			}
			else
			{
				Menus[i].SetActive(false);
			}
		}

		// Example for 1920x1080: 0.75 * 1080 / 1920 = 0.421875. This is used both as the camera
		// size and as the top-bar scale.
		float chapterRatio = 0.75f * Screen.height / Screen.width;
		switch(menu)
		{
			case MenuType.ChapterSelection:
				TopBarTitle.text = string.Empty;
				Sound.Get.StopAmbient();				
                Sound.Get.PlayMusicClip(Sound.MusicClip.Shop, false);
				MenuCamera.orthographicSize = chapterRatio;
				ChapterSelection.Get.MoveToCurrentChapter();
				TopBar.Get.transform.localScale = new Vector3(chapterRatio, chapterRatio, chapterRatio); 
				TopBar.Get.ShopButton.gameObject.SetActive(false);

				ReviewManager.Get.CheckIfAskForReview();
			break;

			case MenuType.LevelSelection:
				TopBarTitle.text = string.Empty;
                Sound.Get.PlayChapterAmbient();
                Sound.Get.PlayMusicClip(Sound.MusicClip.Shop, false);
				MenuCamera.orthographicSize = 1f;
				TopBar.Get.transform.localScale = new Vector3(1f, 1f, 1f); 
				TopBar.Get.ShopButton.gameObject.SetActive(true);
				LevelMenuHandler.Get.Init(0.5f);
			break;

			case MenuType.Options:
				TopBarTitle.text = TextManager.Get.RequestText("OPTIONS_TITLE");
				MenuCamera.orthographicSize = 1f;
				TopBar.Get.transform.localScale = new Vector3(1f, 1f, 1f);
                TopBar.Get.OptionsButton.gameObject.SetActive(false);

                TopBar.Get.ShopButton.gameObject.SetActive(false);
                OptionMenuHandler.Get.Init();
			break;

			case MenuType.Credits:
				TopBarTitle.text = TextManager.Get.RequestText("OPTIONS_CREDITS");
				MenuCamera.orthographicSize = 1f;
				TopBar.Get.transform.localScale = new Vector3(1f, 1f, 1f);
                TopBar.Get.OptionsButton.gameObject.SetActive(false);

                TopBar.Get.ShopButton.gameObject.SetActive(false);
            break;

			default:
				TopBarTitle.text = string.Empty;
				break;
		}

		OnMenuChanged();
	}

	public void GoBack()
    {
        // if the shop is visible, hide it and go back
        if (ShopTabs.Get.IsVisible())
        {
			Sound.Get.Play("GUI_Back");
			ShopTabs.Get.Hide();
        }
        else
        {
            // can't back on first screen
            if (mPreviousMenus.Count == 1)
            {
                return; 
            }

			Sound.Get.Play("GUI_Back");
            mPreviousMenus.Pop();
            // Peek after Pop reopens the previous menu. From [Chapter, Level, Options] Back shows
            // Level, and pushing is skipped so no duplicate entry is added.
            GoToMenu(mPreviousMenus.Peek(), false); // we don't want to push
        }
	}

	//Internal
	private void OnMenuChanged()
	{
		// Null when there are no subscribers.
		if(MenuChanged != null)
		{
			MenuChanged(this, EventArgs.Empty);
		}
	}
}
