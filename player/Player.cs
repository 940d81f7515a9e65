// The Unity player's part: settings, assets and scenes, then the first scene.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Player
{
    // Tests call Setup (after EngineHost.Reset) with a temporary data folder, then Start.
    public static void Setup(string dataPath)
    {
        Directory.CreateDirectory(dataPath);
        EngineHost.PersistentDataPath = Path.GetFullPath(dataPath);
        EngineHost.ResourcesPath = FindResources(AppContext.BaseDirectory) ?? FindResources(Directory.GetCurrentDirectory())
            ?? FindResources(SourceFolder()) ?? EngineHost.ResourcesPath;
        LevelScene.RegisterAssets();
        MapScene.RegisterAssets();
        Scenes.RegisterAll();
    }

    public static void Start()
    {
        SceneManager.LoadScene(Global.STARTUP);
    }

    // Where this file was built from (for builds whose output is outside the repository).
    private static string SourceFolder([CallerFilePath] string file = "")
    {
        return Path.GetDirectoryName(file);
    }

    // The repository's Assets/Resources, found from dir or one of its parents.
    private static string FindResources(string dir)
    {
        for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
        {
            string path = Path.Combine(d.FullName, "Assets", "Resources");
            if (File.Exists(Path.Combine(path, "chapters.xml")))
            {
                return path;
            }
        }
        return null;
    }
}
