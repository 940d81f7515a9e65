/*
 * Runs its TriggerAction when its object is destroyed, unless the game is closing or it is a
 * tutorial in a completed level.
 */
using UnityEngine;

public class DeathTrigger : MonoBehaviour 
{
	public bool Tutorial;
	public TriggerAction Action;
	
	void OnDestroy()
	{
		if(!Game.Get.Closing)
			ExecuteAction();
	}

	public void ExecuteAction()
	{
		if (Tutorial && Global.Get.IsCurrentLevelCompleted())
			return;

		if(Action != null)
			Action.ExecuteAction();
	}
}
