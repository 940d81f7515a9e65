/*
 * After base registration, stores its Item in Game.ItemsByPos under its position key.
 */
using UnityEngine;

public class HitItem : DynamicItems {

	public override void Start () {
		base.Start ();
		IceBlock ice = GetComponent<IceBlock> ();
		if (ice) {
			ice.Init (false, true);
		}
		Item item = GetComponent<Item> ();
		Game.Get.ItemsByPos[Game.GetKey(item.Pos)] = item;	
	}
}
