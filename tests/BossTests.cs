// Cutscenes and the two bosses, played in the player's levels through its commands: the intro in C0L1, the story
// cutscene in C1L2, the balloon and King Bling in C0L4, Sha'Lu in C1L3.
using System;
using UnityEngine;
using Xunit;

public class BossTests : PlayerTest
{
    // The hero's birth: a new player skips the start screen's intro and lands in C0L1, where the hero hatches (2 s in: the
    // egg has burst, he is not born yet). Played out or skipped, its end hands on to the tutorial's first message.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void IntroHatchesTheHeroOrIsSkippedThenTheTutorialBegins(bool skip)
    {
        Start();
        Run("wait 1", "click Intro/PlayButton", "click Intro/SkipButton", "wait 2");
        IntroAction intro = UnityEngine.Object.FindObjectsOfType<IntroAction>()[0];
        Assert.True(intro.Egg.activeSelf && intro.Bang.activeSelf && intro.SkipButton.activeSelf && intro.IntroLight.activeSelf);
        Assert.False(Game.Get.Chouchou.gameObject.activeSelf || GameUI.Get.gameObject.activeSelf || MessageBox.Get.IsVisible());
        Assert.True(Game.Get.InputDisabled);
        if (skip)
        {
            Run("click IntroSkip");
        }
        else
        {
            Run("wait 0.5");
            Assert.True(Game.Get.Chouchou.gameObject.activeSelf && intro.SkipButton.activeSelf);
            Run("wait 1.6");
        }
        Assert.False(intro.Egg.activeSelf || intro.SkipButton.activeSelf);
        Assert.True(Game.Get.Chouchou.gameObject.activeSelf && intro.IntroLight.activeSelf);
        Assert.Equal("[000000]This is your health: the rat ahead hits back when you fight it.[-]", MessageBox.Get.Message.text);
    }

    // C1L2: a step up sets off Sha'Lu's cutscene: its path plays with the skip button, HUD and input off, shows him, waits
    // at its event for the two dialogs, hides him; played out or skipped, its end hands on to the fight music.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void StoryCutscenePlaysItsPathAndDialogsOrIsSkipped(bool skip)
    {
        PlayLevel("C1L2", 5);
        Run("wait 0.5", "key UpArrow", "wait 0.5");
        GameObject shaoLu = UnityEngine.Object.FindObjectsOfType<CutsceneAction>()[0].TargetToActivate;
        Assert.True(Game.Get.CutscenePlaying && SkipCutscene.Get.gameObject.activeSelf);
        Assert.False(GameUI.Get.gameObject.activeSelf);
        string printed;
        if (skip)
        {
            printed = Printed("click SkipCutscene");
        }
        else
        {
            Run("wait 0.3");
            Assert.True(shaoLu.activeSelf);
            Run("wait 0.5");
            Assert.Equal("[000000]So you are the hero who got past King Bling.[-]", MessageBox.Get.Message.text);
            Run("wait 0.5", "click MessageBox", "wait 0.5");
            Assert.Equal("[000000]My forest is no place for you. Turn back while you can![-]", MessageBox.Get.Message.text);
            printed = Printed("click MessageBox", "wait 1.6");
            Assert.True(Game.Get.CutscenePlaying);
            Assert.False(shaoLu.activeSelf);
            printed += Printed("wait 0.5");
        }
        Assert.Contains("playlist BossFight", printed);
        Assert.False(Game.Get.CutscenePlaying || SkipCutscene.Get.gameObject.activeSelf || MessageBox.Get.IsVisible());
        Assert.True(GameUI.Get.gameObject.activeSelf);
    }

