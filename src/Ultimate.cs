/*
 * Fills an ultimate gauge from match combos and, when it is full, switches the player into a
 * temporary ultimate form. AddCombo scores each match by its size, plus a streak bonus while
 * matches keep arriving within STREAK_TIMER seconds. SwitchToUltimate saves the current stats and
 * replaces them with level-based ones. Update then drains HP so the form ends, and GoBackToNormal
 * restores the saved stats. The first return to normal also runs a two-message tutorial, chained
 * through MessageBox close handlers.
 */
using UnityEngine;

public class Ultimate : MonoBehaviour
{
	private static Ultimate sInstance;

	/// <summary>
	/// The progress bar fill used as empty, and added to every ratio.
	/// </summary>
	const float FILL_OFFSET = 0.029f;
	float mStreakTimer;
	float mScore;
	int mStreak;

	public int MATCH_3_REWARD = 1;
    public int MATCH_4_REWARD = 5;
    public int MATCH_5_REWARD = 10;
    public int STREAK_BONUS = 3;
	public float STREAK_ADD_BONUS = 1f;
	public float STREAK_TIMER = 2f;
    public float ULTIMATE_TIMER = 15;
    public int MAX_SCORE = 100;

    public UISprite HPBar;
    public UISprite ChouchouIcon;
    public UISprite UltimateIcon;
    public GameObject IconEffect;
	public GameObject StreakEffect;
    public GameObject UltimateEffect;
	public UISprite ProgressBar;
	
	public static Ultimate Get
	{
		get { return sInstance; }
	}
	
	public float Score
	{
		get { return mScore; }
	}
	
	public float Streak
	{
		get { return mStreak; }
	}

    bool mUltimate;
    public bool IsOn
    {
        get { return mUltimate; }
    }

    int mSavedAttack;
    int mSavedDefense;
    int mSavedMana;
    float mSavedHP;
    float mSavedMaxHP;

    public UISprite Background;

	void Awake ()
	{
		sInstance = this;
        ProgressBar.fillAmount = 0f;
	}

