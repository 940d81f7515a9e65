using UnityEngine;

public class LevelUp : MonoBehaviour
{
    public enum LevelUpType { Fx, Anim, None }

    public GameObject LevelUpAnim;

    private const int HPINCREASE = 6;
    private const int GOLDINCREASE = 75;

    private ChouchouData chouchouData;

	private static LevelUp mInstance;
	public static LevelUp Get { get { return mInstance; } }
	void Awake()
	{
		mInstance = this;
	}

	private void Start()
	{
		//Get objects
		chouchouData = ChouchouData.Get;
	}

	public bool CheckForLevelUp(LevelUpType type = LevelUp.LevelUpType.Fx)
	{
		//If the XP is superior to the xp for next level, we do level up
		if (chouchouData.Data.XP >= Experience.GetExperienceForLevel(chouchouData.Data.Level + 1))
		{
			NewLevel();

			if (type != LevelUpType.None)
			{
				ShowLevel(type);
			}

			return true;
		}

		return false;
	}

	public void ShowLevel(LevelUpType type)
    {
        Sound.Get.Play("SFX_LevelUp");

        if (type == LevelUpType.Fx)
        {
            //Fx
			FxManager.Get.PlayFollowing(FX.LevelUp, Game.Get.Chouchou.transform, new Vector3(0f, 0.02f, 0f));
			GameUI.Get.ShowLevelUp();
        }
        else
        {
            //Anim
            if (LevelUpAnim.activeSelf)
            {
                ResetLevelUpAnim();
            }

            LevelUpAnim.SetActive(true);
        }
    }

	private void NewLevel()
    {
        //Level up
        chouchouData.Data.Level++;
        chouchouData.Data.HP += HPINCREASE;
        chouchouData.Data.Gold += GOLDINCREASE;

		if (!EndLevel.Get || !EndLevel.Get.gameObject.activeSelf)
		{
            // avoid updating the ui of the chouchou (and the points) when the level has already ended
			Chouchou chouchou = Game.Get.Chouchou;
			chouchou.MaxHP += HPINCREASE;
			chouchou.HP += HPINCREASE;
		}
	}
    
    private void ResetLevelUpAnim()
    {
        UITweener[] all_tween = LevelUpAnim.GetComponents<UITweener>();
        foreach (UITweener tween in all_tween)
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }
}