    // C0L4: with an objective done (under 40 moves), the balloon on the top right square takes off, gives its spell and
    // ends the chapter; played out (the hero rides in its basket) or skipped, the end screen follows.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BalloonTakesTheHeroAwayOrIsSkipped(bool skip)
    {
        PlayLevel("C0L4", 4);
        Run("click MessageBox", "wait 0.5", "key RightArrow", "wait 1", "key RightArrow", "wait 1");
        for (int i = 0; i < 6; i++)
        {
            Run("key UpArrow", "wait 1");
        }
        GoalShip balloon = UnityEngine.Object.FindObjectsOfType<GoalShip>()[0];
        Assert.True(balloon.SkipButton.activeSelf && Game.Get.InputDisabled && Global.Get.ContentComplete);
        Assert.False(GameUI.Get.gameObject.activeSelf);
        Assert.Contains("SPELL_FIREBOLT", ChouchouData.Get.Data.Items);
        if (skip)
        {
            Run("click BalloonSkip", "wait 6");
            Assert.NotSame(balloon.ShipPosition, Game.Get.Chouchou.transform.parent);   // the skipped flight does not go on
        }
        else
        {
            Run("wait 3.5");
            Assert.Same(balloon.ShipPosition, Game.Get.Chouchou.transform.parent);
            Assert.False(EndLevel.Get.gameObject.activeSelf);
            Run("wait 1");
        }
        Assert.True(EndLevel.Get.gameObject.activeSelf);
        Assert.False(balloon.SkipButton.activeSelf);
    }

    // The map's part: the level with its objectives in Global, then the load; the tap starts play.
    private Level PlayLevel(string name, int number)
    {
        Start();
        Run("wait 1");
        Level level = null;
        EngineHost.BuildObjects(() => { level = Build.Add<Level>(name, null); level.Number = number; level.ObjectiveList = Scenes.Objectives(name); });
        Global.Get.SetCurrentLevel(level);
        Loading.Get.LoadLevel(name);
        Run("wait 2", "tap 320 568");
        return level;
    }

