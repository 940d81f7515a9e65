/*
 * Registers a scene-placed object with Game at Start, using the description named by its
 * EditorItem; objects without an EditorItem are destroyed.
 */
using UnityEngine;

public class DynamicItems : MonoBehaviour {
    
	public virtual void Start () {
		EditorItem thisItem = GetComponent<EditorItem>();
		if (thisItem == null) {
			Debug.LogWarning (name + " has no EditorItem component");
			Destroy (gameObject);
			return;
		}
		
		ItemDesc thisDesc = Items.Get.Find(thisItem.Name);
		Game.Get.AddItem(thisDesc, transform.localPosition, Vector3.zero, gameObject);

		IceBlock ice = GetComponent<IceBlock>();
		if (ice != null) {
			ice.Init (false, true);
		}
	}
}
