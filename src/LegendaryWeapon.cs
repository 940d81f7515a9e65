/*
 * Event handlers for legendary weapon effects: one adds a gold coin, one freezes the hit item half
 * the time, and one triggers a frozen monster's IceBlock action and deals twice Chouchou's attack.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LegendaryWeapon : MonoBehaviour
{
    public LegendaryType Type;

    static int ICE_PERCENT = 50;

    public void IncreaseGold(System.Object sender, EventArgs e)
    {
        Game.Get.GoldCount++;
    }

    public void FreezeOnHit(System.Object sender, ItemEventArgs e)
    {
        // The integer Range excludes 100, so percent runs from 0 to 99 and values below 50 give a
        // 50% freeze chance.
        int percent = UnityEngine.Random.Range(0, 100);
        if (percent < ICE_PERCENT)
        {
            SpellManager.Get.IceItem(e.Item);
        }
    }

    public void AttackIceBlock(System.Object sender, ItemEventArgs e)
    {
        IceBlock iceBlock = e.Item.GetComponent<IceBlock>();
        if (iceBlock != null)
        {
            if (iceBlock.ItemType == ItemType.Monster || iceBlock.ItemType == ItemType.DistanceMonster)
            {
                iceBlock.ExecuteAction();
                Game.Get.ApplyDamage(e.Item, 2*Game.Get.Chouchou.Attack, false);
            }
        }
        
    }
}
