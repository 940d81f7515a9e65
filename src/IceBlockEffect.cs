/*
 * Grows its object from zero to full scale over 0.2 s of unpaused play, then removes only this
 * component. After 0.1 s the scale is 0.5.
 */
using UnityEngine;

public class IceBlockEffect : MonoBehaviour {

    private float mCurrentTimer;

    const float DELAY = 0.2f;
	void Start () {
        transform.localScale = Vector3.zero;
	}
	
	void Update () {
	    if(Game.Get.GamePaused || Game.Get.InputDisabled)
        {
            return;
        }

        // Scale is clamped to exactly 1, so this equality ends the effect.
        if(transform.localScale == Vector3.one)
        { 
             Destroy(this);
             return;
        }

        UpdateScale();		
	}

    private void UpdateScale()
    {
        Vector3 newScale = new Vector3();
        mCurrentTimer += Time.deltaTime;

        float scale = mCurrentTimer / DELAY;

        if(scale > 1.0f)
        {
            scale = 1.0f;
        }

        newScale.Set(scale, scale, scale);
        transform.localScale = newScale;

    }
}
