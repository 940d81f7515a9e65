/*
 * One day cell in the reward grid. Awake hides the done markers and formats the labels with Index
 * + 1 and REWARD_LENGTH[Index + 1], so Index 0 shows day 1 and length 5. Validate shows the
 * markers.
 */
using UnityEngine;

public class DailyRewardBox : MonoBehaviour
{
    public int Index;

    public UILabel Day;
    public UILabel Time;

    public GameObject DoneGlow;
    public GameObject DoneCheck;

    void Awake()
    {
        DoneGlow.SetActive(false);
        DoneCheck.SetActive(false);

        Day.text = string.Format(TextManager.Get.RequestText("DAILY_REWARD_DAY"), Index + 1);
        Time.text = string.Format(TextManager.Get.RequestText("DAILY_REWARD_LENGTH"), DailyReward.REWARD_LENGTH[Index + 1]);
    }

    public void Validate()
    {
        DoneGlow.SetActive(true);
        DoneCheck.SetActive(true);
    }
}
