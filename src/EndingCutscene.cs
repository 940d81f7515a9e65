/*
 * Drives the ending sequence as a chain of message boxes. Start disables input and hides the game
 * UI; each Close handler then unsubscribes itself, shows the next message and subscribes the next
 * handler. Between the first and second messages, a kiss effect, animation and sound play. One
 * second later, EndKiss takes a screenshot, turns the daughter around and makes Chouchou dance.
 * The last close marks the content complete and shows the end-of-level screen.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class EndingCutscene : MonoBehaviour
{
    //--------------------------------------------------------------

    public List<string> RewardItems;
    public Animator DaughterAnimator;
    public GameObject KissFx;

    //--------------------------------------------------------------

    void Start()
    {
        Game.Get.InputDisabled = true;
        GameUI.Get.Show(false);

        MessageBox.Get.Show("FIGHT_SL_6", MessageBox.Icon.ShaoLuDaughter, true);
        MessageBox.Get.Close += HandleCloseSL6;
    }

    //-------------------------------------------------------

    void HandleCloseSL6 (object sender, EventArgs e)
    {
        // Each handler removes itself before the next one subscribes; otherwise earlier handlers
        // would fire again on every later close and replay their steps.
        MessageBox.Get.Close -= HandleCloseSL6;

        KissFx.SetActive(true);

        DaughterAnimator.SetTrigger("Kiss");
        
        Sound.Get.Play3D("SFX_Kiss", DaughterAnimator.transform.position);
        
        // EndKiss is invoked by its name as a string, so renaming that method silently breaks the
        // sequence.
        Invoke("EndKiss", 1f);
    }

    //--------------------------------------------------------------

    void EndKiss()
    {
        Game.Get.TakeScreenshot();

        iTween.RotateTo(DaughterAnimator.gameObject, new Vector3(0, 180, 0), 1);

        MessageBox.Get.Show("FIGHT_SL_7", MessageBox.Icon.ShaoLuNice, true);
        MessageBox.Get.Close += HandleCloseSL7;

        Anim anim = Game.Get.Chouchou.GetComponentInChildren<Anim>();
        anim.Play(Anims.Dance);
    }

    //--------------------------------------------------------------

    void HandleCloseSL7 (object sender, EventArgs e)
    {
        MessageBox.Get.Close -= HandleCloseSL7;

        MessageBox.Get.Show("FIGHT_SL_8", MessageBox.Icon.ShaoLuNice, true);
        MessageBox.Get.Close += HandleCloseSL8;
    }

    //--------------------------------------------------------------

    void HandleCloseSL8(object sender, EventArgs e)
    {
        MessageBox.Get.Close -= HandleCloseSL8;

        MessageBox.Get.Show("FIGHT_SL_9", MessageBox.Icon.PaoPao, true);
        MessageBox.Get.Close += HandleCloseSL9;
    }

    //--------------------------------------------------------------

    void HandleCloseSL9(object sender, EventArgs e)
    {
        MessageBox.Get.Close -= HandleCloseSL9;

        Global.Get.ContentComplete = true;
        EndLevel.Get.Show();
    }
}
