/*
 * Hidden hazard. ExecuteAction reveals it with a looping sound and a long camera shake. Update
 * then rolls it down local z one grid cell at a time, shaking the camera harder as it nears the
 * Chouchou. Each time it reaches a cell, the target moves on by Game.Down and CheckIfDead may kill
 * the Chouchou.
 */
using UnityEngine;

public class BigSnowball : TriggerAction {

	const int WIDTH = 7;
	static float SPEED_ROTATION = 45f;

	Vector2 mPos;
	Vector2 mTargetPos;
	bool mTriggered;
	bool mEscaped;

	public float Speed = 5f;

	void Start () {
		gameObject.SetActive (false);
		enabled = false;
		mPos.x = Mathf.Round (transform.position.x);
		mPos.y = Mathf.Round (transform.position.z);
		mTargetPos = mPos;
	}

	void Update () {
		if (Game.Get.GameOver) {
			if (Game.Get.Chouchou.HP <= 0) {
				gameObject.SetActive (false);
			}
			enabled = false;
			CameraShake3D.Get.shakeTime = 0;
			CameraShake3D.Get.shakeAmount = 0;
			return;
		}
		if (Game.Get.InputDisabled) {
			return;
		}
		float distance = transform.position.z - Game.Get.Chouchou.transform.position.z;
		// Shake is half the inverse distance, capped at 0.5 within one unit, so a 4-unit gap gives
		// 1/8.
		CameraShake3D.Get.shakeAmount = 1 / (2 * Mathf.Max (1, Mathf.Abs (distance)));
		UpdateMove ();
	}

	public override void ExecuteAction () {
		if (enabled) {
			// A second call while the ball is already rolling marks the Chouchou as escaped, which
			// turns off the kill check.
			mEscaped = true;
		}
		if (Triggered) {
			return;
		}
		transform.localRotation = Quaternion.identity;
		transform.Rotate (new Vector3 (0, 180, 0));
		gameObject.SetActive (true);
		enabled = true;
		Triggered = true;
		ExecuteNextAction ();
		Sound.Get.Play3D ("SFX_BigSnowball_Loop", transform, true);
		CameraShake3D.Get.shakeTime = 99999;
	}

	void UpdateMove () {
		Vector2 targetPos = mPos;
		if (mTargetPos != mPos) {
			targetPos = mTargetPos;
		}
		transform.GetChild(0).Rotate (Vector3.right, SPEED_ROTATION * Time.smoothDeltaTime);

		if (transform.localPosition.z > targetPos.y) {
			Vector3 newPos = transform.localPosition;
			newPos.z -= Speed * Time.smoothDeltaTime;
			if (newPos.z < targetPos.y) {
				newPos.z = targetPos.y;
			}
			transform.localPosition = newPos;
		}

		// After the kill, the ball keeps rolling to its current target but no longer steps to new
		// cells.
		if (mTriggered) {
			return;
		}
		if (Mathf.Abs (transform.localPosition.x - mTargetPos.x) < Utils.EPSILON) {
			if (Mathf.Abs (transform.localPosition.z - mTargetPos.y) < Utils.EPSILON) {
				mPos = mTargetPos;
				mTargetPos += Game.Down;
				CheckIfDead ();
			}
		}
	}

	void CheckIfDead () {
		if (!mEscaped) {
			// Kills within three rows. With the ball at y 10, a Chouchou at y 8 dies (8 > 7), but
			// one at y 7 does not.
			if (Game.Get.Chouchou.Pos.y > mPos.y - 3) {
				mTriggered = true;
				Game.Get.KillChouchou (false);
			}
		}
	}
}
