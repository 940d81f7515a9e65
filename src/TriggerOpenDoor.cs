/*
 * Opens a gate, and in PingPong mode also closes it, with a camera move to the gate and a gate
 * animation. Normal mode counts triggers until NumberOfLever is reached and then opens once.
 * PingPong mode follows the IsActivated state of LogicTrigger. The chain continues from
 * OnEndAnimation, either after the animation or at once when there is none.
 */
using UnityEngine;

public class TriggerOpenDoor : TriggerAction
{
    public int NumberOfLever = 1;
    public float CameraSpeed = 3.0f;
    public Transform BackgroundItems = null;
    public Transform Gate;
    public Transform TutorialDoor;
    public bool PingPong = false;
    public TriggerAction LogicTrigger = null;

    bool mOpen = false;
    Animation mAnimation = null;

    int mCurrentLeverActivate = 0;
	// Use this for initialization
	void Awake ()
    {
        mAnimation = GetComponent<Animation>();
        // PingPong without a LogicTrigger falls back to counting mode.
        if (PingPong)
        {
            if (LogicTrigger == null)
            {
                Debug.LogWarning("Error LogicTrigger not set on Pingpong's " + name);
                PingPong = false;
            }
        }
	}

    public override void ExecuteAction()
    {
        if(Triggered && !PingPong)
        {
            return;
        }
        if (PingPong)
        {
            ExecutePingPongAction();
        }
        else
        {
            // With NumberOfLever 2, the first call only counts to 1. The second call reaches 2,
            // opens the gate and sets Triggered, which blocks any later call.
            ++mCurrentLeverActivate;
            if (mCurrentLeverActivate >= NumberOfLever)
            {
                mOpen = true;
                base.ExecuteAction();
                PlayAnimation();
                Triggered = true;

                if (TutorialDoor != null)
                {
                    TutorialDoor.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Acts only on a state change: an open door ignores a true LogicTrigger and a closed door
    /// ignores a false one, and in neither case does the chain continue.
    /// </summary>
    public void ExecutePingPongAction()
    {
        if (LogicTrigger.IsActivated)
        {
            if (mOpen)
            {
                return;
            }
            mOpen = true;

            base.ExecuteAction();
            PlayAnimation();
        }
        else
        {
            if (mOpen == false)
            {
                return;
            }
            mOpen = false;
            base.ExecuteAction();
            PlayAnimation();
        }
        if (TutorialDoor != null)
        {
            TutorialDoor.gameObject.SetActive(!mOpen);
        }
    }

    /// <summary>
    /// Reflects only the lever count, not the PingPong state.
    /// </summary>
    public bool IsOpen()
    {
        return (mCurrentLeverActivate >= NumberOfLever);
    }

    void PlayAnimation()
    {
        if(Gate)
        {
            Game.Get.MoveCamTo(Gate.gameObject, CameraSpeed);
        }
        else
        {
            Game.Get.MoveCamTo(gameObject, CameraSpeed);
        }
        // Opening plays the clip forward. Closing plays it backward and removes BackgroundItems
        // from Game at the start, while opening adds them only after the clip ends.
        if (mAnimation != null)
        {
            if (mOpen)
            {
                mAnimation["Rabbit_Gate_wLever"].normalizedTime = 0;
                mAnimation["Rabbit_Gate_wLever"].speed = 1;
            }
            else
            {
                mAnimation["Rabbit_Gate_wLever"].normalizedTime = 1;
                mAnimation["Rabbit_Gate_wLever"].speed = -1;
                if (BackgroundItems != null)
                {
                    Game.Get.RemoveBackgroundItems(BackgroundItems);
                }
            }
            mAnimation.Play();
            Sound.Get.Play3D("SFX_LargeDoorLifting", transform.localPosition);
            Invoke("OnEndAnimation", mAnimation.clip.length);
        }
        else
        {
            OnEndAnimation();
        }
    }

    void OnEndAnimation()
    {
        if (mOpen && BackgroundItems != null)
        {
            Game.Get.AddBackgroundItems(BackgroundItems);
        }
        ExecuteNextAction();
        Game.Get.MoveCamBack(CameraSpeed);
    }
}
