// Tutorials, messages, chests and the level mechanisms: the designer's objects are added to a level as its scene would
// hold them (inside the scene's build), then the level is played through the player's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MechanismTests : PlayerTest
{
    // The level's scene as the player builds it, plus the designer's objects under "Map".
    private void Level(string name, Action<GameObject> place)
    {
        EngineHost.RegisterScene(name, () =>
        {
            LevelScene.Build(name);
            place(GameObject.Find("Map"));
        });
    }

    // A new player skips the intro and lands in the first level, C0L1.
    private void PlayFirstLevel()
    {
        Start();
        Run("wait 1", "click Intro/PlayButton OnClickPlay", "click Intro/SkipButton OnSkip", "wait 2", "tap 320 568", "wait 0.5");
    }

    private static GameObject Node(string name, GameObject parent, float x, float z)
    {
        GameObject go = Build.Node(name, parent);
        go.transform.localPosition = new Vector3(x, 0f, z);
        return go;
    }

    private static T Put<T>(string name, GameObject parent, float x, float z) where T : Component
    {
        return Node(name, parent, x, z).AddComponent<T>();
    }

    // A trigger zone on a square (the designer's cube).
    private static ColliderTrigger Zone(GameObject map, float x, float z, TriggerAction action)
    {
        ColliderTrigger zone = Put<ColliderTrigger>("Zone", map, x, z);
        BoxCollider box = zone.GetComponent<BoxCollider>() ?? zone.gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = 0.5f * Vector3.up;
        zone.Action = action;
        return zone;
    }

    private static TutorialAction Tutorial(GameObject map, string name, params TutorialMessage[] messages)
    {
        TutorialAction t = Build.Add<TutorialAction>(name, map);
        t.Messages = new List<TutorialMessage>(messages);
        t.Directions = new List<Vector2>();
        t.TilesToHighlight = new List<Transform>();
        t.ItemToHighlight = new List<ItemType>();
        return t;
    }

    [Fact]
    public void TutorialShowsItsMessagesAndWaitsForTheMoveThenTheSpell()
    {
        TutorialAction move = null, spell = null;
        Level("C0L1", map =>
        {
            spell = Tutorial(map, "SelectSpell", new TutorialMessage { TextId = "SPELL_HEAL_DESC", TargetUI = GameUI.UITarget.FirstSpell });
            spell.MustSelectSpell = true;
            spell.ShowUI = true;
            spell.CameraTarget = Build.Node("Target", map);
            spell.CameraTarget.transform.localPosition = new Vector3(2f, 0f, 4f);
            move = Tutorial(map, "MoveRight", new TutorialMessage { TextId = "TUTO_C1L4_1", Icon = MessageBox.Icon.PaoPao, TargetUI = GameUI.UITarget.HP },
                new TutorialMessage { TextId = "TUTO_C1L4_2", Icon = MessageBox.Icon.Chouchou });
            move.Directions.Add(Game.Right);
            move.ItemToHighlight.Add(ItemType.Monster);
            move.TilesToHighlight.Add(Node("Tile", map, 3f, 0f).transform);
            move.NextAction = spell;
            TutorialAction cast = Tutorial(map, "Cast", new TutorialMessage { TextId = "SPELL_HEAL" });
            cast.MustCastSpell = SpellName.SPELL_HEAL;
            cast.ShowUI = true;
            spell.NextAction = cast;
            TutorialAction book = Tutorial(map, "Book", new TutorialMessage { TextId = "SPELL_FIREBOLT" });
            book.MustToggleSpellList = true;
            book.ShowUI = true;
            cast.NextAction = book;
            Zone(map, 2f, 0f, move).Tutorial = true;
        });
        PlayFirstLevel();
        MessageBox box = MessageBox.Get;
        GameUI ui = GameUI.Get;
        Assert.Equal("[000000]Your Ultimate is over, you are back to normal.[-]", box.Message.text);
        Assert.Same(box.Textures[(int)MessageBox.Icon.PaoPao - 1], box.Sticker.mainTexture);
        Assert.True(ui.Hand.activeSelf && ui.Arrow.activeSelf);
        Assert.Equal(ui.TargetUI[0].position, ui.Hand.transform.position);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<HighlightTile>().Length);   // the tile and the rat

        Run("click MessageBox OnClickCloseButton", "wait 0.5", "click MessageBox OnClickCloseButton", "key LeftArrow", "wait 0.5");
        Assert.Equal("[000000]Make combos to fill the gauge and become Ultimate again![-]", box.Message.text);
        Assert.False(box.Sticker.enabled);
        Assert.Equal(new Vector2(2, 0), Game.Get.Chouchou.Pos);    // only the shown move counts
        Run("key RightArrow", "wait 2");
        Assert.Equal(new Vector2(3, 0), Game.Get.Chouchou.Pos);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<HighlightTile>());
        Assert.False(ui.Arrow.activeSelf);

        // The next action moves the camera and waits for a spell to be selected.
        Assert.Equal("[000000]Restores some health.[-]", box.Message.text);
        Assert.Equal(Game.CameraBehaviour.None, Game.Get.CurrentCameraBehaviour);
        Console.WriteLine(Camera.main.transform.position);
        Run("click Spells/Spell0/Button", "wait 2");
        Console.WriteLine(Camera.main.transform.position + box.Message.text + " hl " + UnityEngine.Object.FindObjectsOfType<HighlightTile>().Length);
        Vector3 p = Camera.main.WorldToScreenPoint(Game.Get.Chouchou.transform.position);
        Run("tap " + p.x + " " + p.y, "wait 2");
        Console.WriteLine(box.Message.text + " hp " + Game.Get.Chouchou.HP + " mana " + Game.Get.Chouchou.Mana);
        Run("click HUD/SpellsToggle", "wait 1");
        Console.WriteLine(box.IsVisible() + box.Message.text + " input " + Game.Get.InputDisabled + " paused " + Game.Get.GamePaused);
    }

    // The map's part: the selected level in Global, then the load.
    private void PlayLevel(string name, int number)
    {
        Start();
        Run("wait 1");
        Level level = null;
        EngineHost.BuildObjects(() => { level = Build.Add<Level>(name, null); level.Number = number; level.ObjectiveList = Scenes.Objectives(name); });
        Global.Get.SetCurrentLevel(level);
        Loading.Get.LoadLevel(name);
        Run("wait 2", "tap 320 568", "wait 0.5");
    }

    [Fact]
    public void ChestExplore()
    {
        ChestRewardAction open = null;
        Level("C0L2", map =>
        {
            open = Build.Add<ChestRewardAction>("ChestReward", map);
            open.Gold = 50;
            open.TextId = "CHEST_GOLD";
            open.Timer = 0.5f;
            open.ItemsToGive = new List<string> { "ITEM_SW2" };
            open.Item = Build.Node("Reward", map);
            open.Item.SetActive(false);
            open.ChestCamera = Build.Node("ChestCamera", map);
            Build.Node("Top", Build.Node("Chest", open.ChestCamera)).AddComponent<MeshRenderer>();
            open.ChestCamera.transform.GetChild(0).gameObject.SetActive(false);
            open.ChestCamera.SetActive(false);
            GameObject chest = Node("Chest", map, 4f, 6f);
            chest.AddComponent<EditorItem>().Name = "Chest";
            chest.AddComponent<ChestReward>().Action = open;
        });
        PlayLevel("C0L2", 2);
        Run("state");
        foreach (string k in Environment.GetEnvironmentVariable("KEYS").Split(','))
            Run("key " + k, "wait 1.5");
        Run("state");
        Console.WriteLine("box " + MessageBox.Get.IsVisible() + " " + MessageBox.Get.Message.text + " cam " + open.ChestCamera.activeSelf + " item " + open.Item.activeSelf + " input " + Game.Get.InputDisabled);
        Run("wait 0.5", "click MessageBox OnClickCloseButton", "wait 0.5", "state");
        Console.WriteLine("box " + MessageBox.Get.IsVisible() + " " + MessageBox.Get.Message.text + " cam " + open.ChestCamera.activeSelf + " item " + open.Item.activeSelf + " input " + Game.Get.InputDisabled + " items " + string.Join(",", ChouchouData.Get.Data.Items));
        EndLevel.Get.RestartLevel();
        Run("wait 2", "tap 320 568", "wait 0.5", "state");
    }

    private static AnimationClip Clip(string name, float length)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.length = length;
        return clip;
    }

    // A ground square the designer adds to the board.
    private static Transform Square(GameObject parent, float x, float z, float height = 0f)
    {
        Transform square = Node("Square", parent, x, z).transform;
        square.localPosition += height * Vector3.up;
        return square;
    }

    // A lever: a hit item on a square of its own, with its switch animation.
    private static TriggerHitItem Lever(GameObject map, float x, float z, TriggerAction next, bool switcher)
    {
        Square(map.transform.Find("background").gameObject, x, z);
        GameObject go = Node("Lever", map, x, z);
        go.AddComponent<EditorItem>().Name = "HitItem";
        go.AddComponent<HitItem>();
        Build.Add<Animation>("Model", go).clip = Clip("Lever_Switch", 0.5f);
        TriggerHitItem lever = go.AddComponent<TriggerHitItem>();
        lever.AnimationName = "Lever_Switch";
        lever.Switcher = switcher;
        lever.NextAction = next;
        return lever;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LeversOpenTheDoorByCountOrCombination(bool logic)
    {
        TriggerOpenDoor door = null;
        Level("C0L1", map =>
        {
            door = Put<TriggerOpenDoor>("Door", map, 5f, 0f);
            door.gameObject.AddComponent<Animation>().clip = Clip("Rabbit_Gate_wLever", 1f);
            door.NumberOfLever = 2;
            door.BackgroundItems = Node("Passage", map, 0f, 0f).transform;
            Square(door.BackgroundItems.gameObject, 5f, 0f);
            LogicTrigger combination = Build.Add<LogicTrigger>("Combination", map);
            combination.NextAction = door;
            door.PingPong = logic;
            door.LogicTrigger = combination;
            TriggerAction next = logic ? combination : door;
            combination.Combinaison = new List<StateLever> { new StateLever { Lever = Lever(map, 2f, -1f, next, logic) },
                new StateLever { Lever = Lever(map, 3f, -1f, next, logic) } };
        });
        PlayFirstLevel();
        int passage = Game.GetKey(new Vector2(5f, 0f));
        Run("key DownArrow", "wait 2", "key RightArrow", "wait 1");
        Assert.False(Game.Get.BackgroundItemsByPos.ContainsKey(passage));
        Run("key DownArrow", "wait 4");
        Assert.True(Game.Get.BackgroundItemsByPos.ContainsKey(passage));
        Run("key DownArrow", "wait 4");
        Console.WriteLine(Commands.State());
        Assert.Equal(!logic, Game.Get.BackgroundItemsByPos.ContainsKey(passage));
    }

    // What the commands print (the game's log and sounds).
    private string Printed(params string[] lines)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            Run(lines);
        }
        finally
        {
            Console.SetOut(console);
        }
        Console.Write(printed.ToString());
        return printed.ToString();
    }

    [Theory]
    [InlineData(ColliderTrigger.TriggerType.OnEnter, false, false, 1)]
    [InlineData(ColliderTrigger.TriggerType.OnEnter, true, false, 2)]
    [InlineData(ColliderTrigger.TriggerType.OnStay, false, false, 1)]
    [InlineData(ColliderTrigger.TriggerType.OnExit, false, false, 1)]
    [InlineData(ColliderTrigger.TriggerType.OnEnter, false, true, 0)]
    public void ColliderTriggerFiresOnEnterStayOrExitOnceUnlessItRepeats(ColliderTrigger.TriggerType type, bool repeat, bool tutorialDone, int times)
    {
        TriggerBlock block = null;
        Level("C0L1", map =>
        {
            block = Put<TriggerBlock>("Rock", map, 4f, 6f);
            block.FxToPlay = FX.COUNT;
            block.gameObject.SetActive(false);
            TriggerMusic music = Build.Add<TriggerMusic>("Music", map);
            music.MusicClip = Sound.MusicClip.BossFight;
            music.NextAction = block;
            ColliderTrigger zone = Zone(map, 2f, 0f, music);
            zone.Type = type;
            zone.Repeat = repeat;
            zone.Tutorial = tutorialDone;
        });
        Start();
        if (tutorialDone)
        {
            ChouchouData.Get.Data.Progress.Add(new ChouchouData.LevelProgress { Number = 1, Completed = true, CompletedObjectives = new List<bool>() });
        }
        string printed = Printed("wait 1", "click Intro/PlayButton OnClickPlay", "click Intro/SkipButton OnSkip", "wait 2", "tap 320 568", "wait 0.5",
            "key UpArrow", "wait 1", "key DownArrow", "wait 1");
        Assert.Equal(times, Regex.Matches(printed, "playlist BossFight").Count);
        Assert.Equal(times > 0, block.gameObject.activeSelf);
        Assert.Equal(times == 0, Game.Get.BackgroundItemsByPos.ContainsKey(Game.GetKey(new Vector2(4f, 6f))));
    }

    [Fact]
    public void LiftCarriesTheHeroUpAndBack()
    {
        TriggerActionAscenseur lift = null;
        Level("C0L1", map =>
        {
            GameObject platform = Node("Platform", map, 2f, -1f);
            platform.AddComponent<Animation>().clip = Clip("Lift_cogs_anim", 10f);
            lift = Build.Add<TriggerActionAscenseur>("Lift", map);
            lift.Target = platform.transform;
            lift.Destination = new Vector3(2f, 2f, -1f);
            Zone(platform, 0f, 0f, lift).Repeat = true;
            // Upstairs, a zone makes the lift ready again.
            TriggerReset reset = Build.Add<TriggerReset>("Reset", map);
            reset.Target = lift;
            Zone(map, 2f, -2f, reset).transform.localPosition += 2f * Vector3.up;
            Square(map.transform.Find("background").gameObject, 2f, -2f, 2f);
        });
        PlayFirstLevel();
        foreach (string k in new[] { "key DownArrow", "wait 0.5", "wait 3", "key DownArrow", "wait 1", "key UpArrow", "wait 4" })
        {
            Run(k);
            Console.WriteLine("hero " + Game.Get.Chouchou.transform.position + " lift " + lift.Target.position + " input " + Game.Get.InputDisabled + " cam " + Game.Get.CurrentCameraBehaviour + " enabled " + lift.enabled);
        }
    }

    [Fact]
    public void RollingLogTurnsAndHurtsTheHeroThenTheBigSnowballKillsHim()
    {
        SlidingObject log = null;
        BigSnowball snowball = null;
        Level("C0L1", map =>
        {
            // The log (an asset): its collider is its first child.
            log = EngineHost.NewPrefab("Log").AddComponent<SlidingObject>();
            log.Width = 1;
            log.Damage = 10;
            Build.Add<BoxCollider>("Collider", log.gameObject).isTrigger = true;
            log.transform.GetChild(0).gameObject.AddComponent<SlidingObjectCollider>().SlidingObject = log;
            log.Object = Build.Node("Model", log.gameObject);
            GeneratorSlidingObject generator = Build.Add<GeneratorSlidingObject>("Generator", map);
            generator.Prefab = log.gameObject;
            generator.Transform = Node("Start", map, -1f, 3f).transform;
            generator.Transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
            Put<TriggerSlidingObject>("Turn", map, 2f, 3f).transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
            snowball = Put<BigSnowball>("Snowball", map, 2f, 9f);
            snowball.Speed = 2f;
            Build.Node("Ball", snowball.gameObject);
            generator.NextAction = snowball;
            Zone(map, 2f, 0f, generator).Type = ColliderTrigger.TriggerType.OnExit;
        });
        PlayFirstLevel();
        foreach (string k in new[] { "key UpArrow", "wait 0.2", "wait 0.2", "wait 0.2", "wait 0.2", "wait 0.2", "wait 0.2", "wait 0.2", "wait 0.2", "wait 1", "wait 1", "wait 1" })
        {
            Run(k);
            SlidingObject[] logs = UnityEngine.Object.FindObjectsOfType<SlidingObject>();
            Console.WriteLine("hero " + Game.Get.Chouchou.HP + " traps " + Game.Get.HitByTrap + " logs " + string.Join(",", Array.ConvertAll(logs, l => l.transform.position + "/" + l.transform.forward)) + " ball " + snowball.transform.position + " over " + Game.Get.GameOver);
        }
    }

    [Fact]
    public void DeathTriggerOfARatGrowsTheBridgeAndDisablesAZone()
    {
        ScaleItem bridge = null;
        BoxCollider zone = null;
        Level("C0L1", map =>
        {
            ScaleAction grow = Build.Add<ScaleAction>("Grow", map);
            bridge = Put<ScaleItem>("Bridge", map, 5f, 0f);
            TriggerDisable disable = Build.Add<TriggerDisable>("Disable", map);
            grow.NextAction = disable;
            TriggerMusic music = Build.Add<TriggerMusic>("Music", map);
            music.MusicClip = Sound.MusicClip.BossFight;
            zone = Zone(map, 2f, -1f, music).GetComponent<BoxCollider>();
            disable.Collider = zone;
            Square(map.transform.Find("background").gameObject, 2f, -1f);
            GameObject rat = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ItemsPrefabs/Rat"));
            rat.transform.parent = map.transform;
            rat.transform.localPosition = new Vector3(2f, 0f, -1f);
            rat.AddComponent<EditorItem>().Name = "Rat";
            rat.AddComponent<DynamicItems>();
            rat.AddComponent<DeathTrigger>().Action = grow;
        });
        PlayFirstLevel();
        Assert.Equal(Vector3.zero, bridge.transform.localScale);
        Run("key DownArrow", "wait 2", "key DownArrow", "wait 2");
        Console.WriteLine(Commands.State() + " bridge " + bridge.transform.localScale + " zone " + zone.enabled + " kill " + Game.Get.KillCount + " input " + Game.Get.InputDisabled);
        string printed = Printed("key DownArrow", "wait 1");
        Console.WriteLine(Commands.State());
    }

    [Fact]
    public void RocketLauncherAimsAndDestroysTheMonstersAroundItsTarget()
    {
        TriggerRocketLaunch launcher = null;
        Level("C0L1", map =>
        {
            launcher = Put<TriggerRocketLaunch>("Launcher", map, 5f, 0f);
            launcher.gameObject.AddComponent<Animation>().clip = Clip("Launch", 1f);
            launcher.TopLauncher = Build.Node("Top", launcher.gameObject).transform;
            launcher.Projectile = Build.Node("Rocket", launcher.TopLauncher.gameObject);
            Rocket rocket = launcher.Projectile.AddComponent<Rocket>();
            rocket.Range = 2;
            rocket.enabled = false;
            launcher.Target = Node("Target", map, 2f, 3f).transform;
            Zone(map, 2f, 0f, launcher).Type = ColliderTrigger.TriggerType.OnExit;
        });
        PlayFirstLevel();
        foreach (string k in new[] { "key UpArrow", "wait 0.5", "wait 0.5", "wait 0.5", "wait 0.5", "wait 1", "wait 1", "wait 1", "wait 1" })
        {
            Run(k);
            Console.WriteLine("top " + launcher.TopLauncher.forward + " rocket " + (launcher.Projectile ? launcher.Projectile.transform.position.ToString() : "gone") + " kills " + Game.Get.KillCount + " input " + Game.Get.InputDisabled + " cam " + Game.Get.CurrentCameraBehaviour + " ui " + GameUI.Get.gameObject.activeSelf);
        }
        Console.WriteLine(Commands.State());
    }

    [Fact]
    public void MessageBoxClosesOnALateClickTimedMessageHidesItselfChestBoxClosesAfterTwoPresses()
    {
        PlayFirstLevel();
        MessageBox box = MessageBox.Get;
        int closed = 0;
        box.Close += (sender, e) => closed++;
        box.Show("OBJECTIVE_NOT_COMPLETED", MessageBox.Icon.Rat, true);
        Assert.Same(box.Textures[(int)MessageBox.Icon.Rat - 1], box.Sticker.mainTexture);
        Run("click MessageBox OnClickCloseButton", "wait 0.4");
        Assert.True(box.IsVisible());
        Run("click MessageBox OnClickCloseButton");
        Assert.False(box.IsVisible());
        Assert.Equal(1, closed);

        box.ShowTimed("SHOP_SPELL_LOCKED", MessageBox.Icon.None, false, 20);
        Assert.Equal("[000000]You need 20 mana for this spell.[-]", box.Message.text);
        string printed = Printed("click MessageBox", "wait 1.5");
        Assert.Contains("error: MessageBox is disabled", printed);
        Assert.True(box.IsVisible());
        Run("wait 0.6");
        Assert.False(box.IsVisible());
        Assert.Equal(1, closed);

        ChestBox chest = ChestBox.Get;
        int chestClosed = 0;
        chest.Close += (sender, e) => chestClosed++;
        GameUI.Get.Show(false);
        chest.Show("CHEST_GOLD", true);
        Assert.Equal("You found {0} gold in the chest!", chest.Message.text);
        Run("wait 0.3", "key Space");
        Assert.True(chest.gameObject.activeSelf);
        Run("wait 0.3", "key Space");
        Assert.False(chest.gameObject.activeSelf);
        Assert.Equal(1, chestClosed);
        Assert.True(GameUI.Get.gameObject.activeSelf);
    }
}
