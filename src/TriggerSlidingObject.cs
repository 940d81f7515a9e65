using UnityEngine;

/// <summary>
/// It should be attached to a 3D cube to define a trigger zone where a slidding object can collide
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class TriggerSlidingObject : MonoBehaviour {

	void Awake() {
		MeshRenderer m = GetComponentInParent<MeshRenderer>();
		if(m != null) {
			Destroy(m);
		}

		MeshFilter f = GetComponentInParent<MeshFilter>();
		if(f != null) {
			Destroy(f);
		}
	}
}
