// First start, the save, the loading screen, the daily reward and the expansion-file boot screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each test runs against the temporary data folder and PlayerPrefs. Restart reloads the engine on
/// the same folder to check what carries over between runs.
/// </summary>
public class StartTests : PlayerTest
{
    private string SavePath { get { return Path.Combine(DataPath, "SaveData.xml"); } }
    private static string Scene { get { return SceneManager.GetActiveScene().name; } }

    private ChouchouData.SaveData Saved()
    {
        return Serialization.FromFile<ChouchouData.SaveData>(SavePath);
    }

    // Quits and starts again on the same data folder.
    private void Restart(Action beforeStart = null)
    {
        // Resets the engine but keeps DataPath, so the files written in the previous run are still
        // there.
        EngineHost.Reset();
        Player.Setup(DataPath);
        if (beforeStart != null)
        {
            // Runs between Setup and Start, so changes such as PlayerPrefs values are already in
            // place when the game starts.
            beforeStart();
        }
        Start();
    }

    private static void StepUntil(Func<bool> done)
    {
        // Steps at most 300 frames, then asserts, so a condition that never becomes true fails the
        // test instead of hanging it.
        for (int i = 0; i < 300 && !done(); i++)
        {
            EngineHost.Step();
        }
        Assert.True(done());
    }

    [Fact]
    public void FirstStartWritesTheSaveAndSkipLoadsTheFirstLevelThenTheMap()
    {
        Start();
        // A first start writes a new save that owns only SPELL_HEAL and records the intro as not
        // yet seen.
        Assert.Equal(new List<string> { "SPELL_HEAL" }, Saved().Items);
        Assert.False(Saved().SawIntro);

        Run("click SkipButton");
        // One frame after Skip, the active scene is Loading, and it shows a chosen hint, not the
        // "HINTS" placeholder.
        EngineHost.Step();
        Assert.Equal("Loading", Scene);
        Assert.NotEqual("HINTS", Global.Get.Hint);
        Assert.Equal(Global.Get.Hint, Loading.Get.HintLabel.text);
        Run("wait 1");
        Assert.Equal("C0L1", Scene);
        Assert.True(Saved().SawIntro);

        // On a second run the save says the intro was seen, so Skip leads to the map instead.
        Restart();
        Run("click SkipButton", "wait 1");
        Assert.Equal(Global.MAP, Scene);
    }

    [Fact]
    public void UnreadableSaveIsReplacedByAFreshSave()
    {
        // Writing text that cannot be read as a save before the first start.
        File.WriteAllText(SavePath, "not a save");
        Start();
        // The game falls back to a new save at level 1 and writes it over the unreadable file.
        Assert.Equal(1, ChouchouData.Get.Data.Level);
        Assert.Equal(new List<string> { "SPELL_HEAL" }, Saved().Items);
    }

    [Fact]
    public void SaveWrittenInOneRunIsReadByTheNext()
    {
        Start();
        ChouchouData.SaveData data = ChouchouData.Get.Data;
        data.Gold = 120;
        data.XP = 45;
        data.Progress.Add(new ChouchouData.LevelProgress { Number = 1, Level = "C0L1", Completed = true, CompletedObjectives = new List<bool> { true, false, true } });
        ChouchouData.Get.Save();

        Restart();
        data = ChouchouData.Get.Data;
        Assert.Equal(120, data.Gold);
        Assert.Equal(45, data.XP);
        Assert.Equal(new List<bool> { true, false, true }, data.Progress[0].CompletedObjectives);
        // Completing level 1 makes level 2 the current level number after a restart.
        Assert.Equal(2, ChouchouData.Get.GetCurrentLevelNumber());
    }

