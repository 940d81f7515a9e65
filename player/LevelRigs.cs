// The designer's objects of the levels (tutorials, mechanisms, cutscenes, bosses), built into a level's scene as it
// loads, under "Map" and "UI Root"; the squares they need are in the level's Levels/*.xml. The hero starts at (2,0).
using System.Collections.Generic;
using UnityEngine;
using B = Build;

public static class LevelRigs
{
    private static GameObject sMap, sUI;

    public static void Build(string levelName)
    {
        sMap = GameObject.Find("Map");
        sUI = GameObject.Find("UI Root");
        switch (levelName)
        {
            case "C0L1": Intro(Tutorials()); break;
            case "C0L2": Chest(); Levers(); break;
            case "C0L3": Lift(); DeathTrigger(); RocketLauncher(); break;
            case "C0L4": KingBlingFight(); Balloon(4f, 6f); break;
            case "C1L1": RollingLog(); break;
            case "C1L2": StoryCutscene(); break;
            case "C1L3": ShaoLuFight(); break;
        }
    }

    private static GameObject Node(string name, GameObject parent, float x = 0f, float z = 0f, bool active = true)
    {
        GameObject go = B.Node(name, parent);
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

    private static void Event(Animation animation, float time, string function)
    {
        animation.clip.AddEvent(new AnimationEvent { time = time, functionName = function });
    }

    // A trigger cube on a square.
    private static ColliderTrigger Zone(float x, float z, TriggerAction action, ColliderTrigger.TriggerType type = ColliderTrigger.TriggerType.OnEnter)
    {
        ColliderTrigger zone = Node("Zone", sMap, x, z).AddComponent<ColliderTrigger>();
        zone.GetComponent<BoxCollider>().isTrigger = true;
        zone.GetComponent<BoxCollider>().center = 0.5f * Vector3.up;
        zone.Action = action;
        zone.Type = type;
        return zone;
    }

    // An item the designer puts on a square.
    private static GameObject Item(string name, float x, float z)
    {
        GameObject item = (GameObject)Object.Instantiate(Resources.Load("ItemsPrefabs/" + name));
        item.transform.parent = sMap.transform;
        item.transform.localPosition = new Vector3(x, 0f, z);
        item.AddComponent<EditorItem>().Name = name;
        item.AddComponent<DynamicItems>();
        return item;
    }

    private static TriggerMusic Music()
    {
        TriggerMusic music = B.Add<TriggerMusic>("Music", sMap);
        music.MusicClip = Sound.MusicClip.BossFight;
        return music;
    }

    // A hit item with the clip its model plays when hit.
    private static T Hit<T>(float x, float z, string clip, float length) where T : TriggerHitItem
    {
        GameObject go = Item("HitItem", x, z);
        go.AddComponent<HitItem>();
        Anim(Node("Model", go), clip, length);
        T hit = go.AddComponent<T>();
        hit.AnimationName = clip;
        return hit;
    }

    // A lever: a hit item with its switch animation that sets off the next action.
    private static TriggerHitItem Lever(float x, float z, TriggerAction next, bool switcher = false)
    {
        TriggerHitItem lever = Hit<TriggerHitItem>(x, z, "Lever_Switch", 0.5f);
        lever.Switcher = switcher;
        lever.NextAction = next;
        return lever;
    }

    // A cutscene: its camera path (seconds long) and the dialogs its path's event point shows one second in.
    private static CutsceneAction Cutscene(float seconds, bool pingPong, params string[] dialogs)
    {
        GameObject go = Node("Cutscene", sMap);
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

    private static void Point(CutsceneAction cutscene, float time, string message, GameObject target = null)
    {
        cutscene.GetComponent<CameraPathAnimator>().eventPoints.Add(new CameraPathAnimator.EventPoint { time = time, message = message, target = target });
    }

    private static TutorialAction Tutorial(TutorialAction next, params TutorialMessage[] messages)
    {
        TutorialAction t = B.Add<TutorialAction>("Tutorial", sMap);
        t.Messages = new List<TutorialMessage>(messages);
        t.Directions = new List<Vector2>();
        t.TilesToHighlight = new List<Transform>();
        t.ItemToHighlight = new List<ItemType>();
        t.ShowUI = true;
        t.NextAction = next;
        return t;
    }

    // ---- C0L1 ----

    // The hero's birth: the egg grows, bursts, the hero shows; the skip button ends it. It hands on to the tutorial.
    private static void Intro(TriggerAction next)
    {
        IntroAction intro = Node("IntroCamera", sMap).AddComponent<IntroAction>();
        Anim(intro.gameObject, "Intro", 4f);
        intro.gameObject.AddComponent<Camera>().enabled = false;
        intro.Egg = Node("Egg", sMap, 2f, 0f, false);
        intro.Egg.transform.localScale = Vector3.zero;
        Anim(intro.Egg, "Egg_Hatch", 1f);
        intro.Bang = Node("Bang", sMap, 2f, 0f, false);
        intro.LightFx = Node("LightFx", sMap, 2f, 0f, false);
        intro.IntroLight = Node("IntroLight", sMap, active: false);
        intro.MainLight = Node("MainLight", sMap);
        intro.SkipButton = B.OnClick(B.Button("IntroSkip", sUI), intro, "SkipCutscene");
        intro.SkipButton.SetActive(false);
        intro.NextAction = next;
    }

    // The move right (the tile and the rat highlighted), then select the heal spell (the camera looks ahead), cast it on
    // the hero's square, open the book.
    private static TutorialAction Tutorials()
    {
        TutorialAction book = Tutorial(null, new TutorialMessage { TextId = "TUTO_C0L1_5" });
        book.MustToggleSpellList = true;
        TutorialAction cast = Tutorial(book, new TutorialMessage { TextId = "TUTO_C0L1_4" });
        cast.MustCastSpell = SpellName.SPELL_HEAL;
        TutorialAction select = Tutorial(cast, new TutorialMessage { TextId = "TUTO_C0L1_3", TargetUI = GameUI.UITarget.FirstSpell });
        select.MustSelectSpell = true;
        select.CameraTarget = Node("Target", sMap, 2f, 4f);
        TutorialAction move = Tutorial(select, new TutorialMessage { TextId = "TUTO_C0L1_1", Icon = MessageBox.Icon.PaoPao, TargetUI = GameUI.UITarget.HP },
            new TutorialMessage { TextId = "TUTO_C0L1_2", Icon = MessageBox.Icon.Chouchou });
        move.ShowUI = false;
        move.Directions.Add(Game.Right);
        move.ItemToHighlight.Add(ItemType.Monster);
        move.TilesToHighlight.Add(Node("Tile", sMap, 3f, 0f).transform);
        return move;
    }

    // ---- C0L2 ----

    // The chest below the hero with its reward (shown by the chest camera); leaving the start square while the chest is
    // closed plays the fight music.
    private static void Chest()
    {
        ChestRewardAction open = B.Add<ChestRewardAction>("ChestReward", sMap);
        open.Gold = 50;
        open.TextId = "CHEST_GOLD";
        open.Timer = 0.5f;
        open.ItemsToGive = new List<string> { "ITEM_SW2" };
        open.Item = Node("Reward", sMap, active: false);
        open.ChestCamera = Node("ChestCamera", sMap, active: false);
        B.Node("Top", Node("Chest", open.ChestCamera, active: false));
        GameObject chest = Node("Chest", sMap, 2f, -1f);
        chest.AddComponent<EditorItem>().Name = "Chest";
        chest.AddComponent<ChestReward>().Action = open;
        Zone(2f, 0f, Music(), ColliderTrigger.TriggerType.OnExit).Chest = true;
    }

    // Two levers right of the chest open the door right of the board, following their combination; a message on the way.
    private static void Levers()
    {
        TriggerOpenDoor door = Node("Door", sMap, 5f, 0f).AddComponent<TriggerOpenDoor>();
        Anim(door.gameObject, "Rabbit_Gate_wLever", 1f);
        door.NumberOfLever = 2;
        door.BackgroundItems = B.Node("Passage", sMap).transform;
        Node("Square", door.BackgroundItems.gameObject, 5f, 0f);
        LogicTrigger combination = B.Add<LogicTrigger>("Combination", sMap);
        combination.NextAction = door;
        door.PingPong = true;
        door.LogicTrigger = combination;
        combination.Combinaison = new List<StateLever> { new StateLever { Lever = Lever(3f, -1f, combination, true) },
            new StateLever { Lever = Lever(4f, -1f, combination, true) } };
        Zone(3f, 0f, Tutorial(null, new TutorialMessage { TextId = "TUTO_C0L2_1", Icon = MessageBox.Icon.Chouchou })).Tutorial = true;
    }

    // ---- C0L3 ----

    // The lift below the hero goes up to a floor at height 2; a zone upstairs makes it ready to go back.
    private static void Lift()
    {
        GameObject platform = Node("Platform", sMap, 2f, -1f);
        Anim(platform, "Lift_cogs_anim", 10f);
        TriggerActionAscenseur lift = B.Add<TriggerActionAscenseur>("Lift", sMap);
        lift.Target = platform.transform;
        lift.Destination = new Vector3(2f, 2f, -1f);
        ColliderTrigger onLift = Zone(2f, -1f, lift);
        onLift.transform.parent = platform.transform;
        onLift.Repeat = true;
        TriggerReset reset = B.Add<TriggerReset>("Reset", sMap);
        reset.Target = lift;
        Zone(2f, -2f, reset).transform.localPosition += 2f * Vector3.up;
    }

    // A rat of the designer's below (4,0): its death grows the bridge and disables the zone on its square.
    private static void DeathTrigger()
    {
        TriggerDisable disable = B.Add<TriggerDisable>("Disable", sMap);
        disable.Collider = Zone(4f, -1f, Music()).GetComponent<BoxCollider>();
        ScaleAction grow = B.Add<ScaleAction>("Grow", sMap);
        grow.NextAction = disable;
        Node("Bridge", sMap, 5f, -1f).AddComponent<ScaleItem>();
        Item("Rat", 4f, -1f).AddComponent<DeathTrigger>().Action = grow;
    }

    // The launcher right of the board fires at the rat (3,1) when the hero steps left.
    private static void RocketLauncher()
    {
        TriggerRocketLaunch launcher = Node("Launcher", sMap, 5f, 0f).AddComponent<TriggerRocketLaunch>();
        Anim(launcher.gameObject, "Launch", 1f);
        launcher.TopLauncher = Node("Top", launcher.gameObject).transform;
        launcher.Projectile = Node("Rocket", launcher.TopLauncher.gameObject);
        Rocket rocket = launcher.Projectile.AddComponent<Rocket>();
        rocket.Range = 2;
        rocket.enabled = false;
        launcher.Target = Node("Target", sMap, 3f, 1f).transform;
        Zone(1f, 0f, launcher);
    }

    // ---- C0L4 ----

    // A launcher of King Bling: its looping launch clip, the rocket on it, the cart and three effects; the falling rocket.
    private static Launcher Launcher(float x)
    {
        Launcher launcher = Node("Launcher", sMap, x, 9f).AddComponent<Launcher>();
        Anim(launcher.gameObject, "KB_RocketLaunch", 2.5f, WrapMode.Loop);
        launcher.Rocket = Node("Rocket", launcher.gameObject);
        launcher.Respawn = Node("Cart", launcher.gameObject, active: false);
        launcher.LaunchFx = new List<GameObject> { Node("Smoke", launcher.gameObject), Node("Fire", launcher.gameObject), Node("Trail", launcher.gameObject) };
        launcher.Obj = EngineHost.NewPrefab("RocketDown").AddComponent<RocketDown>();
        launcher.Obj.Height = 10f;
        launcher.Obj.Delay = 1f;
        launcher.Obj.EaseType = iTween.EaseType.easeInQuad;
        launcher.Obj.Damage = 2;
        return launcher;
    }

    // The hero's rocket launcher aimed at King Bling.
    private static TriggerRocketLaunch RocketAt(GameObject target)
    {
        TriggerRocketLaunch launcher = Node("HeroLauncher", sMap, 5f, 0f).AddComponent<TriggerRocketLaunch>();
        Anim(launcher.gameObject, "Launch", 1f);
        launcher.TopLauncher = Node("Top", launcher.gameObject).transform;
        launcher.Projectile = Node("Rocket", launcher.TopLauncher.gameObject);
        launcher.Projectile.AddComponent<Rocket>().enabled = false;
        launcher.Target = target.transform;
        return launcher;
    }

    // King Bling above the board laughs as the level starts (the greeting's camera clip); the zone below the hero begins
    // his fight; three levers below fire the hero's rockets at him; his death fades to his end animation and its dialogs.
    private static void KingBlingFight()
    {
        KingBling kb = Node("KingBling", sMap, 2f, 10f).AddComponent<KingBling>();
        kb.gameObject.AddComponent<Animator>();
        kb.DelayAttack = 1f;
        kb.LeftLauncher = Launcher(-2f);
        kb.RightLauncher = Launcher(6f);
        TriggerActionKB fight = kb.gameObject.AddComponent<TriggerActionKB>();
        fight.Delay = 0.5f;
        fight.DistanceFightCamera = 12;
        EndLevelKingBling fade = B.Add<EndLevelKingBling>("EndLevelKingBling", sMap);
        fight.ListNextAction = new List<TriggerAction> { Cutscene(1f, false), Cutscene(1f, false), fade };
        EndAnimationKingBling end = Node("EndCamera", sMap).AddComponent<EndAnimationKingBling>();
        end.gameObject.AddComponent<Camera>();
        end.KingBlingPosition = Node("KingBlingPosition", end.gameObject, 1f, 3f).transform;
        end.ChouchouPosition = Node("ChouchouPosition", end.gameObject, 3f, 3f).transform;
        end.Messages = new List<TutorialMessage> { new TutorialMessage { TextId = "FIGHT_KB_END_1", Icon = MessageBox.Icon.KingBling },
            new TutorialMessage { TextId = "FIGHT_KB_END_2", Icon = MessageBox.Icon.Chouchou } };
        fade.NextAction = end;
        Zone(2f, -1f, fight);
        Item("Baril", 2f, -2f);
        Lever(1f, -1f, RocketAt(kb.gameObject));
        Lever(3f, -1f, RocketAt(kb.gameObject));
        Lever(2f, -3f, RocketAt(kb.gameObject));
        TutorialAction greeting = Tutorial(null, new TutorialMessage { TextId = "FIGHT_KB_1", Icon = MessageBox.Icon.KingBling });
        Event(Anim(greeting.gameObject, "KB_Greeting", 1f), 0.5f, "MakeKBLaugh");
        Zone(2f, 0f, greeting).Tutorial = true;
    }

    // The balloon on its square takes the hero away once an objective is done: the chapter's end.
    private static void Balloon(float x, float z)
    {
        GoalShip balloon = Node("Balloon", sMap, x, z).AddComponent<GoalShip>();
        balloon.GetComponent<BoxCollider>().isTrigger = true;
        balloon.GetComponent<BoxCollider>().center = 0.5f * Vector3.up;
        balloon.gameObject.AddComponent<Camera>().enabled = false;
        Node("Flag", balloon.gameObject);
        balloon.CameraAnimation = Anim(Node("BalloonCamera", balloon.gameObject), "Balloon_Camera", 3f);
        balloon.ShipAnimation = Anim(Node("Ship", sMap, x, z), "Balloon_Fly", 2f);
        balloon.ShipPosition = Node("Basket", balloon.ShipAnimation.gameObject).transform;
        balloon.SkipButton = B.OnClick(B.Button("BalloonSkip", sUI), balloon, "SkipCutScene");
        balloon.SkipButton.SetActive(false);
    }

    // ---- C1L1 ----

    // When the hero leaves his square a log rolls in along row 3, turns down column 2 onto him and rolls off the board;
    // a big snowball follows down column 2: reaching (4,1), out of its way, escapes it.
    private static void RollingLog()
    {
        SlidingObject log = EngineHost.NewPrefab("Log").AddComponent<SlidingObject>();
        log.Width = 1;
        log.gameObject.AddComponent<Rigidbody>();
        B.Add<BoxCollider>("Collider", log.gameObject).isTrigger = true;
        log.transform.GetChild(0).gameObject.AddComponent<SlidingObjectCollider>().SlidingObject = log;
        log.Object = B.Node("Model", log.gameObject);
        GeneratorSlidingObject generator = B.Add<GeneratorSlidingObject>("Generator", sMap);
        generator.Prefab = log.gameObject;
        generator.Transform = Node("Start", sMap, -1f, 3f).transform;
        generator.Transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
        Node("Turn", sMap, 2f, 3f).AddComponent<TriggerSlidingObject>().transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
        BigSnowball snowball = Node("Snowball", sMap, 2f, 9f).AddComponent<BigSnowball>();
        snowball.Speed = 2f;
        B.Node("Ball", snowball.gameObject);
        generator.NextAction = snowball;
        Zone(2f, 0f, generator, ColliderTrigger.TriggerType.OnExit);
        Zone(4f, 1f, snowball);
    }

    // ---- C1L2 ----

    // A step up from the start: the camera flies to Sha'Lu, who shows himself beyond the board and threatens the hero;
    // the fight music follows.
    private static void StoryCutscene()
    {
        CutsceneAction cutscene = Cutscene(3f, false, "FIGHT_SL_1", "FIGHT_SL_2");
        cutscene.TargetToActivate = Node("ShaoLu", sMap, 2f, 8f, false);
        Point(cutscene, 0.5f, "ActivateTarget");
        Point(cutscene, 2.5f, "DeactivateTarget");
        cutscene.NextAction = Music();
        Zone(2f, 1f, cutscene);
    }

    // ---- C1L3 ----

    // Sha'Lu's rig: the boss (mesh, animator, effects of each phase, his projectile), the crystals that make him fall, a
    // cutscene per crystal and the last one, each handing on to the fight's next state; the ending with the daughter.
    // His arena is a corridor off the first row, (5,0) to (12,0), with bushes beside it to land on; the crystals are at its
    // end, where he hovers four squares left of the hero, over (8,0), and lands on a bush when hit while he throws.
    private static void ShaoLuFight()
    {
        ShaoLu sl = Node("ShaoLu", sMap, 8f, 8f).AddComponent<ShaoLu>();
        sl.ShaoLuAnimator = Node("Mesh", sl.gameObject, active: false).AddComponent<Animator>();
        sl.enabled = false;
        TriggerActionSL fight = sl.gameObject.AddComponent<TriggerActionSL>();
        sl.Height = 3f;
        sl.Range = 4;
        sl.AttackRange = 4.5f;
        sl.Damage = 3;
        sl.AttackCooldown = 5f;
        sl.DelayOnGround = 10f;
        sl.Speed = 0.5f;
        sl.FallTime = 0.5f;
        sl.DaughterCrystal = Anim(Node("DaughterCrystal", sMap, 8f, 12f), "DaughterCrystal_phase1", 1f);
        sl.ShaoLuDaughter = Node("Daughter", sl.DaughterCrystal.gameObject);
        sl.CrystalExplosionFx = Node("CrystalExplosion", sl.DaughterCrystal.gameObject, active: false);
        sl.Attacks = new GameObject[3];
        sl.Novas = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            sl.Attacks[i] = EngineHost.NewPrefab("Attack" + i);
            sl.Novas[i] = EngineHost.NewPrefab("Nova" + i);
        }
        sl.Prefab = EngineHost.NewPrefab("ProjectileShaoLu").AddComponent<ProjectileShaoLu>();
        B.Node("Shard", sl.Prefab.gameObject);
        sl.Prefab.Delay = 0.5f;
        sl.Prefab.Damage = 1;
        sl.Prefab.TimerIce = 1f;
        sl.Pipes = new BreakablePipes[3];
        sl.Cutscenes = new TriggerAction[4];
        for (int i = 0; i < 4; i++)
        {
            sl.Cutscenes[i] = Cutscene(1f, i == 3);
            sl.Cutscenes[i].NextAction = fight;
        }
        // In a crystal's cutscene he attacks as the camera looks at him, his daughter's crystal shrinks and the crystal's pipe
        // breaks.
        for (int i = 0; i < 3; i++)
        {
            Point((CutsceneAction)sl.Cutscenes[i], 0.3f, "CutsceneAttack", sl.gameObject);
            Point((CutsceneAction)sl.Cutscenes[i], 0.6f, "ShrinkCrystal", sl.gameObject);
            Point((CutsceneAction)sl.Cutscenes[i], 0.9f, "BreakPipe", sl.gameObject);
        }
        sl.DaughterCrystal.AddClip(new AnimationClip { name = "DaughterCrystal_phase2", length = 1f }, "DaughterCrystal_phase2");
        for (int x = 7; x <= 9; x++)
        {
            Item("Bush", x, 1f);
            Item("Bush", x, -1f);
        }
        Vector2[] crystals = { new Vector2(12f, 1f), new Vector2(13f, 0f), new Vector2(12f, -1f) };
        for (int i = 0; i < 3; i++)
        {
            TriggerHitCrystal hit = Hit<TriggerHitCrystal>(crystals[i].x, crystals[i].y, "Crystal_Hit", 0.3f);
            GameObject crystal = hit.gameObject;
            hit.Index = i;
            hit.ShaoLu = sl;
            sl.Pipes[i] = Node("Pipes", crystal).AddComponent<BreakablePipes>();
            sl.Pipes[i].Pipes = new[] { Node("Pipe", sl.Pipes[i].gameObject) };
            sl.Pipes[i].BrokenPipes = new[] { Node("BrokenPipe", sl.Pipes[i].gameObject, active: false) };
            sl.Pipes[i].FxPositions = new[] { sl.Pipes[i].transform };
            // The crystal's light dies in its cutscene.
            Crystal light = Node("Light", crystal).AddComponent<Crystal>();
            light.CrystalAnimation = Anim(light.gameObject, "CrystalFxDeath", 0.5f);
            Point((CutsceneAction)sl.Cutscenes[i], 0.4f, "PlayDeathAnim", light.gameObject);
        }
        EndingCutscene ending = Node("Ending", sMap, active: false).AddComponent<EndingCutscene>();
        ending.DaughterAnimator = Node("Daughter", ending.gameObject).AddComponent<Animator>();
        ending.KissFx = Node("KissFx", ending.gameObject, active: false);
        sl.ObjectToActivateEnding = ending.gameObject;
        sl.ObjectsToDeactivateEnding = new[] { sl.DaughterCrystal.gameObject };
        Zone(6f, 0f, fight);
    }
}
