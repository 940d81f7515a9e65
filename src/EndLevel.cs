/*
 * Runs the end-of-level screen, a singleton that starts inactive. Show runs once per level: it
 * ends play, hides the buttons, fills the objective rows and branches on Chouchou's HP. On
 * victory, a coroutine chain awards objective stars one by one, then counts gold and then XP into
 * ChouchouData over half a second each. It then marks the level completed and only after that
 * shows the buttons. On defeat, the rewards are hidden, the banner and buttons appear at once and
 * the data is saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndLevel : MonoBehaviour
{
	public float BonusGold;

	public float BonusXP;

	public GameObject RestartButton;

	public GameObject HomeButton;

	public List<ObjectiveUIHandler> Objectives;

	public GameObject VictoryFx;

	public GameObject XP;

	public GameObject Gold;

	public GameObject GameOverFx;

	public GameObject GameOverBanner;

	public GameObject VictoryTitle;

	public GameObject Opacity;

	public GameObject RedBar;

	public GameObject Screenshot;

	private static EndLevel sInstance;

	private const string STAR_SPRITE_EMPTY = "Star_holster";

	private const string STAR_SPRITE_FULL = "Star_victory";

	private const float ANIM_LENGTH = 0.5f;

	private float mXpElapsedTime;

	private float mGoldElapsedTime;

	private int mXpWon;

	private int mGoldWon;

	private int mSaveXp;

	private int mSaveGold;

	private int mObjective;

	private int mObjectiveCount;

	public static EndLevel Get
	{
		get
		{
			return sInstance;
		}
	}

	private void Awake()
	{
		sInstance = this;
		base.gameObject.SetActive(false);
	}

	public void Show()
	{
		// If the screen is already showing, a second call is ignored, so rewards are tallied only
		// once.
		if (base.gameObject.activeSelf)
		{
			return;
		}
		Game.Get.TakeScreenshot();
		Game.Get.GameOver = true;
		// Cursor that each UpdateObjective call reads and advances.
		mObjective = 0;
		HomeButton.SetActive(false);
		RestartButton.SetActive(false);
		Screenshot.SetActive(false);
		Sound.Get.StopGameLoops();
		SpellManager.Get.DeselectedSpell(false);
		PauseMenuHandler.Get.Resume();
		GameUI.Get.Show(false);
		base.gameObject.SetActive(true);
		for (int i = 0; i < Objectives.Count; i++)
		{
			// Rows beyond the level's objectives are hidden, and stars stay hidden until the tally
			// reaches them.
			if (i >= Game.Get.Objectives.Count)
			{
				Objectives[i].gameObject.SetActive(false);
				continue;
			}
			Objective objective = Game.Get.Objectives[i];
			Objectives[i].gameObject.SetActive(true);
			Objectives[i].Configure(objective);
			Objectives[i].Star.gameObject.SetActive(false);
		}
		// HP of exactly zero counts as defeat.
		if (Game.Get.Chouchou.HP > 0f)
		{
			ShowVictory();
		}
		else
		{
			ShowDefeat();
		}
	}

	public void RestartLevel()
	{
		Sound.Get.Play("GUI_RestartMap");
		Game.Get.Close();
		Loading.Get.LoadLevel(SceneManager.GetActiveScene().name);
	}

	public void OnClickHome()
	{
		Sound.Get.Play("GUI_ExitMap");
		Game.Get.Close();
		Global.Get.Menu = MenuManager.MenuType.ChapterSelection;
		Loading.Get.LoadLevel("Map3D");
	}

	/// <summary>
	/// Closes the game and returns to the chapter map scene.
	/// </summary>
	public void OnClickNext()
	{
		Sound.Get.Play("GUI_ExitMap");
		Game.Get.Close();
		int currentChapter = Global.Get.CurrentChapter;
		int nextLevel = Global.Get.CurrentLevel.Number + 1;
		int levelCount = ChapterManager.Get.ChapterList[currentChapter].LevelCount;
		if (nextLevel < levelCount)
		{
			Global.Get.Menu = MenuManager.MenuType.ChapterSelection;
			Loading.Get.LoadLevel("Map3D");
		}
		else
		{
			Global.Get.Menu = MenuManager.MenuType.ChapterSelection;
			Loading.Get.LoadLevel("Map3D");
		}
	}

	private void ShowVictory()
	{
		Global.Get.IsCurrentLevelCompleted();
		VictoryFx.SetActive(true);
		Sound.Get.Play("SFX_Victory");
		StartCoroutine(UpdateUI());
	}

	private IEnumerator UpdateUI()
	{
		mXpWon = 0;
		// Gold starts from what was collected in play and XP from zero; newly completed objectives
		// add to both.
		mGoldWon = Game.Get.GoldCount;
		yield return null;
		// Runs one UpdateObjective per objective, each waiting for the previous one to finish.
		for (int i = 0; i < Game.Get.Objectives.Count; i++)
		{
			yield return StartCoroutine(UpdateObjective());
		}
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(UpdateCoins());
		yield return StartCoroutine(UpdateXp());
		// Runs only after gold and XP have reached their final values.
		ChouchouData.Get.SetLevelCompleted();
		RedBar.SetActive(true);
		UpdateVictoryButtons();
		yield return null;
	}

	private void UpdateVictoryButtons()
	{
		RestartButton.SetActive(true);
		HomeButton.SetActive(true);
		Screenshot.SetActive(true);
	}

	private IEnumerator UpdateXp()
	{
		// If no XP was won, there is no sound or animation.
		if (mXpWon == 0)
		{
			yield break;
		}
		mSaveXp = ChouchouData.Get.Data.XP;
		mXpElapsedTime = 0f;
		Sound.Get.Play("SFX_XPBarUp");
		if (Game.Get.RemainingRewardTime > 0)
		{
			// The daily bonus applies to XP only and truncates: 130 XP with an XP_BONUS of 20
			// gives (int)(130 * 1.2) = 156.
			mXpWon = (int)(mXpWon * (1f + DailyReward.XP_BONUS / 100f));
		}
		while (true)
		{
			mXpElapsedTime += Time.deltaTime;
			if (mXpElapsedTime > ANIM_LENGTH)
			{
				break;
			}
			// Shown XP grows linearly over 0.5 s: with 100 XP won, 0.25 s in adds 50. The loop
			// exits before the end, so the line after it sets the exact total.
			int xp = Mathf.RoundToInt(mXpWon * mXpElapsedTime / ANIM_LENGTH);
			ChouchouData.Get.Data.XP = mSaveXp + xp;
			yield return null;
		}
		ChouchouData.Get.Data.XP = mSaveXp + mXpWon;
		yield return null;
	}

	private IEnumerator UpdateCoins()
	{
		if (mGoldWon == 0)
		{
			yield break;
		}
		// Same half-second count as UpdateXp, followed by a 0.5 s pause.
		mSaveGold = ChouchouData.Get.Data.Gold;
		mGoldElapsedTime = 0f;
		Sound.Get.Play("SFX_CountingCoins");
		FxManager.Get.PlayUI(FX.GoldBurst, Gold.transform.GetChild(0).transform);
		while (true)
		{
			mGoldElapsedTime += Time.deltaTime;
			if (mGoldElapsedTime > ANIM_LENGTH)
			{
				break;
			}
			int gold = Mathf.RoundToInt(mGoldWon * mGoldElapsedTime / ANIM_LENGTH);
			ChouchouData.Get.Data.Gold = mSaveGold + gold;
			yield return null;
		}
		ChouchouData.Get.Data.Gold = mSaveGold + mGoldWon;
		yield return new WaitForSeconds(0.5f);
		yield return null;
	}

	private IEnumerator UpdateObjective()
	{
		Objective objective = Game.Get.Objectives[mObjective];
		if (objective.IsCompleted())
		{
			mObjectiveCount++;
			// An objective completed in an earlier play still shows its star but awards no gold or
			// XP; new completions are flagged here so a later tally pays nothing.
			if (!objective.AlreadyCompleted)
			{
				Sound.Get.Play("SFX_AchievementDone");
				Sound.Get.Play("SFX_Star");
				mGoldWon += objective.Gold;
				mXpWon += objective.XP;
				objective.AlreadyCompleted = true;
			}
			Objectives[mObjective].Star.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.5f);
			CameraShake.Get.shakeAmount = 20f;
			CameraShake.Get.shakeTime = 0.3f;
			FxManager.Get.PlayUI(FX.StarBurst, Objectives[mObjective].StarBackground.transform);
			yield return new WaitForSeconds(0.5f);
		}
		// Incomplete objectives take no time, but the cursor still advances.
		mObjective++;
	}

	/// <summary>
	/// Defeat shows the buttons immediately, leaves the screenshot button hidden and saves without
	/// counting rewards.
	/// </summary>
	private void ShowDefeat()
	{
		for (int i = 0; i < Objectives.Count; i++)
		{
			Objectives[i].gameObject.SetActive(false);
		}
		Global.Get.IsCurrentLevelCompleted();
		XP.SetActive(false);
		Gold.SetActive(false);
		VictoryFx.SetActive(false);
		Sound.Get.Play("SFX_Failure");
		HomeButton.SetActive(true);
		RestartButton.SetActive(true);
		Opacity.SetActive(false);
		VictoryTitle.SetActive(false);
		GameOverBanner.SetActive(true);
		GameOverFx.SetActive(true);
		RedBar.SetActive(true);
		ChouchouData.Get.Save();
	}
}
