/*
 * Runs the TriggerAction on the same object once Delay seconds have elapsed while input is
 * enabled, then removes itself. Without such an action it removes itself at Start.
 */
using UnityEngine;

public class TriggerTimer : MonoBehaviour 
{
	private TriggerAction mAction = null;

	public float Delay { get; set; }
	private float mTimer;
	void Start()
	{
		mAction = transform.GetComponent<TriggerAction>();
		if (mAction == null)
		{
			Destroy(this);
			return;
		}
		mTimer = 0;
	}

	void Update()
	{
		if(Game.Get.InputDisabled) {
			return;
		}

		mTimer += Time.deltaTime;
		if(mTimer >= Delay)
		{
			if(mAction != null) { //mAction Can be destroyed by other TriggerTimers
				mAction.ExecuteAction();
			}
			Destroy(this);
		}
	}
}
