// Starts the game and feeds it the commands of a script file or of standard input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".grid-puzzle-rpg");
        string script = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length)
            {
                data = args[++i];
            }
            else
            {
                script = args[i];
            }
        }
        Player.Setup(data);
        Player.Start();
        TextReader input = script != null ? new StreamReader(script) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            if (line.Trim().Length > 0 && !Commands.Execute(line.Trim()))
            {
                break;
            }
        }
        // Quitting destroys the objects, as the player does (ChouchouData saves in OnDestroy).
        EngineHost.Reset();
    }
}
