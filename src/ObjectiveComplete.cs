/*
 * Shows a brief "objective complete" popup. Show reactivates the object, restarts its alpha and
 * scale tweens from the beginning, sets the sprite, plays a sound and hides the popup two seconds
 * later. The object starts hidden in Awake, and Get exposes the last awakened instance.
 */
using UnityEngine;

public class ObjectiveComplete : MonoBehaviour
{
    public UISprite ObjectiveSprite;

    private static ObjectiveComplete mInstance = null;
    private TweenAlpha mTweenAlpha;
    private TweenScale mTweenScale;

    public static ObjectiveComplete Get { get { return mInstance; } }

    //--------------------------------------------------------------

    void Awake()
    {
        mInstance = this;
        mTweenAlpha = GetComponent<TweenAlpha>();
        mTweenScale = GetComponent<TweenScale>();
        gameObject.SetActive(false);
    }

    //--------------------------------------------------------------

    public void Show(string spriteName)
    {
        // Cancelling the pending hide means a second Show within two seconds gets its full two
        // seconds instead of vanishing early.
        CancelInvoke("Deactivate");

        gameObject.SetActive(true);
        mTweenAlpha.ResetToBeginning();
        mTweenScale.ResetToBeginning();
        mTweenAlpha.PlayForward();
        mTweenScale.PlayForward();
        ObjectiveSprite.spriteName = spriteName;

        Sound.Get.Play("SFX_XPBarUp");

        Invoke("Deactivate", 2f);
    }

    //--------------------------------------------------------------

    private void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
