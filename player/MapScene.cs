// The "Map3D" scene (blank art): the chapter and tutorial managers, the loading overlay, the message and yes/no boxes and
// the menus under "Menus" (MenuManager, with LevelMenuHandler beside it):
// the top bar, chapter selection (a panel per chapter), level selection (a UIChapter per chapter holding its Level
// objects, the info bar with the objectives and Play), options, credits, and the shop (MapShop).
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using B = Build;

/// <summary>
/// Builds the map scene from code, and reads it back as text in State. Build loads ChaptersData
/// once and makes one chapter panel and one chapter map per chapter. It creates the top bar's
/// buttons before their handlers exist, then wires them by path once MenuManager and
/// LevelMenuHandler are added. Finally it gives MenuManager its four menus. State reads the built
/// objects through FindObjectsOfType and the managers' Get accessors, so it only works after Build.
/// RegisterAssets loads its own ChaptersData and registers one texture per chapter along with the
/// shop's assets.
/// </summary>
public static class MapScene
{
    /// <summary>
    /// Horizontal gap between level nodes. Level n sits at x = 300·(n−1), so the fifth level is at
    /// 1200.
    /// </summary>
    public const float LEVEL_SPACING = 300f;

    public static void Build()
    {
        // This chapter list drives both the chapter panels and the chapter maps, so their counts
        // and order match.
        ChaptersData data = new ChaptersData();
        data.Load();
        B.Add<ChapterManager>("ChapterManager", null);
        B.Add<TutorialManager>("TutorialManager", null);

        GameObject ui = B.Node("UI Root", null);
        Camera camera = B.Add<Camera>("Camera", ui);
        camera.orthographic = true;
        B.LoadingPanel(ui, false);
        B.MessageBoxPanel(ui);
        B.YesNoPanel(ui);
        GameObject root = B.Node("Menus", ui);

        // The top bar: click TopBar/Buttons/BackButton, .../OptionsButton, .../ShopButton (wired below, once their handlers are there).
        GameObject bar = B.Add<TopBar>("TopBar", root).gameObject;
        GameObject buttons = B.Node("Buttons", bar);
        // Each button's DisableButton points at the UIButton and UISprite on that button's own
        // object.
        foreach (string name in new[] { "BackButton", "ShopButton", "OptionsButton" })
        {
            DisableButton button = B.Button(name, buttons).AddComponent<DisableButton>();
            button.Button = button.GetComponent<UIButton>();
            button.Sprite = button.GetComponent<UISprite>();
        }
        UILabel title = B.Label("Title", bar);
        // The top bar's notification starts hidden.
        GameObject notification = Off(B.Sprite("Notification", bar).gameObject);

        // Chapter selection: click ChapterSelection/Chapter<i>/Texture (or its PlayButton) to choose a chapter.
        GameObject chapterMenu = B.Node("ChapterSelection", root);
        GameObject panels = B.Add<ChapterSelection>("Chapters", chapterMenu).gameObject;
        panels.AddComponent<UIPanel>();
        // Panel i gets Index i, matching the i-th entry of ChapterList.
        for (int i = 0; i < data.ChapterList.Count; i++)
        {
            ChapterPanel panel = B.Add<ChapterPanel>("Chapter" + i, panels);
            GameObject go = panel.gameObject;
            panel.Index = i;
            panel.Infos = B.Node("Infos", go);
            panel.ChapterIndex = B.Label("Index", panel.Infos);
            panel.ChapterTitle = B.Label("Title", panel.Infos);
            panel.Stars = B.Label("Stars", panel.Infos);
            panel.StarSprite = B.Sprite("StarSprite", panel.Infos).gameObject;
            panel.Mask = B.Sprite("Mask", go).gameObject;
            panel.WhiteBar = B.Sprite("WhiteBar", go).gameObject;
            panel.LockedTop = B.Sprite("LockedTop", go).gameObject;
            panel.LockedBottom = B.Sprite("LockedBottom", go).gameObject;
            panel.Locks = new[] { B.Sprite("Lock", go).gameObject };
            panel.ComingSoon = new[] { B.Label("ComingSoon", go) };
            panel.BannerTweenPosition = B.Node("Banner", go).AddComponent<TweenPosition>();
            // Both the Texture and the PlayButton carry a ChapterTexture, so either one selects
            // the chapter.
            B.Button("Texture", go).AddComponent<ChapterTexture>();
            panel.PlayButton = B.Button("PlayButton", go);
            panel.PlayButton.AddComponent<ChapterTexture>();
        }

        // The shop's managers wake before the chapters' maps, which dress the hero from ShopItems when enabled.
        MenuManager menu = root.AddComponent<MenuManager>();
        MapShop.Build();

        // Level selection: click LevelSelection/C0/C0L2 to choose a level, InfoBar/Play to play it.
        GameObject levelMenu = B.Node("LevelSelection", root);
        // LevelMenuHandler shares the Menus object with MenuManager.
        LevelMenuHandler levels = root.AddComponent<LevelMenuHandler>();
        // Back goes to MenuManager.GoBack, while Shop and Options go to LevelMenuHandler. The
        // lookups rely on the names given in the loop above.
        B.OnClick(buttons.transform.Find("BackButton").gameObject, menu, nameof(menu.GoBack));
        B.OnClick(buttons.transform.Find("ShopButton").gameObject, levels, nameof(levels.GoToShop));
        B.OnClick(buttons.transform.Find("OptionsButton").gameObject, levels, nameof(levels.GoToOptions));
        levels.Chapters = new List<GameObject>();
        // Chapter maps are added in ChapterList order, the same order as the chapter panels.
        foreach (Chapter chapter in data.ChapterList)
        {
            levels.Chapters.Add(ChapterMap(chapter, levelMenu));
        }
        levels.LevelInfo = B.Node("InfoBar", levelMenu).AddComponent<TweenPosition>();
        GameObject info = levels.LevelInfo.gameObject;
        levels.LevelName = B.Label("LevelName", info);
        B.Label("CurrentLevel", info).gameObject.AddComponent<CurrentLevel>();
        levels.Objectives = new List<UILevelObjective>();
        // The info bar always has three objective rows.
        for (int i = 0; i < 3; i++)
        {
            UILevelObjective objective = B.Add<UILevelObjective>("Objective" + i, info);
            objective.ObjLabel = B.Label("Label", objective.gameObject);
            objective.ObjSprite = B.Sprite("Icon", objective.gameObject);
            objective.Star = B.Sprite("Star", objective.gameObject);
            levels.Objectives.Add(objective);
        }
        B.Button("Play", info).AddComponent<Play>();
        PopUpGateAd gate = B.Add<PopUpGateAd>("PopUpGateAd", levelMenu);
        // The gate's Content is what it disables; its ErrorAd starts off.
        gate.ObjectsToDisable = B.Node("Content", gate.gameObject);
        gate.ErrorAd = Off(B.Node("ErrorAd", gate.gameObject));

        // Options: tap at an x, then click Options/SFX (or Music) to set it there; click Options/<button>.
        GameObject options = B.Node("Options", root);
        OptionMenuHandler handler = options.AddComponent<OptionMenuHandler>();
        // Each slider calls its handler method when its value changes.
        handler.SFXVolume = B.Slider("SFX", options, handler, nameof(handler.ChangeSFXVolume));
        handler.MusicVolume = B.Slider("Music", options, handler, nameof(handler.ChangeMusicVolume));
        B.OnClick(B.Button("Review", options), handler, nameof(handler.Review));
        B.OnClick(B.Button("Contact", options), handler, nameof(handler.Contact));
        B.OnClick(B.Button("CreditsButton", options), handler, nameof(handler.Credits));
        B.OnClick(B.Button("Facebook", options), handler, nameof(handler.OpenFacebookPage));
        B.OnClick(B.Button("Save1", options), handler, nameof(handler.LoadCustomSave1));
        B.OnClick(B.Button("Save2", options), handler, nameof(handler.LoadCustomSave2));
        B.OnClick(B.Button("Save3", options), handler, nameof(handler.LoadCustomSave3));
        B.OnClick(B.Button("EULA", options), handler, nameof(handler.ShowEULA));
        B.OnClick(B.Button("Privacy", options), handler, nameof(handler.ShowPrivacyPolicy));

        // Credits: the text scrolls up; drag Credits/Text to scroll it.
        GameObject credits = B.Node("Credits", root);
        // The credits label carries a collider so it can receive drags.
        B.Label("Text", credits).gameObject.AddComponent<Credits>().gameObject.AddComponent<BoxCollider>();

        // The menus are listed in this order: chapter selection, level selection, options,
        // credits.
        menu.Menus = new List<GameObject> { chapterMenu, levelMenu, options, credits };
        menu.TopBarTitle = title;
        menu.MenuCamera = camera;
        menu.Notification = notification;
    }

