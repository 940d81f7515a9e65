// A level's scene (blank art): the board's managers under "Map" (Game loads the squares and items of Levels/<name>.xml),
// the Goal on the square no item holds, generators over the columns, the main camera looking down at the board, the HUD
// and the level's panels.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using B = Build;

/// <summary>
/// Builds a level's scene from code and registers the shared prefabs that scene uses. Build reads
/// four static fields: sFrozenGround, sShaoLuSpellFX, sFadingText and sFxPools. Only RegisterAssets
/// fills them, so it is expected to have run first; otherwise Game, SpellManager, GameUI and
/// FxManager receive nulls. Build makes the camera and managers, then BuildBoard lays out the board
/// from LevelData, then BuildUI makes the HUD and spell book, and BuildPanels makes the overlays.
/// BuildPanels finds the HUD's pause button by path, so BuildPanels must run after BuildUI. Clip,
/// Model and Off are small helpers: Clip makes a clip that has only a name and a length, Model
/// gives a model its animations, and Off creates objects inactive.
/// </summary>
public static class LevelScene
{
    /// <summary>
    /// Number of spell slot buttons built under Spells; slot i gets Number i, so the numbers run 0
    /// to 4.
    /// </summary>
    private const int SPELL_SLOTS = 5;
    /// <summary>
    /// CLIPS and CLIP_LENGTHS are parallel: index i gives a clip name and its length in seconds, so
    /// "Dance" lasts 1 and "Ultimate" 1.2. Model walks CLIPS.Length entries, so a name added
    /// without a length would index past the end of CLIP_LENGTHS.
    /// </summary>
    private static readonly string[] CLIPS = { "Walk", "Attack", "ShortAttack", "FirstAttack", "Defense", "Death", "Heal", "Dance", "Ultimate" };
    private static readonly float[] CLIP_LENGTHS = { 0.3f, 0.6f, 0.4f, 0.6f, 0.5f, 0.6f, 0.6f, 1f, 1.2f };

    /// <summary>
    /// These statics are null until RegisterAssets runs; Build then passes them, unchanged, to the
    /// scene's components.
    /// </summary>
    private static List<FxPool> sFxPools;
    public static List<FxPool> FxPools { get { return sFxPools; } }
    private static GameObject sFrozenGround;
    private static GameObject sShaoLuSpellFX;
    private static GameObject sFadingText;

    public static void Build(string levelName)
    {
        // The tag lets Camera.main find this camera. A 90° turn about x points it straight down,
        // so it sees the board's x–z plane from above.
        GameObject cam = B.Node("Main Camera", null);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraShake3D>();
        cam.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);

