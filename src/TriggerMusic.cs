/*
 * Starts the configured music clip and continues the chain; returns early when Triggered is set.
 */
using UnityEngine;

public class TriggerMusic : TriggerAction
{
    public Sound.MusicClip MusicClip;

    public override void ExecuteAction()
    {
        if (Triggered)
        {
            return;
        }

        Sound.Get.PlayMusicClip(MusicClip);
        ExecuteNextAction();
    }
}
