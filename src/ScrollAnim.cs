/*
 * Animates a scroll-like panel by growing or shrinking its clip-region height between minSize and
 * maxSize, and places the top and bottom ends at its edges every frame. Enabling the object starts
 * opening from minSize. Close shrinks the panel from its current size and deactivates the object
 * once it is closed. Soft clipping is on only while the animation runs.
 */
using UnityEngine;

public class ScrollAnim : MonoBehaviour
{
    public enum State
    {
        Closed,
        Opening,
        Opened,
        Closing
    }

    public bool fallFromTop;

    public Transform TopObject;

    public Transform BottomObject;

    public UIPanel panel;

    public int minSize;

    public int maxSize;

    public float openingSpeed;

    public float closingSpeed;

    private float mCurrentSize;

    private State mState;

    private void Awake()
    {
        mState = State.Closed;

        if (fallFromTop)
        {
            // With fallFromTop, the panel is offset by half the missing height so that its top
            // edge sits at maxSize / 2; integer division truncates odd sizes here.
            transform.localPosition = new Vector3(0f, (maxSize - minSize) / 2, 0f);
            panel.baseClipRegion = new Vector4(0f, 0f, 0f, minSize);
            TopObject.localPosition = new Vector3(0f, minSize / 2, 0f);
            BottomObject.localPosition = new Vector3(0f, -minSize / 2, 0f);
        }
    }

    private void Update()
    {
        if (mState == State.Opening)
        {
            mCurrentSize += Time.smoothDeltaTime * openingSpeed;
            
            // Overshoot is clamped to maxSize before the clip region and ends are placed, so the
            // last frame lands exactly on the full size.
            if (mCurrentSize >= maxSize)
            {
                panel.clipping = UIDrawCall.Clipping.None;
                mState = State.Opened;
                mCurrentSize = maxSize;
            }

            panel.baseClipRegion = new Vector4(0, 0f, 0f, mCurrentSize);
            TopObject.localPosition = new Vector3(0, mCurrentSize / 2, 0f);
            BottomObject.localPosition = new Vector3 (0, -mCurrentSize / 2, 0f);

            if (fallFromTop)
            {
                // Keeps the top edge fixed while the bottom grows. With min 100 and max 500, y
                // goes from 200 to 0 as the size goes from 100 to 500, and the top stays at 250.
                transform.localPosition = new Vector3(0f, (maxSize - mCurrentSize) / 2f, 0f);
            }
        }
        else if (mState == State.Closing)
        {
            mCurrentSize -= Time.smoothDeltaTime * closingSpeed;
            
            if (mCurrentSize <= minSize)
            {
                panel.clipping = UIDrawCall.Clipping.None;
                mState = State.Closed;
                mCurrentSize = minSize;
                gameObject.SetActive(false);
            }

            panel.baseClipRegion = new Vector4(0, 0f, 0f, mCurrentSize);
            TopObject.localPosition = new Vector3(0f, mCurrentSize / 2, 0f);
            BottomObject.localPosition = new Vector3(0f, -mCurrentSize / 2, 0f);

            if (fallFromTop)
            {
                transform.localPosition = new Vector3(0f, (maxSize - mCurrentSize) / 2f, 0f);
            }
        }
    }

    private void OnEnable()
    {
        Open();
    }

    public void Open()
    {
        panel.clipping = UIDrawCall.Clipping.SoftClip;
        mState = State.Opening;
        mCurrentSize = minSize;
    }

    public void Close()
    {
        Sound.Get.Play("GUI_Click");
        panel.clipping = UIDrawCall.Clipping.SoftClip;
        // The size is not reset, so closing during opening shrinks from wherever the panel had
        // reached.
        mState = State.Closing;
    }
}
