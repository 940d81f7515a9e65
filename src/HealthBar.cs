/*
 * World-space health bar that stays level against its parent's rotation, with the fill quad scaled
 * by the health ratio.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour {

	public GameObject Quad;
	public GameObject Back;
	public Vector3 Offset;

	Transform mTransform;
	Transform mCameraTransform;
	Transform mQuadTransform;
	Transform mBackTransform;
	bool mHide;
	float mRatio;
	Quaternion mRotation;

	void Awake () {
		mTransform = transform;
		mCameraTransform = Camera.main.transform;
		mQuadTransform = Quad.transform;
		mBackTransform = Back.transform;
		mRotation = mTransform.localRotation;
	}

	void LateUpdate () {
		if (mHide) {
			return;
		}

		// Undoing the parent's local rotation keeps the offset and bar orientation fixed however
		// the parent turns. The back plate sits 0.1 units further from the camera.
		Quaternion inverseParentRotation = Quaternion.Inverse(mTransform.parent.localRotation);
		mTransform.localPosition = inverseParentRotation * Offset;
		mTransform.localRotation = inverseParentRotation * mRotation;
		mBackTransform.position = mTransform.position - 0.1f * (mCameraTransform.position - mTransform.position).normalized;
	}

	public void Show (bool show) {
		mHide = !show;
		Quad.SetActive(show);
	}

	public void SetHealth (float ratio) {
		mRatio = ratio;
		mQuadTransform.localScale = new Vector3(ratio, mQuadTransform.localScale.y, mQuadTransform.localScale.z);
		// Shifting by (ratio - 1)/2 keeps the left edge of a unit-width quad in place. Ratio 0.5
		// gives scale 0.5 at x -0.25, spanning -0.5 to 0.
		mQuadTransform.localPosition = (mRatio - 1)/2 * Vector3.right;
	}
}