    // Chapter 0 loads as a plain scene, chapter 1 through its bundle; the arrived scene's overlay reports and fades out.
    [Fact]
    public void LoadLevelFadesInGoesThroughLoadingArrivesAndFadesOut()
    {
        Start();
        Loading overlay = Loading.Get;
        overlay.LoadLevel("C0L2");
        // LoadLevel shows the overlay at once and fades it in to an alpha of 1.
        Assert.True(overlay.gameObject.activeSelf);
        Assert.Equal(1f, overlay.Texture.GetComponent<TweenAlpha>().to);
        StepUntil(() => Scene == "C0L2");
        List<string> events = new List<string>();
        // Handlers attached after arrival still receive the arrived scene's events, first
        // LevelLoaded and then LoadingDone, during the fade out that hides the overlay.
        Loading.Get.LevelLoaded += (s, e) => events.Add("LevelLoaded");
        Loading.Get.LoadingDone += (s, e) => events.Add("LoadingDone");
        string printed = Printed(() => Run("wait 0.5"));
        Assert.Equal(new List<string> { "LevelLoaded", "LoadingDone" }, events);
        Assert.Equal(0f, Loading.Get.Texture.alpha);
        Assert.False(Loading.Get.gameObject.activeSelf);
        Assert.Contains("[Sound] playlist Chapter0", printed);

        Global.Get.SetCurrentChapter(1);
        printed = Printed(() => { Loading.Get.LoadLevel("C1L1"); Run("wait 1"); });
        Assert.Equal("C1L1", Scene);
        // Chapter 1 arrives through its bundle: the download starts before it ends, then the
        // chapter's playlist plays.
        Assert.True(printed.IndexOf("HandleStartDownload") < printed.IndexOf("HandleEndDownload"));
        Assert.Contains("[Sound] playlist Chapter1", printed);
    }

    [Fact]
    public void BundleNotOnThisMachineShowsTheDownloadErrorAndAClickGoesToTheMap()
    {
        // The bundle URL is changed before the start scene has had any time to run.
        Player.Start();
        LoadScenesAssetBundle.Get.AssetBundleURL = "http://bundles.example:81/AssetBundles/";
        Run("wait 0.5");
        Global.Get.SetCurrentChapter(1);
        Loading.Get.LoadLevel("C1L1");
        Run("wait 1");
        Assert.Equal("Loading", Scene);
        DownloadPopup popup = Commands.Find("DownloadPopup").GetComponent<DownloadPopup>();
        // The popup shows its error and not its downloading panel, and the game stays in Loading
        // until the popup is clicked.
        Assert.True(popup.Panel.activeSelf && popup.Error.activeSelf);
        Assert.False(popup.Downloading.activeSelf);
        Run("click DownloadPopup");
        Assert.Equal(Global.MAP, Scene);
    }

    private static void MoveRewardBack(int lastDay, double days)
    {
        PlayerPrefs.SetInt("LastDailyReward", lastDay);
        // Sets the last reward day and moves its time back by days × DAY_LENGTH ticks; for
        // example, 1.5 days back stands for "yesterday".
        PlayerPrefs.SetString("LastDailyRewardTime", (DateTime.Now.Ticks - (long)(days * DailyReward.DAY_LENGTH)).ToString());
    }

    // The first start records day 0; after more than two days the rewards start over.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DailyRewardOnFirstStartOrAfterAMissedDayRecordsDayZero(bool missedDay)
    {
        // Taken before Start, so a time recorded during this run must be at least this value.
        long before = DateTime.Now.Ticks;
        Start();
        if (missedDay)
        {
            // 2.5 days after day 3 is past the limit, so the count goes back to 0 and no reward
            // window opens.
            Restart(() => MoveRewardBack(3, 2.5));
        }
        Assert.Equal(0, PlayerPrefs.GetInt("LastDailyReward"));
        Assert.True(long.Parse(PlayerPrefs.GetString("LastDailyRewardTime")) >= before);
        Assert.Null(Commands.Find("DailyReward"));
        Assert.NotNull(Commands.Find("PlayButton"));
    }

