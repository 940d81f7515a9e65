/*
 * Scrolls the credits upward at Speed units per second from the origin each time it is enabled. A
 * drag moves it by the pointer's vertical change since the previous drag event.
 */
using UnityEngine;

public class Credits : MonoBehaviour
{
    public int Speed = 100;

    Vector2 mClickedPos;

    void OnEnable()
    {
        transform.localPosition = Vector3.zero;
    }

    void Update()
    {
        transform.localPosition += new Vector3(0.0f, Speed * Time.deltaTime, 0.0f);
    }

    void OnDragStart()
    {
        mClickedPos = Input.mousePosition;
    }
    void OnDrag()
    {
        transform.localPosition += new Vector3(0.0f, Input.mousePosition.y - mClickedPos.y, 0.0f);
        mClickedPos = Input.mousePosition;
    }
}
