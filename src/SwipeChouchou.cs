/*
 * Spins the object about its local up axis with a horizontal drag that starts on a collider named
 * CHOUCHOU within 100 units of the camera. The same spring-and-friction update as the chapter map
 * turns the drag into a speed in degrees per frame, which keeps decaying after release.
 */
using UnityEngine;

public class SwipeChouchou : MonoBehaviour
{
	public Camera Camera;

	private const float ROTATION_SPEED_FACTOR = 5f;

	private const float FRICTION = 5f;

	private bool mMouseDown;

	private Vector3 mClickedPos;

	private float mSpeed;

	private void Update()
	{
		GetMouseInput();
		if (mMouseDown)
		{
			float acceleration = GetMove();
			acceleration -= FRICTION * mSpeed;
			mSpeed += acceleration * Time.deltaTime;
			RotateChouchou();
		}
		else if (Mathf.Abs(mSpeed) > Utils.EPSILON)
		{
			mSpeed += -FRICTION * mSpeed * Time.deltaTime;
			RotateChouchou();
		}
	}

	private void RotateChouchou()
	{
		base.transform.Rotate(Vector3.up, mSpeed);
	}

	private void GetMouseInput()
	{
		if (Input.GetMouseButtonUp(0))
		{
			mMouseDown = false;
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			Ray ray = Camera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitInfo;
			if (Physics.Raycast(ray, out hitInfo, 100f) && hitInfo.collider.name == "CHOUCHOU")
			{
				mClickedPos = Input.mousePosition;
				mMouseDown = true;
			}
			return;
		}
	}

	private float GetMove()
	{
		Vector2 delta = mClickedPos - Input.mousePosition;
		mClickedPos = Input.mousePosition;
		// Dragging right gives a negative angle.
		return ROTATION_SPEED_FACTOR * delta.x;
	}
}
