/*
 * Displays one player statistic chosen by Type, either as label text or as a filled or resized
 * sprite for HP and XP. Init runs on the first Update after each enable and records the current
 * value. Later Updates compare the source against mPreviousValue, redraw only on change, and fire
 * a stats effect and a pulse of FxLocation when the value rises. The XP-based types turn total
 * experience into a level and progress within it through UpdateXp, which walks mCurrentLevel until
 * the experience fits.
 */
using UnityEngine;

public class UIGameInfo: MonoBehaviour
{
	/// <summary>
	/// Chooses which value is shown; HP and XP need a UISprite on the object, and every other type
	/// needs a UILabel.
	/// </summary>
	public enum LabelType
	{
		HP,
		Att,
		Def,
		Mana,
		Gold,
		EndLevelGold,
		XP,
		XPValue,
		ChouchouLevel
	}

	public LabelType Type;
	public Transform FxLocation;
	/// <summary>
	/// The last value drawn, compared every frame; it is a float so it can hold both HP and integer
	/// stats or gold sums.
	/// </summary>
	float mPreviousValue = -1f;
	UILabel mText;
	UISprite mSprite;
    const float SCALE_TIME = 0.3f;
	float mTimeElapsed;
	/// <summary>
	/// A minimum fill added to the HP bar; see the worked numbers in the HP case.
	/// </summary>
	static float HP_OFFSET = 0.065f;
    bool mAnimating;

    float mPrevLevelXp;
    float mNextLevelXp;
    float mToNextLevelXp;
    float mCurrentLevelXp;
    int mCurrentLevel;
    /// <summary>
    /// Full XP bar width in pixels, taken from the sprite on the first Init and kept, because later
    /// widths are shrunk from it.
    /// </summary>
    int mXpBarSize;
    bool mInitialised;
    /// <summary>
    /// Latched by PlayFX(true) and never reset here, so the EndLevelGold, ChouchouLevel and XP
    /// effects play once per component lifetime.
    /// </summary>
    bool mFxPlayed;

    void Awake ()
    {
        if (Type == LabelType.HP || Type == LabelType.XP)
        {
            mSprite = GetComponent<UISprite>();
            if (!mSprite)
            {
                Debug.LogError("No UISprite on " + name);
                // Only this component is removed, so Update never runs against the missing sprite
                // or label.
                Destroy(this);
            }
        }
        else
        {
            mText = GetComponent<UILabel>();
            if (!mText)
            {
                Debug.LogError("No UILabel on " + name);
                Destroy(this);
            }
        }
    }

    void OnEnable ()
    {
        // Forces Init on the next Update, so values changed while disabled are picked up without
        // firing effects.
        mInitialised = false;
    }

    void OnDisable ()
    {
        // Stops the low-health loop only while the vignette is showing, which is when the HP bar
        // had started it.
        if (Type == LabelType.HP && GameUI.Get.LowHealthVignetting.activeSelf)
        {
            Sound.Get.Stop("SFX_LowHealth");
        }
    }

