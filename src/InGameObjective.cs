/*
 * HUD entry for the objective at index Objective in Game.Objectives. Init binds it 0.1 s after
 * Start and destroys the entry if the index is out of range. Update redraws the remaining count
 * whenever the current value changes. The first time the count reaches zero, it shows Done or
 * Failed once, guarded by mOver. Boss-kill objectives show 1 and refresh the Done mark every
 * frame.
 */
using UnityEngine;

public class InGameObjective : MonoBehaviour {

	public UISprite ObjectiveSprite;
	public GameObject Done;
	public GameObject Failed;
	public UILabel Remaining;
	public int Objective;

	Objective mObjective;
	int mValue;
	bool mOver;

	void Start () {
		ObjectiveSprite.spriteName = string.Empty;
		Remaining.text = string.Empty;
		Done.SetActive(false);
		Failed.SetActive(false);
		Invoke("Init", 0.1f);
	}
	
	void Update () {
		if (mObjective == null) {
			return;
		}

		if (mObjective.Type == global::Objective.ObjectiveType.BossKill) {
			bool isDone = mObjective.IsCompleted ();
			Done.SetActive (isDone);
			Remaining.enabled = !isDone;
		}

		int value = mObjective.GetCurrentValue();
		if (mValue != value) {
			// A Value of 10 with a current value of 7 shows 3.
			int remaining = mObjective.Value - value;
			Remaining.text = remaining.ToString();
			mValue = value;
			if (remaining <= 0 && !mOver) {
				mOver = true;
				Remaining.enabled = false;
				bool done = mObjective.IsCompleted();
				Done.SetActive(done);
				Failed.SetActive(!done);
				if(done)
				{
					ObjectiveComplete.Get.Show(mObjective.GetSpriteName());
				}
			}
		}
	}

	/// <summary>
	/// Needs Init to have bound an objective first.
	/// </summary>
	public void ReviewState () {
		bool done = mObjective.IsCompleted();
		Done.SetActive(done);
		Failed.SetActive(!done);
	}

	void Init () {
		if(Objective >= Game.Get.Objectives.Count)
		{
			Destroy(gameObject);
			return;	
		}

		mObjective = Game.Get.Objectives [Objective];
		Remaining.text = mObjective.Value.ToString ();
		mValue = mObjective.GetCurrentValue ();
		ObjectiveSprite.spriteName = mObjective.GetSpriteName ();
		if (mObjective.AlreadyCompleted) {
			Remaining.enabled = false;
			Done.SetActive (true);
			enabled = false;
		}
		if (mObjective.Type == global::Objective.ObjectiveType.BossKill) {
			Remaining.text = "1";
		}
	}
}
