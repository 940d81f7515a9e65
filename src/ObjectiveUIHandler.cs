/*
 * Fills one objective row with its caption and its XP and gold rewards.
 */
using UnityEngine;

public class ObjectiveUIHandler : MonoBehaviour
{
    public UILabel Description;
    public UISprite Star;
    public UISprite StarBackground;
    public UILabel XPLabel;
    public UILabel GoldLabel;

    //--------------------------------------------------------------

    public void Configure(Objective objective)
    {
        int XP = objective.XP;

        // bonus
        if (Game.Get.RemainingRewardTime > 0)
            XP = (int)(XP * (1f + DailyReward.XP_BONUS / 100f));

        Description.text = objective.GetCaption();
        XPLabel.text = XP.ToString();
        GoldLabel.text = objective.Gold.ToString();
    }
}
