/*
 * Loads an equipment prefab named by a shop item, instantiates it and attaches it to the weapon or
 * shield joint, destroying whichever item of that kind was held before. The public EquipItem
 * rejects null items and spells and logs when no prefab loads; the private overload does the swap
 * and then sets the trail's start color.
 */
using UnityEngine;



public class EquipItemsOnMesh : MonoBehaviour {
	public GameObject ShieldJoint;
	public GameObject WeaponJoint;
	public WeaponTrail Trail;
	public GameObject ShieldFX;
	public GameObject ElectricityAura;
	
	private GameObject mCurrentWeapon;
	private GameObject mCurrentShield;
	
	public GameObject EquipItem(ShopItemDesc item){
		if (item == null) return null;
		if (item.Type == ShopItemType.Spell)
			return null;
		
		// The prefab is looked up under the EquipmentsPrefabs resource folder by the item's Prefab
		// name.
		GameObject instance = Instantiate(Resources.Load("EquipmentsPrefabs/" + item.Prefab)) as GameObject;
		if (!instance){
			Debug.LogError("No prefab with name " + item.Prefab + " in EquipmentsPrefabs");
			return null;
		}

		EquipItem(instance, item.Type, item.TrailColor);
		return instance;
	}
	
	private void EquipItem(GameObject instance, ShopItemType type, Color color){
		switch(type){
		case ShopItemType.Weapon:
			Destroy(mCurrentWeapon);
			EquipItemTo(instance, WeaponJoint);
			mCurrentWeapon = instance;
			break;
		
		case ShopItemType.Shield:
			Destroy(mCurrentShield);
			EquipItemTo(instance, ShieldJoint);
			mCurrentShield = instance;
			
			break;

		default:
			break;
		}
		
		// This runs for every type reaching the switch, so the trail color changes even when
		// nothing was attached.
		Trail.startColor = color;
	}
	
	/// <summary>
	/// The prefab's own world position and rotation become its local offset from the joint, so the
	/// prefab asset decides where it sits on the joint.
	/// </summary>
	private void EquipItemTo(GameObject item, GameObject parent){
		Vector3 pos = item.transform.position;
		Quaternion  rot = item.transform.rotation;
		Vector3 scale = item.transform.localScale;
		
		item.transform.parent = parent.transform; 
		
		item.transform.localPosition = pos;
		item.transform.localRotation = rot;
		
		// Scale is put back after reparenting so the item keeps the prefab's scale.
		item.transform.localScale = scale;
	}
}