    // A chapter's map: its background, the path the drag follows, the hero and a Level (with its LevelInfo) per level.
    private static GameObject ChapterMap(Chapter chapter, GameObject parent)
    {
        // The chapter's map object is named after the chapter. All four scales are set to 1, and
        // the hero is offset 60 units up.
        UIChapter map = B.Add<UIChapter>(chapter.Name, parent);
        map.StartingScale = map.FinalScale = map.LevelInfoScale = map.ChouchouScale = 1f;
        map.ChouchouOffset = new Vector3(0f, 60f, 0f);
        map.ObjectsToHideOnPlay = new GameObject[0];
        map.BackgroundTexture = B.Texture("Background", map.gameObject);
        map.StartPos = B.Node("StartPos", map.gameObject).transform;
        map.EndPos = B.Node("EndPos", map.gameObject).transform;
        // EndPos is at the last level's x; four levels put it at 900. A chapter with no levels
        // puts it at −300 and builds no Level.
        map.EndPos.localPosition = new Vector3(LEVEL_SPACING * (chapter.LevelCount - 1), 0f, 0f);
        map.Chouchou = Off(B.Node("Chouchou", map.gameObject));
        // On the map, the joints hang directly under Model, which is itself under an inactive
        // Chouchou node.
        EquipItemsOnMesh equip = B.Add<EquipItemsOnMesh>("Model", map.Chouchou);
        equip.ShieldJoint = B.Node("ShieldJoint", equip.gameObject);
        equip.WeaponJoint = B.Node("WeaponJoint", equip.gameObject);
        equip.Trail = B.Add<WeaponTrail>("Trail", equip.WeaponJoint);
        for (int n = 1; n <= chapter.LevelCount; n++)
        {
            Level level = B.Add<Level>(Scenes.LevelName(chapter, n), map.gameObject);
            level.transform.localPosition = new Vector3(LEVEL_SPACING * (n - 1), 0f, 0f);
            level.gameObject.AddComponent<BoxCollider>();
            level.Number = n;
            // The objectives are looked up by the level's name, so the name from Scenes.LevelName
            // must match what Scenes.Objectives expects.
            level.ObjectiveList = Scenes.Objectives(level.name);
            LevelInfo info = B.Add<LevelInfo>("LevelInfo", level.gameObject);
            info.Lock = B.Sprite("Lock", info.gameObject);
            info.StarsBackground = B.Sprite("StarsBackground", info.gameObject);
            // Every level shows exactly three star sprites.
            info.Stars = new UISprite[3];
            for (int s = 0; s < info.Stars.Length; s++)
            {
                info.Stars[s] = B.Sprite("Star" + s, info.gameObject);
            }
            info.Chest = B.Sprite("Chest", info.gameObject);
        }
        return map.gameObject;
    }

