// Analytics: a level's first completion (not a replay) is logged to Unity Analytics and to Facebook with the level and its time.
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class AnalyticsTests : PlayerTest
{
    // From (3,0), one step right of the start: up the fourth column and left onto the goal at the top.
    private void ToGoal()
    {
        Run("key UpArrow", "wait 1", "key UpArrow", "wait 1", "key UpArrow", "wait 1",
            "key UpArrow", "wait 1", "key UpArrow", "wait 1", "key UpArrow", "wait 1", "key LeftArrow", "wait 10");
    }

    [Fact]
    public void FirstLevelCompletionIsLogged()
    {
        float time = 0f;
        string log = Printed(() =>
        {
            Start(1f);
            // The first play: the intro skipped, the tutorial's messages, its move right, its spell and its book.
            Run("click Intro/SkipButton", "wait 2", "tap 320 568", "wait 0.5", "click IntroSkip", "wait 0.5", "click MessageBox",
                "key RightArrow", "wait 2", "click Spells/Spell0/Button", "wait 2", "tap 320 568", "wait 2",
                "click HUD/SpellsToggle", "wait 0.5", "click HUD/SpellsToggle", "wait 0.5");
            ToGoal();
            time = Game.Get.TimeSpent;
            Run("click EndLevel/RestartButton", "wait 1", "tap 320 568", "wait 0.5", "click IntroSkip", "key RightArrow", "wait 1");
            ToGoal();
        });
        Assert.Single(Regex.Matches(log, @"\[Analytics\] LevelComplete \{Level=1,Name=C0L1\}"));
        Match fb = Regex.Match(log, @"\[Facebook\] event LevelComplete (\S+) \{Level: 1, Name: C0L1\}");
        Assert.True(fb.Success && time > 5f);
        Assert.Equal(time, float.Parse(fb.Groups[1].Value), 2);
        Assert.Single(Regex.Matches(log, @"\[Facebook\] event LevelComplete"));
    }
}
