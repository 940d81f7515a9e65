// The shop of the map: upgrades, spells, tabs and cat, gold for a video, the in-app store.
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from the fresh, seeded engine that the base class sets up. It opens the shop
/// through the same clicks a player makes. Prices and stat values are read from the shop's labels
/// wherever they differ between items, so the assertions check that the game charges and shows what
/// it displays.
/// </summary>
public class ShopTests : PlayerTest
{
    /// <summary>
    /// Reads the live in-memory save through ChouchouData.Get on every access, whereas Saved()
    /// reads what was written to disk.
    /// </summary>
    private static ChouchouData.SaveData Data { get { return ChouchouData.Get.Data; } }

    // A returning player goes to the map, chooses the first chapter, sets the save up and opens the shop from the top bar.
    private void OpenShop(int gold, Action<ChouchouData.SaveData> setup = null)
    {
        Start();
        // Marking the intro as seen makes its Skip lead to the map instead of the first level, the
        // returning-player case StartTests also checks. The waits let each scene finish loading
        // before the next click.
        Data.SawIntro = true;
        Run("click Intro/SkipButton", "wait 3", "click Chapters/Chapter0/Texture", "wait 0.5");
        // Gold is set after the map has loaded and before the shop opens, so the shop's labels and
        // buttons are built from this amount.
        Data.Gold = gold;
        // The setup callback edits the live save before the shop opens, so any item or upgrade
        // levels it changes are what the panels show.
        if (setup != null)
        {
            setup(Data);
        }
        Run("click TopBar/Buttons/ShopButton", "wait 0.5");
    }

    private static string Text(string path)
    {
        // Returns the text the player sees on the UILabel at that path.
        return Commands.Find(path).GetComponent<UILabel>().text;
    }

    private ChouchouData.SaveData Saved()
    {
        // Reading SaveData.xml back from the data folder proves a purchase was saved, not only
        // changed in memory.
        return Serialization.FromFile<ChouchouData.SaveData>(Path.Combine(DataPath, "SaveData.xml"));
    }

    [Theory]
    [InlineData("Weapon")]
    [InlineData("Shield")]
    [InlineData("Mana")]
    public void UpgradeAndUnlockSpendTheShownPriceAndSave(string item)
    {
        OpenShop(1000);
        // Picks the item's {item level, upgrade level} pair from a save, so one theory covers the
        // weapon, shield and mana fields.
        Func<ChouchouData.SaveData, int[]> levels = d => item == "Weapon" ? new[] { d.Weapon, d.WeaponUpgrade }
            : item == "Shield" ? new[] { d.Shield, d.ShieldUpgrade } : new[] { d.ManaLevel, d.ManaUpgrade };
        Func<int> stat = () => item == "Weapon" ? ChouchouData.Get.GetAttack() : item == "Shield" ? ChouchouData.Get.GetDefense() : ChouchouData.Get.GetMana();
        // Price and power are read before the click, so the assertions compare the charge and the
        // stat change against the displayed values.
        int price = int.Parse(Text(item + "/Upgrade/Button/Price"));
        int power = int.Parse(Text(item + "/Power"));

        Run("click " + item + "/Upgrade/Button");
        Assert.Equal(1000 - price, Data.Gold);
        // An upgrade keeps the item level at 0 and moves the upgrade step from 0 to 1, which shows
        // as exactly one star: Star0 present, Star1 absent.
        Assert.Equal(new[] { 0, 1 }, levels(Saved()));
        Assert.True(Commands.Find(item + "/Stars/Star0") != null && Commands.Find(item + "/Stars/Star1") == null);
        Assert.Equal(stat().ToString(), Text(item + "/Power"));
        Assert.True(stat() > power);

        // Unlocking moves on to the next item, so the level goes from 0 to 1 and the upgrade step
        // resets to 0, which clears the stars. The gold total is checked on disk after both
        // purchases.
        int unlock = int.Parse(Text(item + "/Unlock/Button/Price"));
        Run("click " + item + "/Unlock/Button");
        Assert.Equal(1000 - price - unlock, Saved().Gold);
        Assert.Equal(new[] { 1, 0 }, levels(Saved()));
        Assert.Null(Commands.Find(item + "/Stars/Star0"));
    }

    [Fact]
    public void UpgradeNeedsGoldHidesAtTheLastAndInfoListsStatRanges()
    {
        // With 50 gold, the weapon at upgrade step 4 and the shield already at the last entry of
        // ShopItems.Shields, one setup checks both limits.
        OpenShop(50, d => { d.WeaponUpgrade = 4; d.Shield = ShopItems.Get.Shields.Count - 1; });
        Run("click Weapon/Upgrade/Button", "click Shield/Upgrade/Button");
        // Neither click changes anything, because 50 gold does not pay for either upgrade.
        Assert.Equal(new[] { 50, 4, 0 }, new[] { Data.Gold, Data.WeaponUpgrade, Data.ShieldUpgrade });
        // The last shield has no next item, so its unlock button is gone.
        Assert.Null(Commands.Find("Shield/Unlock/Button"));

        Data.Gold = 1000;
        Run("click Weapon/Upgrade/Button");
        // The fifth upgrade is the last one: its button disappears and only the unlock button is
        // left.
        Assert.Equal(5, Data.WeaponUpgrade);
        Assert.Null(Commands.Find("Weapon/Upgrade/Button"));
        Assert.NotNull(Commands.Find("Weapon/Unlock/Button"));

        Run("click Weapon/InfoButton");
        // The info popup shows each item's stat range as "min - max"; for example, ITEM_SW1 shows
        // "5 - 10".
        Assert.Equal("5 - 10", Text("ItemsPopup/Grid/ITEM_SW1/Stats"));
        Assert.Equal("18 - 23", Text("ItemsPopup/Grid/ITEM_SW3/Stats"));
        Run("click ItemsPopup/CloseButton", "click Shield/InfoButton");
        // The shield popup has one PopUpItem per entry of ShopItems.Shields, in the same order and
        // named after each item.
        Assert.Equal(ShopItems.Get.Shields.ConvertAll(i => i.Name), Array.ConvertAll(Commands.Find("ItemsPopup/Grid").GetComponentsInChildren<PopUpItem>(), p => p.name));
        Assert.Equal("2 - 7", Text("ItemsPopup/Grid/ITEM_SH1/Stats"));
    }

