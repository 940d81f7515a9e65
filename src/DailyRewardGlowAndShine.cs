/*
 * Turns on the glow and highlight objects together; nothing here turns them off.
 */
using UnityEngine;

public class DailyRewardGlowAndShine : MonoBehaviour
{
	public GameObject ActivateGlowRewards;

	public GameObject HighlightRewards;

	public void ActivateGameobjectsRewards()
	{
		ActivateGlowRewards.SetActive(true);
		HighlightRewards.SetActive(true);
	}
}