        // The shop lists start empty in a level scene.
        ShopItems shop = B.Add<ShopItems>("ShopItems", null);
        shop.Weapons = new List<ShopItemDesc>();
        shop.Shields = new List<ShopItemDesc>();
        shop.Spells = new List<ShopItemDesc>();
        SpellManager spells = B.Add<SpellManager>("SpellManager", null);
        spells.WeaponOffset = new Vector3(0f, 0.5f, 0.3f);
        spells.ShaoLuSpellFX = sShaoLuSpellFX;
        B.Add<FxManager>("FxManager", null).FxPools = sFxPools;
        B.Add<ComboFxManager>("ComboFxManager", null);
        B.Add<ChapterManager>("ChapterManager", null);
        // The board comes before the UI, and LevelRigs.Build runs last on the same level name.
        BuildBoard(levelName);
        BuildUI();
        LevelRigs.Build(levelName);
    }

    // Game with its items and background roots, the item prefabs, the spawn rates and the Goal.
    private static void BuildBoard(string levelName)
    {
        // A level file with no Items or Squares yields empty arrays, so an empty level builds no
        // rates, no Goal and no generators, and does not throw.
        LevelData data = LevelData.Load(levelName);
        ItemData[] items = data.Items != null ? data.GetItems() : new ItemData[0];
        SquareData[] squares = data.Squares != null ? data.GetSquares() : new SquareData[0];

        GameObject map = B.Node("Map", null);
        Items rates = map.AddComponent<Items>();
        rates.ItemRates = new List<ItemRate>();
        // Each item name in the layout becomes one rate whose weight is how many times it appears.
        // For example, four items of one monster name and one explosive give weights 4 and 1. Only
        // Bonus, Monster, DistanceMonster and Explosive names get a rate; walls and the hero do
        // not.
        foreach (IGrouping<string, ItemData> g in items.GroupBy(i => i.Name))
        {
            ItemType type = ItemsData.Get.Find(g.Key).Type;
            if (type == ItemType.Bonus || type == ItemType.Monster || type == ItemType.DistanceMonster || type == ItemType.Explosive)
            {
                rates.ItemRates.Add(new ItemRate { name = g.Key, weight = g.Count() });
            }
        }
        // Prefabs are loaded for every distinct prefab name in the whole item catalogue, not just
        // this level's items. Distinct ensures each name is loaded from Resources only once.
        map.AddComponent<ItemsPools>().LevelItems = ItemsData.Get.ItemList.Select(d => d.Prefab).Distinct()
            .Select(p => (GameObject)Resources.Load("ItemsPrefabs/" + p)).ToList();
        map.AddComponent<Game>().FrozenGround = sFrozenGround;
        // Empty roots under Map for the items and the background.
        B.Node("items", map);
        B.Node("background", map);

        // A square is free when no item shares both its x and its z; y is ignored. The Goal goes
        // on the first free square in the level file's order.
        SquareData[] free = squares.Where(s => !items.Any(i => i.Pos.x == s.Pos.x && i.Pos.z == s.Pos.z)).ToArray();
        if (free.Length > 0)
        {
            Goal goal = B.Add<Goal>("Goal", map);
            goal.transform.localPosition = free[0].Pos;
            // The Goal's collider becomes a trigger: a cube half a unit wide, centred half a unit
            // up, so it spans y 0.25 to 0.75 above the square.
            BoxCollider box = goal.GetComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = 0.5f * Vector3.up;
            box.size = 0.5f * Vector3.one;
            // The Door is a sibling of Goal under Map, not its child, and it is placed on the same
            // square.
            goal.DoorAnimation = B.Add<Animation>("Door", map);
            goal.DoorAnimation.transform.localPosition = free[0].Pos;
            goal.DoorAnimation.AddClip(Clip("OpenGate", 1f), "OpenGate");
            Off(B.Node("Rays_door", goal.DoorAnimation.gameObject));
        }

        // A generator over the top square of each column but the goal's drops the level's items there (no rates of its own).
        foreach (IGrouping<float, SquareData> column in squares.GroupBy(s => s.Pos.x))
        {
            // The column's top is its square with the largest z. The generator sits one unit
            // further in +z; for example, a column at x 2 with z from 0 to 5 gets its generator at
            // z 6.
            Vector3 top = column.OrderBy(s => s.Pos.z).Last().Pos;
            // With no free square there is no Goal, so every column gets a generator.
            if (free.Length == 0 || top != free[0].Pos)
            {
                Generator generator = B.Add<Generator>("Generator", map);
                generator.transform.localPosition = top + Vector3.forward;
                generator.ItemRates = new List<ItemRate>();
            }
        }
    }

    private static void BuildUI()
    {
        GameObject ui = B.Node("UI Root", null);
        // Moving the UI root 1000 units below the board keeps the HUD's objects apart from the
        // board's.
        ui.transform.localPosition = new Vector3(0f, -1000f, 0f);
        Camera uiCamera = B.Add<Camera>("Camera", ui);
        uiCamera.orthographic = true;
        // Depth 1 makes this camera render after cameras of lower depth, so the HUD draws on top
        // of the board.
        uiCamera.depth = 1f;
        uiCamera.gameObject.AddComponent<CameraShake>();

        GameUI game = B.Add<GameUI>("HUD", ui);
        GameObject hud = game.gameObject;
        // HP, Gold, Attack, Defense and Mana are kept in locals for TargetUI, and HP is also kept
        // for the Ultimate bar; XP and Level are not kept.
        UIGameInfo hp = Info("HP", hud, UIGameInfo.LabelType.HP);
        UIGameInfo gold = Info("Gold", hud, UIGameInfo.LabelType.Gold);
        UIGameInfo attack = Info("Attack", hud, UIGameInfo.LabelType.Att);
        UIGameInfo defense = Info("Defense", hud, UIGameInfo.LabelType.Def);
        UIGameInfo mana = Info("Mana", hud, UIGameInfo.LabelType.Mana);
        Info("XP", hud, UIGameInfo.LabelType.XP);
        Info("Level", hud, UIGameInfo.LabelType.ChouchouLevel);
        B.DailyRewardsDisplayPanel(hud);

        // The spell book: its content (child 0) slides in; InGameSpell finds the scroll view above the grid.
        SpellGrid grid = B.Add<SpellGrid>("SpellGrid", hud);
        grid.gameObject.AddComponent<BoxCollider>();
        grid.gameObject.AddComponent<BoxCollider>();
        GameObject book = B.Node("Book", grid.gameObject);
        // ScrollView sits under Book and is the parent of Grid.
        grid.Grid = B.Add<UIGrid>("Grid", B.Add<UIScrollView>("ScrollView", book).gameObject);
        grid.SpellName = B.Label("SpellName", book);
        grid.SpellDesc = B.Label("SpellDesc", book);
        grid.Categories = new List<UIToggle>();
        // One toggle per SpellType from Attack to Utility inclusive, which assumes those enum
        // values are contiguous. Shared group 1 makes the toggles exclusive, and optionCanBeNone
        // lets all of them be off. Any change calls grid.UpdateCategory.
        for (SpellType t = SpellType.Attack; t <= SpellType.Utility; t++)
        {
            UIToggle category = B.Add<UIToggle>(t.ToString(), book);
            category.group = 1;
            category.optionCanBeNone = true;
            category.onChange.Add(new EventDelegate(grid, nameof(grid.UpdateCategory)));
            grid.Categories.Add(category);
        }
        grid.BuyButton = B.Button("BuyButton", book);
        grid.PriceLabel = B.Label("Price", grid.BuyButton);
        grid.ManaCostSprite = B.Sprite("ManaCostSprite", book).gameObject;
        grid.ManaCost = B.Label("ManaCost", grid.ManaCostSprite);
        grid.EquippedSprite = B.Sprite("Equipped", book).gameObject;
        grid.RequirementsPanel = B.Node("Requirements", book);
        grid.RequirementsLabel = B.Label("Label", grid.RequirementsPanel);

        // A slot per entry of the save's spells (click Spells/Spell<n>/Button); ToggleGrid opens the book.
        game.Spells = B.Node("Spells", hud);
        grid.SelectSpellButtons = new List<UISpell>();
        // Slot i is placed at Spells/Spell<i>/Button, and SelectSpellButtons keeps the slots in
        // the same 0..4 order.
        for (int i = 0; i < SPELL_SLOTS; i++)
        {
            GameObject button = B.Button("Button", B.Node("Spell" + i, game.Spells));
            UISpell slot = button.AddComponent<UISpell>();
            slot.SpellGrid = grid;
            slot.Number = i;
            // Each slot's Glow starts off.
            slot.Glow = Off(B.Sprite("Glow", button).gameObject);
            grid.SelectSpellButtons.Add(slot);
        }
        game.SpellsToggle = B.Button("SpellsToggle", hud);
        game.SpellsToggle.AddComponent<ToggleGrid>().SpellGrid = grid;
        game.SpellGrid = grid;

        // The hand and arrow pointers start hidden and get a TweenPosition so they can be moved.
        game.Hand = Off(B.Sprite("Hand", hud).gameObject);
        game.Hand.AddComponent<TweenPosition>();
        game.Arrow = Off(B.Sprite("Arrow", hud).gameObject);
        game.Arrow.AddComponent<TweenPosition>();
        game.ChestOpacity = Off(B.Sprite("ChestOpacity", hud).gameObject);
        game.LowHealthVignetting = Off(B.Sprite("LowHealthVignetting", hud).gameObject);
        // Every fading-text field shares the one prefab made by RegisterAssets.
        game.FadingText = game.FadingTextXP = game.FadingTextAttack = sFadingText;
        game.FadingTextDefense = game.FadingTextMana = game.FadingTextCoin = sFadingText;

        // Three objective widgets, numbered 0 to 2.
        for (int i = 0; i < 3; i++)
        {
            InGameObjective objective = B.Add<InGameObjective>("Objective" + i, hud);
            objective.Objective = i;
            objective.ObjectiveSprite = B.Sprite("Sprite", objective.gameObject);
            objective.Remaining = B.Label("Remaining", objective.gameObject);
            objective.Done = B.Sprite("Done", objective.gameObject).gameObject;
            objective.Failed = B.Sprite("Failed", objective.gameObject).gameObject;
        }

        Ultimate ultimate = B.Add<Ultimate>("Ultimate", hud);
        // Info builds HP as a sprite rather than a label, so the HP object has the UISprite this
        // line reads.
        ultimate.HPBar = hp.GetComponent<UISprite>();
        ultimate.Background = B.Sprite("UltimateBackground", hud);
        ultimate.ProgressBar = B.Sprite("ProgressBar", ultimate.gameObject);
        ultimate.ChouchouIcon = B.Sprite("ChouchouIcon", ultimate.gameObject);
        ultimate.UltimateIcon = B.Sprite("UltimateIcon", ultimate.gameObject);
        ultimate.UltimateIcon.enabled = false;
        ultimate.IconEffect = Off(B.Node("IconEffect", ultimate.gameObject));
        ultimate.StreakEffect = Off(B.Node("StreakEffect", ultimate.gameObject));
        ultimate.UltimateEffect = Off(B.Node("UltimateEffect", ultimate.gameObject));
        B.Button("PauseButton", hud);

        // Nine targets in a fixed order. GetChild(0) is Spell0, the first slot's parent node.
        game.TargetUI = new List<Transform> { hp.transform, gold.transform, attack.transform, defense.transform, mana.transform,
            game.Spells.transform.GetChild(0), game.SpellsToggle.transform, ultimate.transform, ultimate.ChouchouIcon.transform };

        // BuildPanels must come after the HUD is complete, because it looks up HUD/PauseButton by
        // path.
        BuildPanels(ui, grid);
    }

    // The panels over the HUD; each hides itself when it wakes.
    private static void BuildPanels(GameObject ui, SpellGrid grid)
    {
        EndLevel end = B.Add<EndLevel>("EndLevel", ui);
        GameObject panel = end.gameObject;
        // The end panel gets its own three objective rows from ObjectiveRows.
        end.Objectives = ObjectiveRows(panel);
        end.VictoryTitle = B.Label("VictoryTitle", panel).gameObject;
        end.VictoryFx = Off(B.Node("VictoryFx", panel));
        end.GameOverBanner = Off(B.Sprite("GameOverBanner", panel).gameObject);
        end.GameOverFx = Off(B.Node("GameOverFx", panel));
        end.XP = B.Sprite("XP", panel).gameObject;
        // The value labels under XP and Gold are UIGameInfo widgets showing XPValue and
        // EndLevelGold.
        B.Label("Value", end.XP).gameObject.AddComponent<UIGameInfo>().Type = UIGameInfo.LabelType.XPValue;
        end.Gold = B.Sprite("Gold", panel).gameObject;
        B.Label("Value", end.Gold).gameObject.AddComponent<UIGameInfo>().Type = UIGameInfo.LabelType.EndLevelGold;
        end.Opacity = B.Sprite("Opacity", panel).gameObject;
        end.RedBar = Off(B.Sprite("RedBar", panel).gameObject);
        // Next has no field of its own: it shows with the bar when the tally ends.
        B.OnClick(B.Button("NextButton", end.RedBar), end, nameof(end.OnClickNext));
        end.Screenshot = B.Button("Screenshot", panel);
        end.Screenshot.AddComponent<ShareScreenshot>().Texture = B.Texture("Texture", end.Screenshot);
        // OnClick returns the button it wires, so these fields hold the button objects.
        end.RestartButton = B.OnClick(B.Button("RestartButton", panel), end, nameof(end.RestartLevel));
        end.HomeButton = B.OnClick(B.Button("HomeButton", panel), end, nameof(end.OnClickHome));

        PauseMenuHandler pause = B.Add<PauseMenuHandler>("PauseMenu", ui);
        panel = pause.gameObject;
        pause.SpellGrid = grid;
        pause.Objectives = ObjectiveRows(panel);
        pause.ObjectivesIcons = new List<PauseObjective>();
        // Three objective icons, each with its own sprite, objective button and star button.
        for (int i = 0; i < 3; i++)
        {
            PauseObjective icon = B.Add<PauseObjective>("Icon" + i, panel);
            icon.ObjectiveSprite = B.Sprite("Sprite", icon.gameObject);
            icon.ObjectiveButton = B.Button("ObjectiveButton", icon.gameObject);
            icon.StarButton = B.Button("StarButton", icon.gameObject);
            pause.ObjectivesIcons.Add(icon);
        }
        pause.SFXVolume = B.Slider("SFXVolume", panel, pause, nameof(pause.ChangeSFXVolume));
        pause.MusicVolume = B.Slider("MusicVolume", panel, pause, nameof(pause.ChangeMusicVolume));
        B.OnClick(B.Button("ResumeButton", panel), pause, nameof(pause.Resume));
        B.OnClick(B.Button("RestartButton", panel), pause, nameof(pause.RestartLevel));
        B.OnClick(B.Button("HomeButton", panel), pause, nameof(pause.GoLevelSelection));
        // The HUD's pause button opens this menu. If HUD or PauseButton were renamed, Find would
        // return null and .gameObject would throw.
        B.OnClick(ui.transform.Find("HUD/PauseButton").gameObject, pause, nameof(pause.Show));

        LevelUp levelUp = B.Add<LevelUp>("LevelUp", ui);
        levelUp.LevelUpAnim = Off(B.Sprite("LevelUpAnim", levelUp.gameObject).gameObject);
        levelUp.LevelUpAnim.AddComponent<TweenScale>();

        B.MessageBoxPanel(ui);
        B.YesNoPanel(ui);
        ChestBox chest = B.Add<ChestBox>("ChestBox", ui);
        chest.Message = B.Label("Message", chest.gameObject);
        ObjectiveComplete complete = B.Add<ObjectiveComplete>("ObjectiveComplete", ui);
        complete.gameObject.AddComponent<TweenAlpha>();
        complete.gameObject.AddComponent<TweenScale>();
        complete.ObjectiveSprite = B.Sprite("Sprite", complete.gameObject);
        B.Button("SkipCutscene", ui).AddComponent<SkipCutscene>();
        B.Sprite("FadeEffect", ui).gameObject.AddComponent<FadeEffect>();
        B.LoadingPanel(ui, false);
    }

    private static UIGameInfo Info(string name, GameObject parent, UIGameInfo.LabelType type)
    {
        // HP and XP are built as sprites (bars), the other types as labels. Every info gets an
        // Icon child as its FxLocation.
        bool bar = type == UIGameInfo.LabelType.HP || type == UIGameInfo.LabelType.XP;
        UIWidget widget = bar ? (UIWidget)B.Sprite(name, parent) : B.Label(name, parent);
        UIGameInfo info = widget.gameObject.AddComponent<UIGameInfo>();
        info.Type = type;
        info.FxLocation = B.Sprite("Icon", widget.gameObject).transform;
        return info;
    }

    private static List<ObjectiveUIHandler> ObjectiveRows(GameObject parent)
    {
        List<ObjectiveUIHandler> rows = new List<ObjectiveUIHandler>();
        // Always three rows, named Objective0 to Objective2, each with description, stars and
        // rewards.
        for (int i = 0; i < 3; i++)
        {
            ObjectiveUIHandler row = B.Add<ObjectiveUIHandler>("Objective" + i, parent);
            row.Description = B.Label("Description", row.gameObject);
            row.StarBackground = B.Sprite("StarBackground", row.gameObject);
            row.Star = B.Sprite("Star", row.gameObject);
            row.XPLabel = B.Label("XP", row.gameObject);
            row.GoldLabel = B.Label("Gold", row.gameObject);
            rows.Add(row);
        }
        return rows;
    }

    // ---- assets ----

    public static void RegisterAssets()
    {
        // ItemPrefab runs once per distinct prefab name. The first description of each group
        // decides the prefab's type, so later descriptions sharing that prefab but with another
        // type are not used.
        foreach (ItemDesc desc in ItemsData.Get.ItemList.GroupBy(d => d.Prefab).Select(g => g.First()))
        {
            ItemPrefab(desc);
        }
        // Every shop item except spells gets an equipment prefab, named by its Prefab under
        // EquipmentsPrefabs.
        foreach (ShopItemDesc item in Serialization.DeserialiseFromTextAsset<List<ShopItemDesc>>(Resources.Load<TextAsset>("ShopItems")))
        {
            if (item.Type != ShopItemType.Spell)
            {
                // A legendary item's prefab is named after its LegendaryType and carries the effect.
                GameObject equipment = B.Prefab("EquipmentsPrefabs/" + item.Prefab);
                LegendaryType legendary;
                // TryParse matches the prefab name against LegendaryType names; on a match, that
                // type goes to a LegendaryWeapon component.
                if (System.Enum.TryParse(item.Prefab, out legendary))
                {
                    equipment.AddComponent<LegendaryWeapon>().Type = legendary;
                }
            }
        }

        HealthBar bar = B.Prefab("Prefabs/HealthBar").AddComponent<HealthBar>();
        // The health bar floats 1.2 units above its owner.
        bar.Offset = 1.2f * Vector3.up;
        bar.Back = B.Node("Back", bar.gameObject);
        bar.Quad = B.Node("Quad", bar.gameObject);
        B.Prefab("ItemsPrefabs/Arrow");
        GameObject ice = B.Prefab("ItemsPrefabs/IceBlock");
        ice.AddComponent<MeshFilter>();
        ice.AddComponent<MeshRenderer>();
        ice.AddComponent<IceBlockEffect>();
        InGameSpell spell = B.Prefab("Prefabs/InGameSpell").AddComponent<InGameSpell>();
        spell.gameObject.AddComponent<BoxCollider>();
        spell.SpellSprite = spell.gameObject.AddComponent<UISprite>();
        spell.Outline = B.Sprite("Outline", spell.gameObject);
        spell.Lock = Off(B.Sprite("Lock", spell.gameObject).gameObject);

        sFrozenGround = EngineHost.NewPrefab("FrozenGround");
        // Sha'Lu's crystals: each shard holds its crystal (birth, then idle; its mesh) and a birth effect.
        sShaoLuSpellFX = EngineHost.NewPrefab("ShaoLuSpellFX");
        sShaoLuSpellFX.AddComponent<ShaoLuSpell>();
        // Three shards, named Shard0 to Shard2; each crystal's birth clip lasts 0.5 s and its idle
        // clip 1 s.
        for (int i = 0; i < 3; i++)
        {
            GameObject shard = B.Node("Shard" + i, sShaoLuSpellFX);
            Animation crystal = B.Add<Animation>("Crystal", shard);
            crystal.AddClip(Clip("CrystalFxBirth", 0.5f), "CrystalFxBirth");
            crystal.AddClip(Clip("CrystalFxIdle", 1f), "CrystalFxIdle");
            B.Node("Mesh", crystal.gameObject);
            B.Node("Birth", shard);
        }
        FadingText text = EngineHost.NewPrefab("FadingText").AddComponent<FadingText>();
        text.Text = B.Add<TextMesh>("Text", text.gameObject);
        text.Sprite = B.Add<SpriteRenderer>("Icon", text.gameObject);
        text.gameObject.AddComponent<Animation>().clip = Clip("Fade", 1f);
        // The event fires at 1 s, the full length of the Fade clip, and calls OnTweenDone on the
        // text's object when the fade ends.
        text.GetComponent<Animation>().clip.AddEvent(new AnimationEvent { time = 1f, functionName = "OnTweenDone" });
        sFadingText = text.gameObject;

        // One pool per effect, in FX order. A particle effect turns itself off when played out; highlights are tiles to tap.
        sFxPools = new List<FxPool>();
        // One pool per FX value strictly between None and COUNT, so pool k is for FX.None + 1 + k.
        // This relies on the FX values being contiguous.
        for (FX fx = FX.None + 1; fx < FX.COUNT; fx++)
        {
            GameObject go = EngineHost.NewPrefab(fx.ToString());
            // Each effect gets its own new material using the Particles/Additive shader.
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive"));
            if (fx == FX.TileHighlight || fx == FX.WarningHighlight)
            {
                HighlightTile tile = go.AddComponent<HighlightTile>();
                // A tappable tile shows green at half alpha; a disabled tile shows red at 0.3
                // alpha.
                tile.Enabled = new Color(0f, 1f, 0f, 0.5f);
                tile.Disabled = new Color(1f, 0f, 0f, 0.3f);
                // A flat collider one unit square and 0.01 high gives taps on the tile something
                // to hit.
                go.AddComponent<BoxCollider>().size = new Vector3(1f, 0.01f, 1f);
            }
            else
            {
                ParticleSystem particles = go.AddComponent<ParticleSystem>();
                // Particle effects play once for one second, then DisableFxOnEnd turns them off
                // and reparents them.
                particles.duration = 1f;
                particles.loop = false;
                go.AddComponent<DisableFxOnEnd>().Reparent = true;
            }
            // Each pool starts with one instance and may grow to 50.
            sFxPools.Add(new FxPool { Prefab = go, InitialPoolSize = 1, MaxPoolSize = 50 });
        }
    }

    // An item's prefab, with the component its type needs and its model (Anim, clips) where it has one.
    private static void ItemPrefab(ItemDesc desc)
    {
        GameObject go = B.Prefab("ItemsPrefabs/" + desc.Prefab);
        // Only Hero, Monster and DistanceMonster get an animated model; Explosive gets
        // ExplosiveItem; every other type gets a plain Item.
        switch (desc.Type)
        {
            case ItemType.Hero:
                go.AddComponent<Chouchou>();
                BoxCollider box = go.AddComponent<BoxCollider>();
                box.center = 0.5f * Vector3.up;
                box.size = 0.5f * Vector3.one;
                go.AddComponent<Rigidbody>();
                EquipItemsOnMesh equip = go.AddComponent<EquipItemsOnMesh>();
                // The joints hang under the model rather than under the item root, so equipment
                // moves with the animated mesh.
                GameObject model = Model<ChouchouAnim>("CHOUCHOU_T_Position", go);
                equip.ShieldJoint = B.Node("ShieldJoint", model);
                equip.WeaponJoint = B.Node("WeaponJoint", model);
                equip.Trail = B.Add<WeaponTrail>("Trail", equip.WeaponJoint);
                equip.ShieldFX = Off(B.Node("ShieldFX", go));
                equip.ElectricityAura = Off(B.Node("ElectricityAura", go));
                // The ultimate form's model is built with the full clip set but starts inactive.
                Off(Model<Anim>("UltimateChouchou", go));
                break;
            case ItemType.Monster:
                go.AddComponent<Monster>();
                Model<Anim>("Model", go);
                break;
            case ItemType.DistanceMonster:
                go.AddComponent<DistanceMonster>();
                // Model returns the game object, so GetComponent fetches the DistanceMonsterAnim
                // that Model added to it.
                DistanceMonsterAnim anim = Model<DistanceMonsterAnim>("Model", go).GetComponent<DistanceMonsterAnim>();
                anim.DistanceAttackAnim = Clip("DistanceAttack", 1.5f);
                anim.Projectile = B.Node("Projectile", anim.gameObject);
                anim.Projectile.transform.localPosition = 0.5f * Vector3.up;
                // A Canvas called RadialFill holds an Image called Fill.
                B.Add<Image>("Fill", B.Add<Canvas>("RadialFill", go).gameObject);
                break;
            case ItemType.Explosive:
                go.AddComponent<ExplosiveItem>();
                break;
            default:
                go.AddComponent<Item>();
                // Walls also get a 0.5 s Break clip as their default animation.
                if (desc.Type == ItemType.Wall)
                {
                    go.AddComponent<Animation>().clip = Clip("Break", 0.5f);
                }
                break;
        }
    }

    /// <summary>
    /// Adds an Anim subclass T under the parent, plus an Animation holding every CLIPS entry with
    /// its paired length.
    /// </summary>
    private static GameObject Model<T>(string name, GameObject parent) where T : Anim
    {
        T anim = B.Add<T>(name, parent);
        Animation animation = anim.gameObject.AddComponent<Animation>();
        for (int i = 0; i < CLIPS.Length; i++)
        {
            animation.AddClip(Clip(CLIPS[i], CLIP_LENGTHS[i]), CLIPS[i]);
        }
        return anim.gameObject;
    }

    /// <summary>
    /// The clip carries only a name and a length; no curves are added to it.
    /// </summary>
    private static AnimationClip Clip(string name, float length)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.length = length;
        return clip;
    }

    /// <summary>
    /// Deactivates the object and returns it so the call can wrap a construction inline.
    /// </summary>
    private static GameObject Off(GameObject go)
    {
        go.SetActive(false);
        return go;
    }
}
