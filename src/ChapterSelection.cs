/*
 * Singleton that drives the chapter list. Awake collects the child ChapterPanels and shifts the
 * parent from the screen ratio, and Start may show an interstitial before laying out the panels
 * around Global's current chapter. ComputeMaxChapter derives the highest reachable chapter from
 * the last won level; MoveToCurrentChapter and SelectChapter lock anything beyond it.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class ChapterSelection : MonoBehaviour
{
    static ChapterSelection sInstance;

    ChapterPanel[] mChapterPanels;
    float mScale;

    bool mContentCompleteShown;
    bool mFirstLoad;

    public static ChapterSelection Get
    {
        get { return sInstance; }
    }

    public int MaxChapter {
        get;
        private set;
    }

    public int TotalPanels
    {
        get;
        private set;
    }

    void Awake()
    {
        sInstance = this;
        mChapterPanels = GetComponentsInChildren<ChapterPanel>();
        TotalPanels = mChapterPanels.Length;

        // Example: a 1024x768 screen gives 1.333 / 0.75, about 1.78, so the parent moves to about
        // (2048 - 3641) / 2 = -796.
        float wantedRatio = 1024.0f / 768.0f;
        float realRatio = (float)Screen.height / (float)Screen.width;
        mScale = wantedRatio / realRatio;

        float zPos = (2048.0f - 2048.0f * (mScale)) / 2.0f;
        transform.parent.localPosition = new Vector3(0.0f, zPos, 0.0f);
    }
    
    void Start()
    {
        // The ad is skipped only when GameStart is unset and the current level number is below 5;
        // that pass sets GameStart, so later visits qualify.
        if(Global.Get.GameStart || ChouchouData.Get.GetCurrentLevelNumber() >= 5)
        {
            if (AdsManager.Get.ShowInterstitial("interstitial"))
            {
                AnalyticsManager.Get.LogInterstitial(ChouchouData.Get.GetCurrentLevelNumber());        
            }
        }
        else
        {
            Global.Get.GameStart = true;
        }
        
        MoveToCurrentChapter();
    }

    public void Reset()
    {
        MaxChapter = 0;
        Global.Get.SetCurrentChapter(0);

        MoveToCurrentChapter();
    }

    public void MoveToCurrentChapter()
    {
        for (int i = 0; i < TotalPanels; i++)
        {
            ChapterPanel currentPanel = mChapterPanels[i];

            bool selected = (currentPanel.Index == Global.Get.CurrentChapter);
            // afterSelected is always false here.
            bool afterSelected = false;
            bool afterCurrentChapter = (currentPanel.Index > Global.Get.CurrentChapter);
            bool locked = (currentPanel.Index > MaxChapter) && !DebugSettings.Get.AllLevelsUnlocked;

            currentPanel.UpdatePanel(selected, afterSelected, afterCurrentChapter, locked, mScale);
        }
    }

    public void SelectChapter(int index)
    {
        Sound.Get.Play("GUI_Click");

        bool locked = (index > MaxChapter) && !DebugSettings.Get.AllLevelsUnlocked;

        if (!locked && index < ChapterManager.Get.ChapterList.Count)
        {
            Global.Get.SetCurrentChapter(index);
            Sound.Get.Play("GUI_SelectWorld");

            MenuManager.Get.GoToMenu(MenuManager.MenuType.LevelSelection, true);
        }
        else
        {
            MoveToCurrentChapter();
        }
    }

    public void ComputeMaxChapter(bool setToCurrentChapter = true)
    {
        int lastLevelWon = ChouchouData.Get.LastLevelWon();

        int currentLevel = 0;
        MaxChapter = 0;
        // Accumulates chapter sizes while the last won level reaches the next boundary. With
        // 10-level chapters, level 15 passes chapter 0 and stops at 1. The break keeps MaxChapter
        // at most the last list index.
        while (lastLevelWon >= currentLevel + ChapterManager.Get.ChapterList[MaxChapter].LevelCount)
        {
            currentLevel += ChapterManager.Get.ChapterList[MaxChapter].LevelCount;
            MaxChapter++;

            if (MaxChapter == ChapterManager.Get.ChapterList.Count - 1)
                break;
        }

        if(setToCurrentChapter)
            Global.Get.SetCurrentChapter(MaxChapter);
    }
}
