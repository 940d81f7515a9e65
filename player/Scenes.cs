// The scenes the player knows, by name: Startup, Loading, the map and one per level of chapters.xml.
using System.Collections.Generic;
using UnityEngine;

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

    // A level's objectives, as its Level object in a scene would hold them (the same three for each level).
    public static List<Objective> Objectives()
    {
        return new List<Objective>
        {
            new Objective { Type = Objective.ObjectiveType.Required3Combos, Value = 1, Gold = 10, XP = 10 },
            new Objective { Type = Objective.ObjectiveType.GoldCount, Value = 3, Gold = 10, XP = 10 },
            new Objective { Type = Objective.ObjectiveType.KillCount, Value = 1, Gold = 20, XP = 20 },
        };
    }
}
