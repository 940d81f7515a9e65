/*
 * Shows the active reward bonus. Children stay hidden unless Game reports remaining time at Start.
 * Each frame the labels refresh, and the object deactivates once the time goes negative.
 */
using UnityEngine;
using System;
using GameSparks.Api.Responses;

public class DailyRewardsDisplay : MonoBehaviour
{
    public int HPBonus { get; set; }
    public int XPBonus { get; set; }

    public UILabel HPBonusLabel;
    public UILabel XPBonusLabel;
    public UILabel BonusTimerLabel;

    void Awake()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        if(Game.Get.RemainingRewardTime > 0)
        {
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(true);
            }
        }
    }

    void Update()
    {
        UpdateDisplay();
    }

    void UpdateDisplay()
    {
        long remainingTimeTicks = Game.Get.RemainingRewardTime;
        if (remainingTimeTicks < 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            HPBonusLabel.text = "+" + DailyReward.HP_BONUS + "%";
            XPBonusLabel.text = "+" + DailyReward.XP_BONUS + "%";

            // The ticks are read as a DateTime from year one, so mm:ss drops hours; 1 h 05 min
            // shows as 05:00.
            BonusTimerLabel.text = new DateTime(remainingTimeTicks).ToString("mm:ss");
        }
    }
}
