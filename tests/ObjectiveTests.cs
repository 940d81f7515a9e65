// Objectives, the goal, the end of a level (victory, defeat) and the pause menu, played on C0L1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Type = Objective.ObjectiveType;

/// <summary>
/// Each test plays C0L1 after the intro's Skip, sometimes with objectives swapped in, and checks
/// the HUD, the end screen, the save file or the scene sequence.
/// </summary>
public class ObjectiveTests : PlayerTest
{
    // The intro's Skip: the first level (played before, its intro skipped), with the objectives its Level object holds
    // (the scene's, or these).
    private void Play(params Objective[] objectives)
    {
        Start(1f);
        // Marks the first level as already played, so Skip goes straight into it.
        FirstLevelFinished();
        // With no objectives given, the Level object keeps the scene's own list.
        if (objectives.Length > 0)
        {
            // The list must be replaced before the Skip click, because the level is played with
            // the objectives held by this Level object.
            Commands.Find("Intro").GetComponent<LoadNextScene>().FirstLevel.ObjectiveList = objectives.ToList();
        }
        Run("click Intro/SkipButton", "wait 2", "tap 320 568", "wait 0.5", "click IntroSkip");
    }

    // Right (a combo of three coins), up the fourth column and left onto the goal square at the top.
    private void ToGoal()
    {
        // The first step right makes the three-coin combo.
        Run("key RightArrow", "wait 1");
        for (int i = 0; i < 6; i++)
        {
            Run("key UpArrow", "wait 1");
        }
        Run("key LeftArrow", "wait 1");
    }

    // The active scenes one after the other while the game runs for the given time.
    private static List<string> Scenes(float seconds)
    {
        List<string> names = new List<string>();
        // One second is 60 steps. The loop runs while i < seconds * 60, so 1f gives steps 0 to 59.
        for (int i = 0; i < seconds * 60f; i++)
        {
            EngineHost.Step();
            string name = SceneManager.GetActiveScene().name;
            // A name is added only when it differs from the last one, so a restart through the
            // loading scene reads as "Loading", "C0L1".
            if (names.Count == 0 || names[names.Count - 1] != name)
            {
                names.Add(name);
            }
        }
        return names;
    }

    // Two that the way to the goal completes (a combo of three, three gold) and one it does not.
    private static Objective[] ComboGoldKill()
    {
        // Only the kill objective overrides the defaults: it gives 20 gold and 20 XP against 10
        // each for the others.
        return new[] { New(Type.Required3Combos, 1), New(Type.GoldCount, 3), New(Type.KillCount, 1, 20, 20) };
    }

    private static Objective New(Type type, int value, int gold = 10, int xp = 10)
    {
        return new Objective { Type = type, Value = value, Gold = gold, XP = xp };
    }

    private string SavePath { get { return Path.Combine(DataPath, "SaveData.xml"); } }

    [Fact]
    public void HudShowsWhatRemainsAndDoneOrFailed()
    {
        // With one move allowed, LimitedMoves fails on the very first move, because the count of 1
        // is not kept under 1.
        Play(New(Type.Required3Combos, 1), New(Type.GoldCount, 4), New(Type.LimitedMoves, 1));
        InGameObjective[] icons = Enumerable.Range(0, 3).Select(i => Commands.Find("HUD/Objective" + i).GetComponent<InGameObjective>()).ToArray();
        Assert.Equal(new[] { "1", "4", "1" }, icons.Select(o => o.Remaining.text));
        Assert.Equal("ObjGoldCount", icons[1].ObjectiveSprite.spriteName);

        // One step right finishes the combo and picks up three gold, leaving 1 of 4. It also uses
        // the only allowed move.
        Run("key RightArrow", "wait 1");
        Assert.True(icons[0].Done.activeSelf);
        Assert.Equal("1", icons[1].Remaining.text);
        Assert.False(icons[1].Done.activeSelf || icons[1].Failed.activeSelf);
        Assert.True(icons[2].Failed.activeSelf);
        Assert.False(icons[2].Done.activeSelf);
        Assert.True(ObjectiveComplete.Get.gameObject.activeSelf);
        Assert.Equal("ObjRequired3Combos", ObjectiveComplete.Get.ObjectiveSprite.spriteName);
        // The "objective complete" banner has hidden again after 2.5 seconds.
        Run("wait 2.5");
        Assert.False(ObjectiveComplete.Get.gameObject.activeSelf);
    }

