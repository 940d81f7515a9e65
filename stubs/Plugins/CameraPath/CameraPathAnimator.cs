// Stands in for the Camera Path animator: times a run along the path (the camera is not moved), sends
// the messages of its event points (to their target or the path's object) as the run passes them (as a scene sets them), and raises
// AnimationFinishedEvent at the end, or AnimationPingPongEvent at each end in ping-pong mode.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraPathAnimator : MonoBehaviour
{
    public enum AnimationModes { Once, PingPong }

    public AnimationModes animationMode = AnimationModes.Once;
    public float duration = 10f; // seconds for one run along the path

    [Serializable]
    public class EventPoint
    {
        public float time; // seconds into the run
        public string message;
        public int argument;
        public GameObject target; // none: the path's own object
    }

    public List<EventPoint> eventPoints = new List<EventPoint>();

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
        float last = mTime;
        mTime += Time.deltaTime;
        foreach (EventPoint point in eventPoints)
        {
            if (point.time > last && point.time <= mTime)
            {
                (point.target != null ? point.target : gameObject).SendMessage(point.message, point.argument);
            }
        }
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
