// The chapter map: chapters, levels, navigation, options and the review prompt, reached as a returning player.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each test writes a save into DataPath, starts the player and drives it with Run commands. Output
/// the game prints during the test is captured in mOut. The explicit Dispose puts the console back.
/// </summary>
public class MapTests : PlayerTest, IDisposable
{
    /// <summary>
    /// Holds the console writer as it was when the test was built, so Dispose can restore it after
    /// ToMap redirects Console.Out.
    /// </summary>
    private readonly TextWriter mConsole = Console.Out;
    /// <summary>
    /// Collects everything printed after ToMap redirects the console; tests search it for lines
    /// such as "[Ad] interstitial shown" and "[OpenURL] ...".
    /// </summary>
    private readonly StringWriter mOut = new StringWriter();

    // Starts with a save (a custom save of the data files, or XML) and skips the intro to the map, printing into mOut.
    private void ToMap(string save)
    {
        // A save that starts with "<" is used as the XML itself. Any other value names a resource
        // file: "0" reads 0.xml from EngineHost.ResourcesPath.
        string xml = save.StartsWith("<") ? save : File.ReadAllText(Path.Combine(EngineHost.ResourcesPath, save + ".xml"));
        // The save is written before Start, so it is already in place when the game starts.
        File.WriteAllText(Path.Combine(DataPath, "SaveData.xml"), xml);
        // Redirected before Start, so lines printed on the first arrival at the map are also in
        // mOut; the interstitial theory depends on that.
        Console.SetOut(mOut);
        Start(1f);
        // The 3 seconds after the skip let the map come up before the tests check menus.
        Run("click Intro/SkipButton", "wait 3");
    }

    private static T Find<T>(string path) where T : Component
    {
        return Commands.Find(path).GetComponent<T>();
    }

    private static bool Shown(DisableButton button)
    {
        // A button counts as shown only when it is active in the hierarchy and its Button is
        // enabled. An active but disabled button counts as hidden.
        return button.gameObject.activeInHierarchy && button.Button.isEnabled;
    }

    // A save in which levels 1 to last are won.
    private static string Won(int last)
    {
        // Won(2) builds two LevelProgress entries, numbered 1 and 2 with levels L1 and L2. Each is
        // completed and has the first of its three objectives done.
        string levels = string.Concat(Enumerable.Range(1, last).Select(i => "<LevelProgress><Number>" + i + "</Number><Level>L" + i
            + "</Level><CompletedObjectives><boolean>true</boolean><boolean>false</boolean><boolean>false</boolean></CompletedObjectives><Completed>true</Completed></LevelProgress>"));
        return "<SaveData><SawIntro>true</SawIntro><Progress>" + levels + "</Progress></SaveData>";
    }

    [Fact]
    public void ChapterSelectionLocksChaptersPastTheLastWon()
    {
        ToMap("0");
        Assert.Equal(MenuManager.MenuType.ChapterSelection, MenuManager.Get.CurrentMenu);
        Assert.Equal("1/10", Find<ChapterPanel>("Chapters/Chapter0").Stars.text);
        Assert.True(Find<ChapterPanel>("Chapters/Chapter1").Locks[0].activeSelf);
        // Chapter1 is locked in save "0", so clicking it must leave the menu on ChapterSelection.
        Run("click Chapters/Chapter1/Texture");
        Assert.Equal(MenuManager.MenuType.ChapterSelection, MenuManager.Get.CurrentMenu);
        Run("click Chapters/Chapter0/PlayButton");
        Assert.Equal(MenuManager.MenuType.LevelSelection, MenuManager.Get.CurrentMenu);
        Assert.True(Find<UIChapter>("LevelSelection/C0").gameObject.activeInHierarchy);
    }

