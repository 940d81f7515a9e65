/*
 * Singleton for debug-only cheats. Every action returns at once unless DebugMode is true, and
 * Awake sets DebugMode to false. The cheats flip flags read elsewhere (QuickMove,
 * AllLevelsUnlocked), overwrite the live Chouchou stats, edit ChouchouData save values, or toggle
 * the selection of the two debug spells through SpellManager.
 */
using UnityEngine;

public class DebugSettings : MonoBehaviour
{
    private static DebugSettings mInstance;

    private bool mGodMode;

    public static DebugSettings Get
    {
        get { return mInstance; }
    }

    public bool DebugMode
    {
        get;
        private set;
    }

    public bool AllLevelsUnlocked
    {
        get;
        private set;
    }

    public bool QuickMove
    {
        get;
        private set;
    }

    void Awake()
    {
        DebugMode   = false;
        mInstance   = this;
    }

    public void UnlockAllLevels()
    {
        if ( !DebugMode )
        {
            return;
        }

        // Besides setting the flag, this grants nine fixed spell and item ids and marks the REVIEW
        // tutorial as seen.
        AllLevelsUnlocked = true;

        //Give Items
        ChouchouData.Get.GiveItem("SPELL_FIREBOLT");
        ChouchouData.Get.GiveItem("ITEM_SW1B");
        ChouchouData.Get.GiveItem("ITEM_SH1B");
        ChouchouData.Get.GiveItem("SPELL_KB");
        ChouchouData.Get.GiveItem("ITEM_SW4");
        ChouchouData.Get.GiveItem("ITEM_SH4");
        ChouchouData.Get.GiveItem("SPELL_SL");
        ChouchouData.Get.GiveItem("ITEM_SW8");
        ChouchouData.Get.GiveItem("ITEM_SH8");

        ChouchouData.Get.SetTutorialSeen(TutorialManager.Tutorial.REVIEW);
    }

    public void ToggleTimeScale()
    {
        if (!DebugMode)
        {
            return;
        }

        // The 0.9 threshold, rather than an equality test, treats any near-normal speed as normal.
        // That speed drops to 0.1 (tenfold slow motion), and any slower scale goes back to 1.
        if ( Time.timeScale >= 0.9f )
        {
            Time.timeScale = 0.1f;
        }
        else
        {
            Time.timeScale = 1.0f;
        }
    }

    public void ToggleQuickMove()
    {
        if (!DebugMode)
        {
            return;
        }

        QuickMove = !QuickMove;
    }

    public void ToggleGodMode()
    {
        if (!DebugMode)
        {
            return;
        }

        // The flag flips first, so the branch below acts on the new state.
        mGodMode = !mGodMode;

        var chouchou = Game.Get.Chouchou;
        if ( mGodMode )
        {
            mGodMode        = true;
            // God mode writes 99999 into the live Chouchou only. Turning it off restores attack,
            // defense and mana from ChouchouData's getters and HP from the stored data.
            chouchou.Attack = 99999;
            chouchou.Defense = 99999;
            chouchou.Mana = 99999;
            chouchou.HP     = 99999.0f;
        }
        else
        {
            mGodMode        = false;
            chouchou.Attack = ChouchouData.Get.GetAttack();
            chouchou.Defense = ChouchouData.Get.GetDefense();
            chouchou.Mana   = ChouchouData.Get.GetMana();
            chouchou.HP     = ChouchouData.Get.Data.HP;
        }
    }

    public void GiveXp()
    {
        if (!DebugMode)
        {
            return;
        }

        // Sets XP to exactly the amount for the next level. For example, a level 3 character gets
        // the XP for level 4.
        ChouchouData.Get.Data.XP = Experience.GetExperienceForLevel(ChouchouData.Get.Data.Level + 1);
    }

    public void GiveGold()
    {
        if (!DebugMode)
        {
            return;
        }

        ChouchouData.Get.Data.Gold += 1000;
    }

    public void UseSpellKillItem()
    {
        if (!DebugMode)
        {
            return;
        }

        // When the debug kill spell is already selected, a second press deselects it, so the
        // button acts as a toggle.
        var spell = SpellManager.Get.Find("SPELL_DEBUG_KILL");
        if ( SpellManager.Get.SelectedSpell != spell )
        {
            SpellManager.Get.SelectSpell( spell );
        }
        else
        {
            SpellManager.Get.DeselectedSpell( false );
        }
    }

    public void UseSpellTeleport()
    {
        if (!DebugMode)
        {
            return;
        }

        // Same toggle as UseSpellKillItem, for the debug teleport spell.
        var spell = SpellManager.Get.Find("SPELL_DEBUG_TELEPORT");
        if ( SpellManager.Get.SelectedSpell != spell )
        {
            SpellManager.Get.SelectSpell( spell );
        }
        else
        {
            SpellManager.Get.DeselectedSpell( false );
        }
    }
}