    void Start()
    {
        // Turned off when the game disables it or the level number is below 6; AddCombo then
        // returns early because enabled is false.
        if (Game.Get.DisableUltimateChouchou || (Global.Get.CurrentLevel != null && Global.Get.CurrentLevel.Number < 6))
        {
            enabled = false;
            gameObject.SetActive(false);
            Background.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Disabled input or an open message box also freezes the streak timer and the HP drain.
        if (Game.Get.InputDisabled || MessageBox.Get.IsVisible())
        {
            return;
        }

        if (mStreak > 0)
        {
            mStreakTimer -= Time.deltaTime;
            if (mStreakTimer < 0f)
            {
                StreakEffect.SetActive(false);
                mStreakTimer = 0f;
                mStreak = 0;
            }
        }

        if (mUltimate)
        {
            // Drains MaxHP / ULTIMATE_TIMER per second, so a full bar empties in 15 s by default;
            // damage taken shortens that.
            Game.Get.Chouchou.HP -= Time.deltaTime * Game.Get.Chouchou.MaxHP / ULTIMATE_TIMER;
            if (Game.Get.Chouchou.HP <= 0f)
            {
                GoBackToNormal();
            }
        }
    }

	public void AddCombo (int comboCount)
	{
        if (!enabled || mUltimate)
        {
            return;
        }

		mStreakTimer = STREAK_TIMER;
		float gain = 0;
		switch (comboCount)
		{
        case 3:
            gain += MATCH_3_REWARD;
            break;
        case 4:
            gain += MATCH_4_REWARD;
            break;
        // Any count other than 3 or 4 gets the five-match reward, including counts above 5.
        default:
            gain += MATCH_5_REWARD;
            break;
		}

		// With the defaults, a first match of 3 gives 1; a second within 2 s gives 1 + 3 + 1 × 1 =
		// 5; a third gives 1 + 3 + 2 = 6.
		if (mStreak > 0)
		{
			gain += STREAK_BONUS;
			gain += mStreak * STREAK_ADD_BONUS; 
		}

		mStreak++;

		mScore += gain;
		if (mScore >= MAX_SCORE)
		{
			StreakEffect.SetActive(false);
			mStreakTimer = 0f;
			mStreak = 0;
			mScore = MAX_SCORE;
			SwitchToUltimate();
		}
		else
		{
			StreakEffect.SetActive(true);
            float ratio = mScore / MAX_SCORE;
            // Same offset mapping as the HP bar; e.g. a score of 50 of 100 fills 0.029 + 0.5 /
            // 1.029 ≈ 0.515.
            ProgressBar.fillAmount = FILL_OFFSET + ratio / (1f + FILL_OFFSET);
		}
	}

    public void GoBackToNormal()
    {
        Sound.Get.Play("SFX_UC_UCtoCC");

        HPBar.spriteName = "LifeBarFill";
        UltimateEffect.SetActive(false);
        ChouchouIcon.enabled = true;
        UltimateIcon.enabled = false;
        IconEffect.SetActive(false);
        GameUI.Get.ShowSpells(true);

        mUltimate = false;
        Chouchou chouchou = Game.Get.Chouchou;
        // Restores the stats saved on entry, including HP from before the form, whatever damage
        // was taken during it.
        chouchou.Attack = mSavedAttack;
        chouchou.Defense = mSavedDefense;
        chouchou.Mana = mSavedMana;
        chouchou.MaxHP = mSavedMaxHP;
        chouchou.HP = mSavedHP;
        Game.Get.Chouchou.GoBackToNormal();

        if (!ChouchouData.Get.HasSeenTutorial(TutorialManager.Tutorial.ULTIMATE))
        {
            GameUI.Get.ShowSpells(false);
            // HandleClose is subscribed before Show, so closing the first message leads to the
            // second, whose handler marks the tutorial seen.
            MessageBox.Get.Close += HandleClose;
            MessageBox.Get.Show("TUTO_C1L4_1", MessageBox.Icon.PaoPao, true);
        }
    }

    void HandleClose (object sender, System.EventArgs e)
    {
        MessageBox.Get.Close -= HandleClose;
        MessageBox.Get.Close += HandleClose2;
        GameUI.Get.SetHandTarget(GameUI.UITarget.Ultimate);
        MessageBox.Get.Show("TUTO_C1L4_2", MessageBox.Icon.PaoPao, true);
    }

    void HandleClose2(object sender, System.EventArgs e)
    {
        MessageBox.Get.Close -= HandleClose2;
        GameUI.Get.ShowHand(false);
        GameUI.Get.ShowSpells(true);

        ChouchouData.Get.SetTutorialSeen(TutorialManager.Tutorial.ULTIMATE);
    }

    /// <summary>
    /// Shows the ultimate icon and effects that GoBackToNormal hides again.
    /// </summary>
    public void SwitchIcon()
    {
        ChouchouIcon.enabled = false;
        UltimateIcon.enabled = true;
        IconEffect.SetActive(true);

        UltimateEffect.SetActive(true);
    }

	void SwitchToUltimate ()
	{
        Sound.Get.Play("SFX_UC_CCtoUC");

		mScore = 0f;
		ProgressBar.fillAmount = FILL_OFFSET;

		HPBar.spriteName = "LifeBarFillUC";
		
		GameUI.Get.ShowSpells(false);
		
		mUltimate = true;
		Chouchou chouchou = Game.Get.Chouchou;
        int level = ChouchouData.Get.Data.Level;
		mSavedAttack = chouchou.Attack;
		mSavedDefense = chouchou.Defense;
		mSavedMana = chouchou.Mana;
		mSavedHP = chouchou.HP;
		mSavedMaxHP = chouchou.MaxHP;
        // E.g. at level 4: attack 67, defense 24 and max HP 40, with HP set to full.
        chouchou.Attack = 15 + 13 * level;
        chouchou.Defense = 6 * level;
        chouchou.MaxHP = 20f + 5f * level;
        chouchou.HP = chouchou.MaxHP;
        Game.Get.Chouchou.SwitchToUltimate();
	}
}
