/*
 * Persistent singleton holding cross-scene state: the current chapter and level, that level's
 * objectives, and the menu and loading flags. The first instance survives scene loads. Any later
 * copy destroys its whole GameObject in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class Global : MonoBehaviour
{
    public const string STARTUP = "Startup";
    public const string MAP = "Map3D";

    private static Global mInstance = null;

    public static Global Get
    {
        get { return mInstance; }
    }

    public bool AmazonStore;

    public int CurrentChapter { get; private set; }

    public ChouchouData.LevelProgress CurrentLevel { get; private set; }
    public ChouchouData.LevelProgress LastLevelPlayed { get; set; }

    public string LevelName { get; set; }

    public List<Objective> ObjectiveList { get; private set; }

    public bool Loading { get; set; }

    public string Hint { get; set; }

    public bool SawMap { get; set; }

    public MenuManager.MenuType Menu { get; set; }

    public bool ContentComplete { get; set; }

    public bool GameStart { get; set; }

    void Awake()
    {
        if (mInstance != null && mInstance != this)
        {
            DestroyImmediate(gameObject, true);
            return;
        }

        DontDestroyOnLoad(this);
        mInstance = this;
    }

    public void SetCurrentChapter(int chapterIndex)
    {
        CurrentChapter = chapterIndex;
    }

    public void SetCurrentLevel(Level level)
    {
        // Builds a fresh record with three unset objectives rather than reading saved progress.
        // Saved completion is looked up separately by IsCurrentLevelCompleted.
        CurrentLevel = new ChouchouData.LevelProgress();
        CurrentLevel.Number = level.GetRealNumber();
        CurrentLevel.Level = level.Name;

        CurrentLevel.CompletedObjectives = new List<bool>() { false, false, false };

        ObjectiveList = level.ObjectiveList;
    }

    public bool IsCurrentLevelCompleted()
    {
        // Returns false both when no level is set and when no progress is saved under its number.
        if (CurrentLevel == null)
            return false;

        ChouchouData.LevelProgress progress = ChouchouData.Get.FindLevelProgress(CurrentLevel.Number);
        if (progress == null)
            return false;

        return progress.Completed;
    }
}
