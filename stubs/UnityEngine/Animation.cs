// Part of the stand-in for Unity's engine: legacy Animation (clips play for their length and send their events),
// Animator, ParticleSystem.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    public class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
        public AnimationEvent[] events = new AnimationEvent[0];

        public void AddEvent(AnimationEvent evt)
        {
            Array.Resize(ref events, events.Length + 1);
            events[events.Length - 1] = evt;
        }
    }

    [Serializable]
    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float speed = 1f, time, weight;
        public bool enabled;
        public WrapMode wrapMode;
        public float length { get { return clip.length; } }
        public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public WrapMode wrapMode;
        public bool playAutomatically = true;
        private List<AnimationState> mStates = new List<AnimationState>();
        private List<string> mQueue = new List<string>();

        public void AddClip(AnimationClip newClip, string newName)
        {
            mStates.RemoveAll(s => s.name == newName);
            mStates.Add(new AnimationState { clip = newClip, name = newName, wrapMode = newClip.wrapMode != WrapMode.Default ? newClip.wrapMode : wrapMode });
        }

        public int GetClipCount() { return mStates.Count; }

        // The default clip has a state of its own name.
        public AnimationState this[string name]
        {
            get
            {
                if (clip != null && clip.name == name && !mStates.Exists(s => s.name == name))
                    AddClip(clip, name);
                return mStates.Find(s => s.name == name);
            }
        }

        public IEnumerator GetEnumerator() { return mStates.GetEnumerator(); }

        public bool isPlaying { get { return mStates.Exists(s => s.enabled); } }

        public bool Play() { return clip != null && Play(clip.name); }

        // Stops the other states; a state already playing goes on from its time.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in mStates)
                if (s != state)
                    Stop(s);
            state.enabled = true;
            state.weight = 1f;
            return true;
        }

        public void PlayQueued(string animation)
        {
            if (isPlaying)
                mQueue.Add(animation);
            else
                Play(animation);
        }

        public void Stop()
        {
            mQueue.Clear();
            mStates.ForEach(Stop);
        }

        private static void Stop(AnimationState s)
        {
            s.enabled = false;
            s.time = 0f;
        }

        // Nothing is posed in the stand-in.
        public void Sample() { }

        private void Start()
        {
            if (playAutomatically)
                Play();
        }

        // The clip's events the time passes go to the object's behaviours (SendMessage).
        private void Update()
        {
            foreach (AnimationState s in mStates.ToArray())
            {
                if (!s.enabled)
                    continue;
                float last = s.time;
                s.time += Time.deltaTime * s.speed;
                foreach (AnimationEvent e in s.clip.events)
                    if (e.time >= last && (e.time < s.time || s.time >= s.length && e.time >= s.length))
                        gameObject.SendMessage(e.functionName, e.intParameter, SendMessageOptions.DontRequireReceiver);
                bool ended = s.speed >= 0 ? s.time >= s.length : s.time <= 0;
                // Looping and ping-pong states keep counting time past the clip's length without
                // wrapping, so their events fire only on the first pass; Unity wraps the time and
                // sends the events on every cycle.
                if (!ended || s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong)
                    continue;
                if (s.wrapMode == WrapMode.ClampForever)
                    s.time = Mathf.Clamp(s.time, 0, s.length);
                else
                    Stop(s);
            }
            if (!isPlaying && mQueue.Count > 0)
            {
                Play(mQueue[0]);
                mQueue.RemoveAt(0);
            }
        }
    }

    // No state machine runs: a state's clip (with its events) is a clip of the parameter's or state's name on an Animation
    // beside it, played when set.
    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { PlayClip(name); }
        public void SetBool(string name, bool value) { if (value) PlayClip(name); }
        public void Play(string stateName, int layer, float normalizedTime) { PlayClip(stateName); }

        private void PlayClip(string name)
        {
            Animation animation = GetComponent<Animation>();
            if (animation != null && animation[name] != null)
                animation.Play(name);
        }
    }

    // Plays for its duration (for ever when looping); starts on activation when playOnAwake.
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool loop = true, playOnAwake = true;
        private bool mPlaying;
        private float mStart;

        private void OnEnable()
        {
            if (playOnAwake)
                Play();
        }

        private void OnDisable() { mPlaying = false; }

        /// <summary>
        /// Only this system starts here; Unity's Play also plays the child systems by default.
        /// </summary>
        public void Play()
        {
            mPlaying = true;
            mStart = Time.time;
        }

        public bool IsAlive(bool withChildren)
        {
            // Only the emission time counts in this stub, while in Unity a system stays alive
            // after its duration as long as emitted particles are still living.
            if (mPlaying && (loop || Time.time - mStart < duration))
                return true;
            if (withChildren)
                foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
                    if (ps != this && ps.IsAlive(false))
                        return true;
            return false;
        }
    }
}
