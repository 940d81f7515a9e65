using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SpellTests : PlayerTest
{
    // Screen point of a board square (x, z) through the main camera.
    private static string TapAt(Vector2 pos)
    {
        Vector3 v = Camera.main.WorldToViewportPoint(new Vector3(pos.x, 0f, pos.y));
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0:0} {1:0}", v.x * Screen.width, v.y * Screen.height);
    }

    [Fact]
    public void Scratch()
    {
        TextWriter old = Console.Out;
        StringWriter sw = new StringWriter();
        Console.SetOut(sw);
        try
        {
            Start(1f);
            ChouchouData.Get.Data.Items.AddRange(new[] { "SPELL_FIREBOLT", "SPELL_ICE", "SPELL_KB" });
            ChouchouData.Get.Data.Spells = new[] { "SPELL_HEAL", "SPELL_FIREBOLT", "SPELL_ICE", "SPELL_KB", "" };
            Run("click Intro/SkipButton OnSkip", "wait 2", "tap 320 568", "wait 0.5", "state");
            Console.WriteLine("hero " + TapAt(Game.Get.Chouchou.Pos) + " rat " + TapAt(new Vector2(2, 3)));
            Run("click Spells/Spell1/Button", "wait 0.2");
            Console.WriteLine("selected " + SpellManager.Get.SelectedSpell?.Name + " tiles " + UnityEngine.Object.FindObjectsOfType<HighlightTile>().Count(t => t.gameObject.activeInHierarchy));
            Run(TapAt(new Vector2(2, 3)), "wait 1", "state");
            Console.WriteLine("casting " + SpellManager.Get.Casting);
            Run(TapAt(new Vector2(2, 3)), "wait 1", "state");
        }
        finally
        {
            Console.SetOut(old);
            File.WriteAllText("/tmp/h15/scratch.txt", sw.ToString());
        }
    }
}
