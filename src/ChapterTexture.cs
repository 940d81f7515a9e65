/*
 * Forwards a click on chapter artwork to ChapterSelection, using the Index of the ChapterPanel on
 * its parent.
 */
using UnityEngine;

public class ChapterTexture : MonoBehaviour
{
    ChapterPanel mChapterPanel;

    bool mDragging;

	void Awake()
    {
        mChapterPanel = transform.parent.GetComponent<ChapterPanel>();
	}

    void OnClick()
    {
        ChapterSelection.Get.SelectChapter(mChapterPanel.Index);
    }
}
