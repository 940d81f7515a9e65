// Spells in play, the spell book and the legendary equipment: a new player is given spells and equipment in the save
// (as the shop does) and plays a level as the game loads it; slots and the book are clicked, target squares are tapped
// on screen (the main camera turns the tap into a ray onto the highlight tile).
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests act through the same input commands a player uses: slot clicks, arrow keys, and screen
/// taps made from board positions. Board coordinates are (x, y) in ItemsByPos, matching (x, z) in
/// world space.
/// </summary>
public class SpellTests : PlayerTest
{
    // A board for spells that hit several targets: the hero at (2,2), three Mononokes two squares away, (0,0) free.
    private const string BOARD = "Jade,Coin,Mononoke,Coin,Jade;Sword,Shield,Jade,Shield,Sword;Mononoke,Coin,Chouchou,Coin,Mononoke;"
        + "Sword,Shield,Jade,Shield,Sword;,Coin,Sword,Coin,Jade";

    /// <summary>
    /// The hero of the game currently running; it is replaced each time a level loads.
    /// </summary>
    private static Chouchou Hero { get { return Game.Get.Chouchou; } }

    // C0L1 through the intro's Skip (played before, its intro skipped); another level as the map loads it.
    private void Play(string level, int weapon, int shield, params string[] spells)
    {
        // Waits a full second so the save and the start scene are ready before the save is edited.
        Start(1f);
        ChouchouData.SaveData save = ChouchouData.Get.Data;
        // Weapon and shield are indices into the ShopItems lists. The spells are added to the
        // owned items so the book lists them.
        save.Weapon = weapon;
        save.Shield = shield;
        save.Items.AddRange(spells);
        // Pads the equipped spells to five slots with empty strings and cuts the list at five. For
        // example, two spells give {"SPELL_FIREBOLT", "SPELL_FROSTBLAST", "", "", ""}.
        save.Spells = spells.Concat(Enumerable.Repeat("", 5)).Take(5).ToArray();
        if (level == "C0L1")
        {
            // The save is fully edited before Skip, so the level reads these values when it loads.
            FirstLevelFinished();
            Run("click Intro/SkipButton");
        }
        else
        {
            // Other levels borrow the first level's settings from the intro's LoadNextScene,
            // replace only the level name, and load that scene directly.
            Global.Get.SetCurrentLevel(Commands.Find("Intro").GetComponent<LoadNextScene>().FirstLevel);
            Global.Get.CurrentLevel.Level = level;
            Loading.Get.LoadLevel(level);
        }
        // The two-second wait covers the load; every level gets the same tap afterwards.
        Run("wait 2", "tap 320 568", "wait 0.5");
        if (level == "C0L1")
        {
            // Only C0L1 shows its intro, which IntroSkip closes.
            Run("click IntroSkip");
        }
    }

    private void PlayBoard(string spell)
    {
        // Splits BOARD into its five rows, read top to bottom.
        string[] rows = BOARD.Split(';');
        string xml = "<LevelData><Squares>", items = "<Items>";
        for (int y = 0; y < 5; y++)
        {
            // BOARD's rows run from top to bottom, so y = 0 reads the last row. The empty first
            // name of that row leaves (0, 0) free.
            string[] names = rows[4 - y].Split(',');
            for (int x = 0; x < 5; x++)
            {
                // Every square lies at height 0. Items use the same "x|0|y" key followed by their
                // name, and empty names get no entry.
                xml += "<string>" + x + "|0|" + y + "|0</string>";
                items += names[x] == "" ? "" : "<string>" + x + "|0|" + y + "|" + names[x] + "</string>";
            }
        }
        // Registers the level text and a scene both named Board, so that loading "Board" builds
        // this layout.
        EngineHost.RegisterAsset("Levels/Board", new TextAsset(xml + "</Squares>" + items + "</Items></LevelData>"));
        EngineHost.RegisterScene("Board", () => LevelScene.Build("Board"));
        Play("Board", 0, 0, spell);
    }

    /// <summary>
    /// Projects a point on the board plane to the viewport, then scales it to screen pixels,
    /// rounded to whole numbers. For example, viewport (0.5, 0.25) on a 640 by 1136 screen gives
    /// "tap 320 284". InvariantCulture keeps the output free of locale separators.
    /// </summary>
    private static string Tap(float x, float z)
    {
        Vector3 v = Camera.main.WorldToViewportPoint(new Vector3(x, 0f, z));
        return string.Format(CultureInfo.InvariantCulture, "tap {0:0} {1:0}", v.x * Screen.width, v.y * Screen.height);
    }

