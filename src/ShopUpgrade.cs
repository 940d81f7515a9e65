/*
 * A shop panel for one upgradeable stat (weapon, shield or mana), chosen by ItemType. Each tier
 * has up to MAX_ITEM_UPGRADE upgrade steps, shown as stars. Upgrading costs gold per step;
 * unlocking moves to the next tier and resets the steps to zero. Both actions deduct gold, update
 * the saved data, save, and then call UpdateUpgrades, which rebuilds the labels, buttons and
 * textures and caches both prices. Update only recolors the cached price labels against the
 * current gold each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopUpgrade : MonoBehaviour
{
    /// <summary>
    /// Base mana upgrade price per mana level, indexed by ManaLevel; each upgrade step adds 25 to
    /// it.
    /// </summary>
    private static readonly int[] MANA_UPGRADE_THRESHOLDS = new int[] {
        50,         // BASE THRESHOLD
        265,        // MANA LEVEL 1
        585         // MANA LEVEL 2
    };

    public ShopItemType ItemType;

    public Transform Stars;

    public UITexture ItemTexture;

    public UITexture NextItemTexture;

    public GameObject[] ManaLevels;

    public GameObject[] NextManaLevels;

    public UIButton UpgradeButton;

    public UILabel UpgradePrice;

    public UIButton UnlockButton;

    public UILabel UnlockPrice;

    public UILabel ItemPower;

    public UILabel ItemName;

    public ItemsPopup PopUp;

    public GameObject Glow;

    public TweenScale LabelScale;

    public TweenScale ItemScale;

    /// <summary>
    /// Price label color when the player can afford the price; NotGoldColorLabel is used otherwise.
    /// </summary>
    public Color DefaultColorLabel = Color.white;

    public Color NotGoldColorLabel = Color.white;

    /// <summary>
    /// The current weapon or shield description, set by UpdateUpgrades and read by the price
    /// methods; it is left unchanged for mana.
    /// </summary>
    private ShopItemDesc mItem;

    /// <summary>
    /// Cached in UpdateUpgrades so Update does not recompute prices every frame.
    /// </summary>
    private int mUnlockPrice;

    private int mUpgradePrice;

    private void Start()
    {
        UpdateUpgrades();
    }

    private void Update()
    {
        UpdateLabelPriceLabel(UpgradePrice, mUpgradePrice);
        UpdateLabelPriceLabel(UnlockPrice, mUnlockPrice);
    }

    public void OnClickUpgrade()
    {
        int upgradePrice = GetUpgradePrice();

        Sound.Get.Play("GUI_Click");

        if (ChouchouData.Get.Data.Gold - upgradePrice < 0)
        {
            return;
        }

        ChouchouData.Get.Data.Gold -= upgradePrice;
        Sound.Get.Play("SFX_CountingCoins");
        StartCoroutine(GlowAndScale());

        if (ItemType == ShopItemType.Weapon)
        {
            // The burst targets the star at the current step before it is incremented, which is
            // the star about to light. From 1 upgrade, child 1 bursts and the count becomes 2.
            FxManager.Get.PlayUI(FX.StarBurst, Stars.GetChild(ChouchouData.Get.Data.WeaponUpgrade));
            ChouchouData.Get.Data.WeaponUpgrade++;
        }
        else if (ItemType == ShopItemType.Shield)
        {
            FxManager.Get.PlayUI(FX.StarBurst, Stars.GetChild(ChouchouData.Get.Data.ShieldUpgrade));
            ChouchouData.Get.Data.ShieldUpgrade++;
        }
        else
        {
            FxManager.Get.PlayUI(FX.StarBurst, Stars.GetChild(ChouchouData.Get.Data.ManaUpgrade));
            ChouchouData.Get.Data.ManaUpgrade++;
        }

        ChouchouData.Get.Save();
        // Called after the data change so that the stars, buttons and both cached prices reflect
        // the new step.
        UpdateUpgrades();
    }

    public void OnClickUnlock()
    {
        int unlockPrice = GetUnlockPrice();

        Sound.Get.Play("GUI_Click");

        if (ChouchouData.Get.Data.Gold - unlockPrice < 0)
        {
            return;
        }

        ChouchouData.Get.Data.Gold -= unlockPrice;
        Sound.Get.Play("SFX_XPBarUp");
        ScaleItem();
        FxManager.Get.PlayUI(FX.UnlockItem, ItemTexture.transform);

        if (ItemType == ShopItemType.Weapon)
        {
            ChouchouData.Get.Data.Weapon++;
            // A new tier starts with no upgrade steps, so the stars clear and prices restart from
            // the base.
            ChouchouData.Get.Data.WeaponUpgrade = 0;
        }
        else if (ItemType == ShopItemType.Shield)
        {
            ChouchouData.Get.Data.Shield++;
            ChouchouData.Get.Data.ShieldUpgrade = 0;
        }
        else
        {
            ChouchouData.Get.Data.ManaLevel++;
            ChouchouData.Get.Data.ManaUpgrade = 0;
        }

        ChouchouData.Get.Save();
        UpdateUpgrades();
    }

    public void OnClickInfo()
    {
        Sound.Get.Play("GUI_Click");
        PopUp.Show(ItemType);
    }

    private void UpdateUpgrades()
    {
        // The weapon and shield branches differ only in which saved fields, stat and item list
        // they read.
        if (ItemType == ShopItemType.Weapon)
        {
            mItem = ShopItems.Get.FindWeapon(ChouchouData.Get.Data.Weapon);
            
            if (ChouchouData.Get.Data.WeaponUpgrade > 0)
            {
                // NGUI color tags make the name black; the level suffix gets its own color tag.
                string itemName = "[000000]" + TextManager.Get.RequestText(mItem.Name) + " - [-]";
                string itemLevel = string.Format(TextManager.Get.RequestText("SHOP_CHOUCHOU_LEVEL"), ChouchouData.Get.Data.WeaponUpgrade);
                ItemName.text = itemName + "[E89705FF]" + itemLevel + "[-]";
            }
            else
            {
                ItemName.text = "[000000]" + TextManager.Get.RequestText(mItem.Name) + "[-]";
            }

            ItemPower.text = ChouchouData.Get.GetAttack().ToString();
            bool unableToUpgrade = ChouchouData.Get.Data.WeaponUpgrade >= ChouchouData.MAX_ITEM_UPGRADE;
            // At the maximum step, the upgrade button's parent is hidden and the button is
            // disabled.
            UpgradeButton.transform.parent.gameObject.SetActive(!unableToUpgrade);
            UpgradeButton.isEnabled = !unableToUpgrade;
            // The last valid index in the weapon list is the final tier, so unlocking is hidden
            // there and no next texture is loaded.
            bool cantMoveToNext = ChouchouData.Get.Data.Weapon >= (ShopItems.Get.Weapons.Count - 1);
            UnlockButton.transform.parent.gameObject.SetActive(!cantMoveToNext);
            UnlockButton.isEnabled = !cantMoveToNext;
            ItemTexture.mainTexture = ShopItems.Get.GetWeaponTexture(ChouchouData.Get.Data.Weapon);

            if (!cantMoveToNext)
            {
                NextItemTexture.mainTexture = ShopItems.Get.GetWeaponTexture(ChouchouData.Get.Data.Weapon + 1);
            }

            // The first N star children are shown for N upgrade steps; for example, 2 steps light
            // children 0 and 1.
            for (int i = 0; i < Stars.childCount; i++)
            {
                bool mustEnable = i < ChouchouData.Get.Data.WeaponUpgrade;
                Stars.GetChild(i).gameObject.SetActive(mustEnable);
            }
        }
        else if (ItemType == ShopItemType.Shield)
        {
            mItem = ShopItems.Get.FindShield(ChouchouData.Get.Data.Shield);

            if (ChouchouData.Get.Data.ShieldUpgrade > 0)
            {
                string itemName = "[000000]" + TextManager.Get.RequestText(mItem.Name) + " - [-]";
                string itemLevel = string.Format(TextManager.Get.RequestText("SHOP_CHOUCHOU_LEVEL"), ChouchouData.Get.Data.ShieldUpgrade);
                ItemName.text = itemName + "[E89705FF]" + itemLevel + "[-]";
            }
            else
            {
                ItemName.text = "[000000]" + TextManager.Get.RequestText(mItem.Name) + "[-]";
            }

            ItemPower.text = ChouchouData.Get.GetDefense().ToString();
            bool unableToUpgrade = ChouchouData.Get.Data.ShieldUpgrade >= ChouchouData.MAX_ITEM_UPGRADE;
            UpgradeButton.transform.parent.gameObject.SetActive(!unableToUpgrade);
            UpgradeButton.isEnabled = !unableToUpgrade;
            bool cantMoveToNext = ChouchouData.Get.Data.Shield >= (ShopItems.Get.Shields.Count - 1);
            UnlockButton.transform.parent.gameObject.SetActive(!cantMoveToNext);
            UnlockButton.isEnabled = !cantMoveToNext;
            ItemTexture.mainTexture = ShopItems.Get.GetShieldTexture(ChouchouData.Get.Data.Shield);

            if (!cantMoveToNext)
            {
                NextItemTexture.mainTexture = ShopItems.Get.GetShieldTexture(ChouchouData.Get.Data.Shield + 1);
            }

            for (int i = 0; i < Stars.childCount; i++)
            {
                bool mustEnable = i < ChouchouData.Get.Data.ShieldUpgrade;
                Stars.GetChild(i).gameObject.SetActive(mustEnable);
            }
        }
        else
        {
            // Mana has no item description or textures. Its tier is shown by activating the
            // ManaLevels and NextManaLevels entries whose index equals ManaLevel.
            if (ChouchouData.Get.Data.ManaUpgrade > 0)
            {
                string itemName = "[000000]" + TextManager.Get.RequestText("MANA_LABEL") + " - [-]";
                string itemLevel = string.Format(TextManager.Get.RequestText("SHOP_CHOUCHOU_LEVEL"), ChouchouData.Get.Data.ManaUpgrade);
                ItemName.text = itemName + "[E89705FF]" + itemLevel + "[-]";
            }
            else
            {
                ItemName.text = "[000000]" + TextManager.Get.RequestText("MANA_LABEL") + "[-]";
            }

            ItemPower.text = ChouchouData.Get.GetMana().ToString();
            bool unableToUpgrade = ChouchouData.Get.Data.ManaUpgrade >= ChouchouData.MAX_ITEM_UPGRADE;
            UpgradeButton.transform.parent.gameObject.SetActive(!unableToUpgrade);
            UpgradeButton.isEnabled = !unableToUpgrade;
            // MAX_MANA_LEVEL caps the tier; ManaLevel also indexes MANA_UPGRADE_THRESHOLDS, which
            // has three entries.
            bool cantMoveToNext = ChouchouData.Get.Data.ManaLevel >= ChouchouData.MAX_MANA_LEVEL;
            UnlockButton.transform.parent.gameObject.SetActive(!cantMoveToNext);
            UnlockButton.isEnabled = !cantMoveToNext;

            for (int i = 0; i < Stars.childCount; i++)
            {
                bool mustEnable = i < ChouchouData.Get.Data.ManaUpgrade;
                Stars.GetChild(i).gameObject.SetActive(mustEnable);
            }

            for (int i = 0; i < ManaLevels.Length; i++)
            {
                bool mustEnable = i == ChouchouData.Get.Data.ManaLevel;
                ManaLevels[i].SetActive(mustEnable);
            }

            for (int i = 0; i < NextManaLevels.Length; i++)
            {
                bool mustEnable = i == ChouchouData.Get.Data.ManaLevel;
                NextManaLevels[i].SetActive(mustEnable);
            }
        }

        // Prices are cached last, after mItem has been set for this tier.
        mUnlockPrice = GetUnlockPrice();
        mUpgradePrice = GetUpgradePrice();
    }

    private void UpdateLabelPriceLabel(UILabel label, int price)
    {
        label.text = price.ToString();
        
        // Exact gold is enough: a price of 100 with 100 gold uses the default color.
        if (price <= ChouchouData.Get.Data.Gold)
        {
            label.color = DefaultColorLabel;
        }
        else
        {
            label.color = NotGoldColorLabel;
        }
    }

    private void ScaleItem()
    {
        // Restarted from the beginning so that each unlock replays the scale animation.
        ItemScale.ResetToBeginning();
        ItemScale.PlayForward();
    }

    private IEnumerator GlowAndScale()
    {
        LabelScale.ResetToBeginning();
        LabelScale.PlayForward();
        Glow.SetActive(true);
        // The glow stays on for 0.6 seconds while the label scale tween plays.
        yield return new WaitForSeconds(0.6f);
        Glow.SetActive(false);
    }

    private int GetUpgradePrice()
    {
        int currentUpgrade = 0;

        if (ItemType == ShopItemType.Weapon)
        {
            currentUpgrade = ChouchouData.Get.Data.WeaponUpgrade;
        }
        else if (ItemType == ShopItemType.Shield)
        {
            currentUpgrade = ChouchouData.Get.Data.ShieldUpgrade;
        }
        else
        {
            currentUpgrade = ChouchouData.Get.Data.ManaUpgrade;
            // The mana price is the threshold for the level plus 25 per step; at level 1 with 3
            // steps it is 265 + 75 = 340.
            return MANA_UPGRADE_THRESHOLDS[ChouchouData.Get.Data.ManaLevel] + 25 * currentUpgrade;
        }

        // Each step adds a fifth of the base price, using integer division: a price of 100 at step
        // 2 costs 100 + 20 * 2 = 140.
        return mItem.Price + (mItem.Price / 5 * currentUpgrade);
    }

    private int GetUnlockPrice()
    {
        int cost = 0;
        int currentUpgrade = 0;

        if (ItemType == ShopItemType.Weapon)
        {
            currentUpgrade = ChouchouData.Get.Data.WeaponUpgrade;
        }
        else if (ItemType == ShopItemType.Shield)
        {
            currentUpgrade = ChouchouData.Get.Data.ShieldUpgrade;
        }
        else
        {
            currentUpgrade = ChouchouData.Get.Data.ManaUpgrade;
            
            // Uses the same step formula as the upgrade price, summed over the mana steps from the
            // current one to the maximum.
            for (int i = currentUpgrade; i <= ChouchouData.MAX_ITEM_UPGRADE; i++)
            {
                cost += MANA_UPGRADE_THRESHOLDS[ChouchouData.Get.Data.ManaLevel] + 25 * i;
            }

            return cost;
        }

        // The unlock cost is the sum of step prices from the current step through MAX_ITEM_UPGRADE
        // inclusive. With a price of 100, step 2 and a maximum of 3, it is 140 + 160 = 300.
        for (int i = currentUpgrade; i <= ChouchouData.MAX_ITEM_UPGRADE; i++)
        {
            cost += mItem.Price + (mItem.Price / 5 * i);
        }

        return cost;
    }
}