    // The interstitial is due from level 5 on, or on any arrival after the first of the run.
    [Theory]
    [InlineData("0", false)]
    [InlineData("2", true)]
    public void ArrivingOnTheMapShowsTheInterstitialWhenDue(string save, bool shown)
    {
        ToMap(save);
        // The ad line and the "Interstitial {Level=7}" line must both match the expected case.
        Assert.Equal(shown, mOut.ToString().Contains("[Ad] interstitial shown"));
        Assert.Equal(shown, mOut.ToString().Contains("Interstitial {Level=7}"));
        // Loading the map again is a second arrival in the same run. It adds one interstitial in
        // both cases, so the count is 2 for save "2" and 1 for save "0".
        Loading.Get.LoadLevel(Global.MAP);
        EngineHost.RunFor(4f);
        // Splitting on the marker gives one more piece than there are occurrences. For example,
        // two occurrences give three pieces, so 3 - 1 = 2.
        Assert.Equal(shown ? 2 : 1, mOut.ToString().Split("[Ad] interstitial shown").Length - 1);
    }

    [Fact]
    public void LevelSelectionShowsTheSaveAndPlaysTheChosenLevel()
    {
        ToMap("0");
        Run("click Chapters/Chapter0/Texture");
        // The four Level components come in hierarchy order, so levels[0] is C0L1 and levels[1] is
        // C0L2.
        Level[] levels = Find<UIChapter>("LevelSelection/C0").GetComponentsInChildren<Level>();
        Assert.Equal(new[] { Level.Status.Completed, Level.Status.Open, Level.Status.Locked, Level.Status.Locked }, levels.Select(l => l.LevelStatus));
        Assert.Equal(1, levels[0].GetComponentInChildren<LevelInfo>().Stars.Count(s => s.enabled));
        Assert.True(levels[1].GetComponentInChildren<LevelInfo>().Chest.enabled);
        // Before anything is clicked, the selection rests on the open level, level 2, and its
        // objective shows in the info bar.
        Assert.Equal("Level 2", LevelMenuHandler.Get.LevelName.text);
        Assert.Equal("Collect 1 swords", Find<UILabel>("InfoBar/Objective0/Label").text);
        // C0L3 is locked, so clicking it must leave levels[1] as the current level.
        Run("click LevelSelection/C0/C0L3");
        Assert.Same(levels[1], LevelMenuHandler.Get.currentLevel);
        Run("click LevelSelection/C0/C0L1");
        Assert.Equal("C0L1", Global.Get.CurrentLevel.Level);
        Assert.True(ShopTabs.Get.IsVisible());
        Run("click InfoBar/Play", "wait 4");
        Assert.Equal("C0L1", SceneManager.GetActiveScene().name);
        // Coming back from a played level reopens LevelSelection, not ChapterSelection. The
        // current level is then C0L2, not the C0L1 that was just played.
        Loading.Get.LoadLevel(Global.MAP);
        EngineHost.RunFor(4f);
        Assert.Equal(MenuManager.MenuType.LevelSelection, MenuManager.Get.CurrentMenu);
        Assert.Equal("C0L2", LevelMenuHandler.Get.currentLevel.name);
    }

    [Fact]
    public void BackReturnsToThePreviousMenuButNeverPastTheFirst()
    {
        ToMap("0");
        TopBar bar = TopBar.Get;
        // On the first menu there is nothing to go back to, and the shop stays hidden.
        Assert.False(Shown(bar.BackButton));
        Assert.False(Shown(bar.ShopButton));
        // Escape on ChapterSelection must not leave it. The clicks then go two menus deep, through
        // Options to Credits.
        Run("key Escape", "click TopBar/Buttons/OptionsButton", "click Options/CreditsButton");
        Assert.Equal(MenuManager.MenuType.Credits, MenuManager.Get.CurrentMenu);
        Assert.True(Shown(bar.BackButton));
        Assert.False(Shown(bar.OptionsButton));
        Transform text = Commands.Find("Credits/Text").transform;
        Run("wait 1", "drag Credits/Text 100 100 100 400");
        Assert.InRange(text.localPosition.y, 400f, 420f);
        // Escape steps back one menu, from Credits to Options.
        Run("key Escape");
        Assert.Equal(MenuManager.MenuType.Options, MenuManager.Get.CurrentMenu);
        // The Back button returns from Options to ChapterSelection. The Escape after it must not
        // go past that first menu.
        Run("click TopBar/Buttons/BackButton", "key Escape");
        Assert.Equal(MenuManager.MenuType.ChapterSelection, MenuManager.Get.CurrentMenu);
        Run("click Chapters/Chapter0/Texture");
        // The shop button appears only once level selection is open.
        Assert.True(Shown(bar.ShopButton));
    }

