/*
 * Describes level objectives and checks them against the running game's counters. An Objective
 * holds a type, a target Value, and Gold and XP rewards. GetCaption builds localized text from the
 * type, IsCompleted compares the matching Game counter with Value, and GetCurrentValue returns
 * that counter for display. SpecificMonsterObjective pairs a monster name with a kill count, read
 * from the game's list of specific kills.
 */
using UnityEngine;

public class SpecificMonsterObjective
{
    public string Name;
    public int Count;
}

//--------------------------------------------------------------

[System.Serializable]
public class Objective
{
    [System.Serializable]
    public enum ObjectiveType
    {
        LimitedTime,
        KillCount,
        NoKill,
        Required3Combos,
        Required4Combos,
        Required5Combos,
        NotInUse,
        LimitedMoves,
        GoldCount,
        SwordCount,
        ShieldCount,
        JadeCount,
        MonsterKill,
        BossKill,
        NoTrap,
        BreakTheIce,
        Dummy1,
        Dummy2
    }

    public ObjectiveType Type;
    /// <summary>
    /// BossKill also uses this to build its caption key.
    /// </summary>
    public string NameSpecificMonster;  // only for MonsterKill objective
    public int Value;
    public int Gold;
    public int XP;

    /// <summary>
    /// When set, IsCompleted returns true without checking any counter.
    /// </summary>
    public bool AlreadyCompleted
    {
        get;
        set;
    }

    //--------------------------------------------------------------

    public string GetSpriteName()
    {
        // Appends the enum name, so KillCount gives ObjKillCount.
        return "Obj" + Type;
    }

    //--------------------------------------------------------------

    public string GetCaption()
    {
        // A Value of 1 uses dedicated singular captions for these two types.
        if (Type == ObjectiveType.NoKill && Value == 1)
            return TextManager.Get.RequestText("OBJECTIVE_NOKILL1");

        if (Type == ObjectiveType.KillCount && Value == 1)
            return TextManager.Get.RequestText("OBJECTIVE_KILLCOUNT1");

        if (Type == ObjectiveType.MonsterKill)
        {
            // NameSpecificMonster must be non-null; it is upper-cased into the key, and the format
            // receives Value as {0} and the localized monster name as {1}.
            string monsterType = TextManager.Get.RequestText("OBJECTIVE_MONSTERKILL_" + NameSpecificMonster.ToUpper());
            return string.Format(TextManager.Get.RequestText("OBJECTIVE_MONSTERKILL"), Value, monsterType);
        }

        if (Type == ObjectiveType.BossKill)
        {
            return TextManager.Get.RequestText("OBJECTIVE_BOSSKILL_" + NameSpecificMonster.ToUpper());
        }

        // Other types use OBJECTIVE_ plus the upper-cased type name, such as
        // OBJECTIVE_LIMITEDTIME, formatted with Value.
        return string.Format(TextManager.Get.RequestText("OBJECTIVE_" + Type.ToString().ToUpper()), Value);
    }

    //--------------------------------------------------------------

    public bool IsCompleted()
    {
        // Returns false if the function is called outside of the game
        if (!Game.Get)
        {
            return false;
        }

        // if it's a static objective, just return the value
        if (AlreadyCompleted)
        {
            return true;
        }

        switch (Type)
        {
            // Limit types (time, no-kill, moves and traps) pass only while the counter stays
            // strictly below Value; count types pass once the counter reaches Value. For
            // LimitedMoves with Value 20, 19 moves pass and 20 fail.
            case ObjectiveType.LimitedTime: return Game.Get.TimeSpent < Value;
            case ObjectiveType.KillCount: return Game.Get.KillCount >= Value;
            case ObjectiveType.NoKill: return Game.Get.NoKillCount < Value;
            case ObjectiveType.Required3Combos: return Game.Get.Combo3Count >= Value;
            case ObjectiveType.Required4Combos: return Game.Get.Combo4Count >= Value;
            case ObjectiveType.Required5Combos: return Game.Get.Combo5Count >= Value;
            case ObjectiveType.LimitedMoves: return Game.Get.MoveCount < Value;
            case ObjectiveType.SwordCount: return Game.Get.SwordCount >= Value;
            case ObjectiveType.GoldCount: return Game.Get.GoldCount >= Value;
            case ObjectiveType.ShieldCount: return Game.Get.ShieldCount >= Value;
            case ObjectiveType.JadeCount: return Game.Get.JadeCount >= Value;
            case ObjectiveType.MonsterKill:

                // Only the first entry with a matching name counts; if no entry matches, the
                // switch breaks and the result is false.
                foreach (SpecificMonsterObjective specificMonster in Game.Get.KilledASpecificMonster)
                {
                    if (specificMonster.Name == NameSpecificMonster)
                    {
                        return (specificMonster.Count >= Value);
                    }
                }

                break;

            case ObjectiveType.BossKill:
                {
                    // Here Value selects the boss instead of a count: 1 checks KingBling and 2
                    // checks ShaoLu, and any other value yields false.
                    switch (Value)
                    {
                        case 1: return (KingBling.Get.CurrentState == KingBling.State.Dead);
                        case 2: return (ShaoLu.Get.CurrentState == ShaoLu.BossFightState.Dead);
                    }

                    break;
                }

            case ObjectiveType.BreakTheIce:
                {  
                    return (Game.Get.DefrostedItemCount >= Value);
                }

            case ObjectiveType.NoTrap: return Game.Get.HitByTrap < Value;
        }

        return false;
    }

    //--------------------------------------------------------------

    public int GetCurrentValue()
    {
        // Requires a running Game, since Game.Get is used here without the null check that
        // IsCompleted makes.
        switch (Type)
        {
            // The cast truncates toward zero, so 12.9 seconds shows as 12.
            case ObjectiveType.LimitedTime: return (int)Game.Get.TimeSpent;
            case ObjectiveType.KillCount: return Game.Get.KillCount;
            case ObjectiveType.NoKill: return Game.Get.NoKillCount;
            case ObjectiveType.Required3Combos: return Game.Get.Combo3Count;
            case ObjectiveType.Required4Combos: return Game.Get.Combo4Count;
            case ObjectiveType.Required5Combos: return Game.Get.Combo5Count;
            case ObjectiveType.LimitedMoves: return Game.Get.MoveCount;
            case ObjectiveType.SwordCount: return Game.Get.SwordCount;
            case ObjectiveType.GoldCount: return Game.Get.GoldCount;
            case ObjectiveType.ShieldCount: return Game.Get.ShieldCount;
            case ObjectiveType.JadeCount: return Game.Get.JadeCount;
            
            case ObjectiveType.MonsterKill:
                foreach (SpecificMonsterObjective monsterObjective in Game.Get.KilledASpecificMonster)
                {
                    if (monsterObjective.Name == NameSpecificMonster)
                        return monsterObjective.Count;
                }
                break;

            case ObjectiveType.BossKill:
                {
                    // Reports 1 when the chosen boss is dead and 0 otherwise.
                    return (IsCompleted()) ? 1 : 0;
                }

            case ObjectiveType.BreakTheIce: return Game.Get.DefrostedItemCount;
            case ObjectiveType.NoTrap: return Game.Get.HitByTrap;
        
            default:
                break;
        }

        // Unmatched types, and monsters with no recorded kills, give 0.
        return 0;
    }
}
