// Stands in for the Camera Path animator: times a run along the path (the camera is not moved) and
// raises AnimationFinishedEvent at the end, or AnimationPingPongEvent at each end in ping-pong mode.
using System;
using UnityEngine;

public class CameraPathAnimator : MonoBehaviour
{
    public enum AnimationModes { Once, PingPong }

    public AnimationModes animationMode = AnimationModes.Once;
    public float duration = 10f; // seconds for one run along the path

    public event Action AnimationFinishedEvent;
    public event Action AnimationPingPongEvent;

    private bool mPlaying;
    private float mTime;

    public void Play()
    {
        mPlaying = true;
    }

    public void Pause()
    {
        mPlaying = false;
    }

    public void Stop()
    {
        mPlaying = false;
        mTime = 0f;
    }

    void Update()
    {
        if (!mPlaying)
        {
            return;
        }
        mTime += Time.deltaTime;
        if (mTime < duration)
        {
            return;
        }
        mTime = 0f;
        if (animationMode == AnimationModes.PingPong)
        {
            if (AnimationPingPongEvent != null) AnimationPingPongEvent();
        }
        else
        {
            mPlaying = false;
            if (AnimationFinishedEvent != null) AnimationFinishedEvent();
        }
    }
}
