// Part of the stand-in for Unity's engine: coroutines and the things they can wait for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    /// <summary>
    /// No completed event or priority here; Unity's AsyncOperation has both.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string mScene;
        internal bool mAdditive, mAsync;
        internal int mFrame;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        private const int NEXT_FRAME = 0, SECONDS = 1, POLL = 2, CHILD = 3;
        internal static readonly List<Coroutine> sAll = new List<Coroutine>();

        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal string mName;
        internal bool mDone;
        private int mWait, mFrame;
        private float mUntil;
        private object mWaitFor;
        private readonly List<Coroutine> mWaiters = new List<Coroutine>();

        private Coroutine() { }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null)
                return null;
            GameObject go = owner.mGameObject;
            if (!Object.Alive(owner) || go.mState != GameObject.LIVE || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + go.name + "' is inactive!");
                return null;
            }
            return Run(owner, routine, name);
        }

        private static Coroutine Run(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine c = new Coroutine { mOwner = owner, mRoutine = routine, mName = name };
            sAll.Add(c);
            c.Step();
            return c;
        }

        private void Step()
        {
            if (mDone)
                return;
            object y;
            try
            {
                if (!mRoutine.MoveNext())
                {
                    Finish();
                    return;
                }
                y = mRoutine.Current;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish();
                return;
            }
            if (mDone)
                return;
            mFrame = Time.frameCount;
            mWaitFor = y;
            mWait = NEXT_FRAME;
            // Any yielded value not matched below waits one frame; Unity gives WaitForFixedUpdate
            // and WaitForEndOfFrame their own resume points, after the fixed step and at the end
            // of the frame.
            if (y is WaitForSeconds w)
            {
                mWait = SECONDS;
                mUntil = Time.time + w.mSeconds;
            }
            else if (y is AsyncOperation || y is WWW)
                mWait = POLL;
            else if (y is Coroutine || y is IEnumerator)
            {
                Coroutine child = y as Coroutine ?? Run(mOwner, (IEnumerator)y, null);
                if (!child.mDone)
                {
                    mWait = CHILD;
                    child.mWaiters.Add(this);
                }
            }
        }

        private void Finish()
        {
            mDone = true;
            sAll.Remove(this);
            foreach (Coroutine w in mWaiters.ToArray())
                w.Step();
            mWaiters.Clear();
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in sAll.ToArray())
            {
                if (ReferenceEquals(c.mOwner, owner) && match(c))
                {
                    c.mDone = true;
                    sAll.Remove(c);
                }
            }
        }

        // Resumes, after Update, the coroutines whose wait is over.
        internal static void Resume()
        {
            foreach (Coroutine c in sAll.ToArray())
            {
                if (c.mDone)
                    continue;
                bool ready;
                if (Time.frameCount <= c.mFrame)
                    ready = false;
                else if (c.mWait == NEXT_FRAME)
                    ready = true;
                else if (c.mWait == SECONDS)
                    ready = Time.time >= c.mUntil;
                else if (c.mWait == POLL)
                    ready = c.mWaitFor is AsyncOperation op ? op.isDone : ((WWW)c.mWaitFor).isDone;
                else
                    ready = false;
                if (ready)
                    c.Step();
            }
        }
    }
}
