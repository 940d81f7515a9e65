/*
 * Each time this object is enabled, hides Target and reactivates it after Delay seconds.
 */
using UnityEngine;

public class DelayActivation : MonoBehaviour {

    public GameObject Target;
    public float Delay;

	void OnEnable() 
	{
		Target.SetActive(false);
		Invoke("Activate", Delay);
	}

	void Activate()
	{
		Target.SetActive(true);
	}
}
