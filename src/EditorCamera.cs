/*
 * Pans and zooms the attached camera from editor input, but only on frames where the pointer lies
 * inside this camera's viewport and a key, the middle mouse button or the scroll wheel is active.
 * Middle-drag, the arrow keys and the wheel each move the transform directly.
 */
using UnityEngine;

public class EditorCamera : MonoBehaviour
{
    Camera mCamera;
    Vector3 mLastPos;
	
	void Start ()
    {
        mCamera = this.GetComponent<Camera>();
	}
	
	void Update ()
    {
        // Viewport coordinates run from 0 to 1 across the camera's rect, so the bounds test below
        // ignores input while the pointer is outside it.
        Vector3 ratio = mCamera.ScreenToViewportPoint(Input.mousePosition);

        if ((Input.anyKey || Input.GetMouseButton(2) || Input.GetAxis("Mouse ScrollWheel") != 0f) &&
            ratio.x >= 0 && ratio.x <= 1 &&
            ratio.y >= 0 &&  ratio.y <= 1)
        {
            if (Input.GetMouseButtonDown(2))
            {
                // Pressing the middle button records the world point under the cursor on the z = 0
                // plane as the drag anchor.
                mLastPos = Utils.GetWorldPositionOnPlane(Input.mousePosition, 0f);
            }
            else if (Input.GetMouseButton(2))
            {
                // Moving by anchor minus current point keeps the grabbed world point under the
                // cursor; e.g. if the cursor now hits 1 unit right of the anchor, the camera moves
                // 1 unit left.
                Vector3 offset = mLastPos - Utils.GetWorldPositionOnPlane(Input.mousePosition, 0f);
                transform.position += offset;
                // Sampled again after the move, so the next frame measures from the camera's new
                // position.
                mLastPos = Utils.GetWorldPositionOnPlane(Input.mousePosition, 0f);
            }

            if (Input.GetKey(KeyCode.LeftArrow))
            {
                // Arrow keys move a fixed 0.2 units per frame, with no delta-time scaling.
                transform.position += new Vector3(-0.2f, 0f, 0f);
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                transform.position += new Vector3(0.2f, 0f, 0f);
            }
            if (Input.GetKey(KeyCode.UpArrow))
            {
                transform.position += new Vector3(0f, 0.2f, 0f);
            }
            if (Input.GetKey(KeyCode.DownArrow))
            {
                transform.position += new Vector3(0f, -0.2f, 0f);
            }

            if (Input.GetAxis("Mouse ScrollWheel") > 0f)
            {
                Vector3 pos = transform.position;
                pos += new Vector3(0f ,0f , 1f);
                // Scrolling forward moves toward +z but clamps z at -12; e.g. from -12.5 a step
                // gives -11.5, which is clamped back to -12. Scrolling back has no limit.
                if (pos.z > -12f)
                {
                    pos.z = -12f;
                }
                transform.position = pos;
            }
            else if (Input.GetAxis("Mouse ScrollWheel") < 0f)
            {
                transform.position += new Vector3(0f, 0f, -1f);
            }
        }
	}
}