    private static GameObject Off(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    // The map's part of the player's "state": the menu and what it shows, the top bar and an open dialog.
    public static string State()
    {
        StringBuilder sb = new StringBuilder();
        TopBar bar = TopBar.Get;
        // The first line holds the current menu, a "+ shop" mark when the shop tabs are visible,
        // and the state of the back, options and shop buttons.
        sb.AppendFormat("menu: {0}{1} (back {2}, options {3}, shop {4})\n", MenuManager.Get.CurrentMenu, ShopTabs.Get.IsVisible() ? " + shop" : "",
            Shown(bar.BackButton), Shown(bar.OptionsButton), Shown(bar.ShopButton));
        foreach (ChapterPanel panel in Object.FindObjectsOfType<ChapterPanel>())
        {
            // A chapter counts as open when its Stars label is active; otherwise it reads as
            // locked.
            sb.AppendFormat("chapter {0}: {1}\n", panel.Index, panel.Stars.gameObject.activeSelf ? "open, stars " + panel.Stars.text : "locked");
        }
        foreach (Level level in Object.FindObjectsOfType<Level>())
        {
            LevelInfo info = level.GetComponentInChildren<LevelInfo>();
            // Stars is the number of star sprites enabled, from 0 to 3; the selected level is
            // marked.
            sb.AppendFormat("{0}{1}: {2}, stars {3}{4}\n", level.name, level == LevelMenuHandler.Get.currentLevel ? " (selected)" : "", level.LevelStatus,
                System.Array.FindAll(info.Stars, star => star.enabled).Length, info.Chest.enabled ? ", chest" : "");
        }
        if (OptionMenuHandler.Get.gameObject.activeInHierarchy)
        {
            // Sliders are reported only while the options menu is active, with up to two decimals
            // in invariant culture; 0.333 prints as 0.33 and 0.5 as 0.5.
            sb.AppendFormat(CultureInfo.InvariantCulture, "sliders: SFX {0:0.##}, music {1:0.##}\n", OptionMenuHandler.Get.SFXVolume.value, OptionMenuHandler.Get.MusicVolume.value);
        }
        foreach (Credits credits in Object.FindObjectsOfType<Credits>())
        {
            // Each credits text reports its y rounded to a whole number; 152.7 prints as 153.
            sb.AppendFormat(CultureInfo.InvariantCulture, "credits at {0:0}\n", credits.transform.localPosition.y);
        }
        return sb.ToString();
    }

    private static string Shown(DisableButton button)
    {
        // A button inactive in the hierarchy reads "hidden"; otherwise it reads "on" or "off"
        // according to UIButton.isEnabled.
        return !button.gameObject.activeInHierarchy ? "hidden" : button.Button.isEnabled ? "on" : "off";
    }

    public static void RegisterAssets()
    {
        ChaptersData data = new ChaptersData();
        data.Load();
        for (int i = 0; i < data.ChapterList.Count; i++)
        {
            // Chapter i's texture is registered under ChaptersTextures/i as a 2×2 blank.
            EngineHost.RegisterAsset("ChaptersTextures/" + i, new Texture2D(2, 2));
        }
        MapShop.RegisterAssets();
    }
}
