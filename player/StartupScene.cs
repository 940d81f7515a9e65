// The "Startup" scene: the objects kept across scenes, the loading overlay, the intro screen (Play, Skip) and the
// daily reward panel whose closing shows the Play button.
using UnityEngine;

public static class StartupScene
{
    public const int DAILY_REWARD_DAYS = 6;

    public static void Build()
    {
        // Kept across scenes; the managers without DontDestroyOnLoad of their own ride along under Global.
        GameObject global = global::Build.Add<Global>("Global", null).gameObject;
        global::Build.Add<AnalyticsManager>("AnalyticsManager", global);
        global::Build.Add<AdsManager>("AdsManager", global);
        global::Build.Add<DebugSettings>("DebugSettings", global);
        global::Build.Add<ChouchouData>("ChouchouData", null);
        global::Build.Add<ReviewManager>("ReviewManager", null);
        // The chapters' bundles come from a folder on this machine (the data files), not from the address in the code.
        global::Build.Add<LoadScenesAssetBundle>("LoadScenesAssetBundle", null).AssetBundleURL = "file://" + EngineHost.ResourcesPath + "/";
        global::Build.Add<Sound>("Sound", null);
        global::Build.Add<TextManager>("TextManager", null);

        GameObject ui = global::Build.Node("UI Root", null);
        global::Build.LoadingPanel(ui, false);
        global::Build.MessageBoxPanel(ui);
        global::Build.YesNoPanel(ui);

        // The intro: Play (shown when the daily reward closes) hides itself; Skip goes on to the first level or the map.
        LoadNextScene intro = global::Build.Add<LoadNextScene>("Intro", ui);
        intro.PlayButton = global::Build.OnClick(global::Build.Button("PlayButton", intro.gameObject), intro, nameof(intro.OnClickPlay));
        intro.PlayButton.SetActive(false);
        global::Build.OnClick(global::Build.Button("SkipButton", intro.gameObject), intro, nameof(intro.OnSkip));
        global::Build.OnClick(global::Build.Button("FacebookButton", intro.gameObject), intro, nameof(intro.OpenFacebookPage));
        ChaptersData chapters = new ChaptersData();
        chapters.Load();
        intro.FirstLevel = global::Build.Add<Level>(Scenes.LevelName(chapters.ChapterList[0], 1), intro.gameObject);
        intro.FirstLevel.Number = 1;
        intro.FirstLevel.ObjectiveList = Scenes.Objectives(intro.FirstLevel.name);

        // The reward box's clip bursts stars (FxManager, CameraShake) and lights its glow through its events.
        global::Build.Add<FxManager>("FxManager", ui).FxPools = LevelScene.FxPools;
        global::Build.Add<Camera>("Camera", ui).gameObject.AddComponent<CameraShake>();

        // A click on the panel closes it once the reward is shown.
        DailyReward reward = global::Build.Add<DailyReward>("DailyReward", ui);
        reward.gameObject.AddComponent<BoxCollider>();
        reward.PlayButton = intro.PlayButton;
        reward.SlideTime = 0.5f;
        reward.AnimTime = 1f;
        reward.CloseAfterTime = 3f;
        reward.Grid = global::Build.Add<UIGrid>("Grid", reward.gameObject);
        reward.Grid.cellWidth = 150f;
        for (int i = 0; i < DAILY_REWARD_DAYS; i++)
        {
            DailyRewardBox box = global::Build.Add<DailyRewardBox>("Day" + (i + 1), reward.Grid.gameObject);
            box.gameObject.AddComponent<Animator>();
            Animation clip = box.gameObject.AddComponent<Animation>();
            clip.playAutomatically = false;
            clip.AddClip(new AnimationClip { name = "RewardAnim", length = reward.AnimTime }, "RewardAnim");
            clip["RewardAnim"].clip.AddEvent(new AnimationEvent { time = 0.25f, functionName = "DailyRewardPlayFx" });
            clip["RewardAnim"].clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "ActivateGameobjectsRewards" });
            box.gameObject.AddComponent<DailyRewardFx>();
            DailyRewardGlowAndShine glow = box.gameObject.AddComponent<DailyRewardGlowAndShine>();
            glow.ActivateGlowRewards = global::Build.Sprite("Glow", box.gameObject).gameObject;
            glow.ActivateGlowRewards.SetActive(false);
            glow.HighlightRewards = global::Build.Sprite("Highlight", box.gameObject).gameObject;
            glow.HighlightRewards.SetActive(false);
            box.Index = i;
            box.Day = global::Build.Label("Day", box.gameObject);
            box.Time = global::Build.Label("Time", box.gameObject);
            box.DoneGlow = global::Build.Sprite("DoneGlow", box.gameObject).gameObject;
            box.DoneCheck = global::Build.Sprite("DoneCheck", box.gameObject).gameObject;
        }
    }
}
