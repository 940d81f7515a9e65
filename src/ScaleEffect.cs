/*
 * Scales an object uniformly from its current x scale to a target over Timer seconds, optionally
 * deactivating it at the end. The component stays idle until PlayScaleEffect starts a run.
 */
using UnityEngine;

public class ScaleEffect : MonoBehaviour
{
    public float Timer = .5f;

    float mCurrentTimer = 0;
    float mDefaultScale = 0;
    float mTargetScale = 0;
    bool mDestroyObject = false;

    void Awake()
    {
        mDefaultScale = transform.localScale.x;
        enabled = false;
    }

    void Update()
    {
        mCurrentTimer += Time.deltaTime;

        // Lerp clamps t at 1. With Timer 0.5, after 0.25 s t is 0.5, so a run from scale 1 to 0 is
        // at 0.5.
        float t = mCurrentTimer / Timer;
        float f = Mathf.Lerp(mDefaultScale, mTargetScale, t);
        transform.localScale = new Vector3(f, f, f);

        if (t >= 1)
        {
            enabled = false;
            if (mDestroyObject)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void PlayScaleEffect(float targetScale, bool destroyObject = false)
    {
        mDefaultScale = transform.localScale.x;
        mTargetScale = targetScale;
        enabled = true;
        mDestroyObject = destroyObject;
        mCurrentTimer = 0;

        // Timer is kept at 0.1 s or more.
        if (Timer < .1f)
            Timer = .1f;
    }
}