    private void Cast(int slot, float x, float z)
    {
        // Selects the slot, taps the target square, and waits one second for the spell to land.
        Run("click Spells/Spell" + slot + "/Button", Tap(x, z), "wait 1");
    }

    private static Item At(int x, int y)
    {
        Item item;
        // TryGetValue leaves item null, so At returns null for an empty square.
        Game.Get.ItemsByPos.TryGetValue(Game.GetKey(new Vector2(x, y)), out item);
        return item;
    }

    private static HighlightTile[] Tiles()
    {
        // Finds every active highlight tile in the scene; the result is empty once no spell is
        // selected.
        return Object.FindObjectsOfType<HighlightTile>();
    }

    // ---- casting ----

    [Fact]
    public void SlotSelectsWithEnoughManaAndATapOnAnActiveSquareCasts()
    {
        // Firebolt goes in slot 0 and frost blast in slot 1.
        Play("C0L1", 0, 0, "SPELL_FIREBOLT", "SPELL_FROSTBLAST");
        Monster rat = (Monster)At(2, 3);
        Run("click Spells/Spell0/Button");
        Assert.Equal(SpellName.SPELL_FIREBOLT, SpellManager.Get.SelectedSpell.Name);
        Assert.True(Tiles().Length > 1);
        // Selecting the spell lays out several tiles, but only the one on the rat at (2, 3)
        // pulses, raised 0.02 above the board.
        Assert.Equal(new Vector3(2f, 0.02f, 3f), Tiles().Single(t => t.Pulse).transform.localPosition);

        // Tapping the sword at (2, 1) casts nothing, so the hero's mana stays at 15.
        Run(Tap(2, 1));
        Assert.Equal(15, Hero.Mana);
        Run(Tap(2, 3));
        Assert.True(SpellManager.Get.Casting);
        // The cast spends 5 mana at once, but the rat keeps its 10 HP until the bolt lands a
        // second later, when it loses 8 × SpellPower.
        Assert.Equal(10, Hero.Mana);
        Assert.Equal(10f, rat.HP);
        Run("wait 1");
        Assert.Equal(10f - 8 * ChouchouData.Get.SpellPower, rat.HP, 3);

        // With 10 mana left, the frost blast slot does not get selected.
        Run("click Spells/Spell1/Button");
        Assert.Null(SpellManager.Get.SelectedSpell);
        // Clicking the same slot twice deselects it, and so does moving with an arrow key, which
        // also clears the tiles.
        Run("click Spells/Spell0/Button", "click Spells/Spell0/Button");
        Assert.Null(SpellManager.Get.SelectedSpell);
        Run("click Spells/Spell0/Button", "key LeftArrow");
        Assert.Null(SpellManager.Get.SelectedSpell);
        Assert.Empty(Tiles());
    }

    // C0L1: the hero at (2,0), a sword at (2,1), a coin at (2,2), the rat (10 HP, attack 2) at (2,3).
    private Monster Rat { get { return (Monster)At(2, 3); } }

    // Under the daily reward's bonus the hero heals up to his raised maximum (30).
    [Fact]
    public void HealRestoresHpUpToTheHerosMaximum()
    {
        // Records that the day-1 reward was taken just now, so its bonus is active and the hero's
        // maximum HP is 30.
        PlayerPrefs.SetInt("LastDailyReward", 1);
        PlayerPrefs.SetString("LastDailyRewardTime", System.DateTime.Now.Ticks.ToString());
        Play("C0L1", 0, 0, "SPELL_HEAL");
        // Three moves up take the hero into the rat, and its blows cost him HP.
        Run("key UpArrow", "wait 1", "key UpArrow", "wait 1", "key UpArrow", "wait 2");
        Assert.True(Hero.HP < 30f);
        Cast(0, 2, 2);
        // One heal brings the hero back to exactly 30 and no higher.
        Assert.Equal(30f, Hero.HP, 3);
    }

    [Fact]
    public void ShieldTakesTheMonstersBlows()
    {
        Play("C0L1", 0, 0, "SPELL_SHIELD");
        // The shield is cast on the hero's own square (2, 0) before he moves.
        Cast(0, 2, 0);
        Run("key UpArrow", "wait 1", "key UpArrow", "wait 1", "key UpArrow", "wait 2");
        // After the same three moves the rat is down to 5 HP, while the hero still has his full
        // 25, so the shield took every blow.
        Assert.Equal(5f, Rat.HP);
        Assert.Equal(25f, Hero.HP);
    }

