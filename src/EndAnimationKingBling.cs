/*
 * Plays the closing cutscene: when triggered it places KingBling and Chouchou at two marker
 * transforms, starts their dance animations, switches from the shaking gameplay camera to the
 * camera on this object and fades the screen. Two seconds later it opens a chain of message boxes,
 * each close showing the next entry of Messages. After the last one it marks the content complete
 * and shows the end-level screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class EndAnimationKingBling : TriggerAction
{
    public Transform KingBlingPosition;
    public Transform ChouchouPosition;

    public List<TutorialMessage> Messages;

    private Camera mCamera;
    private GameObject mKingBling;
    private GameObject mChouchou;

    private int mCurrentText;

    /// <summary>
    /// The cutscene camera and its object stay hidden from scene start until ExecuteAction turns
    /// both back on.
    /// </summary>
    void Awake()
    {
        mCamera = GetComponent<Camera>();
        mCamera.enabled = false;
        gameObject.SetActive(false);
    }

    public override void ExecuteAction()
    {
        base.ExecuteAction();

        Triggered = true;

        mKingBling = KingBling.Get.gameObject;
        mChouchou = Game.Get.Chouchou.gameObject;

        AnimateKB(mKingBling, KingBlingPosition);
        AnimateChouchou(mChouchou, ChouchouPosition);

        mCamera.enabled = true;

        GameUI.Get.Show(false);

        FadeEffect.Get.FadeOut(2);

        gameObject.SetActive(true);

        Game.Get.CutscenePlaying = true;
        CameraShake3D.Get.GetComponent<Camera>().enabled = false;

        // Messages must hold at least one entry, since ShowDialog reads Messages[0] without a
        // check.
        Invoke("ShowDialog", 2);
    }

    private void AnimateKB(GameObject gameObject, Transform transform)
    {
        gameObject.transform.position = transform.position;
        gameObject.transform.rotation = transform.rotation;

        Animator animator = gameObject.GetComponent<Animator>();

        if(animator)
        {
            // Layer 0 at normalized time 0 restarts the dance from its first frame even if it is
            // already playing.
            animator.Play("KB_Dance", 0, 0);
        }
    }

    private void AnimateChouchou(GameObject gameObject, Transform transform)
    {
        gameObject.transform.position = transform.position;
        gameObject.transform.rotation = transform.rotation;

        Anim anim = gameObject.GetComponentInChildren<Anim>();

        if(anim)
        {
            anim.Play(Anims.Dance);
                
        }
    }

    private void ShowDialog()
    {
        
        Game.Get.TakeScreenshot();

        MessageBox.Get.Close += HandleClose;
        // The first message always uses the KingBling icon; later ones use each entry's own Icon.
        MessageBox.Get.Show(Messages[0].TextId, MessageBox.Icon.KingBling, true);
        
        
    }

    private void HandleClose(object sender, System.EventArgs e)
    {
        // mCurrentText starts at 0, the entry ShowDialog shows. With three messages, closes raise
        // it to 1 and 2 to show the rest, and the third close reaches 3, equal to Count, which
        // ends the sequence.
        mCurrentText++;

        if(mCurrentText < Messages.Count)
        {
            MessageBox.Get.Show(Messages[mCurrentText].TextId, Messages[mCurrentText].Icon, true);
        }
        else
        {
            // Unsubscribing first keeps later message boxes from re-entering this handler.
            MessageBox.Get.Close -= HandleClose;

            Global.Get.ContentComplete = true;
            EndLevel.Get.Show();

            enabled = false;
        }
    }
}