    [Fact]
    public void GoalEndsTheLevelOnlyWithAnObjectiveDone()
    {
        // A kill that the way to the goal never makes, so reaching the goal must not end the
        // level.
        Play(New(Type.KillCount, 1));
        ToGoal();
        Assert.True(MessageBox.Get.IsVisible());
        Assert.Contains(TextManager.Get.RequestText("OBJECTIVE_NOT_COMPLETED"), MessageBox.Get.Message.text);
        Assert.False(EndLevel.Get.gameObject.activeSelf);

        // Play goes on: down to the rat, two blows, back up onto the goal.
        Run("click MessageBox/CloseButton", "key DownArrow", "wait 1", "key DownArrow", "wait 1", "key DownArrow", "wait 1",
            "key DownArrow", "wait 2", "key DownArrow", "wait 2");
        Assert.Equal(1, Game.Get.KillCount);
        Run("key UpArrow", "wait 1", "key UpArrow", "wait 1", "key UpArrow", "wait 0.5");
        // Half a second onto the goal, input is locked and the door rays are present. The end
        // screen comes up only after another second.
        Assert.True(Game.Get.InputDisabled);
        Assert.NotNull(Commands.Find("Map/Door/Rays_door"));
        Assert.False(EndLevel.Get.gameObject.activeSelf);
        Run("wait 1");
        Assert.True(EndLevel.Get.gameObject.activeSelf);
    }

    [Fact]
    public void VictoryCountsRewardsAndSaves()
    {
        Win();

        // Frame by frame until the buttons show: when gold and XP change in the save.
        List<int> goldFrames = new List<int>(), xpFrames = new List<int>();
        ChouchouData.SaveData save = ChouchouData.Get.Data;
        int gold = save.Gold, xp = save.XP;
        // Runs at most 600 frames, that is 10 seconds, or until the Restart button shows. It
        // records every frame on which gold or XP changed.
        for (int frame = 0; frame < 600 && !EndLevel.Get.RestartButton.activeInHierarchy; frame++)
        {
            EngineHost.Step();
            if (save.Gold != gold) goldFrames.Add(frame);
            if (save.XP != xp) xpFrames.Add(frame);
            gold = save.Gold;
            xp = save.XP;
        }
        // Three gold picked up and 10 + 10 for the two objectives done; XP 10 + 10 and 10% daily bonus.
        Assert.Equal(23, save.Gold);
        Assert.Equal(22, save.XP);
        // Each count-up lasts 25 to 31 frames, and XP starts only after gold has finished.
        Assert.InRange(goldFrames.Last() - goldFrames.First(), 25, 31);
        Assert.InRange(xpFrames.Last() - xpFrames.First(), 25, 31);
        Assert.True(xpFrames.First() > goldFrames.Last());
        Assert.Equal(new[] { true, true, false }, EndLevel.Get.Objectives.Select(o => o.Star.gameObject.activeSelf));
        // The first objective's 10 XP plus the 10% daily bonus gives 11.
        Assert.Equal("11", EndLevel.Get.Objectives[0].XPLabel.text);
        Assert.True(EndLevel.Get.HomeButton.activeSelf && !EndLevel.Get.Screenshot.activeSelf);

        // Read back from disk, so the check proves the victory was written to the file and not
        // only kept in memory.
        ChouchouData.SaveData saved = Serialization.FromFile<ChouchouData.SaveData>(SavePath);
        Assert.Equal(23, saved.Gold);
        // Single fails unless the file holds exactly one progress entry.
        ChouchouData.LevelProgress progress = saved.Progress.Single();
        Assert.True(progress.Completed);
        Assert.Equal(1, progress.Number);
        Assert.Equal(new[] { true, true, false }, progress.CompletedObjectives.ToArray());
    }

    // On the goal with the first two objectives done. The daily reward of day 1 was taken just now: its XP bonus lasts
    // five minutes.
    private void Win()
    {
        // The reward time is now, so the five-minute XP bonus is active for the whole level.
        PlayerPrefs.SetString("LastDailyRewardTime", DateTime.Now.Ticks.ToString());
        PlayerPrefs.SetInt("LastDailyReward", 1);
        Play(ComboGoldKill());
        ToGoal();
    }

