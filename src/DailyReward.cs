/*
 * Runs the daily login reward on start. CheckRewards reads the last reward day and time from
 * PlayerPrefs and either grants the next day or resets the streak and closes. A grant marks
 * earlier boxes done, slides the grid to today's box and plays its animation. Afterwards a click
 * or CloseAfterTime seconds hides the popup and shows the play button.
 */
using UnityEngine;
using System.Collections;
using System;
using GameSparks.Api.Responses;

public class DailyReward : MonoBehaviour 
{
    /// <summary>
    /// One day in DateTime ticks of 100 ns.
    /// </summary>
    public static long DAY_LENGTH = 24 * TimeSpan.TicksPerHour;

    /// <summary>
    /// Indexed by day number; DailyRewardBox reads entries 1 to 6, never entry 0.
    /// </summary>
    public static float[] REWARD_LENGTH = new float[] { 0, 5.0f, 10.0f, 15.0f, 20.0f, 25.0f, 30.0f };
    
    public static float HP_BONUS = 20;
    public static float XP_BONUS = 10;
    
    public GameObject PlayButton;

    public UIGrid Grid;
    public float SlideTime;
    public float AnimTime;

    public float CloseAfterTime;

    bool mReady;
    float mTimer;

    void Start()
    {
        CheckRewards();
    }

    void OnClick()
    {
        if(mReady)
        {
            Close();
        }
    }

    void Update()
    {
        if(mReady)
        {
            mTimer += Time.deltaTime;
            if (mTimer > CloseAfterTime)
            {
                Close();
            }
        }
    }

    void CheckRewards()
    {
        if (PlayerPrefs.HasKey("LastDailyReward"))
        {
            int lastDay = PlayerPrefs.GetInt("LastDailyReward");
            // Both PlayerPrefs keys are always written together here, so the time string exists
            // whenever the day key does.
            long lastDayInTicks = long.Parse(PlayerPrefs.GetString("LastDailyRewardTime"));
            // A reward needs more than one day and at most two since the last. For example, 30
            // hours gives lastDay + 1, while 50 hours resets the streak to day 0.
            long ticksElapsed = DateTime.Now.Ticks - lastDayInTicks;

            if(ticksElapsed > DAY_LENGTH)
            {
                if (ticksElapsed <= 2 * DAY_LENGTH)
                {
                    GiveReward(lastDay + 1);
                }
                else // A day was missed so we reinit the rewards
                {
                    PlayerPrefs.SetString("LastDailyRewardTime", DateTime.Now.Ticks.ToString());
                    PlayerPrefs.SetInt("LastDailyReward", 0);

                    Close();
                }
            }
            else
            {
                Close();
            }
        }
        else
        {            
            PlayerPrefs.SetString("LastDailyRewardTime", DateTime.Now.Ticks.ToString());
            PlayerPrefs.SetInt("LastDailyReward", 0);

            Close();
        }
    }

    void GiveReward(int day)
    {
        // Days past 6 stay on the sixth box; day 8 gives cell 5 and validates boxes 0 to 4.
        int cell = Mathf.Clamp(day, 1, 6) - 1;

        PlayerPrefs.SetString("LastDailyRewardTime", DateTime.Now.Ticks.ToString());
        PlayerPrefs.SetInt("LastDailyReward", day);

        for (int i = 0; i < cell; i++)
        {
            Transform currentBox = Grid.transform.GetChild(i);
            DailyRewardBox boxComponent = currentBox.GetComponent<DailyRewardBox>();
            boxComponent.Validate();
        }

        Transform todayBox = Grid.transform.GetChild(cell);
        todayBox.localScale = Vector3.one;

        StartCoroutine(RewardAnim(day, cell));
    }

    IEnumerator RewardAnim(int day, int cell)
    {
        int id = Mathf.Clamp(day, 1, 7);

        Vector3 pos = Grid.transform.localPosition;
        // The grid jumps so the previous day's box is in view, then slides one more cell. Day 3
        // jumps one cell and slides one; from day 7 on it jumps five cells and does not slide.
        pos.x -= (id - 2) * Grid.cellWidth;
        Grid.transform.localPosition = pos;

        pos.x -= Grid.cellWidth;

        if(day < 7)
        {
            Sound.Get.Play("SFX_Spell_Fireball1_Launch");            
            yield return new WaitForSeconds(0.3f);
            iTween.MoveTo(Grid.gameObject, iTween.Hash("position", pos, "islocal", true, "time", SlideTime));
            yield return new WaitForSeconds(SlideTime);
        }

        Transform todayBox = Grid.transform.GetChild(cell);
        todayBox.GetComponent<Animator>().SetBool("RewardAnim", true);

        // AnimTime is split so the coin sound starts a quarter of the way through the box
        // animation.
        yield return new WaitForSeconds(1 * AnimTime / 4);

        Sound.Get.Play("SFX_CountingCoins");

        yield return new WaitForSeconds(3 * AnimTime / 4);

        mReady = true;

        yield return null;
    }

    void Close()
    {
        gameObject.SetActive(false);
        PlayButton.SetActive(true);
    }
}
