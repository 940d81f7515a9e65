/*
 * Holds the player's save data in one persistent object, and loads and writes it as XML in the
 * app's persistent data folder. Attack, defense and mana are derived from that data (the level-up
 * stats aside). Level, chest and objective events look up or create a progress entry and then save
 * at once. A downloaded compressed save that replaces the current one only raises a flag. Update
 * then writes and reloads it and sends the menu back to chapter selection.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System;
using UnityEngine;

public class ChouchouData : MonoBehaviour
{
    /// <summary>
    /// Tuning constants used by the stat formulas below; changing them changes every derived stat,
    /// including those from existing saves.
    /// </summary>
    public static int BASE_MANA = 15;
    public static int MANA_UPGRADE = 5;
    public static int MAX_ITEM_UPGRADE = 5;
    public static int MAX_MANA_LEVEL = 2;
    public static float UPGRADE_PERCENT = 0.04f;
    public static float UPGRADE_MAX = 3;

    private static ChouchouData mInstance;

    [System.Serializable]
    public class LevelProgress
    {
        public int Number;
        public string Level;
        public bool OpenedChest;
        public List<bool> CompletedObjectives;
        public bool Completed;
    }

    [System.Serializable]
    public class SaveData
    {
        public int Weapon;
        public int WeaponUpgrade;
        public int Shield;
        public int ShieldUpgrade;
        public int ManaLevel;
        public int ManaUpgrade;
        public int XP;
        public int Gold;
        public bool SawIntro;

        public int Level = 1;
        public int HP = 25;
        public int Attack;
        public int Defense;
        public int Mana;
        /// <summary>
        /// Slot 0 always starts with the heal spell, and Reset copies that slot into Items so the
        /// spell is also owned.
        /// </summary>
        public string[] Spells = new string[]{ "SPELL_HEAL", String.Empty, String.Empty, String.Empty, String.Empty };
        public List<string> Items = new List<string>();
        public List<LevelProgress> Progress = new List<LevelProgress>();
        public List<TutorialManager.Tutorial> Tutorials = new List<TutorialManager.Tutorial>();
    }

    public static ChouchouData Get
    {
        get
        {
            return mInstance;
        }
    }

    public SaveData Data;

    public bool ClickToSave;
    private bool mMustSaveAndReload;
    
    public float SpellPower
    {
        get
        {
            return 1 + GetMana() / 100f;
        }
    }

	private void Awake()
	{
		// Only the first instance survives; later copies destroy their own GameObject, so Get
		// always returns the one kept across scene loads.
		if (mInstance != null && mInstance != this)
        {
            DestroyImmediate(gameObject, true);
            return;
        }

        DontDestroyOnLoad(this);
        mInstance = this;
	}

	// Use this for initialization
	void Start ()
	{
        LoadFromFile();
	}

    void Update()
    {
        // The adopted download is written first and then read back, so memory matches the file
        // before the chapter menu is rebuilt from it.
        if (mMustSaveAndReload)
        {
            ClickToSave = false;
            SaveToFile();
            LoadFromFile();
            mMustSaveAndReload = false;

            if (MenuManager.Get != null)
            {
                ChapterSelection.Get.ComputeMaxChapter(true);
                MenuManager.Get.GoToMenu(MenuManager.MenuType.ChapterSelection, false);
            }
        }
    }

    void OnDestroy()
    {
        if (mInstance == this)
        {
            Save();
        }
    }

    #region Stats

    /// <summary>
    /// Each upgrade adds 4% of the running value, at least 1 and at most 3, and the result is
    /// truncated. For example, Bonus 10 with 2 upgrades gives 10+1+1=12, and Bonus 100 with 1
    /// upgrade gives 103.
    /// </summary>
    public static int GetAttack(ShopItemDesc currentSword, int upgradeLevel)
    {
        float attack = currentSword.Bonus;
        for (int i = 0; i < upgradeLevel; i++)
        {
            attack += System.Math.Min(Mathf.Max(1, attack * UPGRADE_PERCENT), UPGRADE_MAX);
        }
        return (int)attack;
    }
    public static int GetDefense(ShopItemDesc currentShield, int upgradeLevel)
    {
        float defense = currentShield.Bonus;
        for (int i = 0; i < upgradeLevel; i++)
        {
            defense += System.Math.Min(Mathf.Max(1, defense * UPGRADE_PERCENT), UPGRADE_MAX);
        }
        return (int)defense;
    }

    public int GetAttack()
    {
        ShopItemDesc item = ShopItems.Get.GetCurrentWeapon();
        return GetAttack(item, Data.WeaponUpgrade);
    }
    public int GetDefense()
    {
        ShopItemDesc item = ShopItems.Get.GetCurrentShield();
        return GetDefense(item, Data.ShieldUpgrade);
    }
    /// <summary>
    /// Each finished mana level below ManaLevel adds five upgrades of 5 (25), and each level above
    /// 0 adds 10. The current level's upgrades add 5 each, and at level 2 every upgrade after the
    /// first adds 5 more. For example, ManaLevel 1 with 2 upgrades gives 15+25+10+5+5=60, so
    /// SpellPower is 1.6.
    /// </summary>
    public int GetMana()
    {
        int mana = BASE_MANA;
        for (int level = 0; level <= Data.ManaLevel; level++)
        {
            if (level > 0)
            {
                mana += 2 * MANA_UPGRADE;
            }
            if (level == Data.ManaLevel)
            {
                break;
            }
            for (int i = 0; i < MAX_ITEM_UPGRADE; i++)
            {
                mana += MANA_UPGRADE;
            }
        }
        for (int i = 0; i < Data.ManaUpgrade; i++)
        {
            mana += MANA_UPGRADE;
            if (Data.ManaLevel == 2 && i > 0)
            {
                mana += MANA_UPGRADE;
            }
        }
        return mana;
    }
    #endregion

    /// <summary>
    /// Returns the Number of the last completed entry in list order, not the highest number, and 0
    /// when nothing is completed.
    /// </summary>
    public int LastLevelWon()
    {
        if (Data.Progress.Count > 0)
        {
            for (int i = Data.Progress.Count - 1; i >= 0; --i)
            {
                LevelProgress progress = Data.Progress[i];
                if (progress.Completed)
                    return progress.Number;
            }
        }
        return 0;
    }
    public void LoadFromFile()
    {
        string path = Path.Combine(Application.persistentDataPath, "SaveData.xml");
        if (File.Exists(path))
        {
            try
            {
                // Older or edited saves may lack the heal spell in Items, so it is added back
                // after every successful load.
                Data = Serialization.FromFile<SaveData>(path);

                if (!Data.Items.Contains("SPELL_HEAL"))
                {
                    Data.Items.Add("SPELL_HEAL");
                }
            }
            catch(Exception)
            {
                Debug.LogWarning("reset");
                // An unreadable file is replaced by a fresh save, because Reset writes straight
                // back to the same path.
                Reset();
            }
        }
        else
        {
            Reset();
        }
    }

    public void LoadCustomSave(int chapter)
    {
        // The resource name is the chapter number as text, and the data only replaces what is in
        // memory; it reaches disk on the next save.
        TextAsset resource = Resources.Load<TextAsset>(chapter.ToString());
        Data = Serialization.DeserialiseFromTextAsset<SaveData>(resource);
    }

    public void Save()
    {
        SaveToFile();
    }

    public byte[] GetCompressedData()
    {
        string data = Serialization.ObjectToString<SaveData>(Data);
        // This must match the ASCII decoding in HandleUserDataLoaded, or uploaded saves will not
        // round-trip.
        byte[] bytes = Encoding.ASCII.GetBytes(data);
        byte[] compressedData = CLZF2.Compress(bytes);
        return compressedData;
    }

	#region Levels

    public void SetLevelCompleted()
    {
		if (Global.Get.CurrentLevel == null)
		{
			return;
		}

        LevelProgress progress = FindLevelProgress(Global.Get.CurrentLevel.Number);
        if (progress == null)
        {
            // The current level object itself is stored, so it is shared with Global rather than
            // copied.
            progress = Global.Get.CurrentLevel;
            Data.Progress.Add(progress);
        }

        for (int i = 0; i < Game.Get.Objectives.Count; i++)
        {
            // Objectives are OR'd in, so a completed objective is never cleared.
            // CompletedObjectives must have at least as many entries as the game's objectives.
            progress.CompletedObjectives[i] |= Game.Get.Objectives[i].IsCompleted();
        }
        // Analytics fire only on the first completion of a level, but the save happens every time.
        if (!progress.Completed)
        {
            progress.Completed = true;
            AnalyticsManager.Get.LogFinishLevel(Global.Get.CurrentLevel.Number, Global.Get.LevelName, Game.Get.TimeSpent);
        }
        Save();
    }

    public void SetChestOpened()
    {
		if (Global.Get.CurrentLevel == null)
		{
			return;
		}

        LevelProgress progress = FindLevelProgress(Global.Get.CurrentLevel.Number);
        if (progress == null)
        {
            progress = Global.Get.CurrentLevel;
            Data.Progress.Add(progress);
        }

        progress.OpenedChest = true;
        Save();
    }

    #endregion
	public void SetObjectiveCompleted(int i)
	{
		if (Global.Get.CurrentLevel == null)
		{
			return;
		}
	
		LevelProgress progress = FindLevelProgress(Global.Get.CurrentLevel.Number);
        if (progress == null)
        {
            progress = Global.Get.CurrentLevel;
            Data.Progress.Add(progress);
        }

        progress.CompletedObjectives[i] |= Game.Get.Objectives[i].IsCompleted();
        Save();
	}
	
    /// <summary>
    /// Returns the first entry with the given number, or null, which callers treat as "create a new
    /// entry".
    /// </summary>
    public LevelProgress FindLevelProgress(int number)
    {
        foreach (var progress in Data.Progress)
        {
            if (progress.Number == number)
                return progress;
        }
        return null;
    }

    public bool HasItem(string itemName)
    {
        return Data.Items.Contains(itemName);
    }

    public void GiveItem(string itemName)
    {
        if (!HasItem(itemName))
        {
            Data.Items.Add(itemName);
        }
    }

    public string GetSpell(int index)
    {
        if (index >= Data.Spells.Length)
        {
            return String.Empty;
        }
        return Data.Spells[index];
    }

    public bool IsEquipped(ShopItemType type, string itemName)
    {
        if (type == ShopItemType.Weapon) return ShopItems.Get.GetCurrentWeapon().Name == itemName;
        if (type == ShopItemType.Shield) return ShopItems.Get.GetCurrentShield().Name == itemName;
        return IsSpellEquipped(itemName);
    }

    public bool IsSpellEquipped(string itemName)
    {
        int index = Array.IndexOf(Data.Spells, itemName);
        return index > -1;
    }

    /// <summary>
    /// Uses the highest completed number plus one, so an empty history gives level 1.
    /// </summary>
    public int GetCurrentLevelNumber()
    {
        int lastCompleted = 0;
        foreach (LevelProgress progress in Data.Progress)
        {
            if (progress.Number > lastCompleted && progress.Completed)
            {
                lastCompleted = progress.Number;
            }
        }
        return lastCompleted + 1;
    }

    public void Reset()
    {
        Data = new SaveData();

        // Items starts with the heal spell from slot 0, and the new state is written at once so
        // the file exists afterwards.
        Data.Items.Add(Data.Spells[0]);
        SaveToFile();
    }

    public bool HasSeenTutorial(TutorialManager.Tutorial tutorial)
    {
        return Data.Tutorials.Contains(tutorial);
    }

    public void SetTutorialSeen(TutorialManager.Tutorial tutorial)
    {
        // Saving is skipped when the tutorial is already recorded, so repeat calls cost no disk
        // write.
        if (!Data.Tutorials.Contains(tutorial))
        {
            Data.Tutorials.Add(tutorial);
            Save();
        }
    }

    private void HandleUserDataLoaded(object sender, UserDataEventArgs e)
    {
        byte[] decompressedData = CLZF2.Decompress(e.Data);
        string loadedData = Encoding.ASCII.GetString(decompressedData);
        SaveData otherSaveData = Serialization.FromString<SaveData>(loadedData);
        // On equal XP the downloaded save wins; with less XP it is dropped, and the local data is
        // left untouched.
        if (otherSaveData.XP >= Data.XP)
        {
            Data = otherSaveData;
            // The flag defers the save, reload and menu change to the next Update call.
            mMustSaveAndReload = true;
        }
    }

    private void SaveToFile()
    {
        // This must stay the same path that LoadFromFile reads.
        string path = Path.Combine(Application.persistentDataPath, "SaveData.xml");
        Serialization.ToFile<SaveData>(Data, path);
    }
}
