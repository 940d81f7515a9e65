/*
 * Swaps a renderer between a default material and an effect material. Each frame the modes are
 * checked in order: TimerLerp blends the two, Timer blinks between them, and otherwise Activated
 * picks one. Both timed modes run until MaxTime, then restore the default and clear their flag so
 * the Activated check takes over.
 */
using UnityEngine;

public class HighlightEffect : MonoBehaviour {

    public bool Activated;
    public bool Timer = false;
    public bool TimerLerp = false;
    public float MaxTime;
    public float IntervalTime;

    public Material EffectMat;
    public Material mDefaultMaterial;
    private float mTimer;
    private float mTick;
	// Use this for initialization
	void Start () {
        GetComponent<Renderer>().material = mDefaultMaterial;
	}
	
	// Update is called once per frame
	void Update () {
        if (TimerLerp)
        {
            UpdateTimerEffectLerp();
            return;
        }

        if (Timer)
        {
            UpdateTimerEffect();
            return;
        }

        if(Activated)
        {
            // Compares before assigning, so the material is set only when the state changes.
            if (GetComponent<Renderer>().sharedMaterial != EffectMat)
            {
                GetComponent<Renderer>().material = EffectMat;
            }
        }
        else
        {
            if (GetComponent<Renderer>().sharedMaterial != mDefaultMaterial)
            {
                GetComponent<Renderer>().material = mDefaultMaterial;
            }
        }
    
    }


    private void UpdateTimerEffect()
    {
        mTimer += Time.deltaTime;
        mTick += Time.deltaTime;

        // Toggles once per IntervalTime. With 0.25 and a MaxTime of 1, it flips about four times
        // before resetting.
        if(mTick > IntervalTime)
        {
            if (GetComponent<Renderer>().sharedMaterial == mDefaultMaterial)
            {
                GetComponent<Renderer>().material = EffectMat;
            }
            else
            {
                GetComponent<Renderer>().material = mDefaultMaterial;
            }
            mTick = 0;
        }

        if (mTimer >= MaxTime)               
        {
            mTimer = 0;
            Timer = false;
            mTick = 0;
            GetComponent<Renderer>().material = mDefaultMaterial;
        }

    }

    private void UpdateTimerEffectLerp()
    {
        // The blend factor moves 0 to 1 to 0 over twice IntervalTime. With 0.5 and Time.time 0.7,
        // PingPong gives 0.3 and lerp 0.6.
        float lerp = Mathf.PingPong(Time.time, IntervalTime) / IntervalTime;
        GetComponent<Renderer>().material.Lerp(mDefaultMaterial, EffectMat, lerp);

        mTimer += Time.deltaTime;

        if (mTimer >= MaxTime)
        {
            mTimer = 0;
            TimerLerp = false;
            mTick = 0;
            GetComponent<Renderer>().material = mDefaultMaterial;
        }

    }
}
