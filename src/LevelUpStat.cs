/*
 * Sets a stat row's display state. The first SetState caches the button's DisableButton and the
 * banner position. Each call tweens the banner back there over 0.3 s and shows or hides the
 * level-up button. Confirm has no case and changes nothing.
 */
using UnityEngine;

public class LevelUpStat : MonoBehaviour
{
    public UILabel StatValue;

    public GameObject LeftBanner;
    public GameObject LevelUpButton;
    DisableButton mLevelUpDisableButton;

    Vector3 mInitialPosition;

    bool mInit;

    public enum State
    {
        Default,
        LevelUp,
        Confirm
    }

    void Init()
    {
        mLevelUpDisableButton = LevelUpButton.GetComponent<DisableButton>();

        mInitialPosition = LeftBanner.transform.localPosition;

        mInit = true;
    }

    public void SetState(State state)
    {
        // Init runs on first use, not in Awake, so the cached position is wherever the banner sits
        // at that first call.
        if (!mInit)
            Init();

        switch (state)
        {
            case State.Default:
                StatValue.color = Color.black;

                iTween.MoveTo(LeftBanner, iTween.Hash("position", mInitialPosition, "islocal", true, "time", 0.3f));
                LevelUpButton.SetActive(false);
                mLevelUpDisableButton.Enable(false);

                break;
            case State.LevelUp:
                StatValue.color = Color.black;

                iTween.MoveTo(LeftBanner, iTween.Hash("position", mInitialPosition, "islocal", true, "time", 0.3f));
                LevelUpButton.SetActive(true);
                mLevelUpDisableButton.Enable(true);

                break;
        }
    }
}
