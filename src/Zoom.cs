/*
 * Toggles Game.Get.Zoom when a left click lands on this object's 2D collider at its z depth,
 * tinting the sprite black while zoom is on.
 */
using UnityEngine;

public class Zoom : MonoBehaviour {

	void Update () {
		if(Input.GetMouseButtonDown(0))
		{
	 		Vector3 worldPosition = Utils.GetWorldPositionOnPlane(Input.mousePosition, transform.position.z);
			if (this.GetComponent<Collider2D>() == Physics2D.OverlapPoint(new Vector2(worldPosition.x, worldPosition.y)))
			{
		        Game.Get.Zoom = !Game.Get.Zoom;
		        GetComponent<SpriteRenderer>().color = Game.Get.Zoom ? Color.black : Color.white;
			}
		}
	}
}
