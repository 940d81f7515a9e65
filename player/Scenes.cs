// The scenes the player knows, by name: Startup, Loading, the map and one per level of chapters.xml.
using System.Collections.Generic;
using UnityEngine;
using Type = Objective.ObjectiveType;

public static class Scenes
{
    public static void RegisterAll()
    {
        EngineHost.RegisterScene(Global.STARTUP, StartupScene.Build);
        EngineHost.RegisterScene("Loading", LoadingScene.Build);
        EngineHost.RegisterScene(Global.MAP, MapScene.Build);
        foreach (string level in LevelNames())
        {
            EngineHost.RegisterScene(level, () => LevelScene.Build(level));
        }
    }

    // A level's scene (and Levels/ file) is its chapter's name, "L" and its number in the chapter from 1: C0L1.
    public static List<string> LevelNames()
    {
        ChaptersData data = new ChaptersData();
        data.Load();
        List<string> names = new List<string>();
        foreach (Chapter chapter in data.ChapterList)
        {
            for (int i = 1; i <= chapter.LevelCount; i++)
            {
                names.Add(LevelName(chapter, i));
            }
        }
        return names;
    }

    public static string LevelName(Chapter chapter, int number)
    {
        return chapter.Name + "L" + number;
    }

    // A level's objectives, as its Level object holds them on the map and as the intro's FirstLevel (C0L1).
    public static List<Objective> Objectives(string level)
    {
        switch (level)
        {
            case "C0L1": return Objectives(O(Type.Required3Combos, 1), O(Type.GoldCount, 3), O(Type.LimitedMoves, 20)).GetRange(0, 1);   // one star (ChapterPanel)
            case "C0L2": return Objectives(O(Type.SwordCount, 1), O(Type.KillCount, 1), O(Type.Required3Combos, 2));
            case "C0L3": return Objectives(O(Type.ShieldCount, 1), O(Type.MonsterKill, 1, "Rat"), O(Type.LimitedMoves, 25));
            case "C0L4": return Objectives(O(Type.BossKill, 1, "KingBling"), O(Type.GoldCount, 3), O(Type.LimitedMoves, 40));
            case "C1L1": return Objectives(O(Type.JadeCount, 1), O(Type.MonsterKill, 1, "Mononoke"), O(Type.Required3Combos, 2));
            case "C1L2": return Objectives(O(Type.GoldCount, 3), O(Type.KillCount, 1), O(Type.NoTrap, 1));
            case "C1L3": return Objectives(O(Type.BossKill, 2, "ShaoLu"), O(Type.MonsterKill, 1, "RabbitArcher"), O(Type.KillCount, 2));
        }
        return new List<Objective>();
    }

    // The three objectives of a level, rewarded 10, 10 and 20 gold and XP.
    private static List<Objective> Objectives(Objective first, Objective second, Objective third)
    {
        first.Gold = first.XP = second.Gold = second.XP = 10;
        third.Gold = third.XP = 20;
        return new List<Objective> { first, second, third };
    }

    private static Objective O(Type type, int value, string monster = null)
    {
        return new Objective { Type = type, Value = value, NameSpecificMonster = monster };
    }
}