    [Fact]
    public void IceFreezesAMonsterForFiveSeconds()
    {
        Play("C0L1", 0, 0, "SPELL_ICE");
        Monster rat = Rat;
        // Cast already waits 1 second, so after 4 more the rat has been frozen 5 seconds and is
        // still ice. One more second thaws it and removes the IceBlock child.
        Cast(0, 2, 3);
        Assert.Equal(ItemType.IceBlock, rat.Type);
        Assert.NotNull(rat.transform.Find("IceBlock"));
        Run("wait 4");
        Assert.Equal(ItemType.IceBlock, rat.Type);
        Run("wait 1");
        Assert.Equal(ItemType.Monster, rat.Type);
        Assert.Null(rat.transform.Find("IceBlock"));
    }

    [Fact]
    public void FireboltThawsAnIcedMonsterWithoutHarm()
    {
        Play("C0L1", 0, 0, "SPELL_FIREBOLT", "SPELL_ICE");
        Monster rat = Rat;
        // Ice from slot 1 freezes the rat first; then the firebolt from slot 0 turns it back into
        // a monster and leaves its 10 HP untouched.
        Cast(1, 2, 3);
        Cast(0, 2, 3);
        Assert.Equal(ItemType.Monster, rat.Type);
        Assert.Equal(10f, rat.HP);
    }

    [Fact]
    public void PushSwapsTheTargetWithTheItemBehindIt()
    {
        Play("C0L1", 0, 0, "SPELL_PUSH");
        Item sword = At(2, 1), coin = At(2, 2);
        // Pushing the sword at (2, 1), seen from the hero at (2, 0), swaps it with the coin behind
        // it at (2, 2).
        Cast(0, 2, 1);
        Assert.Same(coin, At(2, 1));
        Assert.Same(sword, At(2, 2));
    }

    [Fact]
    public void KingBlingSpellTurnsAMonsterIntoACoin()
    {
        Play("C0L1", 0, 0, "SPELL_KB");
        Monster rat = Rat;
        // The rat's square now holds a new Coin item, and the rat's object is deactivated.
        Cast(0, 2, 3);
        Assert.Equal("Coin", At(2, 3).Name);
        Assert.False(rat.gameObject.activeSelf);
    }

    [Fact]
    public void FireballExplodesABarrel()
    {
        // In C0L3 the barrel is the item named "Baril" at (1, 3).
        Play("C0L3", 0, 0, "SPELL_FIREBALL");
        Item barrel = At(1, 3);
        Assert.Equal("Baril", barrel.Name);
        Run("click Spells/Spell0/Button", Tap(1, 3));
        // Steps at most 60 frames, stopping as soon as the barrel is killed; the assertion then
        // reports whether it ever was.
        for (int i = 0; i < 60 && !barrel.Killed; i++)
        {
            EngineHost.Step();
        }
        Assert.True(barrel.Killed);
    }

    // Frost blast hits every Mononoke (15 HP) in range; Sha'Lu's three crystals strike those in range (the first the tapped
    // one, then any), the third half as hard again.
    [Theory]
    [InlineData("SPELL_FROSTBLAST")]
    [InlineData("SPELL_SL")]
    public void SpellHitsEveryTargetAround(string spell)
    {
        // All three Mononokes stand two squares from the hero at (2, 2).
        PlayBoard(spell);
        Monster[] monsters = { (Monster)At(2, 4), (Monster)At(0, 2), (Monster)At(4, 2) };
        // Sha'Lu's spell is aimed at the Mononoke at (2, 4), while frost blast is aimed at the
        // hero's own square.
        Run("click Spells/Spell0/Button", Tap(2, spell == "SPELL_SL" ? 4 : 2), "wait 3");
        // One hit is 10 × SpellPower. Sha'Lu's three crystals deal 1 + 1 + 1.5 = 3.5 hits in total
        // across the monsters, while frost blast takes one hit from each.
        float hit = 10 * ChouchouData.Get.SpellPower;
        if (spell == "SPELL_SL")
        {
            Assert.Equal(3.5f * hit, monsters.Sum(m => m.MaxHP - m.HP), 3);
        }
        else
        {
            Assert.All(monsters, m => Assert.Equal(15f - hit, m.HP, 3));
        }
    }

    // ---- the spell book ----

    private static UISpell Slot(int i)
    {
        // Each child of the Spells bar holds its UISpell on its own first child.
        return GameUI.Get.Spells.transform.GetChild(i).GetChild(0).GetComponent<UISpell>();
    }

    private static string[] Book()
    {
        // The names of the book's entries, in grid order.
        return GameUI.Get.SpellGrid.Grid.transform.Cast<Transform>().Select(t => t.name).ToArray();
    }