    void Update ()
    {
        if (!mInitialised)
        {
            Init();
            // Returns after Init, so the first frame never compares against a stale previous
            // value.
            return;
        }
        else
        {
            switch (Type)
            {
            case LabelType.HP:
                if (mPreviousValue != Game.Get.Chouchou.HP)
                {
                    // During the ultimate form HP drains every frame, so the damage flash is
                    // skipped and the bar is kept white.
                    if (Ultimate.Get.IsOn) mSprite.color = Color.white;
                    else if (mPreviousValue > Game.Get.Chouchou.HP)
                    {
                        transform.localScale = 1.1f * Vector3.one;
                        // A drop in HP flashes the bar red and 10% larger, tweens it back to white
                        // and normal scale over 0.3 s, and shakes the camera.
                        mSprite.color = new Color(0.850980401f, 0.105882354f, 0.105882354f);
                        TweenColor.Begin(gameObject, 0.3f, Color.white);
                        TweenScale.Begin(gameObject, 0.3f, Vector3.one);
                        CameraShake.Get.shakeAmount = 10f;
                        CameraShake.Get.shakeTime = 0.1f;
                    }
                
                    mPreviousValue = Game.Get.Chouchou.HP;
                
                    float ratio = Mathf.Max(0, Game.Get.Chouchou.HP) / Game.Get.Chouchou.MaxHP;

                    // Negative HP counts as zero; e.g. 50 of 100 HP gives ratio 0.5 and fill 0.065
                    // + 0.5 / 1.065 ≈ 0.534, while 0 HP leaves a fill of 0.065.
                    mSprite.fillAmount = HP_OFFSET + ratio / (1f + HP_OFFSET);

                    if (!Ultimate.Get.IsOn)
                    {
                        // A fill of 0.3 matches a ratio of about 0.25, so the warning sound and
                        // vignette start near a quarter of max HP, and not at zero HP.
                        if (mSprite.fillAmount <= 0.3f && Game.Get.Chouchou.HP > 0)
                        {
                            Sound.Get.Play("SFX_LowHealth");
                            GameUI.Get.LowHealthVignetting.SetActive(true);
                        }
                        else
                        {		
                            Sound.Get.Stop("SFX_LowHealth");
                            GameUI.Get.LowHealthVignetting.SetActive(false);
                        }
                    }
                }
                break;
            case LabelType.Att:
                if (mPreviousValue != Game.Get.Chouchou.Attack)
                {
                    if (mPreviousValue < Game.Get.Chouchou.Attack) PlayFX(false);
                    mPreviousValue = Game.Get.Chouchou.Attack;
                    mText.text = Game.Get.Chouchou.Attack.ToString();
                }
                break;
            case LabelType.Def:
                if (mPreviousValue != Game.Get.Chouchou.Defense)
                {
                    if (mPreviousValue < Game.Get.Chouchou.Defense) PlayFX(false);
                    mPreviousValue = Game.Get.Chouchou.Defense;
                    mText.text = Game.Get.Chouchou.Defense.ToString();
                }
                break;
            case LabelType.Mana:
                if (mPreviousValue != Game.Get.Chouchou.Mana)
                {
                    if (mPreviousValue < Game.Get.Chouchou.Mana) PlayFX(false);
                    mPreviousValue = Game.Get.Chouchou.Mana;
                    mText.text = Game.Get.Chouchou.Mana.ToString();
                }
                break;

            case LabelType.Gold:
                if (mPreviousValue != ChouchouData.Get.Data.Gold + Game.Get.GoldCount)
                {
                    // Shows saved gold plus gold collected in this level; the effect needs
                    // FxLocation because the pulse below scales it.
                    if (FxLocation != null && mPreviousValue < ChouchouData.Get.Data.Gold + Game.Get.GoldCount) PlayFX(false);
                    mPreviousValue = Game.Get.GoldCount + ChouchouData.Get.Data.Gold;
                    mText.text = (Game.Get.GoldCount + ChouchouData.Get.Data.Gold).ToString();
                }
                break;
            case LabelType.EndLevelGold:
                if (mPreviousValue != ChouchouData.Get.Data.Gold)
                {
                    if (!mFxPlayed && FxLocation != null && mPreviousValue < ChouchouData.Get.Data.Gold)
                    {
                        PlayFX(true);
                    }
                    mPreviousValue = ChouchouData.Get.Data.Gold;
                    mText.text = ChouchouData.Get.Data.Gold.ToString();
                }
                break;
            case LabelType.ChouchouLevel:
                if (mPreviousValue != ChouchouData.Get.Data.XP)
                {
                    if (!mFxPlayed && FxLocation != null && mPreviousValue < ChouchouData.Get.Data.XP)
                    {
                        PlayFX(true);
                    }
                    // UpdateXp runs first, so mCurrentLevel already reflects the new XP when the
                    // label is written.
                    UpdateXp(false);
                    mPreviousValue = ChouchouData.Get.Data.XP;
                    mText.text = mCurrentLevel.ToString();
                }
                break;
            case LabelType.XP:
                if (mPreviousValue != ChouchouData.Get.Data.XP)
                {
                    if (!mFxPlayed && FxLocation != null && mPreviousValue < ChouchouData.Get.Data.XP)
                    {
                        PlayFX(true);
                    }
                    mPreviousValue = ChouchouData.Get.Data.XP;
                    UpdateXp(true);
                    // Width is the share of this level's span already earned, capped at 1; e.g. 30
                    // of 120 XP on a 200-pixel bar gives 50 pixels.
                    float ratio = mCurrentLevelXp / mToNextLevelXp;
                    mSprite.width = (int)(Mathf.Min(ratio, 1f) * mXpBarSize);
                    transform.GetChild(0).gameObject.SetActive(true);
                }
                break;
            case LabelType.XPValue:
                if (mPreviousValue != ChouchouData.Get.Data.XP)
                {
                    mPreviousValue = ChouchouData.Get.Data.XP;
                    UpdateXp(false);
                    // Shows progress within the current level as earned/needed.
                    mText.text = mCurrentLevelXp.ToString() + "/" + mToNextLevelXp;
                }
                break;
            }
        }
		
        if (mAnimating)
        {
            // Pulse over 0.3 s with scale 0.5 + sin(πt / 0.3): 0.5 at the start, 1.5 at 0.15 s,
            // back near 0.5 at 0.3 s, then snapped to 1.
            mTimeElapsed += Time.smoothDeltaTime;
            float scale = 0.5f + Mathf.Sin(mTimeElapsed * Mathf.PI / SCALE_TIME);
            FxLocation.localScale = new Vector3(scale, scale, scale);

            if (mTimeElapsed > SCALE_TIME)
            {
                FxLocation.localScale = Vector3.one;
                mTimeElapsed = 0f;
                mAnimating = false;
            }
        }
	}

