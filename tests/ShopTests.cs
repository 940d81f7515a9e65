using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ShopTests : PlayerTest
{
    private StringWriter mOut = new StringWriter();

    private void Shop()
    {
        MapShop.RegisterAssets();
        Start();
        EngineHost.RegisterScene("ShopScratch", () => { new GameObject("Menu").AddComponent<MenuManager>(); MapShop.Build(); });
        SceneManager.LoadScene("ShopScratch");
        EngineHost.RunFor(0.5f);
        ShopTabs.Get.Show(false);
        EngineHost.RunFor(0.5f);
    }

    [Fact]
    public void Scratch()
    {
        TextWriter old = Console.Out;
        Console.SetOut(mOut);
        try
        {
            Shop();
            ChouchouData.Get.Data.Gold = 5000;
            Run("state", "click Weapon/Upgrade/Button OnClickUpgrade", "state", "click Weapon/Unlock/Button OnClickUnlock", "state",
                "click Weapon/InfoButton OnClickInfo", "click SpellsTab OnClickSpells", "click Cat", "wait 1",
                "click ScrollView/Grid/SPELL_FIREBOLT/BuyButton BuyItem", "state",
                "click AddGold", "click WatchButton PlayAd", "wait 1", "state", "click BuyGold ShowInAppPurchases", "click Product0", "state");
        }
        finally
        {
            Console.SetOut(old);
        }
        File.WriteAllText("/tmp/h10/scratch.txt", mOut.ToString());
    }
}
