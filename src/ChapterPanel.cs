/*
 * Lays out and fills one chapter panel in a vertical list. ChapterSelection passes in the
 * selection and lock state; UpdatePanel then toggles the lock, play-button and star visuals and
 * computes a target height. For indices inside the chapter list it also writes the title and star
 * count. Indices at or past the list count are treated as coming soon: their info is hidden and
 * the lock icons stay off.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class ChapterPanel : MonoBehaviour
{
    public static float TIME = 0.3f;

    public static int PANEL_HEIGHT = 500;
    /// <summary>
    /// Extra offset for panels after the current chapter; with PANEL_HEIGHT at 500 it is 629.
    /// </summary>
    static int OPEN_HEIGHT = 129 + PANEL_HEIGHT;

    static int PANEL_OFFSET = 800;

    public int Index;

    public GameObject Infos;
    public GameObject Mask;
    public GameObject WhiteBar;
    public GameObject PlayButton;
    public TweenPosition BannerTweenPosition;
    public UILabel ChapterIndex;
    public UILabel ChapterTitle;
    public UILabel Stars;
    public GameObject StarSprite;
    public GameObject LockedTop;
    public GameObject LockedBottom;

    public GameObject[] Locks;
    public UILabel[] ComingSoon;

    Vector3 mTargetPos;
    Vector3 mPanelTargetPos;

    UIPanel mParentPanel;

    void Awake()
    {
        mParentPanel = transform.parent.GetComponent<UIPanel>();

        // Playing forward and then resetting leaves the banner tween at its start pose, and
        // disabling it keeps it from running until re-enabled.
        BannerTweenPosition.PlayForward();
        BannerTweenPosition.ResetToBeginning();
        BannerTweenPosition.enabled = false;
    }

    public void UpdatePanel(bool selected, bool afterSelected, bool afterCurrentChapter, bool locked, float scale)
    {
        bool comingSoon = Index >= ChapterManager.Get.ChapterList.Count;

        for (int i = 0; i < Locks.Length; i++)
        {
            Locks[i].SetActive(locked && !comingSoon);
        }
        LockedBottom.SetActive(false);
        LockedBottom.SetActive(locked);

        PlayButton.SetActive(!locked && selected);

        Stars.gameObject.SetActive(!locked);
        StarSprite.SetActive(!locked);

        WhiteBar.SetActive(true);

        // Example: Index 2 gives -1000, and -1629 if the panel lies after the current chapter.
        float zPos = -Index * PANEL_HEIGHT;
        if (afterCurrentChapter)
        {
            zPos -= OPEN_HEIGHT;
        }
        mTargetPos = new Vector3(0.0f, zPos, 0.0f);

        Infos.SetActive(Index < ChapterManager.Get.ChapterList.Count);
        Mask.SetActive(locked);

        if (Index < ChapterManager.Get.ChapterList.Count)
        {
            ChapterTitle.text = Index + ".\n" + TextManager.Get.RequestText("CHAPTER_" + Index + "_TITLE");
            ChapterIndex.text = Index + ".";

            CountStars();
        }
    }

    void CountStars()
    {
        int levelsCompleted = 0;
        for (int i = 0; i < Index; i++)
            levelsCompleted += ChapterManager.Get.ChapterList[i].LevelCount;

        int levelCount = ChapterManager.Get.ChapterList[Index].LevelCount;
        int starsTotal = 3 * levelCount;

        // For chapter 0 this clears every objective flag of level 1 except the first, inside the
        // stored progress itself, and fixes the total at 10.
        if (Index == 0)
        {
            ChouchouData.LevelProgress progress = ChouchouData.Get.FindLevelProgress(1);
            if (progress != null)
            {
                for (int i = 1; i < progress.CompletedObjectives.Count; i++)
                {
                    progress.CompletedObjectives[i] = false;
                }
            }

            starsTotal = 10;
        }

        int starCount = 0;

        // Levels are numbered from 1 across chapters, so a 12-level chapter after two 10-level
        // chapters counts levels 21 to 32. Counting stops at the first level with no progress.
        for (int i = levelsCompleted + 1; i <= levelsCompleted + levelCount; i++)
        {
            ChouchouData.LevelProgress levelProgress = ChouchouData.Get.FindLevelProgress(i);
            if (levelProgress == null)
                break;

            for (int j = 0; j < levelProgress.CompletedObjectives.Count; j++)
            {
                if (levelProgress.CompletedObjectives[j])
                    starCount++;
            }
        }

        Stars.text = starCount + "/" + starsTotal;
    }
}