    void Init()
    {
        switch (Type)
        {
        case LabelType.HP:
            mPreviousValue = Game.Get.Chouchou.HP;
            float ratio = Mathf.Max(0, Game.Get.Chouchou.HP) / Game.Get.Chouchou.MaxHP;

            mSprite.fillAmount = HP_OFFSET + ratio / (1f + HP_OFFSET);
                    
            if (mSprite.fillAmount <= 0.3f && Game.Get.Chouchou.HP > 0)
            {
                Sound.Get.Play("SFX_LowHealth");
                GameUI.Get.LowHealthVignetting.SetActive(true);
            }
            break;
        case LabelType.Att:
            mPreviousValue = Game.Get.Chouchou.Attack;
            mText.text = Game.Get.Chouchou.Attack.ToString();
            break;
        case LabelType.Def:
            mPreviousValue = Game.Get.Chouchou.Defense;
            mText.text = Game.Get.Chouchou.Defense.ToString();
            break;
        case LabelType.Mana:
            mPreviousValue = Game.Get.Chouchou.Mana;
            mText.text = Game.Get.Chouchou.Mana.ToString();
            break;
            
        case LabelType.Gold:
            mPreviousValue = ChouchouData.Get.Data.Gold + Game.Get.GoldCount;
            mText.text = (ChouchouData.Get.Data.Gold + Game.Get.GoldCount).ToString();
            break;
        case LabelType.EndLevelGold:
            mPreviousValue = ChouchouData.Get.Data.Gold;
            mText.text = ChouchouData.Get.Data.Gold.ToString();
            break;
        case LabelType.ChouchouLevel:
            // Starting from the saved level puts UpdateXp's search near the answer.
            mCurrentLevel = ChouchouData.Get.Data.Level;
            UpdateXp(false);
            mPreviousValue = ChouchouData.Get.Data.XP;
            mText.text = mCurrentLevel.ToString();
            break;
        case LabelType.XP:
            mCurrentLevel = ChouchouData.Get.Data.Level;
            UpdateXp(false);
            mPreviousValue = ChouchouData.Get.Data.XP;
            // Captured only once, because a later Init would read the already shrunk width.
            if (mXpBarSize == 0)
            {
                mXpBarSize = mSprite.width;
            }
            float currentRatio = mCurrentLevelXp / mToNextLevelXp;
            mSprite.enabled = true;
            mSprite.width = (int)(Mathf.Min(currentRatio, 1f) * mXpBarSize);
            mSprite.color = Color.white;
            break;
        case LabelType.XPValue:
            mCurrentLevel = ChouchouData.Get.Data.Level;
            UpdateXp(false);
            mPreviousValue = ChouchouData.Get.Data.XP;
            mText.text = mCurrentLevelXp.ToString() + "/" + mToNextLevelXp;
            break;
        }
        mInitialised = true;
    }

	void PlayFX(bool playOnce)
	{
		FxManager.Get.PlayUI(FX.Stats, FxLocation);
		mAnimating = true;
        // True latches mFxPlayed; false clears it.
        mFxPlayed = playOnce;
	}

    /// <summary>
    /// Uses Experience.GetExperienceForLevel(n) as the XP where level n begins. The loop first
    /// steps the level down while XP is below the current level's start, then steps it up while XP
    /// reaches the next level's start. E.g. if level 2 begins at 100 and level 3 at 250, XP 260
    /// from level 2 gives 160 ≥ 150, so it moves to level 3 with progress 10 of that level's span.
    /// </summary>
    void UpdateXp(bool showLevelUpAnim)
    {
        do
        {
            mNextLevelXp = Experience.GetExperienceForLevel(mCurrentLevel + 1);
            mPrevLevelXp = Experience.GetExperienceForLevel(mCurrentLevel);

            mToNextLevelXp = mNextLevelXp - mPrevLevelXp;
            mCurrentLevelXp = ChouchouData.Get.Data.XP - mPrevLevelXp;

            if (mCurrentLevelXp < 0)
            {
                mCurrentLevel--;
            }
        } while (mCurrentLevelXp < 0);
        while (mCurrentLevelXp >= mToNextLevelXp)
        {
            mCurrentLevel++;
            mNextLevelXp = Experience.GetExperienceForLevel(mCurrentLevel + 1);
            mPrevLevelXp = Experience.GetExperienceForLevel(mCurrentLevel);
            
            mToNextLevelXp = mNextLevelXp - mPrevLevelXp;
            mCurrentLevelXp = ChouchouData.Get.Data.XP - mPrevLevelXp;
            // When an end-level screen exists and the caller asked for it, the level-up animation
            // fires once, even if several levels are crossed.
            if (EndLevel.Get && showLevelUpAnim)
            {
                LevelUp.Get.CheckForLevelUp(LevelUp.LevelUpType.Anim);
                showLevelUpAnim = false;
            }
        }
    }
}
