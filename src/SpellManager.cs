/*
 * Holds the spells loaded from an XML text resource, lets the player pick one, highlights the
 * tiles it can reach around Chouchou and casts it on a clicked pulsing tile. UpdateSpellHighlights
 * rebuilds the highlight tiles and, for most spells, the mTargets list. CastSpell checks range and
 * target, charges mana and starts DelayedCast, which either applies the spell at once or launches
 * a travelling effect that Update moves each frame until it arrives and ApplySpell runs.
 * mCurrentSpell stays non-null for the whole cast, blocking new casts and unforced deselection.
 * The SL spell relaunches for up to three crystals, picking random targets from mTargets after the
 * first.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class SpellManager : MonoBehaviour
{
	/// <summary>
	/// Replaced in Awake by the contents of the Spells resource; Find searches it by enum name.
	/// </summary>
	public List<Spell> SpellList;
	/// <summary>
	/// Inspector toggle: in a debug build, setting it writes SpellList back to the XML file on the
	/// next Update and resets itself.
	/// </summary>
	public bool Save;
	/// <summary>
	/// Offset in Chouchou's local axes (x right, y up, z forward), added to the weapon trail's
	/// parent position to get the launch point of travelling effects.
	/// </summary>
	public Vector3 WeaponOffset;
	/// <summary>
	/// Prefab cloned for the SL spell; its children at indices 0 to 2 are launched one by one as
	/// crystals, each with an Animation on its own first child.
	/// </summary>
	public GameObject ShaoLuSpellFX;

	/// <summary>
	/// Set by the most recent Awake and returned by Get.
	/// </summary>
	static SpellManager sInstance;
	static GameObject sIceBlockResource;

	/// <summary>
	/// Effect currently travelling to the target; while non-null, Update moves it instead of
	/// handling clicks.
	/// </summary>
	GameObject mTrailingEffect;
	Item mTarget;
	Spell mCurrentSpell;
	/// <summary>
	/// Holds the grid distance from Chouchou to the target at first, then, after LaunchSpell, the
	/// world distance from launch point to target that normalises travel.
	/// </summary>
	float mDistance;
	float mStartTime;
	Vector3 mStartPos;
	Vector3 mTargetPos;
	/// <summary>
	/// Set when a spell button selects a spell so that the same mouse release does not also cast;
	/// cleared on the next left-button release.
	/// </summary>
	bool mClickedOnSpellButton;

	/// <summary>
	/// Highlight objects spawned by AddHighlight; clearing only deactivates them and forgets them.
	/// </summary>
	List<GameObject> mHighlightTiles = new List<GameObject>();
	/// <summary>
	/// Valid targets found by the last UpdateSpellHighlights; the SL spell picks its second and
	/// third crystal targets from here.
	/// </summary>
	List<Item> mTargets = new List<Item>();

	void Awake()
	{
		sInstance = this;
		Load();
	}

	#region Properties
	public static SpellManager Get { get { return sInstance; } }

	/// <summary>
	/// Spell Currently Selected
	/// </summary>
	public Spell SelectedSpell { get; private set; }

	/// <summary>
	/// True from the moment CastSpell commits until ApplySpell finishes, or until SL runs out of
	/// targets.
	/// </summary>
	public bool Casting { get { return mCurrentSpell != null; } }

	public Chouchou Chouchou { get; set; }
	#endregion

	void Update()
	{
		if (Debug.isDebugBuild && Save)
		{
			Save = false;
			SaveToFile();
		}

		// Nothing moves or casts while there is no caster or the caster is dead.
		if (Chouchou == null || Chouchou.HP <= 0.0f)
		{
			return;
		}

		if (mTrailingEffect != null)
		{
			bool arrived = false;
			if (mCurrentSpell.Name == SpellName.SPELL_SL)
			{
				arrived = UpdateCrystal();
			}
			else
			{
				// Straight-line travel at SPEED world units per second: with a launch-to-target
				// distance of 5, t reaches 1 after 0.5 s, and Lerp clamps it there so the effect
				// settles on mTargetPos.
				float travelled = (Time.time - mStartTime) * SPEED;
				float t = travelled / mDistance;
				mTrailingEffect.transform.position = Vector3.Lerp(mStartPos, mTargetPos, t);
				// Arrival is tested on squared distance, so the effect counts as arrived once it
				// is within the square root of EPSILON of the target.
				arrived = (mTrailingEffect.transform.position - mTargetPos).sqrMagnitude < Utils.EPSILON;
			}

			if (arrived)
			{
				// The effect is hidden and released before ApplySpell, because SL's ApplySpell may
				// immediately launch the next crystal and set a new mTrailingEffect.
				mTrailingEffect.SetActive(false);
				mTrailingEffect = null;
				ApplySpell();
			}
		}
		else if (!mClickedOnSpellButton && Input.GetMouseButtonUp(0) && SelectedSpell != null && mCurrentSpell == null)
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit[] hits = Physics.RaycastAll(ray, 100.0f);
			// Only the first hit carrying a HighlightTile counts; the cast goes ahead only if that
			// tile is pulsing, and the loop stops either way.
			foreach (RaycastHit hit in hits)
			{
				HighlightTile tile = hit.transform.GetComponent<HighlightTile>();
				if (tile != null)
				{
					if (tile.Pulse)
					{
						// The tile's local position is passed on; CastSpell truncates its x and z
						// to find the grid cell.
						CastSpell(hit.transform.localPosition);
					}
					break;
				}
			}
		}

		// This runs after the cast check above, so the release that ended a button click is
		// ignored for casting and only then clears the flag.
		if (Input.GetMouseButtonUp(0) && mClickedOnSpellButton)
		{
			mClickedOnSpellButton = false;
		}
	}

	int mShaoLuCrystalIndex;
	GameObject mShaoLuSpellFX;
	Vector3[] mPath;
	float mCurrentPath;
	float mPathLength;
	/// <summary>
	/// World units per second for straight effects; crystals move along their path at twice this
	/// speed.
	/// </summary>
	static float SPEED = 10.0f;
	/// <summary>
	/// Value assigned to the TriggerTimer Delay of a frozen item.
	/// </summary>
	static int ICE_DURATION = 5;

	#region Public methods
	/// <summary>
	/// During a cast, DeselectedSpell returns early, yet SelectedSpell is still replaced, so the
	/// highlights show the new spell while the old one lands.
	/// </summary>
	public void SelectSpell( Spell spell)
	{
		mClickedOnSpellButton = true;

		DeselectedSpell();
		SelectedSpell = spell;
		UpdateSpellHighlights();

		// SL shows its crystal object at Chouchou as soon as it is selected, before any cast.
		if( spell.Name == SpellName.SPELL_SL)
		{
			InstantiateShaoLuSpellFX();
		}
	}

	/// <summary>
	/// Pulsing tiles are the ones a click can cast on. allowForceHeal lets a heal show as active
	/// even at full HP.
	/// </summary>
	public void UpdateSpellHighlights( bool allowForceHeal = false)
	{
		ClearHighlights();

		Spell spell = SelectedSpell;
		if( spell == null)
		{
			return;
		}

		// Reached only with a spell selected; the push and frost-blast branches leave the list
		// empty.
		mTargets.Clear();

		if( spell.Name == SpellName.SPELL_PUSH || spell.Name == SpellName.SPELL_PUSH2)
		{
			// Push scans the four straight lines out to Range. A cell is shown only when it and
			// the cell beyond it both hold items at the same rounded height, and it is active when
			// both items' types are targets; with Range 2, cells at distance 1 and 2 are checked
			// against their neighbours at 2 and 3.
			Vector2[] directions = new Vector2[] { Game.Left, Game.Right, Game.Up, Game.Down };
			foreach( Vector2 dir in directions)
			{
				for( int i=1; i <= spell.Range; i++)
				{
					Vector2 pos0 = Chouchou.Pos + i * dir;
					Vector2 pos1 = Chouchou.Pos + (i + 1) * dir;

					Item item0;
					Item item1;
					if (Game.Get.ItemsByPos.TryGetValue(Game.GetKey(pos0), out item0) && Game.Get.ItemsByPos.TryGetValue(Game.GetKey(pos1), out item1))
					{
						if( Mathf.RoundToInt(item0.transform.localPosition.y) == Mathf.RoundToInt(item1.transform.localPosition.y))
						{
							bool active = (spell.Targets.Contains(item0.Type) && spell.Targets.Contains(item1.Type));
							AddHighlight(item0.transform.localPosition, active);
						}
					}
				}
			}
		}
		else if( spell.Name == SpellName.SPELL_FROSTBLAST)
		{
			// Frost blast highlights every occupied cell within Manhattan distance Range,
			// Chouchou's own cell included, active when the item is not killed; Range 1 covers
			// five cells.
			for (int x = -spell.Range; x <= spell.Range; x++)
			{
				for (int y = -spell.Range; y <= spell.Range; y++)
				{
					if (Mathf.Abs(x) + Mathf.Abs(y) > spell.Range)
					{
						continue;
					}

					Vector2 pos = Chouchou.Pos + new Vector2(x, y);
					Item item;
					if (Game.Get.ItemsByPos.TryGetValue(Game.GetKey(pos), out item))
					{
						bool active = !item.Killed;
						AddHighlight(item.transform.localPosition, active);
					}
				}
			}
		}
		else if( spell.Name == SpellName.SPELL_HEAL || spell.Name == SpellName.SPELL_HEAL2)
		{
			// Heal only ever targets Chouchou; at full HP its tile is shown inactive unless
			// allowForceHeal is set.
			bool active = allowForceHeal || Chouchou.HP < Chouchou.MaxHP;
			if (active)
			{
				mTargets.Add(Chouchou);
			}

			AddHighlight(Chouchou.transform.localPosition, active);
		}
		else
		{
			// Other spells use the same Manhattan diamond of radius Range; Chouchou's own cell is
			// skipped unless the spell targets Chouchou.
			for (int x = -spell.Range; x <= spell.Range; x++)
			{
				for (int y = -spell.Range; y <= spell.Range; y++)
				{
					if (x == 0 && y == 0 && !spell.Targets.Contains(ItemType.Chouchou))
					{
						continue;
					}

					if (Mathf.Abs(x) + Mathf.Abs(y) > spell.Range)
					{
						continue;
					}

					Vector2 pos = Chouchou.Pos + new Vector2(x, y);
					Item item;
					if (Game.Get.ItemsByPos.TryGetValue(Game.GetKey(pos), out item))
					{
						bool active;

						if( spell.Name == SpellName.SPELL_KB)
						{
							// KB rejects killed items and items named Chest or Coin, even when
							// their type is a target.
							active = (spell.Targets.Contains(item.Type) && !item.Killed && item.Name != "Chest" && item.Name != "Coin");
						}
						else
						{
							ItemType type = item.Type;

							// For SL, a frozen item is judged by the type stored in its IceBlock,
							// so frozen monsters stay valid targets.
							if( spell.Name == SpellName.SPELL_SL && item.Type == ItemType.IceBlock)
							{
								IceBlock iceblock = item.GetComponent<IceBlock>();
								type = iceblock.ItemType;
							}
							active = (spell.Targets.Contains(type) && !item.Killed);
						}
						if (active)
						{
							mTargets.Add(item);
						}

						AddHighlight(item.transform.localPosition, active);
					}
				}
			}
		}
	}

	/// <summary>
	/// Does nothing during a cast unless force is set; Shield passes force to drop the selection
	/// right after it is applied.
	/// </summary>
	public void DeselectedSpell(bool force = false)
	{
		if( Casting && !force)
		{
			return;
		}

		if( mShaoLuSpellFX != null)
		{
			GameObject.Destroy(mShaoLuSpellFX);
		}

		SelectedSpell = null;

		ClearHighlights();
	}

	public void ClearHighlights()
	{
		foreach( GameObject go in mHighlightTiles)
		{
			go.SetActive(false);
		}

		mHighlightTiles.Clear();
	}

	/// <summary>
	/// Find spell by name
	/// </summary>
	/// <param name="itemName">Spell name</param>
	public Spell Find(string itemName)
	{
		// Only null or empty input returns null without parsing; Enum.Parse throws for a name not
		// in SpellName, and List.Find returns null when no loaded spell matches.
		if (string.IsNullOrEmpty(itemName))
		{
			return null;
		}

		SpellName spellName = (SpellName)Enum.Parse(typeof(SpellName), itemName);

		return SpellList.Find(x => x.Name == spellName);
	}

	/// <summary>
	/// Shop preview on its own Chouchou: selecting highlights its tile, casting plays the spell's effect on it
	/// </summary>
	public void ShopSelectSpell(GameObject chouchou, Spell spell)
	{
		// Shows a single active tile under the preview Chouchou; no targets are computed.
		DeselectedSpell();
		AddHighlight(chouchou.transform.localPosition, true);
	}

	public void ShopCastSpell(GameObject chouchou, Spell spell)
	{
		// Only plays the spell's target effect on the preview object, with no mana cost, damage or
		// cast state.
		if (spell.TargetEffect != FX.Nothing)
		{
			FxManager.Get.PlayFollowing(spell.TargetEffect, chouchou.transform);
		}
	}
	#endregion

	#region Spell Cast
	/// <summary>
	/// The checks run in this order: one cast at a time, caster not Static, an item in the cell,
	/// Manhattan distance within Range, and a living target unless the spell acts on the ground.
	/// Any failure returns before mana is spent.
	/// </summary>
	public void CastSpell(Vector3 pos)
	{
		if (mCurrentSpell != null)
		{
			return;
		}

		if (Game.Get.Chouchou.Static)
		{
			return;
		}

		Spell spell = SelectedSpell;

		mStartPos = Chouchou.transform.position;

		// Truncates to the integer grid cell; a tile at (3.0, 0, 4.0) maps to cell (3, 4).
		Vector2 newPos = new Vector2((int)pos.x, (int)pos.z);
		Game.Get.ItemsByPos.TryGetValue(Game.GetKey(newPos), out mTarget);
		if (mTarget == null)
		{
			return;
		}
		mTargetPos = mTarget.transform.position;

		// Manhattan grid distance: a target two cells left and one up is 3 away, so it needs a
		// Range of at least 3.
		Vector2 direction = Chouchou.Pos - mTarget.Pos;
		float distance = Mathf.Abs(direction.x) + Mathf.Abs(direction.y);
		if (distance > spell.Range)
		{
			return;
		}

		if (!spell.EffectOnGround && mTarget.Killed)
		{
			return;
		}

		// From here the cast is committed: the SpellCast event fires, mana is deducted and the
		// cast animation plays.
		mCurrentSpell = spell;
		OnSpellCast(new MessageEventArgs(mCurrentSpell.Name.ToString()));
		// This grid-space length lets DelayedCast detect a cast on Chouchou's own cell;
		// LaunchSpell replaces it later.
		mDistance = direction.magnitude;

		GameUI.Get.ShowFadingText(-spell.ManaCost, GameUI.Icon.Mana, 1.0f);
		Chouchou.Mana -= spell.ManaCost;

		Chouchou.PlayAnim(Anims.Heal);

		// Turning is skipped for self-casts, ground effects and SL.
		if (spell.Range != 0 && !spell.EffectOnGround && mDistance >= Utils.EPSILON && spell.Name != SpellName.SPELL_SL)
		{
			FaceTarget();
		}

		StartCoroutine(DelayedCast(spell));
	}

	/// <summary>
	/// Range 0, ground or same-cell casts retarget Chouchou and apply before StartCoroutine
	/// returns, since no yield comes before them.
	/// </summary>
	private IEnumerator DelayedCast(Spell spell)
	{
		if (spell.Range == 0 || spell.EffectOnGround || mDistance < Utils.EPSILON)
		{
			// Caster self-cast
			mTarget = Game.Get.Chouchou;
			mTargetPos = mTarget.transform.position;
			ApplySpell();
		}
		else
		{
			// After one frame, the launch point is read from the weapon trail's parent plus
			// WeaponOffset expressed in Chouchou's axes.
			yield return null;
			{
				Vector3 weaponOffset = WeaponOffset.x * Chouchou.transform.right + WeaponOffset.y * Chouchou.transform.up + WeaponOffset.z * Chouchou.transform.forward;
				WeaponTrail trail = Chouchou.GetComponent<EquipItemsOnMesh>().Trail;
				mStartPos = trail.transform.parent.position + weaponOffset;
			}

			if (!spell.EffectOnGround)
			{
				// Aims half a unit above the target's origin.
				mTargetPos += new Vector3(0, 0.5f, 0);
			}

			LaunchSpell();
		}

		yield return null;
	}

	/// <summary>
	/// Loads the ice block prefab on first use and keeps it in a static field for later freezes.
	/// </summary>
	public static GameObject GetIceBlockResource()
	{
		if (sIceBlockResource == null)
		{
			sIceBlockResource = Resources.Load("ItemsPrefabs/IceBlock") as GameObject;
		}

		return sIceBlockResource;
	}
	#endregion

	#region Spells
	/// <summary>
	/// Replaces any existing crystal object with a fresh clone placed and rotated like Chouchou, so
	/// a new volley starts with all crystals in place.
	/// </summary>
	private void InstantiateShaoLuSpellFX()
	{
		Destroy(mShaoLuSpellFX);
		mShaoLuSpellFX = Instantiate(ShaoLuSpellFX) as GameObject;
		mShaoLuSpellFX.SetActive(true);
		mShaoLuSpellFX.transform.position = Chouchou.transform.position;
		mShaoLuSpellFX.transform.rotation = Chouchou.transform.rotation;
	}

	/// <summary>
	/// Chouchou is rotated toward the target in the ground plane and then turned 180 degrees;
	/// monsters get the mirrored turn toward Chouchou, except under the ICE spell.
	/// </summary>
	private void FaceTarget()
	{
		Vector3 look = mTarget.transform.position - Chouchou.transform.position;
		look.y = 0;
		Chouchou.transform.rotation = Quaternion.LookRotation(look);
		Chouchou.transform.Rotate(Vector3.up, 180.0f);
		mTargetPos = mTarget.transform.position;

		if (mTarget.Type == ItemType.Monster || mTarget.Type == ItemType.DistanceMonster)
		{
			if (mCurrentSpell.Name != SpellName.SPELL_ICE)
			{
				look = Chouchou.transform.position - mTarget.transform.position;
				look.y = 0;
				mTarget.transform.rotation = Quaternion.LookRotation(look);
				mTarget.transform.Rotate(Vector3.up, 180.0f);
			}
		}
	}

	private void LaunchSpell()
	{
		// Resets the travel clock read by Update; mDistance is recomputed at the end so that
		// straight travel is normalised in world units.
		mStartTime = Time.time;

		// Instantiate trailing effect
		if (mCurrentSpell.TrailingEffect != FX.Nothing)
		{
			mTrailingEffect = FxManager.Get.Play(mCurrentSpell.TrailingEffect, mStartPos, Quaternion.identity);
		}

		switch (mCurrentSpell.Name)
		{
			case SpellName.SPELL_FIREBOLT:
				Sound.Get.Play("SFX_Spell_Fireball1_Launch");
				break;

			case SpellName.SPELL_FIREBALL:
				Sound.Get.Play("SFX_Spell_Fireball2_Launch");
				break;

			case SpellName.SPELL_PUSH:
				Sound.Get.Play("SFX_Spell_Push_Launch");
				break;

			case SpellName.SPELL_PUSH2:
				Sound.Get.Play("SFX_Spell_Push2_Launch");
				break;

			case SpellName.SPELL_ICE:
				Sound.Get.Play("SFX_Spell_FrostEnemy_Launch");
				break;

			case SpellName.SPELL_KB:
				Sound.Get.Play3D("SFX_Spell_KB_Launch_3D", Chouchou.transform.localPosition);
				break;

			case SpellName.SPELL_SL:
				// With no targets left, the SL volley ends without ApplySpell: the cast is
				// cancelled, highlights and crystals are rebuilt and the index is reset.
				if (mTargets.Count == 0)
				{
					mCurrentSpell = null;
					mTarget = null;
					UpdateSpellHighlights();
					InstantiateShaoLuSpellFX();
					mShaoLuCrystalIndex = 0;
					return;
				}

				// The first crystal goes to the clicked target; later ones take a random entry
				// from mTargets, which UpdateSpellHighlights refreshes before each relaunch.
				if (mShaoLuCrystalIndex > 0)
				{
					mTarget = mTargets[UnityEngine.Random.Range(0, mTargets.Count)];
					mTargetPos = mTarget.transform.position;
					mTargetPos += new Vector3(0, 0.5f, 0);
				}

				Sound.Get.Play3D("SFX_Spell_Shards_Chouchou_Launch", transform.localPosition);
				// The crystal child at the current index becomes the travelling effect, starting
				// from where it sits in the crystal object rather than from the weapon.
				mTrailingEffect = mShaoLuSpellFX.transform.GetChild(mShaoLuCrystalIndex).gameObject;
				mShaoLuCrystalIndex++;
				mStartPos = mTrailingEffect.transform.position;

				Transform crystal = mTrailingEffect.transform.GetChild(0);
				Animation crystalAnim = crystal.GetComponent<Animation>();
				// Stops the crystal's animation and resets its rotation, tilting the inner crystal
				// 90 degrees about x, before it moves along its path.
				crystalAnim.Stop();
				mTrailingEffect.transform.rotation = Quaternion.identity;
				crystal.rotation = Quaternion.identity;
				crystal.Rotate(90.0f * Vector3.right);

				CreateCrystalPath();
				break;
		}
		mDistance = (mTargetPos - mStartPos).magnitude;
	}

	private void CreateCrystalPath()
	{
		// Three-point path that rises 3 units above the start before ending at the target; iTween
		// draws the curve through these points.
		mPath = new Vector3[3];
		mPath[0] = mStartPos;
		mPath[1] = mStartPos + 3 * Vector3.up;
		mPath[2] = mTargetPos;

		mCurrentPath = 0.0f;
		mPathLength = iTween.PathLength(mPath);
	}

	private bool UpdateCrystal()
	{
		// Advances 2 * SPEED world units per second: on a 10-unit path, progress is 5 after 0.25
		// s, so t is 0.5. Arrival is reported once t reaches 1.
		mCurrentPath += 2 * SPEED * Time.deltaTime;
		mCurrentPath += iTween.PathLength(mPath) - mPathLength;
		mPathLength = iTween.PathLength(mPath);
		float t = mCurrentPath / mPathLength;
		iTween.PutOnPath(mTrailingEffect, mPath, t);

		// face path
		Vector3 lookAtTarget = iTween.PointOnPath(mPath, Mathf.Clamp(t + 0.1f, 0.0f, 1.0f));
		mTrailingEffect.transform.LookAt(lookAtTarget);

		return t >= 1.0f;
	}

	private void ApplySpell()
	{
		// Returns without effect once the cast has ended. Each case plays its sound and effect and
		// applies its outcome to mTarget; the code after the switch ends the cast and refreshes
		// highlights.
		if (mCurrentSpell == null)
		{
			return;
		}

		switch (mCurrentSpell.Name)
		{
			case SpellName.SPELL_HEAL:
				Sound.Get.Play("SFX_Spell_Heal1");
				PlayTargetEffect(true);
				Heal();
				break;

			case SpellName.SPELL_HEAL2:
				Sound.Get.Play("SFX_Spell_Heal2");
				PlayTargetEffect(true);
				Heal2();
				break;

			case SpellName.SPELL_FIREBOLT:
				Sound.Get.Play3D("SFX_Spell_Fireball1_Impact_3D", mTargetPos);
				PlayTargetEffect(false);
				FireBall();
				break;

			case SpellName.SPELL_FIREBALL:
				Sound.Get.Play3D("SFX_Spell_Fireball2_Impact_3D", mTargetPos);
				PlayTargetEffect(false);
				FireBall();
				break;

			case SpellName.SPELL_PUSH:
				Sound.Get.Play3D("SFX_Spell_Push_Impact_3D", mTargetPos);
				PlayTargetEffect(false);
				Push();
				break;

			case SpellName.SPELL_PUSH2:
				Sound.Get.Play3D("SFX_Spell_Push2_Impact_3D", mTargetPos);
				PlayTargetEffect(false);
				Push();
				break;

			case SpellName.SPELL_KB:
				Sound.Get.Play3D("SFX_Spell_KB_Impact_3D", mTargetPos);
				PlayTargetEffect(false);
				Convert();
				break;

			case SpellName.SPELL_SHIELD:
				Sound.Get.Play3D("SFX_Spell_Shield_On", mTargetPos);
				PlayTargetEffect(true);
				Shield();
				break;

			case SpellName.SPELL_ICE:
				Sound.Get.Play3D("SFX_Spell_FrostEnemy_On", mTargetPos);
				PlayTargetEffect(true);
				IceItem();
				break;

			case SpellName.SPELL_FROSTBLAST:
				Sound.Get.Play3D("SFX_Spell_Frostblast", mTargetPos);
				PlayTargetEffect(true);
				FrostBlast();
				break;

			case SpellName.SPELL_SL:

				Sound.Get.Play3D("SFX_Spell_Shards_Chouchou_Hit", mTargetPos);
				PlayTargetEffect(true);
				SpellSL();

				// Crystals one and two relaunch from here with mCurrentSpell still set, so the
				// cast stays in progress; after the third, the crystal object is rebuilt and the
				// cast ends below.
				if (mShaoLuCrystalIndex < 3)
				{
					UpdateSpellHighlights();
					LaunchSpell();
					return;
				}
				else
				{
					InstantiateShaoLuSpellFX();
					mShaoLuCrystalIndex = 0;
				}
				break;

			case SpellName.SPELL_DEBUG_KILL:
				PlayTargetEffect(false);
				KillItem();
				break;

			case SpellName.SPELL_DEBUG_TELEPORT:
				PlayTargetEffect(false);
				Teleport();
				break;

			default:
				Debug.LogWarning("Undefined behaviour for spell " + mCurrentSpell.Name);
				break;
		}

		mCurrentSpell = null;
		mTarget = null;
		UpdateSpellHighlights();
	}

	private void PlayTargetEffect(bool onTarget)
	{
		// No effect
		if (mCurrentSpell.TargetEffect == FX.Nothing)
		{
			return;
		}

		if (onTarget)
		{
			FxManager.Get.PlayFollowing(mCurrentSpell.TargetEffect, mTarget.transform);
		}
	}

	private void Heal()
	{

		// Heals the larger of 5% of MaxHP and Value times SpellPower, capped at MaxHP; MaxHP 100,
		// Value 3 and SpellPower 1 heal 5.
		float heal = Mathf.Max(Chouchou.MaxHP / 20.0f, mCurrentSpell.Value * ChouchouData.Get.SpellPower);
		Chouchou.HP += heal;

		if (Chouchou.HP > Chouchou.MaxHP)
		{
			Chouchou.HP = Chouchou.MaxHP;
		}
	}

	private void Heal2()
	{
		// Same as Heal with a 10% floor; MaxHP 100, Value 20 and SpellPower 1 heal 20.
		float heal = Mathf.Max(Chouchou.MaxHP / 10.0f, mCurrentSpell.Value * ChouchouData.Get.SpellPower);
		Chouchou.HP += heal;

		if (Chouchou.HP > Chouchou.MaxHP)
		{
			Chouchou.HP = Chouchou.MaxHP;
		}
	}

	private void Shield()
	{
		Chouchou.ApplyShield(mCurrentSpell.Value);
		DeselectedSpell(true);
	}

	private void FireBall()
	{
		// Monsters take Value times SpellPower damage, explosives detonate and ice blocks run
		// their own action; other types are unaffected.
		if (mTarget.Type == ItemType.Monster || mTarget.Type == ItemType.DistanceMonster)
		{
			Game.Get.ApplyDamage(mTarget, mCurrentSpell.Value * ChouchouData.Get.SpellPower, false);
		}
		else if (mTarget.Type == ItemType.Explosive)
		{
			Game.Get.ExplodeBarrel(mTarget);
		}
		else if (mTarget.Type == ItemType.IceBlock)
		{
			IceBlock iceblock = mTarget.GetComponent<IceBlock>();
			if (iceblock != null)
			{
				iceblock.ExecuteAction();
			}
		}
	}

	private void SpellSL()
	{
		// Frozen targets are resolved to their stored type first.
		ItemType type = mTarget.Type;
		if (mTarget.Type == ItemType.IceBlock)
		{
			IceBlock iceblock = mTarget.GetComponent<IceBlock>();
			type = iceblock.ItemType;
		}

		if (type == ItemType.Monster || type == ItemType.DistanceMonster)
		{
			float damage = mCurrentSpell.Value * ChouchouData.Get.SpellPower;
			// The index is already 3 when the third crystal lands, so only that crystal gets the
			// 1.5x multiplier.
			if (mShaoLuCrystalIndex > 2)
			{
				// BONUS FOR THE 3RD CRYSTAL!
				damage *= 1.5f;
			}

			Game.Get.ApplyDamage(mTarget, damage,false);
		}
		else if (type == ItemType.Explosive)
		{
			Game.Get.ExplodeBarrel(mTarget);
		}
		else if (type == ItemType.IceBlock)
		{
			IceBlock iceblock = mTarget.GetComponent<IceBlock>();
			if (iceblock != null)
			{
				iceblock.ExecuteAction();
			}
		}
	}

	public void IceItem( Item target = null)
	{
		// Public so other code can freeze a given item; with no argument it freezes mTarget. An
		// item that already has a TriggerTimer only gets its delay reset to ICE_DURATION.
		if (target == null)
		{
			target = mTarget;
		}
		
		TriggerTimer timer = target.gameObject.GetComponent<TriggerTimer>();
		if (timer == null)
		{
			float rot = target.transform.rotation.eulerAngles.y;
			// Snaps yaw to the nearest multiple of 90 degrees: 130 becomes 90 and 140 becomes 180.
			rot = Mathf.RoundToInt(rot / 90.0f) * 90.0f;
			target.transform.localEulerAngles = new Vector3(0, rot, 0);

			
			GameObject iceBlockObject = Instantiate(GetIceBlockResource()) as GameObject;
			// Strips Unity's clone suffix so the child keeps the prefab's name.
			iceBlockObject.name = iceBlockObject.name.Replace("(Clone)", string.Empty);
			iceBlockObject.transform.SetParent(target.transform, false);

			IceBlock iceblock = target.gameObject.AddComponent<IceBlock>();
			iceblock.Init(true, true);
	
			timer = target.gameObject.AddComponent<TriggerTimer>();
		}
		timer.Delay = ICE_DURATION;
	}

	private void FrostBlast()
	{
		// Damages every target item in the Manhattan diamond of radius Range except Chouchou's own
		// cell, judging frozen items by their stored type.
		for (int x = -mCurrentSpell.Range; x <= mCurrentSpell.Range; x++)
		{
			for (int y = -mCurrentSpell.Range; y <= mCurrentSpell.Range; y++)
			{
				if (x == 0 && y == 0)
				{
					continue;
				}

				if (Mathf.Abs(x) + Mathf.Abs(y) > mCurrentSpell.Range)
				{
					continue;
				}

				Vector2 pos = Chouchou.Pos + new Vector2(x, y);
				Item item;
				if (Game.Get.ItemsByPos.TryGetValue(Game.GetKey(pos), out item))
				{
					ItemType type = item.Type;
					if (item.Type == ItemType.IceBlock)
					{
						IceBlock iceblock = item.GetComponent<IceBlock>();
						type = iceblock.ItemType;
					}

					if (mCurrentSpell.Targets.Contains(type) && !item.Killed)
					{
						Game.Get.ApplyDamage(item, mCurrentSpell.Value * ChouchouData.Get.SpellPower, false);
					}
				}
			}
		}
	}

	private void KillItem()
	{
		// Debug kill: the game is notified first, then the item goes back to the pool.
		Game.Get.NotifyItemDeleted(mTarget);
		ItemsPools.Get.EnqueueItem(mTarget);
	}

	private void Push()
	{
		// Swaps the target with the item in the next cell away from Chouchou; along a grid line
		// the normalised direction is a unit step, so a target at (2,0) from Chouchou at (0,0)
		// gives offset (1,0). If that cell is empty, nothing moves.
		Vector3 dir = mTarget.transform.localPosition - Game.Get.Chouchou.transform.localPosition;
		dir.Normalize();

		Vector2 offset = new Vector2(dir.x, dir.z);
		Item item;
		if (Game.Get.ItemsByPos.TryGetValue(Game.GetKey(mTarget.Pos + offset), out item))
		{
			Vector2 targetPos = mTarget.Pos;
			mTarget.SetPos(item.Pos);
			item.SetPos(targetPos);
		}
	}

	private void Convert()
	{
		// The coin spawns at the target's cell at 1.5 scale with a scale effect and checks for
		// combos; only then is the target removed and pooled.
		Item coin = Game.Get.AddItem(Items.Get.Find("Coin"), mTarget.transform.localPosition);
		coin.SetPos(mTarget.Pos);
		coin.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

		ScaleEffect scaleEffect = coin.gameObject.AddComponent<ScaleEffect>();
		scaleEffect.PlayScaleEffect(1.0f, false);
		coin.CheckForCombosAround();

		Game.Get.NotifyItemDeleted(mTarget);
		ItemsPools.Get.EnqueueItem(mTarget);
	}

	private void Teleport()
	{
		// Swaps Chouchou and the target in both world and grid position, then checks combos around
		// the moved target.
		Vector2 pos = mTarget.Pos;
		Vector3 localPos = mTarget.transform.localPosition;
		mTarget.transform.localPosition = Chouchou.transform.localPosition;
		mTarget.SetPos(Chouchou.Pos);
		Chouchou.transform.localPosition = localPos;
		Chouchou.SetPos(pos);
		mTarget.CheckForCombosAround();
	}
	#endregion

	#region Save/Load
	private void Load()
	{
		// A missing resource is logged as an error before deserialising.
		TextAsset spellsText = Resources.Load<TextAsset>("Spells");
		if (spellsText == null)
		{
			Debug.LogError("Spells.xml not found");
		}

		SpellList = Serialization.DeserialiseFromTextAsset<List<Spell>>(spellsText);
	}

	private void SaveToFile()
	{
		// Writes back to the same resource file that Load reads.
		Serialization.ToFile(SpellList, "Assets/Resources/Spells.xml");
	}
	#endregion

	#region Delegates
	public delegate void EventHandlerMessage(object sender, MessageEventArgs e);
	/// <summary>
	/// Raised by CastSpell once a cast is committed, carrying the spell name as text.
	/// </summary>
	public event EventHandlerMessage SpellCast;
	#endregion

	#region Event Handlers
	void OnSpellCast(MessageEventArgs e)
	{
		if (SpellCast != null)
		{
			SpellCast(this, e);
		}
	}
	#endregion

	#region Utils
	private void AddHighlight(Vector3 pos, bool active)
	{
		// Spawns a tile at pos plus the shared highlight offset and records it for
		// ClearHighlights; its Pulse flag decides whether a click on it casts.
		GameObject go = FxManager.Get.Play(FX.TileHighlight, pos + FxManager.OFFSET_HIGHLIGHT_TILES);
		mHighlightTiles.Add(go);

		if (!active)
		{
			HighlightTile tile = go.GetComponent<HighlightTile>();
			tile.Pulse = false;
			tile.SetDisabled();
		}
		else
		{
			HighlightTile tile = go.GetComponent<HighlightTile>();
			tile.Pulse = true;
			tile.SetEnabled();
		}
	}
	#endregion
}
