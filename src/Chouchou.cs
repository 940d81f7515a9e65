/*
 * Item that holds the Chouchou's stats, a shield counter that absorbs hits, and two swappable
 * animation objects for its normal and ultimate forms. Init reads the stats from an ItemDesc and
 * finds the effect objects and both Anim children. Below it sits the serializable descriptor
 * hierarchy. ItemDesc's virtual getters return 0 or false, and each subclass overrides the getters
 * it has fields for. The XmlInclude attributes let XmlSerializer handle the derived descriptors
 * through an ItemDesc reference.
 */
using UnityEngine;
using System;
using System.Collections;

public class Chouchou : Item {
	public float MaxHP;
	public float HP;
	public int Attack;
	public int Defense;
	public int XP;
	
	int mShield;
	GameObject mShieldObject;
	GameObject mElectricityAura;

	Anim mUltimateAnim;

	public override float GetHp () {
		return HP;
	}

	public override float GetAttack () {
		return Attack;
	}

	public override int GetXP () {
		return XP;
	}

	protected override void Awake () {
		base.Awake ();
	}

	public override void Init (ItemDesc desc) {
		// Attack is truncated from the float descriptor value, so 2.7 becomes 2. All stats are set
		// before base.Init runs.
		Attack = (int)desc.GetAtt ();
		Defense = desc.GetDef ();
		HP = MaxHP = desc.GetHp ();
		XP = desc.GetXp ();
		EquipItemsOnMesh equip = GetComponent<EquipItemsOnMesh> ();
		mShieldObject = equip.ShieldFX;
		mElectricityAura = equip.ElectricityAura;
		// Both named children and the EquipItemsOnMesh component must exist, otherwise Init
		// throws.
		mUltimateAnim = transform.Find ("UltimateChouchou").GetComponent<Anim> ();
		mAnim = transform.Find ("CHOUCHOU_T_Position").GetComponent<Anim> ();
		base.Init (desc);
	}

	public override void ApplyDamage (float damage) {
		// HP is not clamped and can drop below zero; BigSnowball's Update tests HP <= 0.
		HP -= damage;
	}

	public void ApplyShield (int count) {
		// Replaces any remaining charges rather than adding to them.
		mShield = count;
		if (mShieldObject) {
			Sound.Get.Play3D ("SFX_Spell_Shield", transform, true);
			mShieldObject.SetActive (true);
		}
	}

	/// <summary>
	/// Returns true when a charge absorbed the hit. With 3 charges, a normal hit leaves 2. A boss
	/// attack empties the shield at once and hides its effect.
	/// </summary>
	public bool DecreaseShield (bool bossAttack = false) {
		if (mShield == 0) {
			return false;
		}
		if (bossAttack) {
			mShield = 0;	
		} else {
			mShield--;	
		}
		if (mShield == 0 && mShieldObject) {
			mShieldObject.SetActive (false);
			Sound.Get.Stop ("SFX_Spell_Shield");
			Sound.Get.Play3D("SFX_Spell_Shield_Off", transform.localPosition);
		}
		return true;
	}

	public void DestroyShield () {
		mShield = 0;
		if (mShieldObject) {
			mShieldObject.SetActive (false);
		}
	}

	public void SwitchToUltimate () {
		ChouchouAnim anim = mAnim as ChouchouAnim;
		anim.PlayUltimate ();
		StartCoroutine(GoToUltimate());
	}

	public void GoBackToNormal () {
		SwitchAnims ();
	}

	System.Collections.IEnumerator GoToUltimate () {
		// Input stays disabled for the whole change. Each wait is followed by a loop that holds
		// while the game is paused, so a pause only delays the next step.
		Game.Get.InputDisabled = true;
		mElectricityAura.SetActive (true);
		yield return new WaitForSeconds (0.2f);
		while (Game.Get.GamePaused) {
			yield return null;
		}
		FxManager.Get.Play (FX.ElectricCloud, this.transform.position + 0.36f * Vector3.up);
		CameraShake3D.Get.shakeTime = 2f;
		CameraShake3D.Get.shakeAmount = 0.1f;
		yield return new WaitForSeconds (1f);
		while (Game.Get.GamePaused) {
			yield return null;
		}
		FxManager.Get.Play (FX.Bang, this.transform.position + 0.34f * Vector3.up);
		SwitchAnims ();
		Ultimate.Get.SwitchIcon ();
		mElectricityAura.SetActive (false);
		Game.Get.InputDisabled = false;
		yield return null;
	}

	/// <summary>
	/// Swapping the two references means a second call restores the first form, which is how
	/// GoBackToNormal works. The new mAnim's object is shown and the other is hidden.
	/// </summary>
	void SwitchAnims () {
		FxManager.Get.Play (FX.Bang, transform.position + 0.34f * Vector3.up);
		Anim tempAnim = mAnim;
		mAnim = mUltimateAnim;
		mUltimateAnim = tempAnim;
		mAnim.gameObject.SetActive (true);
		mUltimateAnim.gameObject.SetActive (false);
	}
}

[Serializable]
[System.Xml.Serialization.XmlInclude(typeof(MonsterDesc))]
[System.Xml.Serialization.XmlInclude(typeof(ExplosiveItemDesc))]
public class ItemDesc {
	public string Name;
	public ItemType Type;
	public string Prefab;
	public bool Static;
	public bool Undestructible;
	public int ChapterSpecific = 0;

	public virtual int GetHp () {
		return 0;
	}
	public virtual float GetAtt () {
		return 0;
	}
	public virtual int GetDef () {
		return 0;
	}
	public virtual int GetXp () {
		return 0;
	}
	public virtual int GetRange () {
		return 0;
	}
	public virtual int GetDistanceAtt () {
		return 0;
	}
	public virtual int GetArrowSpeed () {
		return 0;
	}
	public virtual bool GetInitiative () {
		return false;
	}
	public virtual int GetDamage () {
		return 0;
	}
	public virtual int GetDamageOnMonster () {
		return 0;
	}
}

[Serializable]
public class ExplosiveItemDesc : ItemDesc {
	public int Damage;
	public int DamageOnMonster;
	public override int GetDamageOnMonster () {
		return DamageOnMonster;
	}

	public override int GetDamage () {
		return Damage;
	}
}

[Serializable]
[System.Xml.Serialization.XmlInclude(typeof(DistanceMonsterDesc))]
public class MonsterDesc : ItemDesc {
	public int Hp;
	public float Att;
	public int Def;
	public int Xp;
	public bool Initiative;
	
	public override int GetHp () {
		return Hp;
	}
	public override float GetAtt () {
		return Att;
	}
	public override int GetDef () {
		return Def;
	}
	public override int GetXp () {
		return Xp;
	}
	public override bool GetInitiative () {
		return Initiative;
	}
}

[Serializable]
public class DistanceMonsterDesc : MonsterDesc {

	public int Range;
	public int DistanceAtt;
	public int ArrowSpeed;
	
	public override int GetRange () {
		return Range;
	}
	public override int GetDistanceAtt () {
		return DistanceAtt;
	}
	public override int GetArrowSpeed () {
		return ArrowSpeed;
	}
}
