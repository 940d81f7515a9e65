/*
 * A colored text label that turns each frame to face the main camera, showing a number or string,
 * and destroys itself when OnTweenDone is called.
 */
using UnityEngine;

public class FadingText : MonoBehaviour {
	public TextMesh Text;
	public SpriteRenderer Sprite;
	
	private Transform mTransform; 
	private Transform mCameraTransform; 
	
	void Awake(){
		mTransform = transform;
		mCameraTransform = Camera.main.transform;
	} 

	void LateUpdate () {
		Vector3 lookAtOffset = mCameraTransform.position - mTransform.position;
		// Only the x difference is kept, so the target is (label x, camera y, camera z); a label
		// at (5,0,0) with the camera at (2,10,-10) looks at (5,10,-10).
		lookAtOffset.y = lookAtOffset.z = 0f;
		Vector3 lookAtPoint = mCameraTransform.position - lookAtOffset;
		transform.LookAt(lookAtPoint);
	}
	
	public void Init(int value, Color color, bool showPlus){
		string text = value.ToString();
		// Zero and negative values print unchanged.
		if (value > 0 && showPlus)
			text = "+" + text;
		Text.color = color;
		Text.text = text;
	}
	
	public void Init(string text, Color color){
		Text.color = color;
		Text.text = text;		
	}
	
	public void OnTweenDone(){
		Destroy(gameObject);
	}
}