    [Fact]
    public void OptionsReachSoundPrefsDialogsAndSaves()
    {
        ToMap("0");
        // The asserted volumes tie the taps at x 160 and x 480 to 0.25 for SFX and 0.75 for music.
        Run("click TopBar/Buttons/OptionsButton", "tap 160 500", "click Options/SFX", "tap 480 500", "click Options/Music");
        Assert.Equal(0.25f, Sound.Get.GetSFXVolume());
        Assert.Equal(0.75f, Sound.Get.GetMusicVolume());
        // Review and Contact each ask through YesNoDialog before opening a URL, so each is
        // followed by a Yes. After Options/Save2 the gold reads 600.
        Run("click Options/Review", "click YesNoDialog/Panel/Yes", "click Options/Contact", "click YesNoDialog/Panel/Yes",
            "click Options/Facebook", "click Options/EULA", "click Options/Save2");
        string printed = mOut.ToString();
        Assert.Contains("[OpenURL] market://", printed);
        Assert.Contains("[OpenURL] mailto:", printed);
        Assert.Contains("[OpenURL] https://www.facebook.com/", printed);
        Assert.Equal(600, ChouchouData.Get.Data.Gold);
        // The PlayerPrefs values are checked only after Escape has left Options.
        Run("key Escape");
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("SFX"));
        Assert.Equal(0.75f, PlayerPrefs.GetFloat("MUSIC"));
    }

    [Fact]
    public void ReviewIsAskedOnceAfterLevel13()
    {
        // A save with 14 won levels makes the review dialog appear as soon as the map is reached.
        ToMap(Won(14));
        Assert.True(YesNoDialog.Get.Panel.activeSelf);
        Assert.Equal("Do you like the game?", YesNoDialog.Get.Message.text);
        // The options button stays hidden while the dialog is up and comes back once the review is
        // answered.
        Assert.False(Shown(TopBar.Get.OptionsButton));
        Run("click YesNoDialog/Panel/Yes");
        Assert.Equal("Would you give us five stars?", YesNoDialog.Get.Message.text);
        Run("click YesNoDialog/Panel/Yes");
        Assert.Contains("[OpenURL] market://", mOut.ToString());
        Assert.True(Shown(TopBar.Get.OptionsButton));
        // After answering, going into a chapter and back does not ask again.
        Run("click Chapters/Chapter0/Texture", "key Escape");
        Assert.False(YesNoDialog.Get.Panel.activeSelf);
    }

    // The intro's first level and the map's C0L1 give Global the same current level.
    [Fact]
    public void FirstLevelFromTheIntroMatchesTheMap()
    {
        // ToMap is not used, so no save is written here and mOut captures nothing.
        Start(1f);
        Run("click Intro/SkipButton");
        // Captured right after the skip, before the level loads, for comparison with the map's
        // choice of C0L1.
        ChouchouData.LevelProgress intro = Global.Get.CurrentLevel;
        string objectives = string.Join(",", Global.Get.ObjectiveList.Select(o => o.Type + " " + o.Value));
        Run("wait 4");
        Loading.Get.LoadLevel(Global.MAP);
        Run("wait 4", "click LevelSelection/C0/C0L1");
        Assert.Equal((intro.Number, intro.Level), (Global.Get.CurrentLevel.Number, Global.Get.CurrentLevel.Level));
        Assert.Equal(objectives, string.Join(",", Global.Get.ObjectiveList.Select(o => o.Type + " " + o.Value)));
    }

    /// <summary>
    /// Restores the console first, then calls the inherited Dispose.
    /// </summary>
    void IDisposable.Dispose()
    {
        Console.SetOut(mConsole);
        Dispose();
    }
}
