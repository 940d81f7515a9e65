// Tutorials, messages, chests and the level mechanisms: the designer's objects are added to a level as its scene would
// hold them (inside the scene's build), then the level is played through the player's commands.
using System;
using System.Collections.Generic;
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
        Assert.False(box.IsVisible());
        Assert.False(Game.Get.InputDisabled);
        Console.WriteLine(Camera.main.transform.position);
    }

    // The map's part: the selected level in Global, then the load.
    private void PlayLevel(string name, int number)
    {
        Start();
        Run("wait 1");
        Level level = null;
        EngineHost.BuildObjects(() => { level = Build.Add<Level>(name, null); level.Number = number; level.ObjectiveList = Scenes.Objectives(); });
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
    private static Transform Square(GameObject parent, float x, float z)
    {
        return Node("Square", parent, x, z).transform;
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
}
