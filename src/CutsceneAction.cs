/*
 * Runs a camera-path cutscene. ExecuteAction saves the main camera rotation and plays the
 * CameraPathAnimator, which is paused for batches of dialog messages. The animator's finish event
 * hands the ending to SkipCutscene. EndAction stops the path, restores the camera rotation and UI,
 * and starts the next action. If the action is triggered while a level is loading, the start is
 * deferred and retried from Update.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class CutsceneMessage
{
	public string TextId;
	public MessageBox.Icon Icon;
	public bool InvertIcon;
}

public class CutsceneAction : TriggerAction
{
    public List<CutsceneMessage> Dialogs;
    public GameObject TargetToActivate;
    public bool PingPong;
    public bool NotSkippable;

    private CameraPathAnimator mCameraPathAnimator;

    /// <summary>
    /// Text ids already shown. A dialog whose id is in this list ends the current batch instead of
    /// showing again.
    /// </summary>
    List<string> mEvents = new List<string>(); 

    private bool mWaitForTriggering = false;
    private bool mPing = false;
    private int mCurrentDialog = 0;
    private int mMessagesToDisplay = 0;
    private int mMessagesDisplayed = 0;

    /// <summary>
    /// Camera rotation from before the cutscene, put back by EndAction.
    /// </summary>
    Quaternion mSavedRotation;

    private void Awake()
    {
        mCameraPathAnimator = GetComponent<CameraPathAnimator>();
        // With PingPong the path runs out and back, so the ping-pong event is used and
        // HandleAnimationFinishedEvent waits for its second call.
        if(PingPong)
            mCameraPathAnimator.AnimationPingPongEvent += HandleAnimationFinishedEvent;
        else
            mCameraPathAnimator.AnimationFinishedEvent += HandleAnimationFinishedEvent;
    }

    void Update()
    {
        if (Game.Get.GamePaused)
            return;

        if(mWaitForTriggering && !Global.Get.Loading)
        {
            mWaitForTriggering = false;
            ExecuteAction();
        }

        if (!Triggered || Game.Get.Closing)
            return;
    }

    public override void ExecuteAction()
    {
        if (Global.Get.Loading)
        {
            // Update polls this flag and calls ExecuteAction again once loading ends.
            mWaitForTriggering = true;
            return;
        }

        if (Triggered)
            return;

        base.ExecuteAction();

        SkipCutscene.Get.StartCutscene(this, !NotSkippable);
        
        GameUI.Get.Show(false);

        Triggered = true;

        mSavedRotation = Camera.main.transform.localRotation;
        mCameraPathAnimator.Play();
        Game.Get.CutscenePlaying = true;
    }

    public void EndAction()
    {
        mCameraPathAnimator.Stop();
        // Both handlers are removed because only one was added, depending on PingPong.
        mCameraPathAnimator.AnimationPingPongEvent -= HandleAnimationFinishedEvent;
        mCameraPathAnimator.AnimationFinishedEvent -= HandleAnimationFinishedEvent;
        Camera.main.transform.localRotation = mSavedRotation;
        GameUI.Get.Show(true);
        Game.Get.CutscenePlaying = false;
        ExecuteNextAction();
        this.enabled = false;
    }

    private void ActivateTarget()
    {
        if (TargetToActivate != null)
        {
            TargetToActivate.SetActive(true);
        }
    }

    private void DeactivateTarget()
    {
        if (TargetToActivate != null)
        {
            TargetToActivate.SetActive(false);
        }
    }

    /// <summary>
    /// Pauses the path and shows up to count dialogs in sequence, with each closed message showing
    /// the next. With three dialogs, ShowDialog(2) shows dialogs 0 and 1, and the third call ends
    /// the batch. A later batch resumes at dialog 2.
    /// </summary>
    private void ShowDialog(int count)
    {
        MessageBox.Get.Close += new MessageBox.EventHandler(HandleCloseDialog);
        mCameraPathAnimator.Pause();
        mMessagesToDisplay = count;
        ShowDialog();
    }

    private void ShowDialog()
    {        
        // The batch ends once it has shown its count or the list is used up. Ending unsubscribes
        // and resumes the camera path.
        if (mMessagesDisplayed == mMessagesToDisplay || mCurrentDialog == Dialogs.Count)
        {
            EndDialog();
        }
        else
        {
            var message = Dialogs[mCurrentDialog];            
            if (!mEvents.Contains(message.TextId))
            {
                mEvents.Add(message.TextId);
                MessageBox.Get.Show(message.TextId, message.Icon, true, message.InvertIcon);
                mCurrentDialog++;
                mMessagesDisplayed++;
            }
            else
            {
                EndDialog();
            }
        }
    }

    private void HandleCloseDialog(object sender, System.EventArgs e)
    {
        ShowDialog();
    }

    private void EndDialog()
    {
        MessageBox.Get.Close -= new MessageBox.EventHandler(HandleCloseDialog);
        // mCurrentDialog is kept, so the next batch continues where this one stopped.
        mMessagesDisplayed = 0;
        mCameraPathAnimator.Play();
    }

    private void HandleAnimationFinishedEvent()
    {
        if (!PingPong || mPing)
        {            
            SkipCutscene.Get.EndCutscene(this);
        }
        else
        {
            mPing = true;
        }
    }
}
