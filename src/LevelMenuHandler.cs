/*
 * Drives the level-selection screen for the current chapter. Init, which MenuManager calls on
 * entering level selection, activates only the current chapter and resets its levels and
 * UIChapter. It then applies the chapter's final scale and calls InitLevels to choose a level to
 * select. SelectLevel fills the objective slots, records the level globally, moves the chapter
 * view and updates the label. mSkipZoom is set by Init and cleared by the first SelectLevel, so
 * only that first move skips the zoom.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelMenuHandler : MonoBehaviour
{
	/// <summary>
	/// In IsGate, a level number gives a gate candidate when number % 3 == 2, that is 2, 5, 8 and
	/// so on.
	/// </summary>
	public const int ID_FIRST_GATE = 2;
	public const int INC_GATE = 3;

	static LevelMenuHandler mInstance = null;

    public List<UILevelObjective> Objectives;

	public List<GameObject> Chapters;

	public TweenPosition LevelInfo;
	public UILabel LevelName;

	public GameObject ZalmevelAd;

	public Level currentLevel { get; set; }

	private UIChapter mCurrentChapter;

	private bool mSkipZoom;

	public static LevelMenuHandler Get { get { return mInstance; } }

	void Awake()
    {
        mInstance = this;
    }

	void OnEnable()
	{
		// Leaves the info tween at its start and stopped each time the screen is enabled.
		LevelInfo.PlayForward();
		LevelInfo.ResetToBeginning();
		LevelInfo.enabled = false;
	}

	public void Init(float alphaTweenLength)
	{
		mSkipZoom = true;

		for (int i = 0; i < Chapters.Count; ++i)
		{
			// Only the chapter at the index Global.Get.CurrentChapter stays active.
			bool visible = (i == Global.Get.CurrentChapter);
			Chapters[i].SetActive(visible);

			if (visible)
            {
				foreach (Level level in Chapters[i].GetComponentsInChildren<Level>())
                {
                    level.Reset();
                }

				mCurrentChapter = Chapters[i].GetComponent<UIChapter>();
                mCurrentChapter.Reset();				

				var scale = mCurrentChapter.FinalScale;
				mCurrentChapter.transform.localScale = new Vector3(scale, scale, scale); 
				InitLevels();
			}
		}
	}

    // UI Input

    public void GoToShop()
    {
        Sound.Get.Play("GUI_Click");

        // if the shop is visible, hide it and go back
        if (ShopTabs.Get.IsVisible())
        {
            MenuManager.Get.GoBack();
        }
        else
        {
            MenuManager.Get.ShowShop(false);
        }
    }

	public void GoToOptions()
	{
		Sound.Get.Play("GUI_Click");
		MenuManager.Get.GoToMenu(MenuManager.MenuType.Options);
	}

	public void SelectLevel(Level level, bool doNotShowShop)
	{
		//Update Level Info Bar
		UpdateObjectives(level);

		Global.Get.SetCurrentLevel(level);

        currentLevel = level;
		// mSkipZoom is true only for the first selection after Init.
		mCurrentChapter.MoveTo(level, mSkipZoom);

		if (LevelName)
		{
			int realNumber = level.GetRealNumber();
			LevelName.text = String.Format(TextManager.Get.RequestText("SHOP_CHOUCHOU_LEVEL"), realNumber.ToString()); 
        }

		if (!doNotShowShop)
		{
			MenuManager.Get.ShowShop(true);
		}

		// Later selections zoom.
		mSkipZoom = false;
	}

    // UI Signal

	public void Play()
	{
        Sound.Get.Play("GUI_Click");
        Sound.Get.Play("GUI_Play");

		Loading.Get.LoadLevel(Global.Get.CurrentLevel.Level);

		string loadType = null;
		ChouchouData.LevelProgress progress = ChouchouData.Get.FindLevelProgress(Global.Get.CurrentLevel.Number);

		// The first time a level is played, the Global.Get.CurrentLevel object itself is added to
		// the saved progress list.
		if (progress == null)
		{
			progress = Global.Get.CurrentLevel;
			ChouchouData.Get.Data.Progress.Add(progress);

			loadType = "First time";
		}
		else
		{
			loadType = (progress.Completed) ? "Replay" : "First time";
		}
	}

	public bool IsGate(Level level)
    {
		return IsGate(level.Number, level.GetRealNumber());
	}

	public bool IsGate(int number, int realNumber)
    {
        ChouchouData.LevelProgress progress = ChouchouData.Get.FindLevelProgress(realNumber);
        // Never a gate inside the first chapter's level count or at or below the last level won.
        // For example, with 10 first-chapter levels, realNumber 8 returns false.
        if ( (realNumber <= ChapterManager.Get.ChapterList[0].LevelCount) || realNumber <= ChouchouData.Get.LastLevelWon())
        {
            return false;
        }

        // For example, Number 5 with no progress is a gate, and Number 6 is not.
        if (progress == null && (number % INC_GATE) == ID_FIRST_GATE)
		{
			return true;
		}

		return false;
	}

	// Methods

	private void UpdateObjectives(Level level)
    {        
		for (int i = 0; i < Objectives.Count; ++i)
		{
            var objective = Objectives[i];

            // Extra objective slots are hidden. With 3 slots and 2 objectives, the third is
            // hidden.
            if (i >= level.ObjectiveList.Count)
            {

				objective.gameObject.SetActive (false);
				continue;

            }

			objective.gameObject.SetActive (true);
			objective.Configure(level.ObjectiveList[i]);
		}
	}

    private void StartZoom()
    {
        mCurrentChapter.StartZoom();
        InitLevels();
    }

	private void InitLevels()
	{
        int nextLevel = ChouchouData.Get.GetCurrentLevelNumber();
		int selectedIndex = nextLevel;

		// On return from a level, the selection is capped at the level after the one played. With
		// next level 12 and last played 7, level 8 is selected. The field is cleared so this
		// happens only once.
		if (Global.Get.LastLevelPlayed != null)
		{
			if (selectedIndex > Global.Get.LastLevelPlayed.Number)
			{
				selectedIndex = Global.Get.LastLevelPlayed.Number + 1;
			}

			Global.Get.LastLevelPlayed = null;
		}

		Level[] levels = Chapters[Global.Get.CurrentChapter].GetComponentsInChildren<Level>();

        if (levels.Length == 0)
        {
            return;
        }

		// Falls back to the first level when none has the wanted number.
		Level selectedLevel = levels[0];

		foreach (Level level in levels)
		{
			level.Init(nextLevel, Chapters[Global.Get.CurrentChapter].GetComponent<UIChapter>().LevelInfoScale);

			if (level.GetRealNumber() == selectedIndex)
			{
				selectedLevel = level;
			}
		}

		// true keeps the shop closed during automatic selection.
		SelectLevel(selectedLevel, true);
	}
}