    [Fact]
    public void SpellsShowLockedOrBuyableAndBuyingNeedsGold()
    {
        // 200 gold: buying SPELL_PUSH leaves 50, so it costs 150 here, and SPELL_FIREBOLT costs
        // more than the 50 that remain.
        OpenShop(200);
        Run("click SpellsTab");
        // A spell not yet available shows its Locked marker instead of a buy button.
        Assert.NotNull(Commands.Find("Grid/SPELL_SHIELD/Locked"));
        Assert.Null(Commands.Find("Grid/SPELL_SHIELD/BuyButton"));

        Run("click Grid/SPELL_PUSH/BuyButton");
        Assert.Equal(50, Data.Gold);
        Assert.Contains("SPELL_PUSH", Saved().Items);
        Assert.NotNull(Commands.Find("Grid/SPELL_PUSH/Purchased"));
        Assert.Null(Commands.Find("Grid/SPELL_PUSH/BuyButton"));

        // A purchase the player can't afford is refused without a message check: the gold stays at
        // 50 and the spell is not added to Items.
        Run("click Grid/SPELL_FIREBOLT/BuyButton");
        Assert.Equal(50, Data.Gold);
        Assert.DoesNotContain("SPELL_FIREBOLT", Data.Items);
    }

    [Fact]
    public void TabsSwitchAndTheCatMeows()
    {
        // Gold plays no part in switching tabs. The Equipment panel is open by default.
        OpenShop(0);
        Assert.NotNull(Commands.Find("Shop/PopUp/Equipment"));
        // Only one of the two panels exists at a time, and each tab's On marker follows the
        // selected tab.
        Run("click SpellsTab");
        Assert.Null(Commands.Find("Shop/PopUp/Equipment"));
        Assert.NotNull(Commands.Find("Shop/PopUp/Spells"));
        Assert.NotNull(Commands.Find("SpellsTab/On"));
        Assert.Null(Commands.Find("EquipmentTab/On"));
        Run("click EquipmentTab");
        Assert.NotNull(Commands.Find("Shop/PopUp/Equipment"));
        Assert.Null(Commands.Find("Shop/PopUp/Spells"));

        // Clicking the cat prints its sound and enlarges it past 1.05. Half a second later its
        // scale is back to 1, to three decimal places.
        Assert.Contains("SFX_Simlish_Cat_Short", Printed("click Cat"));
        Assert.True(Commands.Find("Cat").transform.localScale.x > 1.05f);
        Run("wait 0.5");
        Assert.Equal(1f, Commands.Find("Cat").transform.localScale.x, 3);
    }

    [Fact]
    public void WatchingAVideoGives25GoldWithTheSoundMuted()
    {
        // Starting from 10 gold, the 25-gold reward gives 35.
        OpenShop(10);
        Run("click AddGold");
        Assert.Equal("Watch a video to earn 25 coins?", Text("PopUpWatchVideo/Label"));
        string output = Printed("click WatchButton", "wait 0.1");
        Assert.Equal(35, Saved().Gold);
        Assert.Contains("[Analytics] RewardedVideo", output);
        // The reward must come after the mute and before the unmute, so the sound stays off for
        // the whole video.
        int mute = output.IndexOf("[Sound] mute"), reward = output.IndexOf("Gold reward: 25"), unmute = output.IndexOf("[Sound] unmute");
        Assert.True(mute >= 0 && mute < reward && reward < unmute);
        Assert.Null(Commands.Find("PopUpWatchVideo"));

        // A second video rewards and unmutes once: the first one's handlers are gone.
        Run("click AddGold");
        // A second video adds another 25: 35 + 25 = 60.
        output = Printed("click WatchButton", "wait 0.1");
        Assert.Equal(60, Saved().Gold);
        // Splitting on the unmute line gives 2 parts when that line appears once; doubled handlers
        // from the first video would give 3.
        Assert.Equal(2, output.Split("[Sound] unmute").Length);
    }

    [Fact]
    public void BuyingGoldIsRefusedAndTheGameGoesOn()
    {
        OpenShop(100);
        Run("click BuyGold");
        // The in-app product purchase is refused, the refusal is printed, and the gold stays at
        // 100.
        Assert.Contains("refused", Printed("click InAppPurchases/Product0"));
        Assert.Equal(100, Data.Gold);
        // The shop keeps working after the refusal: the weapon's first upgrade spends all 100
        // gold.
        Run("click Weapon/Upgrade/Button");
        Assert.Equal(0, Data.Gold);
    }
}
