// Playing a level: the board, moves, combos, fights, XP, the HUD and the Ultimate form, through Startup and the player's
// commands; the rules on small boards (Bush squares keep them still: bushes neither fall nor form combos).
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LevelTests : PlayerTest
{
    private static Chouchou Hero { get { return Game.Get.Chouchou; } }

    // Through Startup as the game goes: the intro's Skip for C0L1 (played before, its intro skipped), else the map's part (the selected level, then the load).
    private void Play(string level, int number, Action beforeLoad = null)
    {
        Start(1f);
        // beforeLoad runs after Start but before the level loads, so hero data it sets is what the
        // level reads.
        if (beforeLoad != null)
        {
            beforeLoad();
        }
        if (level == "C0L1")
        {
            FirstLevelFinished();
            Run("click Intro/SkipButton");
        }
        else
        {
            Level l = null;
            // A Level is built with its number and its objectives, made current, then loaded by
            // name.
            EngineHost.BuildObjects(() => { l = Build.Add<Level>(level, null); l.Number = number; l.ObjectiveList = Scenes.Objectives(level); });
            Global.Get.SetCurrentLevel(l);
            Loading.Get.LoadLevel(level);
        }
        Run("wait 2", "tap 320 568", "wait 0.5");
        if (level == "C0L1")
        {
            Run("click IntroSkip");
        }
    }

    // A level "Board" of the rows given top first: item names, "." a bare square, "_" none; "*" before a frozen square,
    // "^" before a square one step up. Its goal is on a square of its own at x = -2.
    private void Board(int number, params string[] rows)
    {
        // The goal's square comes first: x = -2, height 0, y = 0, not frozen. Each square entry is
        // x|height|y|frozen, and each item entry is x|height|y|name.
        StringBuilder squares = new StringBuilder("<string>-2|0|0|0</string>"), items = new StringBuilder();
        for (int y = 0; y < rows.Length; y++)
        {
            // Rows are given top first but y counts up from the bottom, so y reads rows[Length - 1
            // - y]; with two rows, y = 0 is the second string. Runs of spaces count as one.
            string[] cells = rows[rows.Length - 1 - y].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            for (int x = 0; x < cells.Length; x++)
            {
                // Only the first character sets the frozen flag or the height, while TrimStart
                // drops both markers. So "*^." gives a frozen square at height 0.
                string name = cells[x].TrimStart('*', '^');
                string pos = x + "|" + (cells[x][0] == '^' ? 1 : 0) + "|" + y + "|";
                // "_" makes neither a square nor an item, "." makes a square only, and any other
                // name makes both.
                squares.Append(name == "_" ? "" : "<string>" + pos + (cells[x][0] == '*' ? 1 : 0) + "</string>");
                items.Append(name == "_" || name == "." ? "" : "<string>" + pos + name + "</string>");
            }
        }
        // The XML is registered as Levels/Board, together with a scene that builds from it, so
        // Play loads it like the game's own levels.
        EngineHost.RegisterAsset("Levels/Board", new TextAsset("<LevelData><Squares>" + squares + "</Squares><Items>" + items + "</Items></LevelData>"));
        EngineHost.RegisterScene("Board", () => LevelScene.Build("Board"));
        Play("Board", number);
    }

    private static string At(int x, int y)
    {
        Item item;
        // An empty cell and an item that is killed but still in ItemsByPos both read as ".".
        return Game.Get.ItemsByPos.TryGetValue(Game.GetKey(new Vector2(x, y)), out item) && !item.Killed ? item.Name : ".";
    }

    private static string Row(int y, int width = 5)
    {
        // Names the cells (0, y) to (width - 1, y) in one line, separated by spaces.
        return string.Join(" ", Enumerable.Range(0, width).Select(x => At(x, y)));
    }

    private static void StepUntil(Func<bool> done, float seconds = 3f)
    {
        // Steps single frames, at most seconds × 60 of them (180 for the default), then fails if
        // done still does not hold.
        for (int i = 0; i < seconds * 60f && !done(); i++)
        {
            EngineHost.Step();
        }
        Assert.True(done());
    }

    private static string Label(string path)
    {
        return Commands.Find(path).GetComponent<UILabel>().text;
    }

    private static FadingText[] FadingTexts()
    {
        return UnityEngine.Object.FindObjectsOfType<FadingText>();
    }

    // ---- the jobs, on the game's levels ----

    [Fact]
    public void BoardIsBuiltFromTheLevelFileWithTheSavedHeroAndTheCameraFollowsHim()
    {
        Play("C1L2", 5, () =>
        {
            ChouchouData.Get.Data.Weapon = 1;
            ChouchouData.Get.Data.Shield = 1;
            PlayerPrefs.SetInt("LastDailyReward", 1);
        });
        Assert.Equal(35, Game.Get.BackgroundItemsByPos.Count);
        Assert.Equal(new[] { 0f, 1f, 2f, 3f, 4f }, UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("FrozenGround"))
            .Select(t => t.position.x).OrderBy(x => x).ToArray());
        Assert.True(UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("FrozenGround")).All(t => t.position.z == 3f));
        Assert.Equal("Jade Sword . HitItem Coin", Row(6));
        Assert.Equal("Coin Shield Rat Jade Sword", Row(3));
        Assert.Equal("Coin Coin Chouchou Coin Jade", Row(0));
        // With Weapon and Shield 1, the hero has attack 10, defense 5, mana 15 and 30 HP, against
        // 5, 2, 15 and 25 with the default data in HudFollowsTheHerosHp.
        Assert.Equal(new[] { 10, 5, 15 }, new[] { Hero.Attack, Hero.Defense, Hero.Mana });
        Assert.Equal(30f, Hero.MaxHP, 4);
        Assert.Equal(30f, Hero.HP, 4);
        EquipItemsOnMesh equip = Hero.GetComponent<EquipItemsOnMesh>();
        Assert.StartsWith("SW2", equip.WeaponJoint.transform.GetChild(1).name);
        Assert.StartsWith("SH2", equip.ShieldJoint.transform.GetChild(0).name);
        // The camera starts at (2, 9, 0) over the hero at (2, 0) and keeps that offset: after
        // right and up it is at (3, 9, 1).
        Assert.Equal(0f, (new Vector3(2f, 9f, 0f) - Camera.main.transform.position).magnitude, 2);

        Run("key RightArrow", "wait 1.5", "key UpArrow", "wait 1.5");
        Assert.Equal(new Vector2(3f, 1f), Hero.Pos);
        Assert.Equal(0f, (new Vector3(3f, 9f, 1f) - Camera.main.transform.position).magnitude, 2);
    }

    [Fact]
    public void SwipesAndArrowsMoveTheHeroItemsFallAndGeneratorsRefill()
    {
        Play("C0L1", 1);
        Run("key RightArrow", "wait 1");
        Assert.Equal(new Vector2(3f, 0f), Hero.Pos);
        Assert.Equal("Shield Jade Sword Chouchou Jade", Row(0));
        // Runs up to five seconds of frames, until ItemsByPos holds 34 entries; the cell (2, 6) is
        // still empty then.
        StepUntil(() => Game.Get.ItemsByPos.Count == 34, 5f);
        Assert.Equal(".", At(2, 6));

        Run("swipe up", "wait 1", "swipe right", "wait 1");
        Assert.Equal(new Vector2(4f, 1f), Hero.Pos);
        Assert.Equal("Sword", At(3, 0));
        Run("key RightArrow", "wait 1", "swipe down", "wait 1");
        Assert.Equal(new Vector2(4f, 0f), Hero.Pos);
        // A move down from y = 0 is refused, and the hero stays at (4, 0).
        Run("key DownArrow", "wait 1");
        Assert.Equal(new Vector2(4f, 0f), Hero.Pos);
    }

    [Fact]
    public void ThreeCoinsInARowGiveGoldAndCountAsACombo()
    {
        Play("C0L1", 1);
        Run("key RightArrow");
        StepUntil(() => Game.Get.Combo3Count > 0);
        Assert.Equal(3, Game.Get.GoldCount);
        Assert.Equal(1, Game.Get.Combo3Count);
        Assert.Equal(0, Game.Get.Combo4Count);
        Assert.Equal("+3", Assert.Single(FadingTexts()).Text.text);
        // One more frame passes before the HUD's gold label shows the new count.
        EngineHost.Step();
        Assert.Equal("3", Label("HUD/Gold"));
        Assert.False(Ultimate.Get.gameObject.activeSelf);
        Run("wait 2");
        Assert.Empty(FadingTexts());
    }

    [Fact]
    public void AttackedRatShowsDamageStrikesBackAndDiesForXp()
    {
        Play("C0L1", 1);
        Run("key RightArrow", "wait 1", "swipe up", "wait 1", "key LeftArrow", "wait 1");
        // After right, up and left, the hero is at (2, 1), under the rat at (2, 2).
        Monster rat = (Monster)Game.Get.ItemsByPos[Game.GetKey(new Vector2(2, 2))];
        Assert.Equal("Rat", rat.Name);
        Run("key UpArrow", "wait 0.4");
        // The hero's attack of 5 takes the rat from 10 HP to 5, which is half its bar.
        Assert.Equal(5f, rat.HP);
        Assert.Equal(0.5f, rat.GetComponentInChildren<HealthBar>().Quad.transform.localScale.x);
        Assert.Contains(FadingTexts(), t => t.Text.text == "5");
        Assert.Equal(25f, Hero.HP);
        Run("wait 1.6");
        // The rat strikes back for 2. Both checks fit a factor of 100 / (100 + 2 × defense):
        // 100/104 for defense 2 here, and 0.5 for defense 50 in MonsterDamageIsReducedByDefense.
        Assert.Equal(25f - 2f * 100f / 104f, Hero.HP, 3);
        Run("key UpArrow", "wait 2");
        Assert.False(rat.gameObject.activeSelf);
        Assert.Equal(1, Game.Get.KillCount);
        // A second hit of 5 kills it: one kill and 50 XP, while the hero stays at (2, 1).
        Assert.Equal(50, ChouchouData.Get.Data.XP);
        Assert.Equal(new Vector2(2f, 1f), Hero.Pos);
    }

    [Fact]
    public void HudFollowsTheHerosHp()
    {
        Play("C0L1", 1);
        Assert.Equal(new[] { "5", "2", "15", "0", "1" }, new[] { Label("HUD/Attack"), Label("HUD/Defense"), Label("HUD/Mana"), Label("HUD/Gold"), Label("HUD/Level") });
        Hero.HP = 6f;
        Run("wait 2");
        UISprite hp = Commands.Find("HUD/HP").GetComponent<UISprite>();
        // The fill is 0.065 + (HP / MaxHP) / 1.065; for 6 of 25 HP, that is 0.065 + 0.24 / 1.065 ≈
        // 0.2904.
        Assert.Equal(0.065f + 6f / 25f / 1.065f, hp.fillAmount, 4);
        Assert.True(GameUI.Get.LowHealthVignetting.activeSelf);
        Hero.HP = 20f;
        Run("wait 0.1");
        Assert.False(GameUI.Get.LowHealthVignetting.activeSelf);
    }

    [Fact]
    public void FullGaugeTurnsTheHeroIntoUltimateUntilItsHpDrains()
    {
        // The hero is at (2, 0) with coins on both sides, and the bushes above keep anything from
        // falling in.
        Board(6, "Bush Bush Bush Bush", "Coin Coin Chouchou Coin");
        // A gauge of 1 point makes this single coin combo enough to start the form, and the 2 s
        // timer keeps the wait short.
        Ultimate.Get.MAX_SCORE = 1;
        Ultimate.Get.ULTIMATE_TIMER = 2f;
        Run("key RightArrow", "wait 1.5");
        Assert.True(Ultimate.Get.IsOn);
        Assert.Equal(new[] { 28, 6 }, new[] { Hero.Attack, Hero.Defense });
        Assert.Equal(25f, Hero.MaxHP);
        Assert.True(Hero.transform.Find("UltimateChouchou").gameObject.activeSelf);
        Assert.False(Hero.transform.Find("CHOUCHOU_T_Position").gameObject.activeSelf);
        Run("wait 2.5");
        Assert.False(Ultimate.Get.IsOn);
        // Once the form ends, the base stats come back and HP is full at 25; then the ULTIMATE
        // tutorial's two messages show and the tutorial is marked seen.
        Assert.Equal(new[] { 5, 2, 15 }, new[] { Hero.Attack, Hero.Defense, Hero.Mana });
        Assert.Equal(25f, Hero.HP);
        Assert.True(Hero.transform.Find("CHOUCHOU_T_Position").gameObject.activeSelf);
        Assert.Contains(TextManager.Get.RequestText("TUTO_C1L4_1"), MessageBox.Get.Message.text);
        Run("click MessageBox", "wait 0.5");
        Assert.Contains(TextManager.Get.RequestText("TUTO_C1L4_2"), MessageBox.Get.Message.text);
        Run("click MessageBox", "wait 0.5");
        Assert.True(ChouchouData.Get.HasSeenTutorial(TutorialManager.Tutorial.ULTIMATE));
    }

    // ---- the rules ----

    [Theory]
    [InlineData("left", new[] { "Bush Bush Bush", "Bush Coin Bush", "Bush Coin Bush", "Bush Coin Bush", "Coin Chouchou Bush" }, "gold 5, stats +0 +0 +0, combos 1 1 0, left 0, sound CoinsX4")]
    [InlineData("up", new[] { "Bush Bush Bush Bush Bush", "Bush Bush Coin Bush Bush", "Coin Coin Chouchou Coin Coin" }, "gold 10, stats +0 +0 +0, combos 1 1 1, left 0, sound CoinsX5")]
    [InlineData("down", new[] { "Bush Bush Bush", "Bush Coin Bush", "Bush Coin Bush", "Coin Chouchou Coin", "Bush Coin Bush" }, "gold 10, stats +0 +0 +0, combos 1 1 1, left 0, sound CoinsX5")]
    [InlineData("right", new[] { "Bush Bush Bush Bush", "Sword Sword Chouchou Sword" }, "gold 0, stats +1 +0 +0, combos 1 0 0, left 0, sound SwordsX3")]
    [InlineData("left", new[] { "Bush Bush Bush", "Bush Shield Bush", "Bush Shield Bush", "Bush Shield Bush", "Shield Chouchou Bush" }, "gold 0, stats +0 +3 +0, combos 1 1 0, left 0, sound ShieldX4")]
    [InlineData("up", new[] { "Bush Bush Bush Bush Bush", "Bush Bush Jade Bush Bush", "Jade Jade Chouchou Jade Jade" }, "gold 0, stats +0 +0 +5, combos 1 1 1, left 0, sound JadeX5")]
    [InlineData("right", new[] { "Bush Bush Bush Bush", "Coin Jade Chouchou Coin" }, "gold 0, stats +0 +0 +0, combos 0 0 0, left 3, sound ")]
    public void LikeBonusesInRowsAndColumnsCombine(string move, string[] rows, string expected)
    {
        // Each board walls the bonuses in with bushes, which do not fall or combine, so only the
        // swipe's own line counts.
        Board(1, rows);
        int attack = Hero.Attack, defense = Hero.Defense, mana = Hero.Mana;
        string printed = Printed("swipe " + move, "wait 1");
        Game g = Game.Get;
        // In the first case, the hero at (1, 0) swaps left with a coin, which joins the three
        // above it: four in a column give 5 gold, one 3-combo, one 4-combo and CoinsX4. In the
        // last case, Coin Jade Coin forms no line, and the three bonuses stay.
        Assert.Equal(expected, string.Format("gold {0}, stats +{1} +{2} +{3}, combos {4} {5} {6}, left {7}, sound {8}", g.GoldCount, Hero.Attack - attack,
            Hero.Defense - defense, Hero.Mana - mana, g.Combo3Count, g.Combo4Count, g.Combo5Count, g.ItemsByPos.Values.Count(i => i.Type == ItemType.Bonus),
            Regex.Match(printed, @"SFX_Combo_(\w+)").Groups[1].Value));
    }

    [Fact]
    public void MonstersFallenInLineDieForXpAndTheStreakFillsTheGauge()
    {
        Board(6, "Bush Bush Bush Bush", "Bush Bush Rat Bush", "Bush Bush Chouchou Coin", "Bush Bush Coin Bush", "Rat Rat Coin Bush");
        Run("key RightArrow", "wait 1.5");
        // The swap sets a coin at (2, 2) over the coins at (2, 1) and (2, 0). After that column
        // clears, the rat at (2, 3) falls to (2, 0) beside the two rats, and all three die: 3
        // kills and 150 XP.
        Assert.Equal(". . . Bush", Row(0, 4));
        Assert.Equal(3, Game.Get.KillCount);
        Assert.Equal(150, ChouchouData.Get.Data.XP);
        Assert.Equal(1f + 1f + 3f + 1f, Ultimate.Get.Score);
        Run("wait 2");
        Assert.Equal(0f, Ultimate.Get.Streak);
    }

    [Fact]
    public void BarrelsInLineExplodeTheirArea()
    {
        Board(1, "Bush Bush Bush Bush Bush", "Bush Rat Bush Bush Bush", "Baril Baril Chouchou Baril Bush", "Bush Coin Bush Bush Bush");
        Run("key RightArrow", "wait 2");
        // The swap lines up barrels at x = 0 to 2 on row 1. Everything within one square of them,
        // x 0 to 3 and y 0 to 2, is cleared except the hero at (3, 1), who is hurt; the rat at (1,
        // 2) is killed, and row 3 stays.
        Assert.Equal(". . . . Bush", Row(2));
        Assert.Equal(". . . Chouchou Bush", Row(1));
        Assert.Equal(". . . . Bush", Row(0));
        Assert.Equal("Bush Bush Bush Bush Bush", Row(3));
        Assert.Equal(1, Game.Get.KillCount);
        Assert.True(Hero.HP < 25f);
    }

    [Fact]
    public void HeroMovesOnlyOntoGroundOfHisHeightAndCutsBushes()
    {
        Board(1, "Bush Bush Bush", "Bush Bush Bush", "Chouchou ^. Bush", "_ Bush Bush");
        Run("key LeftArrow", "wait 0.5", "key RightArrow", "wait 0.5", "key DownArrow", "wait 0.5");
        // Left has no square, (1, 1) is raised and (0, 0) has no square, so all three moves are
        // refused. Up then cuts the bush at (0, 2) and takes its place.
        Assert.Equal(new Vector2(0f, 1f), Hero.Pos);
        Run("key UpArrow", "wait 1");
        Assert.Equal(new Vector2(0f, 2f), Hero.Pos);
        Assert.Equal("Chouchou Bush Bush", Row(2, 3));
    }

    [Fact]
    public void ItemsFallIntoFreeSquaresAndSlideSidewaysIntoGaps()
    {
        Board(1, "Bush Bush Bush Bush Bush Bush", "Jade Bush Bush Coin Bush Bush", "Bush . Bush . Chouchou .");
        Run("key RightArrow", "wait 1");
        // The coin at (3, 1) falls straight down. The jade at (0, 1) has a bush below it and
        // slides sideways into the gap at (1, 0). The bush at (4, 1) stays put, so (4, 0) stays
        // empty.
        Assert.Equal("Bush Jade Bush Coin . Chouchou", Row(0, 6));
        Assert.Equal(". Bush Bush . Bush Bush", Row(1, 6));
    }

    [Fact]
    public void OnFrozenGroundTheHeroSlidesUntilSomethingStopsHim()
    {
        Board(1, "Bush Bush Bush Bush Bush", "Rat *. *Coin *. Chouchou");
        Run("key LeftArrow", "wait 1.5");
        // Sliding left from (4, 0) over the frozen squares, he passes the coin, which ends at (3,
        // 0). He stops at (1, 0) before the rat without fighting it.
        Assert.Equal("Rat Chouchou . Coin .", Row(0));
        Assert.Equal(25f, Hero.HP);
    }

    [Fact]
    public void MonsterDamageIsReducedByDefense()
    {
        Board(1, "Bush Bush Bush", "Bush Rat Bush", "Bush Chouchou Bush");
        Hero.Defense = 50;
        Run("key UpArrow", "wait 2");
        Assert.Equal(25f - 2f * 0.5f, Hero.HP, 3);
    }

    [Fact]
    public void MonsterWithInitiativeStrikesFirstWhenTheHeroArrivesNextToIt()
    {
        Board(1, "Bush Bush Bush", "Bush Mononoke Bush", "Bush . Bush", "Bush Chouchou Bush");
        Run("key UpArrow", "wait 0.2");
        Assert.Equal(25f, Hero.HP);
        Run("wait 1");
        Assert.Equal(25f - 3f * 100f / 104f, Hero.HP, 3);
        // Only the move to (1, 1) is made; within 1.2 s, the Mononoke's 3 damage lands and its HP
        // reads 15.
        Assert.Equal(15f, ((Monster)Game.Get.ItemsByPos[Game.GetKey(new Vector2(1, 2))]).HP);
    }

    [Fact]
    public void ArcherShootsOnlyWithinItsRange()
    {
        Board(1, "Bush Bush Bush Bush Bush", "RabbitArcher Bush . . Chouchou");
        Run("wait 3");
        Assert.Equal(25f, Hero.HP);
        Run("key LeftArrow", "wait 2.5");
        // At distance 4 the archer does not shoot; at distance 3 one arrow lands. From (1, 0),
        // beside it, the hero takes nothing more over 3 s.
        Assert.Equal(25f - 2f * 100f / 104f, Hero.HP, 3);
        Run("key LeftArrow", "wait 0.5", "key LeftArrow", "wait 1");
        Assert.Equal(new Vector2(1f, 0f), Hero.Pos);
        float hp = Hero.HP;
        Run("wait 3");
        Assert.Equal(hp, Hero.HP);
    }

    // A vertical combo under the archer drops it three squares; the hero steps away as it falls (his arrival checks its range).
    [Fact]
    public void ArcherOutOfRangeStillFallsIntoFreeSquares()
    {
        Board(1, "Bush Bush Bush Bush Bush Bush RabbitArcher", "Bush Bush Bush Bush Bush Bush Jade", "Bush Bush Bush Bush Bush Bush Sword",
            "Bush Bush Bush Bush Bush Bush Shield", "Bush Bush Bush Bush Bush Bush Coin", "Bush Bush Bush Bush Bush Bush Coin",
            "Bush Bush Bush . . Coin Chouchou");
        // The archer starts at (6, 6), above Jade, Sword and Shield. The swap left sets a coin at
        // (6, 0) under the coins at (6, 1) and (6, 2).
        Item archer = Game.Get.ItemsByPos[Game.GetKey(new Vector2(6, 6))];
        Run("key LeftArrow");
        StepUntil(() => archer.IsMoving);
        Run("key LeftArrow", "wait 2");
        Assert.Equal(new Vector2(4f, 0f), Hero.Pos);
        Assert.True(archer.Pos.y < 4f);
        // Its transform ends where its Pos says, so the fall was carried out to the end after the
        // hero left.
        Assert.Equal(new Vector3(archer.Pos.x, 0f, archer.Pos.y), archer.transform.localPosition);
    }

    [Theory]
    [InlineData(1, 949, 1)]
    [InlineData(1, 950, 2)]
    [InlineData(2, 2949, 2)]
    [InlineData(2, 2950, 3)]
    public void LevelRisesAtTheThresholdsOfTheXpCurve(int level, int xp, int expected)
    {
        // With attack 10, one hit kills the 10 HP rat for 50 XP. So 949 + 50 = 999 stays level 1
        // and 950 + 50 = 1000 reaches level 2, and likewise 2999 and 3000 for level 3.
        Board(1, "Bush Bush Bush", "Bush Rat Bush", "Bush Chouchou Bush");
        ChouchouData.Get.Data.Level = level;
        ChouchouData.Get.Data.XP = xp;
        Hero.Attack = 10;
        Run("key UpArrow", "wait 2");
        Assert.Equal(expected, ChouchouData.Get.Data.Level);
        // Each level gained adds 6 to the stored HP, from 25.
        Assert.Equal(25 + 6 * (expected - level), ChouchouData.Get.Data.HP);
        Assert.Equal(expected.ToString(), Label("HUD/Level"));
    }
}