    [Fact]
    public void DailyRewardNextDayGivesTheRewardThenABonusInLevelsWhileItsTimeLasts()
    {
        Start();
        // 1.5 days after day 2, the player gets day 3. Days 1 and 2 show as done, and the window
        // plays the fireball launch sound and hides the play button.
        string printed = Printed(() => Restart(() => MoveRewardBack(2, 1.5)));
        Assert.Equal(3, PlayerPrefs.GetInt("LastDailyReward"));
        Assert.True(Commands.Find("Day1/DoneCheck") != null && Commands.Find("Day2/DoneCheck") != null);
        Assert.Null(Commands.Find("Day3/DoneCheck"));
        Assert.Contains("SFX_Spell_Fireball1_Launch", printed);
        Assert.Null(Commands.Find("PlayButton"));
        // After 1.5 seconds, day 3 glows and is highlighted; a click closes the window and brings
        // back the play button.
        Run("wait 1.5");
        Assert.True(Commands.Find("Day3/Glow") != null && Commands.Find("Day3/Highlight") != null);
        Run("click DailyReward");
        Assert.NotNull(Commands.Find("PlayButton"));
        Assert.Null(Commands.Find("DailyReward"));

        // The level's HUD shows the bonuses and the time left (15 minutes for day 3); the rat gives 50 XP + 10%.
        FirstLevelFinished();
        // The bonus raises MaxHP from 25 to 30 (+20%). The timer starts just under 15 minutes, and
        // the rat's 50 XP becomes 55 (+10%).
        Run("click SkipButton", "wait 1", "tap 320 568", "wait 0.5", "click IntroSkip");
        Assert.Equal(30f, Game.Get.Chouchou.MaxHP, 3);
        Assert.Equal("+20%", Commands.Find("DailyRewardsDisplay/HPBonus").GetComponent<UILabel>().text);
        Assert.StartsWith("14:5", Commands.Find("DailyRewardsDisplay/BonusTimer").GetComponent<UILabel>().text);
        Run("key RightArrow", "wait 1", "swipe up", "wait 1", "key LeftArrow", "wait 1", "key UpArrow", "wait 2", "key UpArrow", "wait 2");
        Assert.Equal(55, ChouchouData.Get.Data.XP);

        // Once the reward's time is over, a level gives no bonus and hides the display.
        Restart(() => MoveRewardBack(3, 20.0 / (24 * 60)));
        // 20 minutes have passed since day 3's 15-minute bonus started, so it has expired: the
        // hero is back to 25 HP and the HUD display is gone.
        Loading.Get.LoadLevel("C0L1");
        Run("wait 1");
        Assert.Equal(25f, Game.Get.Chouchou.MaxHP, 3);
        Assert.Null(Commands.Find("DailyRewardsDisplay"));
    }

    // From the seventh day on the reward keeps the sixth day's length (30 minutes).
    [Fact]
    public void DailyRewardPastTheSixthDayKeepsTheLastLength()
    {
        Start();
        // 1.5 days after day 6 counts as day 7.
        Restart(() => MoveRewardBack(6, 1.5));
        Assert.Equal(7, PlayerPrefs.GetInt("LastDailyReward"));
        FirstLevelFinished();
        // On day 7 the hero starts at 30 HP, the board holds 34 items, and the timer starts just
        // under 30 minutes.
        Run("wait 1.5", "click DailyReward", "click SkipButton", "wait 1", "tap 320 568", "wait 0.5", "click IntroSkip");
        Assert.Equal(30f, Game.Get.Chouchou.HP, 3);
        Assert.Equal(34, Game.Get.ItemsByPos.Count);
        Assert.StartsWith("29:5", Commands.Find("DailyRewardsDisplay/BonusTimer").GetComponent<UILabel>().text);
    }

    // Off Android the boot screen shows its message and does not go on.
    [Fact]
    public void ObbBootScreenOffAndroidShowsItsMessageAndStays()
    {
        // Registers and loads the boot scene directly, outside the normal start.
        EngineHost.RegisterScene("DownloadObb", () => Build.Add<DownloadObbExample>("DownloadObb", null));
        SceneManager.LoadScene("DownloadObb");
        string printed = Printed(() => Run("wait 1"));
        Assert.Equal("DownloadObb", Scene);
        // The message is printed exactly once in a second: splitting on it gives 2 parts.
        Assert.Equal(2, printed.Split("[GUI] Use GooglePlayDownloader only on Android device!").Length);
    }
}
