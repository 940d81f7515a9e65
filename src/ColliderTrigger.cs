/*
 * Box trigger volume that fires its TriggerAction once on enter, stay or exit, depending on Type,
 * after the player character stops moving. With Repeat set, the other events rearm it: an OnEnter
 * trigger is rearmed on exit, an OnExit trigger on enter, and an OnStay trigger on both.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(BoxCollider))]
public class ColliderTrigger : MonoBehaviour
{
	public enum TriggerType
	{
		OnEnter,
		OnStay,
		OnExit
	}

	public bool Tutorial;
	public bool Chest;
	public TriggerAction Action;
	public TriggerType Type;
	public bool Repeat;

	private bool mTriggered = false;

	private void Awake()
	{
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		if (renderer != null)
			Destroy(renderer);

		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter != null)
			Destroy(filter);
	}

	void OnTriggerEnter(Collider other)
	{
		if (Type == TriggerType.OnEnter)
		{
			ExecuteAction();
		}
		else
		{
			if (Repeat)
				mTriggered = false;
		}
	}

	void OnTriggerStay(Collider other)
	{
		if (Type == TriggerType.OnStay)
		{
			ExecuteAction();
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (Type == TriggerType.OnExit)
		{
			ExecuteAction();
		}
		else
		{
			if (Repeat)
				mTriggered = false;
		}
	}

	IEnumerator WaitForChouchouStop()
	{
		while (Game.Get.Chouchou.IsMoving)
		{
			yield return null;
		}
		Action.ExecuteAction();
        yield return null;
	}

	public void ExecuteAction()
	{
		// mTriggered is set before the action runs. OnTriggerStay fires every physics step, so
		// this launches only one coroutine until the trigger is rearmed.
		if (!mTriggered)
		{
			if (Tutorial && Global.Get.IsCurrentLevelCompleted())
				return;

			// A chest trigger stays silent once the current level's progress records its chest as
			// opened.
			if (Chest && Global.Get.CurrentLevel != null)
            {
                var progress = ChouchouData.Get.FindLevelProgress(Global.Get.CurrentLevel.Number);
                if (progress != null && progress.OpenedChest)
                    return;
            }
			
			mTriggered = true;
			if (Action != null)
				StartCoroutine("WaitForChouchouStop");
		}
	}
}
