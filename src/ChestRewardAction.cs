/*
 * Plays a chest-opening reward. ExecuteAction shows the chest camera and records the chest as
 * opened. Update then turns the lid frame by frame and, once the lid is done, shows a reward
 * message with the gold amount. Closing that message calls HandleClose, which re-enables input and
 * runs EndAction to pay out gold and items, hide the chest and hand control to the next action.
 * The component disables itself at the end so Update stops.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ChestRewardAction : TriggerAction
{
    /// <summary>
    /// Total lid rotation in degrees, reached when the animation timer completes.
    /// </summary>
    private static int ANGLE_OPEN = 145;

    public int Gold;
    public string TextId;
    public GameObject Item;
    public GameObject ChestCamera;
    public float Timer;
    public List<string> ItemsToGive;

    private bool mAnimChestDone = false;
    private bool mMessageShown = false;
        
    private float mCurrentTimer;

    private Transform mUpperChest = null;
    private float mPreviousAngle;
    private GameObject mChest = null;

    void Update()
    {
        if (!Triggered || Game.Get.Closing)
            return;

        if (!mAnimChestDone)
        {
            // The message is shown only after UpdateChestAnimation reports completion.
            // mMessageShown keeps the message and its Close subscription from being added again on
            // later frames.
            mAnimChestDone = UpdateChestAnimation();
        }
        else if (!mMessageShown)
        {
            GameUI.Get.ShowSpells(false);
            Game.Get.InputDisabled = true;
            MessageBox.Get.Show(TextId, MessageBox.Icon.PaoPao, true, false, Gold);
            MessageBox.Get.Close += new MessageBox.EventHandler(HandleClose);
            mMessageShown = true;
        }
    }

    public override void ExecuteAction()
    {
        if (Triggered)
            return;

        base.ExecuteAction();

        if (ChestCamera == null || GameUI.Get == null)
            return;

        ChestCamera.SetActive(true);
        // The chest is taken as the first child of the camera object. It starts hidden, which
        // UpdateChestAnimation relies on for its first step.
        mChest = ChestCamera.transform.GetChild(0).gameObject;

        // Save reward in save
        ChouchouData.Get.SetChestOpened();

        Triggered = true;
        GameUI.Get.ChestOpacity.SetActive(true);
        mAnimChestDone = UpdateChestAnimation();
        Item.SetActive(true);
        Sound.Get.Play("SFX_Event_OpenChest");
        GameUI.Get.Show(false);
    }

    public void EndAction()
    {
        GameUI.Get.ChestOpacity.SetActive(false);
        ChestCamera.SetActive(false);

        ChouchouData.Get.Data.Gold += Gold;
        foreach(var item in ItemsToGive)
        {
            if (!string.IsNullOrEmpty(item))
            {
                // Items already owned are skipped so none is given twice, and empty entries in the
                // list are ignored.
                if (!ChouchouData.Get.Data.Items.Contains(item))
                    ChouchouData.Get.GiveItem(item);
            }
        }
        Item.SetActive(false);
        mChest.SetActive(false);
        this.enabled = false;
        GameUI.Get.Show(true);
        ExecuteNextAction();
    }

    private bool UpdateChestAnimation()
    {
        // First call only: reveal the chest, cache its lid ("Top") and report not done, so lid
        // timing starts on the next call.
        if (!mChest.activeSelf)
        {
            mUpperChest = mChest.transform.Find("Top");
            mChest.SetActive(true);
            return false;
        }

        mCurrentTimer += Time.deltaTime;
        float percentage = mCurrentTimer / Timer;
        float currentAngle = Mathf.Lerp(0f, ANGLE_OPEN, percentage);
        // Rotation is applied as the change since the last frame, so the lid's total turn equals
        // currentAngle. With Timer 2 and 1 s elapsed, percentage is 0.5 and currentAngle is 72.5.
        // Mathf.Lerp clamps percentages above 1, so the lid stops at 145.
        mUpperChest.Rotate(new Vector3(currentAngle - mPreviousAngle, 0f, 0f));
        mPreviousAngle = currentAngle;

        if (percentage >= 1f)
            return true;
        else
            return false;
    }

    private void HandleClose(object sender, System.EventArgs e)
    {
        Game.Get.InputDisabled = false;
        // Removing a freshly made delegate works because delegates compare equal by target and
        // method.
        MessageBox.Get.Close -= new MessageBox.EventHandler(HandleClose);
        GameUI.Get.ShowSpells(!Ultimate.Get.IsOn);
        EndAction();
    }
}
