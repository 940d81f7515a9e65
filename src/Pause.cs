/*
 * On a left click, projects the mouse onto this object's depth and reloads the level if the 2D
 * collider found at that point is this object's own.
 */
using UnityEngine;

// menu pause
public class Pause : MonoBehaviour
{
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 mousePos = Utils.GetWorldPositionOnPlane(Input.mousePosition, transform.position.z);
            Vector2 point = new Vector2(mousePos.x, mousePos.y);

            if (this.GetComponent<Collider2D>() == Physics2D.OverlapPoint(point))
            {
                Game.Get.LoadLevel();
            }
        }
    }
}
