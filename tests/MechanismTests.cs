// Tutorials, messages, chests and the level mechanisms, played in the player's levels through its commands: the tutorial
// in C0L1, the message zone, chest and levers in C0L2, the lift, death trigger and rocket launcher in C0L3, the rolling log
// and snowball in C1L1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MechanismTests : PlayerTest
{
    // A new player skips the intro and lands in the first level, C0L1 (hero at 2,0; a rat at 2,3), then skips the hero's
    // birth there: the tutorial begins.
    private void PlayFirstLevel()
    {
        Start();
        Run("wait 1", "click Intro/PlayButton", "click Intro/SkipButton", "wait 2", "tap 320 568", "wait 0.5", "click IntroSkip", "wait 0.5");
    }

    // The map's part: the chosen level in Global, then the load.
    private void PlayLevel(string name, int number)
    {
        Level level = null;
        EngineHost.BuildObjects(() => { level = Build.Add<Level>(name, null); level.Number = number; level.ObjectiveList = Scenes.Objectives(name); });
        Global.Get.SetCurrentLevel(level);
        Loading.Get.LoadLevel(name);
        Run("wait 2", "tap 320 568", "wait 0.5");
    }

    [Fact]
    public void TutorialShowsItsMessagesThenWaitsForTheMoveTheSpellAndTheBook()
    {
        PlayFirstLevel();
        MessageBox box = MessageBox.Get;
        GameUI ui = GameUI.Get;
        Assert.Equal("[000000]This is your health: the rat ahead hits back when you fight it.[-]", box.Message.text);
        Assert.Same(box.Textures[(int)MessageBox.Icon.PaoPao - 1], box.Sticker.mainTexture);
        Assert.False(ui.gameObject.activeSelf);
        Assert.Equal(ui.TargetUI[0].position, ui.Hand.transform.position);
        Assert.True(ui.Hand.activeSelf && ui.Arrow.activeSelf);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<HighlightTile>().Length);   // the tile and the rat

        // The last message stays until the shown move; another move does nothing.
        Run("click MessageBox", "wait 0.5", "click MessageBox", "key LeftArrow", "wait 0.5");
        Assert.Equal("[000000]Step right to line up three coins and collect them.[-]", box.Message.text);
        Assert.False(box.Sticker.enabled);
        Assert.Equal(new Vector2(2, 0), Game.Get.Chouchou.Pos);
        Run("key RightArrow", "wait 2");
        Assert.Equal(new Vector2(3, 0), Game.Get.Chouchou.Pos);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<HighlightTile>());
        Assert.False(ui.Arrow.activeSelf);

        // The camera goes to its target; selecting the spell ends the action and the camera comes back.
        Assert.Equal("[000000]Tap the heal spell to select it.[-]", box.Message.text);
        Assert.Equal(new Vector3(2f, 9f, 4f), Camera.main.transform.position);
        Run("click Spells/Spell0/Button", "wait 2");
        Assert.Equal(new Vector3(3f, 9f, 0f), Camera.main.transform.position);
        Assert.Equal("[000000]Now tap the hero to heal him.[-]", box.Message.text);
        Run("tap 320 568", "wait 2");   // on the hero's square, under the camera
        Assert.Equal(10, Game.Get.Chouchou.Mana);
        Assert.Equal("[000000]Open the spell book to see all your spells.[-]", box.Message.text);
        Run("click HUD/SpellsToggle", "wait 0.5");
        Assert.False(box.IsVisible());
    }

    // C0L2: the message zone right of the hero; the box takes no click in its first 0.4 seconds.
    [Fact]
    public void MessageBoxClosesOnlyOnALateClick()
    {
        Start();
        PlayLevel("C0L2", 2);
        Run("key RightArrow", "wait 0.5");
        MessageBox box = MessageBox.Get;
        int closed = 0;
        box.Close += (sender, e) => closed++;
        Assert.True(box.IsVisible());
        Run("click MessageBox", "wait 0.3");
        Assert.True(box.IsVisible());
        Run("click MessageBox");
        Assert.False(box.IsVisible());
        Assert.Equal(1, closed);
    }

    // C0L2: the chest below the hero with its reward; a zone for the chest fires while the chest is closed.
    [Fact]
    public void ChestOpensWhenDestroyedGivesItsRewardAndIsABushOnReplay()
    {
        Start();
        PlayLevel("C0L2", 2);
        ChestRewardAction open = GameObject.Find("ChestReward").GetComponent<ChestRewardAction>();
        string printed = Printed("key DownArrow", "wait 0.5");
        Assert.Contains("playlist BossFight", printed);
        Assert.Contains("play SFX_Event_OpenChest", printed);
        Assert.True(open.ChestCamera.activeSelf && open.Item.activeSelf);
        Assert.False(MessageBox.Get.IsVisible());   // while the lid opens
        Run("wait 1");
        Assert.Equal(145f, Vector3.Angle(Vector3.forward, open.ChestCamera.transform.Find("Chest/Top").forward), 1);
        Assert.Equal("[000000]You found 50 gold in the chest![-]", MessageBox.Get.Message.text);
        Assert.True(Game.Get.InputDisabled);
        Assert.True(ChouchouData.Get.FindLevelProgress(2).OpenedChest);

        Run("click MessageBox", "wait 0.5");
        Assert.False(open.ChestCamera.activeSelf || open.Item.activeSelf || Game.Get.InputDisabled);
        Assert.Equal(50, ChouchouData.Get.Data.Gold);
        Assert.Contains("ITEM_SW2", ChouchouData.Get.Data.Items);

        printed = Printed("click HUD/PauseButton", "click PauseMenu/RestartButton", "click YesNoDialog/Panel/Yes", "wait 2", "tap 320 568", "wait 0.5");
        Assert.Equal("Bush", Game.Get.ItemsByPos[Game.GetKey(new Vector2(2, -1))].Name);
        Assert.Equal("Bush", Game.Get.ItemsByPos[Game.GetKey(new Vector2(4, 6))].Name);   // the level file's chest too
        Assert.DoesNotContain("playlist BossFight", printed + Printed("key DownArrow", "wait 1"));
    }

    // C0L2: a message on the way, then the two levers right of the chest open the door right of the board following
    // their combination; the second lever again closes it.
    [Fact]
    public void LeversOpenTheDoorFollowingTheirCombination()
    {
        Start();
        PlayLevel("C0L2", 2);
        int passage = Game.GetKey(new Vector2(5f, 0f));
        Run("key RightArrow", "wait 1");
        Assert.Equal("[000000]The levers below open the door on the right, if you pull them in the right order.[-]", MessageBox.Get.Message.text);
        Run("click MessageBox", "wait 0.5", "key DownArrow", "wait 2", "key RightArrow", "wait 1");
        Assert.False(Game.Get.BackgroundItemsByPos.ContainsKey(passage));
        Assert.Contains("SFX_LargeDoorLifting", Printed("key DownArrow", "wait 4"));
        Assert.True(Game.Get.BackgroundItemsByPos.ContainsKey(passage));
        Assert.False(Game.Get.InputDisabled);
        Run("key DownArrow", "wait 4");
        Assert.False(Game.Get.BackgroundItemsByPos.ContainsKey(passage));
    }

    // C0L3: the lift below the hero goes up to a floor at height 2; a zone upstairs makes it ready to go back.
    [Fact]
    public void LiftCarriesTheHeroUpAndBack()
    {
        Start();
        PlayLevel("C0L3", 3);
        Transform hero = Game.Get.Chouchou.transform;
        Assert.Contains("SFX_Lift_Up", Printed("key DownArrow", "wait 3"));
        Assert.Equal(new Vector3(2f, 2f, -1f), hero.position);
        Run("key DownArrow", "wait 1");
        Assert.Equal(new Vector3(2f, 2f, -2f), hero.position);
        Assert.Contains("SFX_Lift_Down", Printed("key UpArrow", "wait 4"));
        Assert.Equal(new Vector3(2f, 0f, -1f), hero.position);
        Run("key UpArrow", "wait 1");
        Assert.Equal(new Vector2(2f, 0f), Game.Get.Chouchou.Pos);
    }

    // C1L1: a log rolls in along row 3, turns down column 2 onto the hero, then rolls off the board; a big snowball follows.
    [Fact]
    public void RollingLogTurnsAndHurtsTheHeroThenTheBigSnowballKillsHim()
    {
        Start();
        PlayLevel("C1L1", 5);
        Run("key UpArrow", "wait 0.8");
        SlidingObject rolling = UnityEngine.Object.FindObjectsOfType<SlidingObject>()[0];
        Assert.Equal(new Vector3(0f, 0f, -1f), rolling.transform.forward);
        Assert.Equal(25f, Game.Get.Chouchou.HP);
        Run("wait 0.4");
        Assert.Equal(25f - 10f * 100f / 104f, Game.Get.Chouchou.HP, 3);
        Assert.Equal(1, Game.Get.HitByTrap);
        // The shake ends with the log, and the camera is back in its place over the hero.
        float reach = CameraShake3D.Get.shakeAmount;
        while (CameraShake3D.Get.shakeTime > 0)
        {
            reach = CameraShake3D.Get.shakeAmount;
            EngineHost.Step();
        }
        EngineHost.Step();
        Vector3 place = Game.Get.Chouchou.transform.position + new Vector3(0f, Game.Get.DistanceCamera, Game.Get.CamOffset);
        Assert.InRange((Camera.main.transform.position - place).magnitude, 0f, 0.2f * reach);
        Run("wait 0.3");
        Assert.False(rolling.gameObject.activeSelf);
        Assert.False(Game.Get.GameOver);
        Assert.Contains("SFX_Chouchou_Death", Printed("wait 2"));
        Assert.True(Game.Get.GameOver);
        Assert.Equal(0f, Game.Get.Chouchou.HP);
    }

    // C1L1: off the log's path and out of the snowball's way at (4,1) the hero escapes it and walks up to the door.
    [Fact]
    public void BigSnowballIsEscapedOutOfItsWayAndTheLevelEnds()
    {
        Start();
        PlayLevel("C1L1", 5);
        Run("key RightArrow", "wait 0.6", "key RightArrow", "wait 0.6", "key UpArrow", "wait 6");
        Assert.Equal(new Vector2(4f, 1f), Game.Get.Chouchou.Pos);
        Assert.False(Game.Get.GameOver);
        Run("key UpArrow", "wait 1", "key UpArrow", "wait 1", "key UpArrow", "wait 1", "key UpArrow", "wait 1", "key UpArrow", "wait 1",
            "key LeftArrow", "wait 1", "key LeftArrow", "wait 8");
        Assert.Equal(25f, Game.Get.Chouchou.HP);
        Assert.True(EndLevel.Get.gameObject.activeSelf);
    }

    // C0L3: the designer's rat below (4,0): its death grows the bridge and disables the zone on its square.
    [Fact]
    public void DeathTriggerOfARatGrowsTheBridgeAndDisablesAZone()
    {
        Start();
        PlayLevel("C0L3", 3);
        Transform bridge = GameObject.Find("Bridge").transform;
        Assert.Equal(Vector3.zero, bridge.localScale);
        Run("key RightArrow", "wait 1", "key RightArrow", "wait 1", "key DownArrow", "wait 2", "key DownArrow", "wait 1");
        Assert.Equal(1, Game.Get.KillCount);
        Assert.True(bridge.localScale.x > 0f && bridge.localScale.x < 1f);
        Run("wait 1");
        Assert.Equal(Vector3.one, bridge.localScale);
        Assert.DoesNotContain("playlist BossFight", Printed("key DownArrow", "wait 1"));
        Assert.Equal(new Vector2(4f, -1f), Game.Get.Chouchou.Pos);
    }

    // C0L3: the launcher right of the board fires at the rat (3,1) when the hero steps left.
    [Fact]
    public void RocketLauncherAimsAndDestroysTheMonstersAroundItsTarget()
    {
        Start();
        PlayLevel("C0L3", 3);
        TriggerRocketLaunch launcher = GameObject.Find("Launcher").GetComponent<TriggerRocketLaunch>();
        Assert.Contains("SFX_KingBling_RocketLaunch", Printed("key LeftArrow", "wait 1.5"));
        Assert.True((new Vector3(-2f, 0f, 1f).normalized - launcher.TopLauncher.forward).magnitude < 1e-4f);
        Assert.False(GameUI.Get.gameObject.activeSelf);
        Run("wait 1");
        Assert.Equal(1, Game.Get.KillCount);
        Assert.Equal(Game.CameraBehaviour.FollowTarget, Game.Get.CurrentCameraBehaviour);
        Run("wait 2");
        Assert.True(launcher.Projectile == null);
        Assert.True(GameUI.Get.gameObject.activeSelf);
        Assert.False(Game.Get.InputDisabled);
    }
}
