// Cutscenes and the two bosses: the designer's rigs are added to a level as its scene would hold them (inside the
// scene's build), then the level is played through the player's commands.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class BossTests : PlayerTest
{
    private GameObject mMap, mUI;

    // The level's scene as the player builds it, plus the designer's objects under "Map" and "UI Root".
    private void Level(string name, Action place)
    {
        EngineHost.RegisterScene(name, () =>
        {
            LevelScene.Build(name);
            mMap = GameObject.Find("Map");
            mUI = GameObject.Find("UI Root");
            place();
        });
    }

    // A new player skips the start screen's intro and lands in the first level, C0L1.
    private void PlayFirstLevel()
    {
        Start();
        Commands.Find("Intro").GetComponent<LoadNextScene>().FirstLevel.ObjectiveList.Add(new Objective { Type = Objective.ObjectiveType.LimitedMoves, Value = 20 });
        Run("wait 1", "click Intro/PlayButton", "click Intro/SkipButton", "wait 2");
    }

    private static GameObject Node(string name, GameObject parent, float x = 0f, float z = 0f, bool active = true)
    {
        GameObject go = Build.Node(name, parent);
        go.transform.localPosition = new Vector3(x, 0f, z);
        go.SetActive(active);
        return go;
    }

    private static Animation Anim(GameObject go, string clip, float length, WrapMode wrap = WrapMode.Default)
    {
        Animation animation = go.AddComponent<Animation>();
        animation.playAutomatically = false;
        animation.clip = new AnimationClip { name = clip, length = length, wrapMode = wrap };
        animation.AddClip(animation.clip, clip);
        return animation;
    }

    // A cutscene: its camera path (seconds long) and the dialogs its path's event point shows one second in.
    private static CutsceneAction Cutscene(GameObject parent, float seconds, bool pingPong, params string[] dialogs)
    {
        GameObject go = Node("Cutscene", parent);
        CameraPathAnimator path = go.AddComponent<CameraPathAnimator>();
        path.duration = seconds;
        path.animationMode = pingPong ? CameraPathAnimator.AnimationModes.PingPong : CameraPathAnimator.AnimationModes.Once;
        if (dialogs.Length > 0)
        {
            path.eventPoints.Add(new CameraPathAnimator.EventPoint { time = 1f, message = "ShowDialog", argument = dialogs.Length });
        }
        CutsceneAction cutscene = go.AddComponent<CutsceneAction>();
        cutscene.PingPong = pingPong;
        cutscene.Dialogs = new List<CutsceneMessage>();
        foreach (string id in dialogs)
        {
            cutscene.Dialogs.Add(new CutsceneMessage { TextId = id, Icon = MessageBox.Icon.ShaoLu });
        }
        return cutscene;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void IntroCutsceneAndBalloonPlayOutOrAreSkipped(bool skip)
    {
        IntroAction intro = null;
        CutsceneAction cutscene = null;
        GoalShip balloon = null;
        Level("C0L1", () =>
        {
            intro = Node("IntroCamera", mMap).AddComponent<IntroAction>();
            Anim(intro.gameObject, "Intro", 4f);
            intro.gameObject.AddComponent<Camera>().enabled = false;
            intro.Egg = Node("Egg", mMap, 2f, 0f, false);
            intro.Egg.transform.localScale = Vector3.zero;
            Anim(intro.Egg, "Egg_Hatch", 1f);
            intro.Bang = Node("Bang", mMap, 2f, 0f, false);
            intro.LightFx = Node("LightFx", mMap, 2f, 0f, false);
            intro.IntroLight = Node("IntroLight", mMap, active: false);
            intro.MainLight = Node("MainLight", mMap);
            intro.SkipButton = Build.OnClick(Build.Button("IntroSkip", mUI), intro, "SkipCutscene");
            intro.SkipButton.SetActive(false);
            cutscene = Cutscene(mMap, 3f, false, "FIGHT_SL_4", "FIGHT_SL_5");
            intro.NextAction = cutscene;
            cutscene.NextAction = Build.Add<TriggerMusic>("Music", mMap);
            ((TriggerMusic)cutscene.NextAction).MusicClip = Sound.MusicClip.BossFight;

            balloon = Node("Balloon", mMap, 3f, 0f).AddComponent<GoalShip>();
            balloon.GetComponent<BoxCollider>().isTrigger = true;
            balloon.GetComponent<BoxCollider>().center = 0.5f * Vector3.up;
            balloon.gameObject.AddComponent<Camera>().enabled = false;
            Node("Flag", balloon.gameObject);
            balloon.CameraAnimation = Anim(Node("BalloonCamera", balloon.gameObject), "Balloon_Camera", 3f);
            balloon.ShipAnimation = Anim(Node("Ship", mMap, 3f, 0f), "Balloon_Fly", 2f);
            balloon.ShipPosition = Node("Basket", balloon.ShipAnimation.gameObject).transform;
            balloon.SkipButton = Build.OnClick(Build.Button("BalloonSkip", mUI), balloon, "SkipCutScene");
            balloon.SkipButton.SetActive(false);
        });
        PlayFirstLevel();
        // The intro (2 s in): the egg has burst, the hero is not born yet; no HUD, no input.
        Assert.True(intro.Egg.activeSelf && intro.Bang.activeSelf && intro.SkipButton.activeSelf && intro.IntroLight.activeSelf);
        Assert.False(Game.Get.Chouchou.gameObject.activeSelf || GameUI.Get.gameObject.activeSelf);
        Assert.True(Game.Get.InputDisabled);
        string printed;
        if (skip)
        {
            printed = Printed("click IntroSkip", "wait 0.5", "click SkipCutscene");
        }
        else
        {
            Run("wait 0.5");
            Assert.True(Game.Get.Chouchou.gameObject.activeSelf);
            Assert.False(Game.Get.CutscenePlaying);
            // The intro's end hands on to the cutscene: its path plays, the skip button shows, HUD and input stay off.
            Run("wait 1.6");
            Assert.False(intro.Egg.activeSelf || intro.SkipButton.activeSelf || GameUI.Get.gameObject.activeSelf);
            Assert.True(Game.Get.CutscenePlaying && SkipCutscene.Get.gameObject.activeSelf && Game.Get.InputDisabled);
            // At its event the path waits for the dialogs.
            Run("wait 4");
            Assert.Equal("[000000]You will not escape my crystals![-]", MessageBox.Get.Message.text);
            Run("click MessageBox", "wait 1");
            Assert.Equal("[000000]Enough! Feel my true power![-]", MessageBox.Get.Message.text);
            printed = Printed("click MessageBox", "wait 1.5");
            Assert.True(Game.Get.CutscenePlaying);
            printed += Printed("wait 0.6");
        }
        // Its end hands on to the next action and gives back HUD and input.
        Assert.Contains("playlist BossFight", printed);
        Assert.False(Game.Get.CutscenePlaying || Game.Get.InputDisabled || SkipCutscene.Get.gameObject.activeSelf || MessageBox.Get.IsVisible());
        Assert.True(Game.Get.Chouchou.gameObject.activeSelf && GameUI.Get.gameObject.activeSelf);

        // With an objective done (under 20 moves), the balloon takes off, gives its spell and ends the chapter.
        Run("tap 320 568", "key RightArrow", "wait 1");
        Assert.True(balloon.SkipButton.activeSelf && Game.Get.InputDisabled && Global.Get.ContentComplete);
        Assert.False(GameUI.Get.gameObject.activeSelf);
        Assert.Contains("SPELL_FIREBOLT", ChouchouData.Get.Data.Items);
        if (skip)
        {
            Run("click BalloonSkip");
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
    private Level PlayLevel(string name, int number, params Objective[] objectives)
    {
        Start();
        Run("wait 1");
        Level level = null;
        EngineHost.BuildObjects(() => { level = Build.Add<Level>(name, null); level.Number = number; level.ObjectiveList = objectives.Length > 0 ? new List<Objective>(objectives) : Scenes.Objectives(name); });
        Global.Get.SetCurrentLevel(level);
        Loading.Get.LoadLevel(name);
        Run("wait 2", "tap 320 568");
        return level;
    }

    // A trigger zone on a square of its own below the board (the designer's cube).
    private ColliderTrigger Zone(float x, float z, TriggerAction action)
    {
        Node("Square", mMap.transform.Find("background").gameObject, x, z);
        ColliderTrigger zone = Node("Zone", mMap, x, z).AddComponent<ColliderTrigger>();
        zone.GetComponent<BoxCollider>().isTrigger = true;
        zone.GetComponent<BoxCollider>().center = 0.5f * Vector3.up;
        zone.Action = action;
        return zone;
    }

    // An item the designer puts on a square of its own.
    private GameObject Item(string name, float x, float z)
    {
        Node("Square", mMap.transform.Find("background").gameObject, x, z);
        GameObject item = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ItemsPrefabs/" + name));
        item.transform.parent = mMap.transform;
        item.transform.localPosition = new Vector3(x, 0f, z);
        item.AddComponent<EditorItem>().Name = name;
        item.AddComponent<DynamicItems>();
        return item;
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
        Assert.Equal("[000000]FIGHT_KB_END_1[-]", MessageBox.Get.Message.text);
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
        Assert.All(sl.Pipes, pipes => Assert.True(pipes.BrokenPipes[0].activeSelf && !pipes.Pipes[0].activeSelf));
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
