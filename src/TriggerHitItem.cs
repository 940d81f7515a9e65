/*
 * A hit-activated lever or switch that plays its animation forward or backward, toggles
 * IsActivated, swaps FX objects and continues the chain when the animation ends. In one-shot mode
 * it locks itself through Triggered. As a Switcher it flips on every hit. Reset plays the
 * animation slowly back and unlocks it after a delay.
 */
using UnityEngine;

public class TriggerHitItem : TriggerAction
{
    public bool Switcher = false;
    public GameObject ActivableFx = null;
    public GameObject HitFx = null;
    public GameObject ActivatedFx = null;
    public string AnimationName = null;
    public string TriggerSound = null;

    protected Animation mAnimation = null;

    // Use this for initialization
	void Start ()
    {
        mAnimation = GetComponentInChildren<Animation>();
	}

    /// <summary>
    /// Without an animation, only Triggered is cleared. Otherwise the clip plays backwards at 0.2
    /// speed from its end, and EndReset unlocks the item 3.5 s later.
    /// </summary>
    public override void Reset()
    {
        if (mAnimation == null)
        {
            Triggered = false;
            return;
        }

        mActivated = false;

        mAnimation[AnimationName].normalizedTime = 1;
        mAnimation[AnimationName].speed = -0.2f;
        mAnimation.Play();

        Invoke("EndReset", 3.5f);
    }

    public override void ExecuteAction()
    {
        if (Triggered)
        {
            return;
        }

        if(!string.IsNullOrEmpty(TriggerSound))
        {
            Sound.Get.Play3D(TriggerSound, transform.localPosition);
        }

        // PlayAnimation reads mActivated before the toggle. An inactive switch therefore plays
        // forward and then becomes active, and an active one plays backward.
        if(Switcher)
        {
            PlayAnimation();
            mActivated = !mActivated;
        }
        else
        {
            Triggered = true;
            PlayAnimation();
            mActivated = true;
            if(ActivableFx != null)
            {
                ActivableFx.SetActive(false);
            }
            if(HitFx != null)
            {
                HitFx.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Input stays disabled for the default clip's length, then OnEndAnimation continues the chain.
    /// Without an animation, the chain continues at once.
    /// </summary>
    private void PlayAnimation()
    {
        if(mAnimation != null)
        {
            Game.Get.InputDisabled = true;
            if(mActivated)
            {
                mAnimation[AnimationName].normalizedTime = 1;
                mAnimation[AnimationName].speed = -1;
            }
            else
            {
                mAnimation[AnimationName].normalizedTime = 0;
                mAnimation[AnimationName].speed = 1;
            }
            mAnimation.Play();
            Invoke("OnEndAnimation", mAnimation.clip.length);
        }
        else
        {
            DoNextAction();
        }
    }

    /// <summary>
    /// Particle systems on ActivatedFx and its direct children loop and play only when activated.
    /// The children are handled only if ActivatedFx itself has a ParticleSystem.
    /// </summary>
    void OnEndAnimation()
    {
        if(ActivatedFx != null)
        {
            ParticleSystem ps = ActivatedFx.GetComponent<ParticleSystem>();
            if (ps)
            {
                ps.loop = mActivated;
                if(mActivated)
                {
                    ps.Play();
                }

                foreach(Transform part in ActivatedFx.transform)
                {
                    ParticleSystem ps2 = part.GetComponent<ParticleSystem>();
                    if (ps2)
                    {
                        ps2.loop = mActivated;
                        if (mActivated)
                        {
                            ps2.Play();
                        }
                    }
                }
            }
        }
        Game.Get.InputDisabled = false;
        DoNextAction();
    }

    void EndReset()
    {
        Triggered = false;
        if (ActivableFx != null)
        {
            ActivableFx.SetActive(true);
        }
    }

    /// <summary>
    /// Override point for subclasses that continue the chain differently.
    /// </summary>
    virtual protected void DoNextAction()
    {
        ExecuteNextAction();
    }
}
