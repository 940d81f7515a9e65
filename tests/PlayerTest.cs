// Base of the tests: a fresh engine, the player's assets and scenes, and a temporary data folder.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class PlayerTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));

    protected PlayerTest()
    {
        EngineHost.RandomSeed = 1;
        EngineHost.Reset();
        Player.Setup(DataPath);
    }

    // Starts the game at the "Startup" scene and lets it settle.
    protected void Start(float seconds = 0.5f)
    {
        Player.Start();
        EngineHost.RunFor(seconds);
    }

    // A player who has finished C0L1 plays it again: its intro, skipped, hands on to no tutorial.
    protected static void FirstLevelFinished()
    {
        ChouchouData.Get.Data.Progress.Add(new ChouchouData.LevelProgress { Number = 1, Level = "C0L1", Completed = true, CompletedObjectives = new List<bool> { false, false, false } });
    }

    // Runs the player's input commands, as a script would.
    protected void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Commands.Execute(line);
        }
    }

    // What the game prints (its log, sounds, addresses and ads) while the action runs.
    protected static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    protected string Printed(params string[] lines)
    {
        return Printed(() => Run(lines));
    }

    public void Dispose()
    {
        EngineHost.Reset();
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
    }
}
