/*
 * Ad reward kinds, numbered 0 to 3 in declaration order, that decide how a level continues or pays
 * out.
 */
using UnityEngine;
using UnityEngine.UI;
using ChartboostSDK;

public enum AdType
{
	AD_GOLD,                // retry level and keep stats
    AD_STATS,               // Continue level but reset stats to level start
    AD_STATS_RETRY,         // Retry level but reset stats to level start
	AD_DOUBLE_REWARDS		// When clicked, player will get double rewards
}
