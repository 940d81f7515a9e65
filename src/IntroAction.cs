/*
 * Plays the opening cutscene, with the UI hidden and input disabled: the intro light, an egg that
 * grows, bursts and sinks, and Chouchou's appearance. Start begins the sequence, or defers it
 * while Global is loading. Timed Invoke calls chain StartIntroAction to BangStart to ShowChouchou.
 * EndAction runs either when this object's Animation stops playing or when SkipCutscene is called.
 */
using UnityEngine;

public class IntroAction : TriggerAction
{
    public GameObject LightFx = null;

    public GameObject Egg = null;
    public GameObject Bang = null;
    public GameObject SkipButton = null;

    public GameObject IntroLight = null;
    public GameObject MainLight = null;

    Camera mCam;
    Animation mAnim;
    /// <summary>
    /// Set when the intro was requested during loading; Update polls until loading ends and then
    /// starts the intro.
    /// </summary>
    private bool mWaitForTriggering = false;

    // Use this for initialization
	void Start ()
    {
        Game.Get.InputDisabled = true;
        StartIntroAction();
	}
	
	// Update is called once per frame
	void Update () {

        if(mWaitForTriggering && !Global.Get.Loading){
            mWaitForTriggering = false;
            StartIntroAction();
        }

        if (!Triggered || Game.Get.Closing)
        {
            return;
        }

        // This object's Animation sets the cutscene length: once it stops, the intro ends.
        if (mAnim != null && !mAnim.isPlaying)
        {
            EndAction();
        }
	}

    /// <summary>
    /// Cancels the pending egg steps and shows Chouchou directly, so skipping leaves the same end
    /// state.
    /// </summary>
    public void SkipCutscene()
    {
        LightFx.SetActive(false);
        CancelInvoke("BangStart");
        CancelInvoke("ShowChouchou");
        Game.Get.Chouchou.gameObject.SetActive(true);

        EndAction();
    }

    private void StartIntroAction()
    {
        if(Global.Get.Loading)
        {
            mWaitForTriggering = true;
            return;
        }

        IntroLight.SetActive(true);
        MainLight.SetActive(false);

        if (SkipButton)
        {
            SkipButton.SetActive(true);
        }
        
        GameUI.Get.Show(false);
        GameUI.Get.ShowSpells(false);

        Triggered = true;

        Game.Get.Chouchou.gameObject.SetActive(false);

        mAnim = GetComponent<Animation>();
        if (mAnim != null)
        {
            mAnim.enabled = true;
            mAnim.Play();
        }

        mCam = GetComponent<Camera>();
        if(mCam != null)
            mCam.enabled = true;

        LightFx.SetActive(true);

        Egg.SetActive(true);
        // The egg grows to unit scale over 6 seconds. The bang follows 1 second after the start,
        // and Chouchou appears 1.2 seconds after the bang.
        iTween.ScaleTo(Egg, Vector3.one, 6);
        Sound.Get.Play("SFX_Event_ChouchouBirth");
        Invoke("BangStart", 1);
    }

    private void BangStart()
    {
        Egg.GetComponent<Animation>().Play();
        Bang.SetActive(true);

        Invoke("ShowChouchou", 1.2f);
    }

    private void ShowChouchou()
    {
        // Sinks the egg 2 units down over 10 seconds.
        iTween.MoveTo(Egg, Egg.transform.position - 2 * Vector3.up, 10);
        Game.Get.Chouchou.gameObject.SetActive(true);
    }

    private void EndAction()
    {
        if(mAnim != null)
            mAnim.enabled = false;

        if(mCam != null)
            mCam.enabled = false;
        
        if (SkipButton)
        {
            SkipButton.SetActive(false);
        }

        Egg.SetActive(false);
        Bang.SetActive(false);

        // Disabling the component stops Update, so the animation check cannot reach EndAction a
        // second time.
        enabled = false;
        GameUI.Get.Show(true);
        GameUI.Get.ShowSpells(!Ultimate.Get.IsOn);

        GameUI.Get.ShowDirectionArrow(false);
        GameUI.Get.ShowHand(false);

        Game.Get.InputDisabled = false;

        // On an already completed level, the lights switch to the main setup and the chain stops
        // here. Otherwise the next action runs and the lights are left as they are.
        if (Global.Get.IsCurrentLevelCompleted())
        {
            IntroLight.SetActive(false);
            MainLight.SetActive(true);
        }
        else
        {
            ExecuteNextAction();
        }
    }
}