    // Restart replays the level with the two objectives done; the end screen then gives no more rewards.
    [Fact]
    public void RestartAfterVictoryGivesNoRewardTwice()
    {
        Win();
        Run("wait 6", "click EndLevel/RestartButton");
        Assert.Equal(new[] { "Loading", "C0L1" }, Scenes(1f));
        Run("tap 320 568", "wait 0.5", "click IntroSkip");
        // On the replay the gold objective already shows as done.
        Assert.True(Commands.Find("HUD/Objective1/Done").activeSelf);
        ToGoal();
        Run("wait 6");
        // Gold is 23 from the first win plus the 3 coins picked up again, making 26. XP stays at
        // 22, so neither objective paid out twice.
        Assert.Equal(26, ChouchouData.Get.Data.Gold);
        Assert.Equal(22, ChouchouData.Get.Data.XP);
    }

    // The map shows the level completed (chapter 0's first level keeps only its first star) and opens the next.
    [Fact]
    public void NextAfterVictoryShowsTheLevelCompletedOnTheMap()
    {
        Win();
        Run("wait 6", "click EndLevel/RedBar/NextButton");
        Assert.Equal(new[] { "Loading", Global.MAP }, Scenes(1f));
        // Only chapter 0's levels, sorted by name, so levels[0] is C0L1 and levels[1] is C0L2.
        Level[] levels = UnityEngine.Object.FindObjectsOfType<Level>().Where(l => l.name.StartsWith("C0")).OrderBy(l => l.name).ToArray();
        Assert.Equal(Level.Status.Completed, levels[0].LevelStatus);
        Assert.Equal(1, levels[0].GetComponentInChildren<LevelInfo>().Stars.Count(star => star.enabled));
        Assert.Equal(Level.Status.Open, levels[1].LevelStatus);
        Assert.Same(levels[1], LevelMenuHandler.Get.currentLevel);
    }

    [Fact]
    public void DefeatShowsGameOverAndSaves()
    {
        // A save whose hero has 1 HP: the rat's blow back kills him.
        Start(1f);
        // Set after Start but before the level loads, so the hero enters the level with 1 HP.
        ChouchouData.Get.Data.HP = 1;
        FirstLevelFinished();
        Run("click Intro/SkipButton", "wait 2", "tap 320 568", "wait 0.5", "click IntroSkip", "key RightArrow", "wait 1", "key UpArrow", "wait 1",
            "key LeftArrow", "wait 1");
        // The save is deleted before the killing move, so File.Exists afterwards shows that the
        // defeat itself wrote it.
        File.Delete(SavePath);
        Run("key UpArrow", "wait 3");
        Assert.Equal(0f, Game.Get.Chouchou.HP);
        Assert.True(EndLevel.Get.GameOverBanner.activeSelf);
        Assert.True(EndLevel.Get.RestartButton.activeSelf && EndLevel.Get.HomeButton.activeSelf);
        Assert.False(EndLevel.Get.XP.activeSelf || EndLevel.Get.Gold.activeSelf || EndLevel.Get.VictoryTitle.activeSelf);
        Assert.True(File.Exists(SavePath));

        Run("click EndLevel/HomeButton");
        Assert.Equal(new[] { "Loading", Global.MAP }, Scenes(1f));
    }

    [Fact]
    public void PauseShowsObjectivesAndAsksBeforeLeaving()
    {
        Play(ComboGoldKill());
        PauseMenuHandler pause = PauseMenuHandler.Get;
        Run("click HUD/PauseButton");
        // Pausing stops game time.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Game.Get.GamePaused && pause.gameObject.activeSelf);
        Assert.False(GameUI.Get.gameObject.activeSelf);
        Assert.Equal(Game.Get.Objectives.Select(o => o.GetCaption()), pause.Objectives.Select(o => o.Description.text));
        Assert.Equal("ObjKillCount", pause.ObjectivesIcons[2].ObjectiveSprite.spriteName);
        Assert.Equal(Sound.Get.GetMusicVolume(), pause.MusicVolume.value);
        // The description text also appears in the text that Commands.State returns.
        Assert.Contains("PauseMenu/Objective2/Description: " + Game.Get.Objectives[2].GetCaption(), Commands.State());
        // This tap sets the SFX volume to 0.1.
        Run("tap 64 500", "click PauseMenu/SFXVolume");
        Assert.Equal(0.1f, Sound.Get.GetSFXVolume());

        Run("click PauseMenu/ResumeButton");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(GameUI.Get.gameObject.activeSelf);
        Assert.False(pause.gameObject.activeSelf || Game.Get.InputDisabled);

        Run("click HUD/PauseButton", "click PauseMenu/RestartButton");
        Assert.Equal(TextManager.Get.RequestText("CONFIRM_RESTART_LEVEL"), YesNoDialog.Get.Message.text);
        // No keeps the level running and leaves the pause menu open, so the next line can click
        // Restart again directly.
        Run("click YesNoDialog/Panel/No", "wait 0.5");
        Assert.Equal("C0L1", SceneManager.GetActiveScene().name);
        Run("click PauseMenu/RestartButton", "click YesNoDialog/Panel/Yes");
        Assert.Equal(new[] { "Loading", "C0L1" }, Scenes(1f));
        // Time scale is back to 1 after the restart, even though it was paused when Restart was
        // confirmed.
        Assert.Equal(1f, Time.timeScale);

        Run("tap 320 568", "wait 0.5", "click IntroSkip");
        Run("click HUD/PauseButton", "click PauseMenu/HomeButton", "click YesNoDialog/Panel/Yes");
        Assert.Equal(new[] { "Loading", Global.MAP }, Scenes(1f));
    }