    // C0L4: King Bling laughs at the start; the zone below the hero begins his fight.
    [Fact]
    public void KingBlingFiresRocketsOnPatternsAndDiesAfterThreeHits()
    {
        Objective objective = null;
        Assert.Contains("SFX_KingBling_Laugh", Printed(() => objective = PlayLevel("C0L4", 4).ObjectiveList[0]));
        Run("click MessageBox", "wait 0.5");
        KingBling kb = KingBling.Get;
        // His first rocket comes down on the hero's square and its four neighbours.
        string printed = Printed("key DownArrow", "wait 3");
        Assert.Contains("playlist BossFight", printed);
        Assert.Equal(KingBling.State.One_Rocket, kb.CurrentState);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<RocketDown>());
        Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<HighlightTile>().Length);
        Run("wait 2");
        Assert.True(Game.Get.Chouchou.HP < 25f);
        Assert.False(Game.Get.ItemsByPos.ContainsKey(Game.GetKey(new Vector2(2, -2))));   // the barrel
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<HighlightTile>());

        // A lever's rocket hits him: two rockets at a time.
        Run("key LeftArrow", "wait 5");
        Assert.Equal(KingBling.State.Two_Rocket, kb.CurrentState);
        Assert.False(Game.Get.CutscenePlaying);
        Run("wait 3");
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<RocketDown>().Length);
        Run("wait 1", "key RightArrow", "wait 5");
        Assert.Equal(KingBling.State.Two_Rocket_Big, kb.CurrentState);
        Assert.False(objective.IsCompleted());

        // The third hit kills him; the screen fades to his end animation and its dialogs, then the end screen.
        Run("key DownArrow", "wait 5", "key DownArrow", "wait 3");
        Assert.Equal(KingBling.State.Dead, kb.CurrentState);
        Assert.True(objective.IsCompleted());
        Run("wait 4");
        EndAnimationKingBling end = UnityEngine.Object.FindObjectsOfType<EndAnimationKingBling>()[0];
        Assert.True(end.gameObject.activeSelf && Game.Get.CutscenePlaying);
        Assert.Equal(end.KingBlingPosition.position, kb.transform.position);
        Assert.Equal("[000000]Stop, stop! Take what you want and leave my treasure alone![-]", MessageBox.Get.Message.text);
        Run("click MessageBox", "wait 1", "click MessageBox", "wait 1");
        Assert.True(EndLevel.Get.gameObject.activeSelf && Global.Get.ContentComplete);
    }

    // Runs frames until done holds (at most the given seconds).
    private void Until(Func<bool> done, float seconds = 10f)
    {
        for (float t = 0f; t < seconds && !done(); t += 0.1f)
        {
            Run("wait 0.1");
        }
        Assert.True(done());
    }

    // Presses the key towards x until the hero stands there (he swaps bonuses on his way and waits while frozen).
    private void WalkTo(float x)
    {
        for (int i = 0; i < 40 && Game.Get.Chouchou.Pos.x != x; i++)
        {
            Run("key " + (Game.Get.Chouchou.Pos.x < x ? "RightArrow" : "LeftArrow"), "wait 0.3");
        }
        Assert.Equal(x, Game.Get.Chouchou.Pos.x);
    }

    [Fact]
    public void ShaoLuGoesThroughHisThreePhasesAndTheEndingFollows()
    {
        Objective objective = PlayLevel("C1L3", 7).ObjectiveList[0];
        Run("wait 0.5");
        ShaoLu sl = ShaoLu.Get;
        EndingCutscene ending = sl.ObjectToActivateEnding.GetComponent<EndingCutscene>();
        Chouchou hero = Game.Get.Chouchou;
        WalkTo(12f);
        Assert.Equal(ShaoLu.BossFightState.PhaseOne, sl.CurrentState);
        Assert.True(sl.ShaoLuAnimator.gameObject.activeSelf);
        // He dashes to four squares beside the hero, in the air, and throws a crystal: it hurts and freezes the hero a while.
        Until(() => sl.MovingState == ShaoLu.State.Attacking);
        Assert.True(Vector3.Distance(new Vector3(8f, 3f, 0f), sl.transform.position) < 0.01f);
        Until(() => hero.Type == ItemType.IceBlock);
        Assert.True(hero.HP < 25f);
        Until(() => hero.Type == ItemType.Hero);
        string[] dialogs = { "[000000]You will not escape my crystals![-]", "[000000]Enough! Feel my true power![-]" };
        for (int phase = 0; phase < 3; phase++)
        {
            // A crystal hit as he throws: he falls on a highlighted zone beside the corridor and stays there, hittable.
            WalkTo(12f);
            Until(() => sl.MovingState == ShaoLu.State.Attacking);
            Run(new[] { "key UpArrow", "key RightArrow", "key DownArrow" }[phase]);
            Until(() => sl.MovingState == ShaoLu.State.Falling);
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<HighlightTile>());
            Until(() => sl.MovingState == ShaoLu.State.OnTheGround);
            Vector3 at = sl.transform.position;
            Assert.Equal(ItemType.Hit, Game.Get.ItemsByPos[Game.GetKey(new Vector2(at.x, at.z))].Type);
            Run("wait 1");
            WalkTo(at.x);
            Run(at.z > 0f ? "key UpArrow" : "key DownArrow");
            // The hit plays the crystal's cutscene, then the next phase's dialog (the last one goes to the final cutscene).
            Until(() => Game.Get.CutscenePlaying);
            if (phase < 2)
            {
                Until(() => MessageBox.Get.IsVisible());
                Assert.Equal(dialogs[phase], MessageBox.Get.Message.text);
                Run("wait 0.5", "click MessageBox");
                Assert.Equal(ShaoLu.BossFightState.PhaseTwo + phase, sl.CurrentState);
            }
        }
        Until(() => sl.CurrentState == ShaoLu.BossFightState.Dead);
        Assert.True(sl.CrystalExplosionFx.activeSelf);   // the last crystal's cutscene broke his daughter's crystal
        // Each crystal's cutscene broke its pipe and put out its light.
        Assert.All(sl.Pipes, pipes => Assert.True(pipes.BrokenPipes[0].activeSelf && !pipes.Pipes[0].activeSelf && !pipes.transform.parent.Find("Light").gameObject.activeSelf));
        Assert.True(objective.IsCompleted());
        // The ending: he is gone, the daughter speaks, the end screen shows.
        Until(() => ending.gameObject.activeSelf && MessageBox.Get.IsVisible());
        Assert.False(sl.gameObject.activeSelf);
        Assert.Equal("[000000]Father, stop![-]", MessageBox.Get.Message.text);
        for (int i = 0; i < 4; i++)
        {
            Run("wait 1.5", "click MessageBox");
        }
        Run("wait 0.5");
        Assert.True(EndLevel.Get.gameObject.activeSelf && Global.Get.ContentComplete);
    }
}
