using UnityEngine;

public class Zoom : MonoBehaviour {

	void Update () {
		if(Input.GetMouseButtonDown(0))
		{
	 		Vector3 mWorldPosition = Utils.GetWorldPositionOnPlane(Input.mousePosition, transform.position.z);
			if (this.GetComponent<Collider2D>() == Physics2D.OverlapPoint(new Vector2(mWorldPosition.x, mWorldPosition.y)))
			{
		        Game.Get.Zoom = !Game.Get.Zoom;
		        GetComponent<SpriteRenderer>().color = Game.Get.Zoom ? Color.black : Color.white;
			}
		}
	}
}
