/*
 * Ranged monster that fires one arrow at the Chouchou when it stands more than one and at most
 * Range grid steps away. The component stays enabled only while a shot is possible. Out of range,
 * it disables itself and waits for Game.ReachedPos to call CheckDistanceAttack and switch it back
 * on. Reload starts the attack animation and a radial timer. The animation's DistanceAttackPlayed
 * event launches the arrow on a three-point arc, UpdateShoot moves it each frame, and OnHit
 * applies DistanceAtt damage and resets for the next reload.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class DistanceMonster : Monster {

	static GameObject sArrowResource;
	/// <summary>
	/// Shared by every instance and overwritten by each Start with that monster's attack animation
	/// length.
	/// </summary>
	static float sRadialTime;

	const float PROJECTILE_ANGLE = 17.4f; // in degree	
	const float PROJECTILE_OFFSET = 0.16f;
	public int Range;
	bool mReloaded;
	bool mShoot;
	float mCurrentPath;
	float mPathLength;
	Vector3[] mPath;
	GameObject mArrow;
	Canvas mRadialFill;
	Image mRadialImage;
	float mRadialTimer;


	public int DistanceAtt;
	float mArrowSpeed;

	void Start () {
		if (sArrowResource == null) {
			sArrowResource = Resources.Load ("ItemsPrefabs/Arrow") as GameObject;
		}

		mRadialFill = GetComponentInChildren<Canvas>();
		mRadialImage = mRadialFill.GetComponentInChildren<Image>();

		mRadialImage.fillAmount = 0;
		mRadialFill.enabled = false;

		DistanceMonsterAnim anim = mAnim as DistanceMonsterAnim;
		sRadialTime = anim.DistanceAttackAnim.length;
	}	
	
	public override void Update () {
		if (Game.Get.GameOver) {
			enabled = false;
			return;
		}
		if (Game.Get.InputDisabled || MessageBox.Get.IsVisible()) {
			return;
		}
		if (mReloaded && mRadialFill.enabled) {
			mRadialTimer -= Time.deltaTime;
			// The fill rises from 0 to 1 as the timer runs down. With a 2 s animation and 0.5 s
			// left, it shows 0.75.
			mRadialImage.fillAmount = 1 - mRadialTimer / sRadialTime;
		}
		if (mDeleted) {
			if (mArrow) {
				Destroy (mArrow);
			}
			mArrow = null;
			base.Update ();
			return;
		}
		base.Update ();
		// Prevent distance monster from attacking ice blocked chouchou
		if (Game.Get.InputDisabled || Type == ItemType.IceBlock) {
			// An ice-blocked monster stops shooting and waits for a ReachedPos event to re-enable
			// it.
			if(Type == ItemType.IceBlock)
			{
				mReloaded = false;
				enabled = false;
				Game.Get.ReachedPos += new Game.EventHandler(CheckDistanceAttack);	
			}
			return;
		}
		if (mShoot) {
			UpdateShoot ();
		}
		else {
			if (Game.Get.Chouchou.HP > 0 && Range > 0 && !IsMoving) {
				// Removing the handler first keeps it subscribed at most once when it is re-added
				// below. Removal matches by target and method, so the new delegate instance works.
				Game.Get.ReachedPos -= new Game.EventHandler(CheckDistanceAttack);
				enabled = WithinRangeDistanceAttack ();
				if (enabled) {
					if (!mReloaded) {
						Reload ();
					}
				}
				else {
					Game.Get.ReachedPos += new Game.EventHandler(CheckDistanceAttack);
					if (!mReloaded) {
						return;
					}
					// Leaving range after the reload began cancels the animation and clears the
					// timer, so the next entry starts fresh.
					Anim.CancelAttack ();
					mRadialFill.enabled = false;
					mRadialImage.fillAmount = 0;
					mReloaded = false;
					enabled = false;
				}
			}
		}
	}

	public void OnDestroy () {
		if (Game.Get != null) {
			Game.Get.ReachedPos -= new Game.EventHandler(CheckDistanceAttack);
		}
	}

	public override void Init (ItemDesc desc) {
		Range = desc.GetRange ();
		DistanceAtt = desc.GetDistanceAtt ();
		mArrowSpeed = desc.GetArrowSpeed ();
		Game.Get.ReachedPos += new Game.EventHandler(CheckDistanceAttack);
		base.Init (desc);
	}

	public override void Kill () {
		Game.Get.ReachedPos -= new Game.EventHandler(CheckDistanceAttack);
		base.Kill ();
	}

	public override void MarkForDeletion () {
		Game.Get.ReachedPos -= new Game.EventHandler(CheckDistanceAttack);
		base.MarkForDeletion ();
	}

	void CheckDistanceAttack (object sender = null, EventArgs e = null) {
		if (!IsMoving) {
			enabled = WithinRangeDistanceAttack ();
		}
	}

	bool WithinRangeDistanceAttack () {
		if(Type == ItemType.IceBlock)
		{
			return false;
		}

		Vector2 chouPos = Game.Get.Chouchou.Pos;
		Vector2 diff = chouPos - Pos;
		// Manhattan distance. An offset of (2, 1) gives 3, and adjacent cells at distance 1 are
		// excluded.
		float dist = Mathf.Abs (diff.x) + Mathf.Abs (diff.y);
		if (dist > 1 && dist <= Range) {
			LookAtChouchou ();
			return true;
		}
		return false;
	}

	void UpdateShoot () {
		mRadialFill.enabled = false;
		mRadialImage.fillAmount = 0;
		float completePath;
		Vector3 chouPos = Game.Get.Chouchou.transform.position;
		if (mPath == null) {
			return;
		}

		mCurrentPath += mArrowSpeed * Time.deltaTime;
		mPath[2] = chouPos;
		// Adding the change in path length as the Chouchou moves keeps the arrow's remaining
		// distance the same, so only speed closes it. For example, length 4 growing to 5 moves
		// progress from 2 to 3, on top of the speed term.
		mCurrentPath += iTween.PathLength (mPath) - mPathLength;
		mPathLength = iTween.PathLength (mPath);
		completePath = mCurrentPath/mPathLength;
		iTween.PutOnPath (mArrow, mPath, completePath);
		// Aims the arrow at a point 0.1 further along the path so it faces its direction of
		// travel.
		Vector3 pos = iTween.PointOnPath(mPath, Mathf.Clamp(completePath + 0.1f, 0, 1));
		mArrow.transform.LookAt(pos);
		if (completePath >= 1) {
			OnHit ();
		}
	}

	void Reload () {
		DistanceMonsterAnim anim = mAnim as DistanceMonsterAnim;
		if (anim.IsDoingDistanceAttack ()) {
			return;
		}
		mAnim.Play (Anims.DistanceAttack);
		Sound.Get.Play3D ("SFX_Bow_Prepare", anim.Projectile.transform.position);
		mAnim.DistanceAttackPlayed += new Anim.EventHandler (HandleDistanceAttackPlayed);
		mReloaded = true;
		mRadialFill.enabled = true;
		mRadialTimer = sRadialTime;
	}

	void HandleDistanceAttackPlayed (object sender, EventArgs e) {
		mRadialFill.enabled = false;
		Vector3 chouPos = Game.Get.Chouchou.transform.position;
		Anim anim = sender as Anim;
		// Unsubscribing here makes each Reload's subscription fire only once.
		anim.DistanceAttackPlayed -= new Anim.EventHandler (HandleDistanceAttackPlayed);
		mArrow = Instantiate (sArrowResource) as GameObject;
		mPath = new Vector3[3];
		DistanceMonsterAnim monsterAnim = mAnim as DistanceMonsterAnim;
		mPath[0] = monsterAnim.Projectile.transform.position;
		mPath[0].x += PROJECTILE_OFFSET;
		// The end point is raised to the start height so the midpoint and arc height are measured
		// on a level line. The apex sits tan(17.4°) times half the distance above that midpoint,
		// about 0.63 for a 4-unit shot. The end point is then lowered back to the Chouchou.
		float diff = mPath[0].y - chouPos.y;
		chouPos.y += diff;
		float distance = Vector3.Distance(mPath[0], chouPos);
		Vector3 midPoint = Vector3.MoveTowards(mPath[0], chouPos, distance * 0.5f);
		midPoint.y += Mathf.Tan(Mathf.Deg2Rad * PROJECTILE_ANGLE) * distance/2;
		mPath[1] = midPoint;
		chouPos.y -= diff;
		mPath[2] = chouPos;
		
		mCurrentPath = 0;
		mPathLength = iTween.PathLength (mPath);
		mShoot = true;
	}

	void OnHit () {
		if (mArrow) {
			Destroy (mArrow);
		}
		mArrow = null;
		mPath = null;
		mReloaded = false;
		mCurrentPath = 0;
		mShoot = false;
		// Arrow state is reset before this check, so a shot at an ice-blocked Chouchou is used up
		// without doing damage.
		if (Game.Get.Chouchou.GetComponent<IceBlock> () != null) {
			return;	
		}
		Game.Get.ApplyDamage (Game.Get.Chouchou, DistanceAtt, false);
	}
}