    // Counters reached ("at least") or kept under the value; at value - 1 and at value.
    [Theory]
    [InlineData(Type.KillCount, "KillCount", true)]
    [InlineData(Type.Required3Combos, "Combo3Count", true)]
    [InlineData(Type.Required4Combos, "Combo4Count", true)]
    [InlineData(Type.Required5Combos, "Combo5Count", true)]
    [InlineData(Type.GoldCount, "GoldCount", true)]
    [InlineData(Type.SwordCount, "SwordCount", true)]
    [InlineData(Type.ShieldCount, "ShieldCount", true)]
    [InlineData(Type.JadeCount, "JadeCount", true)]
    [InlineData(Type.BreakTheIce, "DefrostedItemCount", true)]
    [InlineData(Type.NoKill, "NoKillCount", false)]
    [InlineData(Type.LimitedMoves, "MoveCount", false)]
    [InlineData(Type.NoTrap, "HitByTrap", false)]
    [InlineData(Type.LimitedTime, "TimeSpent", false)]
    public void CountersCompleteObjectives(Type type, string counter, bool atLeast)
    {
        Objective objective = New(type, 5);
        Assert.False(objective.IsCompleted());
        Play();
        // Disabling Game stops its Update, so the counters set by reflection stay as set while
        // they are checked.
        Game.Get.enabled = false;
        System.Reflection.FieldInfo field = typeof(Game).GetField(counter);
        foreach (int count in new[] { 4, 5 })
        {
            // Convert.ChangeType lets the same int values go into counter fields whose type is not
            // int.
            field.SetValue(Game.Get, Convert.ChangeType(count, field.FieldType));
            Assert.Equal(count, objective.GetCurrentValue());
            // For an "at least" counter, 4 is incomplete and 5 is complete. For a counter kept
            // under the value, 4 is complete and 5 is not.
            Assert.Equal(atLeast == (count == 5), objective.IsCompleted());
        }
        // AlreadyCompleted makes the objective complete whatever the counter reads.
        objective.AlreadyCompleted = true;
        Assert.True(objective.IsCompleted());
    }

    [Fact]
    public void NamedMonsterAndBossObjectives()
    {
        Objective rats = New(Type.MonsterKill, 1), rabbits = New(Type.MonsterKill, 1);
        rats.NameSpecificMonster = "Rat";
        rabbits.NameSpecificMonster = "Rabbit";
        Play(rats, rabbits);
        Assert.Equal(0, rats.GetCurrentValue());
        // This path kills the level's rat, which counts toward "Rat" but not toward "Rabbit".
        Run("key RightArrow", "wait 1", "key UpArrow", "wait 1", "key LeftArrow", "wait 1", "key UpArrow", "wait 2", "key UpArrow", "wait 2");
        Assert.True(rats.IsCompleted());
        Assert.Equal(1, rats.GetCurrentValue());
        Assert.False(rabbits.IsCompleted());
        Assert.Equal(0, rabbits.GetCurrentValue());

        Objective boss = New(Type.BossKill, 1);
        KingBling king = null;
        // A KingBling is built here only for this check. The boss objective reads 0 until its
        // state is Dead, and then it reads 1 and is complete.
        EngineHost.BuildObjects(() => king = new GameObject("KingBling").AddComponent<KingBling>());
        Assert.Equal(0, boss.GetCurrentValue());
        king.CurrentState = KingBling.State.Dead;
        Assert.True(boss.IsCompleted());
        Assert.Equal(1, boss.GetCurrentValue());
        Assert.False(New(Type.NotInUse, 1).IsCompleted());
    }
}
