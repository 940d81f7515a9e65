/*
 * Bursts stars at this object and shakes the camera for 0.3 seconds.
 */
using UnityEngine;

public class DailyRewardFx : MonoBehaviour
{
	public void DailyRewardPlayFx()
	{
		FxManager.Get.PlayUI(FX.StarBurst, base.transform);
		CameraShake.Get.shakeTime = 0.3f;
	}
}
