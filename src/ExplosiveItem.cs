/*
 * Item whose Damage and DamageOnMonster come from the descriptor in Init, set before base.Init
 * runs.
 */
using UnityEngine;

public class ExplosiveItem : Item {
	public int Damage;
	public int DamageOnMonster;

	public override int GetDamage () {
		return Damage;	
	}

	public override int GetDamageOnMonster () {
		return DamageOnMonster;	
	}

	public override void Init (ItemDesc desc) {
		Damage = desc.GetDamage ();
		DamageOnMonster = desc.GetDamageOnMonster ();
		base.Init (desc);
	}
}
