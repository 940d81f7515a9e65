/*
 * Shows one chapter entry on the map. UpdateButtons locks it when Index exceeds ChapterSelection's
 * MaxChapter unless the debug unlock is on, swaps the normal and locked textures, and refreshes
 * the stars. HideButtons and the alpha tweens hide or fade its parts.
 */
using UnityEngine;

public class MapChapter : MonoBehaviour
{
    public int Index;

    public GameObject PlayButton;
    public GameObject Lock;
    public GameObject ChapterText;
    public GameObject Title;
    public GameObject ChapterTexture;
    public GameObject ChapterLockedTexture;

    public UILabel Stars;

    public void UpdateButtons()
    {
        Title.SetActive(true);
        bool locked = (Index > ChapterSelection.Get.MaxChapter) && !DebugSettings.Get.AllLevelsUnlocked;

        Lock.SetActive(locked);
        PlayButton.SetActive(!locked);

        ChapterTexture.SetActive(!locked);
        ChapterLockedTexture.SetActive(locked);

        CountStars();
    }

    public void HideButtons()
    {
        PlayButton.SetActive(false);
        Title.SetActive(false);
        // Lock is the only reference checked for null, so entries without a lock object still hide
        // cleanly.
        if(Lock != null)
            Lock.SetActive(false);
    }

    public void TweenAlphaIn()
    {
        TweenAlpha.Begin(ChapterTexture, 0.1f, 1.0f);
        TweenAlpha.Begin(ChapterLockedTexture, 0.1f, 1.0f);
    }

    public void TweenAlphaOut()
    {
        // Fading out takes 0.5 s against 0.1 s for fading in, and both textures tween whichever is
        // active.
        TweenAlpha.Begin(ChapterTexture, 0.5f, 0.0f);
        TweenAlpha.Begin(ChapterLockedTexture, 0.5f, 0.0f);
    }

    void CountStars()
    {
        // 3 stars per level
        int levelsCompleted = 0;
        for (int i = 0; i < Index; i++)
            levelsCompleted += ChapterManager.Get.ChapterList[i].LevelCount;

        int levelCount = ChapterManager.Get.ChapterList[Index].LevelCount;
        
        int starsTotal = 3 * levelCount;
        int starCount = 0;

        // Levels are numbered from 1 across chapters, so this counts levelsCompleted + 1 through
        // levelsCompleted + levelCount, stopping at the first level without progress.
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