    [Fact]
    public void BookPausesListsOwnedSpellsByCategoryAndEquipsIntoTheFirstSlot()
    {
        Play("C0L1", 0, 0, "SPELL_HEAL");
        // Items added after the level has loaded still show in the book, because it reads the save
        // when it opens.
        ChouchouData.Get.Data.Items.AddRange(new[] { "SPELL_FIREBOLT", "SPELL_ICE" });
        Run("click SpellsToggle", "wait 0.5");
        // An open book pauses the game, and at first it lists every owned spell.
        Assert.Equal(SpellGrid.State.Open, GameUI.Get.SpellGrid.CurrentState);
        Assert.True(Game.Get.GamePaused);
        Assert.Equal(new[] { "SPELL_HEAL", "SPELL_FIREBOLT", "SPELL_ICE" }, Book());

        // The categories are options of one group that may have none on: each change calls the book's UpdateCategory.
        Run("click Book/Defense");
        Assert.Equal(new[] { "SPELL_ICE" }, Book());
        Run("click Book/Utility");
        Assert.Equal(new[] { "SPELL_HEAL" }, Book());
        Run("click Book/Utility");
        Assert.Equal(new[] { "SPELL_HEAL", "SPELL_FIREBOLT", "SPELL_ICE" }, Book());
        Run("click Book/Attack");
        Assert.Equal(new[] { "SPELL_FIREBOLT" }, Book());
        // Equipping puts the spell into the first slot and moves the heal to the second. Clicking
        // it again unequips it: the heal moves back and the second slot's holder is hidden.
        Run("click Grid/SPELL_FIREBOLT");
        Assert.Equal(new[] { "SPELL_FIREBOLT", "SPELL_HEAL" }, ChouchouData.Get.Data.Spells);
        Assert.Equal(SpellName.SPELL_FIREBOLT, Slot(0).CurrentSpell.Name);
        Assert.Equal(SpellName.SPELL_HEAL, Slot(1).CurrentSpell.Name);
        Run("click Grid/SPELL_FIREBOLT");
        Assert.Equal(new[] { "SPELL_HEAL" }, ChouchouData.Get.Data.Spells);
        Assert.False(Slot(1).transform.parent.gameObject.activeSelf);

        // Closing the book unpauses the game.
        Run("click SpellsToggle", "wait 0.5");
        Assert.Equal(SpellGrid.State.Closed, GameUI.Get.SpellGrid.CurrentState);
        Assert.False(Game.Get.GamePaused);
    }

    // ---- legendary equipment: weapon and shield 3 of ShopItems are King Bling's, 4 Sha'Lu's ----

    [Fact]
    public void KingBlingSwordAndShieldAddGoldOnCoinCombos()
    {
        // Weapon and shield index 3 are King Bling's.
        Play("C0L1", 3, 3, "SPELL_HEAL");
        Run("key RightArrow", "wait 1");
        // A single move right is expected to bring the gold count to 3 + 2.
        Assert.Equal(3 + 2, Game.Get.GoldCount);
    }

    [Fact]
    public void ShaLuSwordBreaksAnIcedMonsterWithDoubleDamage()
    {
        // Weapon index 4 is Sha'Lu's sword. The two moves bring the hero next to the rat before it
        // is iced.
        Play("C0L1", 4, 0, "SPELL_ICE");
        Monster rat = (Monster)At(2, 3);
        Run("key UpArrow", "wait 1", "key UpArrow", "wait 1");
        Cast(0, 2, 3);
        Run("key UpArrow", "wait 2");
        Assert.Equal(ItemType.Monster, rat.Type);
        // The blow on the iced rat breaks the ice and deals twice the hero's attack.
        Assert.Equal(10f - 2 * Hero.Attack, rat.HP);
    }

    // The rat strikes back once a try; about half of the blows freeze it, so the level restarts until one did.
    [Fact]
    public void ShaLuShieldMayFreezeTheAttacker()
    {
        Play("C0L1", 0, 4, "SPELL_HEAL");
        Monster rat = null;
        // Tries at most 30 times, reloading the level before every attempt after the first, until
        // the rat ends a fight as ice.
        for (int i = 0; i < 30 && (rat == null || rat.Type != ItemType.IceBlock); i++)
        {
            if (i > 0)
            {
                Loading.Get.LoadLevel("C0L1");
                Run("wait 2", "tap 320 568", "wait 0.5", "click IntroSkip");
            }
            rat = (Monster)At(2, 3);
            Run("key UpArrow", "wait 1", "key UpArrow", "wait 1", "key UpArrow", "wait 2");
        }
        Assert.Equal(ItemType.IceBlock, rat.Type);
        // The hero ends below his full 25 HP, so the rat did strike him.
        Assert.True(Hero.HP < 25f);
    }
}
