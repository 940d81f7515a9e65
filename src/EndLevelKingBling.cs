/*
 * Moves the camera to KingBling and fades in, then polls each frame until the fade completes, runs
 * the next trigger action once and disables itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndLevelKingBling : TriggerAction
{
    public List<string> RewardItems;

	// Update is called once per frame
	void Update()
    {
        if (Triggered && FadeEffect.Get.Completed)
        {
            ExecuteNextAction();

            enabled = false;
        }
    }

    public override void ExecuteAction()
    {
        base.ExecuteAction();

        Triggered = true;

        Game.Get.MoveCamTo(KingBling.Get.gameObject, 1, true);

        FadeEffect.Get.FadeIn(1);
    }



}
