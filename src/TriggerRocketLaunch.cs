/*
 * Turns a launcher head toward Target and fires Projectile along an arced iTween path.
 * ExecuteAction records the start and goal rotations and plays any Animation. Update waits
 * ROTATION_DELAY seconds and lerps the head over ROTATION_LENGTH. It then builds the path, moves
 * the camera, launches, disables itself, runs the next action and disables input. iTween sends
 * OnHit, passing Target, when the flight ends.
 */
using UnityEngine;
using System.Collections;

public class TriggerRocketLaunch : TriggerAction {

	public Transform Target = null;
	public GameObject Projectile = null;
	public iTween.EaseType EaseType = iTween.EaseType.linear;
	public Transform TopLauncher = null;

	private static float HEIGHT = 2f;
	private static float ANIMATION_TIME = 1f;
	private static float ROTATION_DELAY = 0.5f;
	private static float ROTATION_LENGTH = 0.5f;
	private static float BURST_DELAY = 0.6f;

	public float CamSpeed = 6;

	private Vector3[] mTargetPoints = null;

	private bool mRotateCompleted = false;
	private float mRotationTime;

	private Quaternion mDefaultRotation;
	private Quaternion mTargetRotation;
	private float mCurrentLerpTime;
	private float mTime = 0;

	void Update() {
		if(Triggered) {
			mTime += Time.deltaTime;
			// mTime counts from ExecuteAction, so rotation begins 0.5 seconds after triggering.
			if (!mRotateCompleted && mTime >= ROTATION_DELAY) {
				mRotateCompleted = AlignToTarget();
			}
			//Trigger the itween only after the rotation is complete
			if (mRotateCompleted && CreateItweenPath()) {
				Game.Get.MoveCamTo(Target.gameObject, CamSpeed, true);
				LaunchRocket();
				// Disabling the component stops Update, so the launch happens once.
				enabled = false;
				ExecuteNextAction();
				Game.Get.InputDisabled = true;
			}
		}
	}

	public override void ExecuteAction() {
		// Repeated calls are ignored once triggered.
		if(Triggered) {
			return;
		}
		base.ExecuteAction();
		GameUI.Get.Show(false);
		Triggered = true;

		mDefaultRotation = TopLauncher.rotation;
		mCurrentLerpTime = 0;
		// Points the head's forward axis from the launcher toward the target.
		mTargetRotation = Quaternion.LookRotation(Target.position - TopLauncher.position); //Target launcher toward target position

		Animation a = GetComponent<Animation>();
		if(a != null) {
			a.Play();
			mRotationTime = ROTATION_LENGTH;
		} else {//No Animation
			Debug.LogWarning(name + " has no Animation component");
			mRotationTime = ROTATION_LENGTH;
		}

		mTime = 0;
	}

	private bool AlignToTarget() {
		mCurrentLerpTime += Time.deltaTime;
		if (mCurrentLerpTime > mRotationTime) {
			mCurrentLerpTime = mRotationTime;
		}

		// With mRotationTime 0.5, after 0.25 seconds perc is 0.5; clamping ensures it reaches
		// exactly 1 to finish.
		float perc = mCurrentLerpTime / mRotationTime;
		TopLauncher.rotation = Quaternion.Lerp(mDefaultRotation, mTargetRotation, perc);

		if (perc >= 1.0f) {
			return true;
		} else {
			return false;
		}
	}

	private bool CreateItweenPath() {
		if(mTargetPoints == null) {
			mTargetPoints = new Vector3[3];
		}

		mTargetPoints[0] = Projectile.transform.position;
		mTargetPoints[1] = Projectile.transform.position;//Will be changed depending on distance
		mTargetPoints[2] = Target.transform.position;

		if (!Projectile) {
			return false;
		}

		Projectile.GetComponent<Rocket>().enabled = true;
		float d = Vector3.Distance(Projectile.transform.position, Target.position);
		// The apex lies halfway along the straight line, raised by HEIGHT: launcher (0,0,0) and
		// target (4,0,0) give (2,2,0).
		Vector3 midPath = Vector3.MoveTowards(Projectile.transform.position, Target.position, d * 0.5f);
		midPath.y += HEIGHT;

		mTargetPoints[1] = midPath;
		return true;

	}
	private void LaunchRocket() {
		Sound.Get.Play3D("SFX_KingBling_RocketLaunch", mTargetPoints[0]);
		Hashtable args = new Hashtable();

		args.Add("path", mTargetPoints);
		args.Add("time", ANIMATION_TIME);

		args.Add("easetype",EaseType);
		args.Add("orienttopath", true);
		args.Add("oncomplete", "OnHit");
		args.Add("oncompleteparams", Target.gameObject);

		iTween.MoveTo(Projectile, args);
	}
}
