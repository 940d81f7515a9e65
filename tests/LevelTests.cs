using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : PlayerTest
{
    private void Play(string level)
    {
        Start(1f);
        if (level == "C0L1")
        {
            Run("click Intro/SkipButton OnSkip");
        }
        else
        {
            Level l = null;
            EngineHost.BuildObjects(() => { l = Build.Add<Level>(level, null); l.Number = level[1] == '0' ? level[3] - '0' : 3 + level[3] - '0'; l.ObjectiveList = Scenes.Objectives(); });
            Global.Get.SetCurrentLevel(l);
            Loading.Get.LoadLevel(level);
        }
        Run("wait 2", "tap 320 568", "wait 0.5");
    }

    [Fact]
    public void Scratch()
    {
        TextWriter old = Console.Out;
        StringWriter sw = new StringWriter();
        Console.SetOut(sw);
        try
        {
            Play(Environment.GetEnvironmentVariable("LEVEL") ?? "C0L1");
            Run("state");
            Console.WriteLine("cam " + Camera.main.transform.position + " hero " + Game.Get.Chouchou.transform.position);
            foreach (string k in (Environment.GetEnvironmentVariable("KEYS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                Run(k.Contains(' ') ? k : "key " + k, "wait 1", "state");
                Console.WriteLine("cam " + Camera.main.transform.position + " hero " + Game.Get.Chouchou.transform.position + " fading " + UnityEngine.Object.FindObjectsOfType<FadingText>().Length
                    + " hud " + string.Join(",", UnityEngine.Object.FindObjectsOfType<UIGameInfo>().Select(i => i.name + "=" + (i.GetComponent<UILabel>() != null ? i.GetComponent<UILabel>().text : i.GetComponent<UISprite>().fillAmount.ToString())))
                    + " combos " + Game.Get.Combo3Count + " gold " + Game.Get.GoldCount + " kills " + Game.Get.KillCount + " ult " + (Ultimate.Get.enabled ? Ultimate.Get.Score : -1) + " end " + EndLevel.Get.gameObject.activeSelf);
            }
        }
        finally
        {
            Console.SetOut(old);
            File.WriteAllText("/tmp/h16/scratch.txt", sw.ToString());
        }
    }
}
