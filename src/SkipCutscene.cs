/*
 * Singleton skip button for CutsceneAction sequences. The object stays hidden until a skippable
 * cutscene registers itself. A click ends that cutscene through its EndAction and hides the button
 * again.
 */
using UnityEngine;

public class SkipCutscene : MonoBehaviour
{
    static SkipCutscene sInstance;

    CutsceneAction mCurrentCutscene;

    public static SkipCutscene Get
    {
        get
        {
            return sInstance;
        }
    }

	void Awake ()
    {
        // Get returns null until this Awake has run.
        sInstance = this;
        this.gameObject.SetActive(false);
	}

    void OnClick()
    {
        if (mCurrentCutscene)
        {
            EndCutscene(mCurrentCutscene);
        }
    }

    public void StartCutscene(CutsceneAction current, bool skippable)
    {
        if (skippable)
            gameObject.SetActive(true);
        mCurrentCutscene = current;
    }

    public void EndCutscene(CutsceneAction cutscene)
    {
        cutscene.EndAction();
        mCurrentCutscene = null;
        gameObject.SetActive(false);
    }
}
