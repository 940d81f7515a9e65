/*
 * Holds a working copy of the player's attack, defense, mana and level for the shop's level-up
 * screen and commits it to ChouchouData on level up. The copy is loaded from saved data in Awake
 * and Reset. When saved XP reaches the next level's threshold, CheckForLevelUp raises the shown
 * level and displays the banner. Each stat button then adds LEVEL_BONUS to one stat, hides the
 * options and calls LevelUp to save. StatsChanged is raised after every change, and Init swaps the
 * main camera and light for the shop camera.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour
{
    public delegate void EventHandler(object sender, EventArgs e);

    public event EventHandler StatsChanged;

    public GameObject Chouchou;
    public GameObject DirectionalLight;
    public GameObject ShopCamera;
    public GameObject LevelUpBanner;
    public List<LevelUpStat> Stats;

    /// <summary>
    /// Gets the attack.
    /// </summary>
    /// <value>The attack.</value>
    public int Attack { get; private set; }

    /// <summary>
    /// Gets the defense.
    /// </summary>
    /// <value>The defense.</value>
    public int Defense { get; private set; }

    /// <summary>
    /// Gets the mana.
    /// </summary>
    /// <value>The mana.</value>
    public int Mana { get; private set; }

    /// <summary>
    /// Gets the level.
    /// </summary>
    /// <value>The level.</value>
    public int Level { get; private set; }

    private Camera mMainCamera;

    /// <summary>
    /// Set in Awake, so Get is null until an instance has woken, and the most recent Awake replaces
    /// any earlier one.
    /// </summary>
    private static LevelManager sInstance;

    public static LevelManager Get
    {
        get {
            return sInstance;
        }
    }
    private static int LEVEL_BONUS = 5;

    void Awake()
    {
        sInstance = this;
        mMainCamera = Camera.main;

        Attack = ChouchouData.Get.Data.Attack;
        Defense = ChouchouData.Get.Data.Defense;
        Mana = ChouchouData.Get.Data.Mana;
        Level = ChouchouData.Get.Data.Level;

        ShowLevelUpOptions(false);
    }

    void OnDisable()
    {
        // When leaving for the shop, the shop camera stays on; leaving to any other menu restores
        // the main camera and the directional light.
        if(MenuManager.Get.CurrentMenu == MenuManager.MenuType.Shop)
        {
            return;
        }

        if(DirectionalLight != null)
        {
            DirectionalLight.SetActive(true);
        }

        if(ShopCamera != null)
        {
            ShopCamera.SetActive(false);
        }

        if(mMainCamera != null)
        {
            mMainCamera.gameObject.SetActive(true);
        }
    }

    public void Init()
    {
        mMainCamera.gameObject.SetActive(false);
        ShopCamera.SetActive(true);
        DirectionalLight.SetActive(false);

        Chouchou.GetComponent<EquipItemsOnMesh>().EquipItem(ShopItems.Get.GetCurrentWeapon());
		Chouchou.GetComponent<EquipItemsOnMesh>().EquipItem(ShopItems.Get.GetCurrentShield());

        Reset();
    }

    public void OnClickAddAttack()
    {
        Sound.Get.Play("GUI_Click");

        Attack += LevelManager.LEVEL_BONUS;

        AddStats();
        ShowLevelUpOptions(false);
        LevelUp();
    }

    public void OnClickAddDefense()
    {
        Sound.Get.Play("GUI_Click");

        Defense += LevelManager.LEVEL_BONUS;

        AddStats();
        ShowLevelUpOptions(false);
        LevelUp();
    }

    public void OnClickAddMana()
    {
        Sound.Get.Play("GUI_Click");

        Mana += LevelManager.LEVEL_BONUS;

        AddStats();
        ShowLevelUpOptions(false);
        LevelUp();
    }

    public void CheckForLevelUp()
    {
        // Reads the saved XP and saved level, not the working copy. Because LevelUp increments the
        // saved level and then calls this again, several levels can be granted one after another
        // when XP is high enough.
        if (ChouchouData.Get.Data.XP >= Experience.GetExperienceForLevel(ChouchouData.Get.Data.Level + 1))
        {
            Level = ChouchouData.Get.Data.Level + 1;
            OnStatsChanged(EventArgs.Empty);
            ShowLevelUpOptions(true);
        }
        else
        {
            MenuManager.Get.Notification.SetActive(false);
        }
    }

    public void Reset()
    {
        Attack = ChouchouData.Get.Data.Attack;
        Defense = ChouchouData.Get.Data.Defense;
        Mana = ChouchouData.Get.Data.Mana;
        Level = ChouchouData.Get.Data.Level;

        OnStatsChanged(EventArgs.Empty);
        CheckForLevelUp();
    }

    private void AddStats()
    {
        OnStatsChanged(EventArgs.Empty);
    }

    private void ShowLevelUpOptions(bool show)
    {
        LevelUpBanner.SetActive(show);

        foreach(LevelUpStat stat in Stats)
        {
            if(show)
            {
                stat.SetState(LevelUpStat.State.LevelUp);
            }
            else
            {
                stat.SetState(LevelUpStat.State.Default);
            }
        }
    }

    private void LevelUp()
    {
        // Incremented first so the CheckForLevelUp call at the end compares XP against the
        // threshold of the level after this one.
        ChouchouData.Get.Data.Level++;
        // Keep the last progress recorded so we can get the lastLevel
        ChouchouData.LevelProgress lastProgress = ChouchouData.Get.Data.Progress.LastOrDefault();
        string lastLevel;
        if(lastProgress != null)
        {
            lastLevel = lastProgress.Level;
        }
        else
        {
            lastLevel = "none";
        }

        string statName = string.Empty;
        int val = 0;

        // Only one stat button runs per level up, so the first stat that differs from the saved
        // data names the analytics event; if none differ, statName stays empty and val stays 0.
        if(ChouchouData.Get.Data.Attack != Attack)
        {
            statName = "Attack";
            val = Attack;
        }
        else if(ChouchouData.Get.Data.Defense != Defense)
        {
            statName = "Defense";
            val = Defense;
        }
        else if(ChouchouData.Get.Data.Mana != Mana)
        {
            statName = "Mana";
            val = Mana;
        }


        ChouchouData.Get.Data.Attack = Attack;
        ChouchouData.Get.Data.Defense = Defense;
        ChouchouData.Get.Data.Mana = Mana;
        // Uses the new Defense. Defense 100 gives 20 * (1 - 100/200) = 10 HP, Defense 25 gives 20
        // * (1 - 0.8) = 4, and Defense 0 gives nothing; the int cast truncates any fraction.
        ChouchouData.Get.Data.HP += (int)(20f * (1f - 100f / (100f+Defense)));

        ChouchouData.Get.Save();

        AnalyticsManager.Get.LogEvent("LevelUpStat", statName, ChouchouData.Get.Data.Level.ToString(), val);
        AnalyticsManager.Get.LogEvent("LevelUp", lastLevel, ChouchouData.Get.Data.Gold.ToString(), ChouchouData.Get.Data.Level);

        OnStatsChanged(EventArgs.Empty);
        CheckForLevelUp();

        Sound.Get.Play("SFX_LevelUp");

        FxManager.Get.Play(FX.LevelUp, ShopMenuHandler.Get.Chouchou.transform.position + Vector3.up * 0.1f);        
        ShopMenuHandler.Get.Chouchou.transform.GetChild(0).GetComponent<Anim>().Play(Anims.Heal);
    }

    private void OnStatsChanged(EventArgs e)
    {
        if (StatsChanged != null)
        {
            StatsChanged(this, e);
        }
    }
}
