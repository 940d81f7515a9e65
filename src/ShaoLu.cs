/*
 * Runs a three-phase boss fight against Chouchou. GoToNextState advances BossFightState and
 * creates the attack and nova effects for each phase. Each frame, Update moves the boss through
 * its movement State: dashing to a spot beside Chouchou, firing a projectile, falling onto the
 * grid and taking off again. A crystal reported through OnHit knocks the boss down. On landing,
 * the boss spawns a hit item under itself, and hitting that item while grounded runs the cutscene
 * for the crystal that caused the fall. iTween calls HitTheGround and CompletedFly by name, and
 * Invoke calls several other methods by name, so those names must match the strings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Ce script contient tout le comportement du Boss Sha'Lu.
/// </summary>
public class ShaoLu : MonoBehaviour 
{
	[Header("Components")]
    public Animator ShaoLuAnimator;
    public Animation DaughterCrystal;
    public GameObject ShaoLuDaughter;

	/// <summary>
	/// Ces variables modifient le comportement du Boss Sha'Lu.
	/// </summary>
    #region VARIABLES
	[Header("Parameters about the Boss")]
    public float Height;
    /// <summary>
    /// Grid distance from Chouchou to each hover spot, and the y offset of the starting position in
    /// BeginFight.
    /// </summary>
    public int Range;
	/// <summary>
	/// Largest distance, measured to the boss's ground projection, at which a Flying boss attacks
	/// instead of starting a new dash.
	/// </summary>
	public float AttackRange;
	/// <summary>
	/// Boss damage applied to each Empty item inside the impact pattern when the boss lands.
	/// </summary>
	public int Damage;

	/// <summary>
	/// Seconds that must pass between attacks; the counter also runs during dashes, so an attack
	/// can follow a dash at once.
	/// </summary>
	public float AttackCooldown;
    /// <summary>
    /// Seconds the boss stays on the ground before taking off; it is also passed to IceItem as the
    /// lifetime of frozen tiles.
    /// </summary>
    public float DelayOnGround;

    /// <summary>
    /// Duration in seconds of one dash, not a velocity: UpdatePos divides elapsed time by it, so a
    /// larger value makes a slower dash.
    /// </summary>
    public float Speed;
    /// <summary>
    /// Duration in seconds of both the fall tween and the take-off tween.
    /// </summary>
    public float FallTime;
    public float HitCristalTimer;

	public ProjectileShaoLu Prefab;
    /// <summary>
    /// Indexed by the TriggerHitCrystal.Index of the crystal that last knocked the boss down.
    /// </summary>
    public BreakablePipes[] Pipes;
    /// <summary>
    /// OnHit picks an entry by crystal Index, and the last entry runs when PhaseThree ends.
    /// </summary>
    public TriggerAction[] Cutscenes;
    #endregion

	/// <summary>
	/// Ces variables font références aux objets dans la scène utilisés pour le Boss Sha'Lu.
	/// </summary>
	#region GAMEOBJECTS
    [Header("Parameters about the VFX")]
	public GameObject[] Attacks;
    /// <summary>
    /// Attacks and Novas each need one entry per phase; entry k is instantiated when the fight
    /// enters phase k+1.
    /// </summary>
    public GameObject[] Novas;
    public GameObject CrystalExplosionFx;

	[Header("Parameters about the ending")]
    public GameObject ObjectToActivateEnding;
    public GameObject[] ObjectsToDeactivateEnding;
	#endregion

	/// <summary>
	/// Enumération des étapes du combat contre le Boss Sha'Lu.
	/// </summary>
	public enum BossFightState
	{
		None,
		PhaseOne,
		PhaseTwo,
		PhaseThree,
		Dead
	}

	/// <summary>
	/// Enumération des états dans le comportement du Boss Sha'Lu.
	/// </summary>
    public enum State
	{
		Idle,
		Moving,
		Flying,
		Falling,
		OnTheGround,
		TakeOff,
		Attacking
	}
    /// <summary>
    /// Changed only by GoToNextState; while it is None, Update does nothing.
    /// </summary>
    public BossFightState CurrentState;

    /// <summary>
    /// Set in Awake, so Get returns the last ShaoLu that woke.
    /// </summary>
    static ShaoLu mInstance;
	public static ShaoLu Get
	{
		get
		{
			return mInstance;
		}
	}

	/// <summary>
	/// Ces variables sont publiques afin d'être utilisées par d'autres scripts.
	/// </summary>
	#region PUBLIC VARIABLES
	public State MovingState
	{
		set
		{
			mMovingState = value;
		}
		get
		{
			return mMovingState;
		}
	}
	#endregion
	#region PRIVATE VARIABLES
	const float LAUGH_TIMER = 4f;

	State mMovingState;
	Chouchou mChouchou;
	/// <summary>
	/// Starting spot set in BeginFight; CheckValidPosition never accepts it as a hover spot.
	/// </summary>
	Vector2 mPos;
	/// <summary>
	/// Offset from Chouchou to the current hover spot: (-Range,0), (Range,0), (0,Range) or zero.
	/// </summary>
	Vector2 mRandomVector;

    Transform mShaoLuMesh;
    float mCurrentDelay;
    float mCurrentDelayAttack;
    float mCurrentHitCristalTimer;
    float mDelayOnTheGround;
   
    /// <summary>
    /// Path buffer rebuilt for each move: four points for a dash, two for a fall or a take-off.
    /// </summary>
    Vector3[] mTargetPoints;
    /// <summary>
    /// Impact pattern offsets; FallToGround turns them in place into world positions, which the
    /// landing, highlight and shard steps then read.
    /// </summary>
    Vector3[] mImpact;
    
    /// <summary>
    /// Crystal that caused the current landing; it selects the pipe and the cutscene, and
    /// CompletedFly clears it after take-off.
    /// </summary>
    TriggerHitCrystal mPreviousAction;
    /// <summary>
    /// Hit item spawned under the landed boss; only a hit on this item counts as hurting the boss.
    /// </summary>
    TriggerHitCrystal mTriggerShaoLu;
    ProjectileShaoLu mProjectileShaoLu;

    GameObject mCurrentAttack;
    GameObject mCurrentNova;
    float mCurrentLaughDelay;
    List<GameObject> mHighlightTiles = new List<GameObject>();

    static float ATTACK_SOUND_DELAY = 0.3f;
    static float ATTACK_ANIMATION_LENGTH = 0.8f;
    /// <summary>
    /// Length of the short step away from the dash direction that starts each curved path.
    /// </summary>
    static float BACK = 0.25f;
    /// <summary>
    /// Landing spot used when GetPosition finds no qualifying tile around the boss.
    /// </summary>
    static Vector3 START_POS = new Vector3(33, 0, 27);
    #endregion

	void Awake () 
    {
        mInstance = this;

        // The first child is used as the visible mesh, which BeginFight activates.
        mShaoLuMesh = transform.GetChild(0);
        mMovingState = State.Flying;
        mCurrentHitCristalTimer = HitCristalTimer;
    }

    void Update () 
    {
        // DEBUG //
        if (Input.GetKeyDown(KeyCode.F10))
        {
            // F10 advances the fight to its next phase, whatever the movement state.
            GoToNextState();
        }

        if (CurrentState == BossFightState.Dead)
        {
            // After death, the boss only replays the laugh trigger, once every LAUGH_TIMER
            // seconds.
            mCurrentLaughDelay += Time.deltaTime;

            if (mCurrentLaughDelay >= LAUGH_TIMER)
            {
                ShaoLuAnimator.SetTrigger("HitChouchou");
                mCurrentLaughDelay = 0;
            }

            return;
        }

        // Idle and Attacking freeze the boss until another method sets a new state; nothing moves
        // while input is off, the game is paused or Chouchou has no HP left.
        if (CurrentState == BossFightState.None || CurrentState == BossFightState.Dead || mMovingState == State.Attacking || mMovingState == State.Idle || Game.Get.InputDisabled || Game.Get.GamePaused || Game.Get.Chouchou.HP <= 0) return;

        // Flying and Moving keep facing Chouchou and continue below; Falling and TakeOff wait for
        // their tween callbacks, and OnTheGround counts toward take-off.
        if (mMovingState == State.Flying || mMovingState == State.Moving)
        {
            LookAtChouchou();           
        }
        else
        {
            if (mMovingState == State.OnTheGround)
            {
                mDelayOnTheGround += Time.deltaTime;

                if (mDelayOnTheGround > DelayOnGround)
                {
                    // Before taking off, the boss removes the hit item under it and regrows the
                    // crystal that knocked it down.
                    RemoveHitItem();

                    if (mPreviousAction)
                    {
                        Sound.Get.Play3D("SFX_CrystalRegen", mPreviousAction.transform.position);
                        mPreviousAction.Reset();
                    }
                    
                    Fly();
                }
            }

            return;
        }

        mCurrentHitCristalTimer += Time.deltaTime;

        mCurrentDelayAttack += Time.deltaTime;

        // Moving advances the dash. Flying either attacks, when the cooldown is over and Chouchou
        // is in range, or starts a new dash at once, so Flying usually lasts only one frame.
        if (mMovingState == State.Moving)
        {
            UpdatePos();
        }
        else
        {
            if (mCurrentDelayAttack >= AttackCooldown && CheckRange())
            {
                LaunchAttack();
                mCurrentDelayAttack = 0;
                return;
            }

            ReachDestination();
        }
	}

	/// <summary>
	/// Déclenche l'animation de rire et le son de rire.
	/// </summary>
    public void Laugh()
    {
        // The laugh sound starts 0.3 seconds after the animation trigger.
        Invoke("PlayLaughSound", 0.3f);
        ShaoLuAnimator.SetTrigger("HitChouchou");
    }

    void PlayLaughSound()
    {
        Sound.Get.Play3D("SFX_ShaoLu_Laugh", transform.position);
    }

	/// <summary>
	/// Débute le combat contre le Boss Sha'Lu.
	/// </summary>
    public void BeginFight()
    {
        mChouchou = Game.Get.Chouchou;
        mShaoLuMesh.gameObject.SetActive(true);

        enabled = true;

        // Example: with Chouchou at (10, 5) and Range 3, the boss starts at world (10, Height, 8),
        // and that spot is kept in mPos.
        mPos = mChouchou.Pos;
        mPos.y += Range;

        Vector3 pos = new Vector3(mPos.x, Height, mPos.y);
        transform.position = pos;
    }

	/// <summary>
	/// Déclenche les conséquences lorsque le joueur réussi un attaque contre le Boss Sha'Lu.
	/// </summary>
    public void OnHit(TriggerHitCrystal previousCrystal)
    {
        // Only a hit on the hit item under the grounded boss hurts it; any other crystal knocks
        // the boss down.
        if (mMovingState == State.OnTheGround && previousCrystal == mTriggerShaoLu)
        {
            Sound.Get.Play3D("SFX_ShaoLu_Hurt", transform.position);

            // Idle stops Update, and cancelling ActivateProjectile drops any attack still winding
            // up.
            mMovingState = State.Idle;
            CancelInvoke("ActivateProjectile");

            ShaoLuAnimator.SetTrigger("Hit");

            // mPreviousAction is the crystal that caused this landing, so its Index chooses the
            // cutscene.
            Cutscenes[mPreviousAction.Index].ExecuteAction();
        }
        else
        {
            FxManager.Get.Play(FX.Hit, transform.position);
            // Kept so that BreakPipe, the regrow on take-off and the cutscene all refer to this
            // crystal.
            mPreviousAction = previousCrystal;

            FallToGround();
        }
    }

	/// <summary>
	/// Transforme un item ciblé en bloc de glace.
	/// </summary>
    public void IceItem(Item target, float timer = 0)
    {
        GameObject iceBlock = Instantiate(SpellManager.GetIceBlockResource());
        iceBlock.name = iceBlock.name.Replace("(Clone)", string.Empty);

        // Parented without keeping its world position, so the block sits in the target's place.
        iceBlock.transform.SetParent(target.transform, false);

        IceBlock blockComponent = target.gameObject.AddComponent<IceBlock>();
        blockComponent.Init(timer > 0, true);

        // With a zero timer the method stops here, and no TriggerTimer is attached.
        if (timer == 0) return;

        TriggerTimer triggerTimer = target.gameObject.AddComponent<TriggerTimer>();
        triggerTimer.Delay = timer;
    }

	/// <summary>
	/// Déclenche l'effet visuel qui informe le joueur où se fera l'attaque principale.
	/// </summary>
    public void PlayAttackFx(Vector3 pos)
    {
        // Moves the current phase's warning effect to pos; DisableAttackFx hides it after 3
        // seconds.
        mCurrentAttack.SetActive(true);
        mCurrentAttack.transform.position = pos;

        Invoke("DisableAttackFx", 3);
    }

	/// <summary>
	/// Déclenche l'animation d'attaque lorsque la caméra regarde le Boss Sha'Lu dans les cutscenes entre les phases.
	/// </summary>
    public void CutsceneAttack()
    {
        Sound.Get.Play3D("S_ShaoLu_Attack1", transform.position);
        ShaoLuAnimator.SetTrigger("Attack");
    }

	/// <summary>
	/// Déclenche les étapes d'un combat.
	/// </summary>
    public void GoToNextState()
    {
        // Each case acts on the phase being left, then the state is incremented; the Dead case
        // returns early, so the state stays Dead.
        switch (CurrentState)
        {
            case BossFightState.None:
            {
                // From None, this places the boss, and the increment below makes the state
                // PhaseOne.
                BeginFight();
            }
            break;

            case BossFightState.PhaseOne:
            {
                GameUI.Get.ShowSpells(false);
                
                Game.Get.InputDisabled = true;

                // HandleClose resumes the fight when the message closes, then removes itself so it
                // runs once per message.
                MessageBox.Get.Close += this.HandleClose;
                MessageBox.Get.Show("FIGHT_SL_4", MessageBox.Icon.ShaoLu, true, false);
            }
            break;

            case BossFightState.PhaseTwo:
            {
                GameUI.Get.ShowSpells(false);
                
                Game.Get.InputDisabled = true;
                GameUI.Get.ShowSpells(false);

                MessageBox.Get.Close += this.HandleClose;
                MessageBox.Get.Show("FIGHT_SL_5", MessageBox.Icon.ShaoLu, true, false);
            }
            break;

            case BossFightState.PhaseThree:
            { 
                // Leaving PhaseThree lifts the boss and runs the last cutscene; the increment
                // below makes the state Dead.
                if (Ultimate.Get.IsOn) Ultimate.Get.GoBackToNormal();

                RemoveHitItem();
				Fly ();

				Cutscenes[Cutscenes.Length-1].ExecuteAction();

                FadeEffect.Get.FadeIn(1.8f);
            }
            break;

            case BossFightState.Dead:
            {
                Sound.Get.PlayMusicClip(Sound.MusicClip.Shop, false);

				FadeEffect.Get.FadeOut(1);

                Game.Get.InputDisabled = true;
		
				ObjectToActivateEnding.SetActive(true);

				for (int i = 0; i < ObjectsToDeactivateEnding.Length; ++i)
				{
					ObjectsToDeactivateEnding[i].SetActive(false);
				}

                // Chouchou is moved to a fixed position and heading for the ending.
                Transform chouchouTransform = Game.Get.Chouchou.transform;
                chouchouTransform.localPosition = new Vector3(35.688f, 0, 39.357f);
                chouchouTransform.localRotation = Quaternion.Euler(new Vector3(0, 14.9388f, 0));

                Game.Get.CutscenePlaying = true;
                Game.Get.InputDisabled = true;

                // Deactivating the boss's GameObject stops its Update.
                gameObject.SetActive(false);
            }
            return;
        }

        CurrentState++;

        // Effects are created only for the three fight phases: PhaseOne uses index 0 and
        // PhaseThree uses index 2. The fields then point to the new instances.
        if (CurrentState > BossFightState.None && CurrentState < BossFightState.Dead)
        {
			mCurrentAttack = (GameObject) Instantiate(Attacks[(int)CurrentState-1]);
            mCurrentNova = (GameObject) Instantiate(Novas[(int) CurrentState - 1]);
        }
    }

	/// <summary>
	/// Débute un combat lors de la fermeture de la boîte de texte qui introduit le combat.
	/// </summary>
    void HandleClose(object sender, System.EventArgs e)
    {
        GameUI.Get.ShowSpells(true);
        
        Game.Get.InputDisabled = false;

        MessageBox.Get.Close -= this.HandleClose;
        
        // Clears any hit item left from the previous phase before the boss rises.
        RemoveHitItem();
        Fly();
    }

	/// <summary>
	/// Déclenche l'animation de la tuyauterie qui tombe durant la première phase.
	/// </summary>
    void BreakPipe()
    {
        // Breaks the pipe matching the crystal that last knocked the boss down, then clears that
        // crystal.
        if (mPreviousAction != null)
        {
            Pipes[mPreviousAction.Index].Break(); 
            mPreviousAction = null;
        }
    }

	/// <summary>
	/// Déclenche l'animation du cristal de Sha'Lu qui rétrécit au fil des phases.
	/// </summary>
    void ShrinkCrystal()
    {
        // Depends on the current phase: the first two phases play shrink animations, and
        // PhaseThree hides the crystal and the daughter and shows the explosion.
        switch (CurrentState)
        {
            case BossFightState.PhaseOne:
                Sound.Get.Play3D("SFX_BigCrystal_Shrink", DaughterCrystal.transform.position);
                DaughterCrystal.Play("DaughterCrystal_phase1");
                break;

            case BossFightState.PhaseTwo:
                Sound.Get.Play3D("SFX_BigCrystal_Shrink", DaughterCrystal.transform.position);
                DaughterCrystal.Play("DaughterCrystal_phase2");
                break;

            case BossFightState.PhaseThree:
                Sound.Get.Play("SFX_BigCrystal_End");
                DaughterCrystal.gameObject.SetActive(false);
                ShaoLuDaughter.SetActive(false);
                CrystalExplosionFx.SetActive(true);
                break;
        }
    }

	/// <summary>
	/// Met à jour la position du Boss Sha'lu.
	/// </summary>
    void UpdatePos()
    {
        Vector3 playerpos = mChouchou.transform.position;
        Vector2 wantedPos;
		Item usedItem;

		// Recomputed every frame, so the end of the dash follows Chouchou.
		wantedPos.x = mChouchou.transform.position.x + mRandomVector.x;
        wantedPos.y = mChouchou.transform.position.z + mRandomVector.y;

		// If the cell at the current offset is missing from ItemsByPos, GetValidPosition chooses a
		// new offset.
		if(Game.Get.ItemsByPos.TryGetValue(Game.GetKey(wantedPos), out usedItem))
		{
			playerpos.x += mRandomVector.x;
			playerpos.z += mRandomVector.y;
		}
		else
		{
			mRandomVector = GetValidPosition();

			playerpos.x += mRandomVector.x;
			playerpos.z += mRandomVector.y;
		}
		
        playerpos.y = transform.position.y;

        // Only the end point changes; the start and the two middle points stay where
        // ReachDestination put them.
        mTargetPoints[3]= playerpos;

        mCurrentDelay += Time.deltaTime;

        // Example: with Speed 2, one second into the dash the ratio is 0.5, and PutOnPath places
        // the boss halfway along the path; at two seconds it arrives and returns to Flying.
        float ratio = mCurrentDelay / Speed;

        iTween.PutOnPath(gameObject, mTargetPoints, ratio);   

        if (ratio >= 1)
        {
            ShaoLuAnimator.SetTrigger("StartEndDash");
            mMovingState = State.Flying;
        }
    }

	/// <summary>
	/// Calcule le chemin vers la cible de Sha'Lu.
	/// </summary>
    bool ReachDestination()
    {
        // The path runs through the start, a short back-off step, a midpoint, and the spot beside
        // Chouchou.
        mTargetPoints = new Vector3[4];
        mTargetPoints[0] = transform.position;

        mRandomVector = GetValidPosition();

        // Offset above Chouchou. With Range 3 and Chouchou to the right, point 1 steps 0.25 left
        // and 0.25 back in z, and point 2 swings 1.5 right and 1.5 forward in z.
        if (mRandomVector.y > 0)
        {
            mTargetPoints[1] = mTargetPoints[0];
            mTargetPoints[2] = mTargetPoints[0];

            mTargetPoints[1].z -= BACK;

            if (mChouchou.Pos.x > transform.position.x)
            {
                mTargetPoints[1].x -= BACK;
                mTargetPoints[2].x += mRandomVector.y / 2;
            }
            else
            {
                mTargetPoints[1].x += BACK;
                mTargetPoints[2].x -= mRandomVector.y / 2;
            }

            mTargetPoints[2].z += mRandomVector.y / 2;
        }
        else if (mRandomVector.x < 0)
        {
            mTargetPoints[1] = mTargetPoints[0];
            mTargetPoints[2] = mTargetPoints[0];

            mTargetPoints[1].x += BACK;
            mTargetPoints[2].x += mRandomVector.x / 2;

            if (mChouchou.Pos.y != transform.position.z) mTargetPoints[1].z += BACK;
            else
            {
                if (Random.Range(0, 2) >= 1) mTargetPoints[2].z += 2;
                else mTargetPoints[2].z -= 2;
            }
        }
        else
        {
            mTargetPoints[1] = mTargetPoints[0];
            mTargetPoints[2] = mTargetPoints[0];

            mTargetPoints[1].x -= BACK;
            mTargetPoints[2].x += mRandomVector.x / 2;

            if (mChouchou.Pos.y != transform.position.z) mTargetPoints[1].z += BACK;
            else
            {
                if (Random.Range(0, 2) >= 1) mTargetPoints[2].z += 2;
                else mTargetPoints[2].z -= 2;
            }
        }

        // The end point keeps the boss's height, so the whole dash stays level.
        Vector3 target = mChouchou.transform.position;
        target.x += mRandomVector.x;
        target.y = transform.position.y;
        target.z += mRandomVector.y;
        mTargetPoints[3] = target;

        // Always returns true, and Update ignores the result.
        mMovingState = State.Moving;
        mCurrentDelay = 0;
        ShaoLuAnimator.SetTrigger("Dash");

        return true;
    }

	/// <summary>
	/// Détermine une position qui permet au Boss Sha'Lu d'attaquer directement Chouchou.
	/// </summary>
    Vector2 GetValidPosition()
    {
        List<Vector2> valids = new List<Vector2>();

        // Only the spots left of, right of and above Chouchou, each Range away, are candidates;
        // none lies below.
        Vector2 temp = mChouchou.Pos;
        temp.x -= Range;
        if(CheckValidPosition(temp)) valids.Add(new Vector2(-Range, 0));

        temp = mChouchou.Pos;
        temp.x += Range;
        if (CheckValidPosition(temp)) valids.Add(new Vector2(Range, 0));

        temp = mChouchou.Pos;
        temp.y += Range;
        if (CheckValidPosition(temp)) valids.Add(new Vector2(0, Range));

        if(valids.Count <= 0)
        {
            // With no valid spot the offset is zero, and the dash ends over Chouchou.
            return Vector2.zero;
        }

        int rand = Random.Range(0, valids.Count);
        return valids[rand];   
    }

	/// <summary>
	/// Vérifie si la position déterminée est valide ou non.
	/// </summary>
    bool CheckValidPosition(Vector2 pos)
    {
        int val;

        // The cell must exist in the background grid.
        if (!Game.Get.BackgroundItemsByPos.TryGetValue(Game.GetKey(pos), out val)) return false;

        // Rejects the starting spot, any spot two or more rows below Chouchou, and any spot whose
        // distance falls outside Range-1 to Range.
        if (pos == mPos) return false;
        if (pos.y <= mChouchou.Pos.y - 2) return false;

        // Porté d'attaque
        float d = Vector2.Distance(mChouchou.Pos, pos);
        if (d > Range || d < Range -1) return false;

        return true;
    }

	/// <summary>
	/// Calcule le chemin vers la position juste au-dessus de l'endroit de l'impact pour le Boss Sha'Lu.
	/// </summary>
	/// <remarks>
	/// Le "sol" est une matrice de cristaux de glace et l'endroit de l'impact de Sha'Lu est délimité par un pattern 3x3 pour la première phase, 5x5 pour la deuxième et 7x7 pour la dernière.
	/// </remarks>
    void FallToGround()
    {
        // While Falling, Update skips the boss until HitTheGround runs at the end of the tween.
        mMovingState = State.Falling;

        Hashtable hash = new Hashtable();

        mTargetPoints = new Vector3[2];
        mTargetPoints[0] = transform.position;
        mTargetPoints[1] = GetPosition();
             
        // Each phase uses a larger impact pattern and its own fall sound.
        switch (CurrentState)
        {
            case BossFightState.PhaseOne:

                Sound.Get.Play3D("SFX_ShaoLu_Fall1", transform.position);
                GenerateImpactZone(PatternGeneration.Type.Square_9);
                break;

            case BossFightState.PhaseTwo:

                Sound.Get.Play3D("SFX_ShaoLu_Fall2", transform.position);
                GenerateImpactZone(PatternGeneration.Type.Star_13);
                break;

            case BossFightState.PhaseThree:

                Sound.Get.Play3D("SFX_ShaoLu_Fall3", transform.position);
                GenerateImpactZone(PatternGeneration.Type.Star_25);
                break;
        }

        // Adds the landing point to each pattern offset, giving world positions around the
        // landing.
        for(int i = 0; i < mImpact.Length; i++)
        {
            mImpact[i] += mTargetPoints[1];
        }

        Vector2 targetPos;

        targetPos.x = mTargetPoints[1].x;
        targetPos.y = mTargetPoints[1].z;

        mCurrentNova.SetActive(true);
        mCurrentNova.transform.position = new Vector3(targetPos.x, 0, targetPos.y);
        // The nova marks the landing spot for 4 seconds, unless HitTheGround hides it sooner.
        Invoke("DisableNovaFx", 4);

        HighlightTiles();

        hash.Add("path", mTargetPoints);
        hash.Add("time", FallTime);
        // iTween calls HitTheGround by name when the boss arrives.
        hash.Add("oncomplete", "HitTheGround");
        hash.Add("easeType", "easeInExpo");

        iTween.MoveTo(gameObject, hash);

        mCurrentHitCristalTimer = 0;

        ShaoLuAnimator.SetTrigger("DropAndStun");
	}

	/// <summary>
	/// Sélectionne la position où le Boss Sha'Lu atterrira.
	/// </summary>
    Vector3 GetPosition()
	{ 
        Vector3 pattern;
        // Only the tiles of this pattern around the boss's rounded position can be chosen.
        Vector3[] impact = PatternGeneration.GetPattern(PatternGeneration.Type.Square_9);

        List<Vector3> validPos = new List<Vector3>();

        foreach (Vector3 val in impact)
        {
            pattern = val;

            // Rounds to the nearest cell; for example, x 4.6 gives Floor(5.1) = 5.
            pattern.x += Mathf.Floor(transform.position.x + 0.5f);
            pattern.z += Mathf.Floor(transform.position.z + 0.5f);

            Vector2 pos;

            pos.x = pattern.x;
            pos.y = pattern.z;

            Item item;

            if (Game.Get.ItemsByPos.TryGetValue(Game.GetKey(pos), out item))
            {
                // A tile qualifies if it holds a Bonus or a Bush, either directly or frozen inside
                // an IceBlock.
                if (item.Type == ItemType.Bonus || item.Type == ItemType.Bush || (item.Type == ItemType.IceBlock && (item.GetComponent<IceBlock>().ItemType == ItemType.Bonus || item.GetComponent<IceBlock>().ItemType == ItemType.Bush)))
                {
                    validPos.Add(pattern);
                }
            }
        }

        if (validPos.Count == 0)
        {
            return START_POS;
        }
        else
        {
            int rand = Random.Range(0, validPos.Count);
            return validPos[rand];
        }
    }

	/// <summary>
	/// Déclenche l'impact du Boss Sha'Lu.
	/// </summary>
    void HitTheGround()
    {
		CameraShake3D.Get.shakeAmount = 0.3f;
		CameraShake3D.Get.shakeTime = 0.4f;

        DestroyHighlight();

        //On passe sur l'impact
        Vector2 pos;

        pos.x = transform.position.x;
        pos.y = transform.position.z;

        Item usedItem;

        // An Empty item on the landing cell cancels the landing: the boss regrows the crystal and
        // rises again. Any other item is destroyed, and a cell with no item lets the landing go
        // ahead.
        if (Game.Get.ItemsByPos.TryGetValue(Game.GetKey(pos), out usedItem))
        {
            if (usedItem.Type == ItemType.Empty)
            {
                DisableNovaFx();
                CancelInvoke("DisableNovaFx");

                if (mPreviousAction)
                {
                    Sound.Get.Play("SFX_CrystalRegen");
                    mPreviousAction.Reset();
                }

                ShaoLuAnimator.SetTrigger("Launch");

                Fly();

                return;
            }
            else
            {
                usedItem.InstantKill();
            }
        }
        

        mMovingState = State.OnTheGround;

        //Explosion
        Explosion();
		Vector3 hitItemPos = new Vector3 (pos.x, 0, pos.y);
        // Spawns the hit item at the landing cell and replaces its trigger with a
        // TriggerHitCrystal linked back to the boss, so OnHit can recognise a hit on it.
        Item hitItem = Game.Get.AddItem(Items.Get.Find("HitItem"), hitItemPos, new Vector3());
		hitItem.SetPos (pos);
        
        Destroy(hitItem.gameObject.GetComponent<TriggerHitItem>());
        mTriggerShaoLu = hitItem.gameObject.AddComponent<TriggerHitCrystal>();
        mTriggerShaoLu.ShaoLu = this;

        // Restarts the countdown that Update compares with DelayOnGround.
        mDelayOnTheGround = 0;
        StartCoroutine(BlockMovementOnCrystalShards());
	}

	/// <summary>
	/// Applique les dommages et les effets au terrain après l'impact sur chaque item dans le pattern d'impact.
	/// </summary>
    void Explosion()
    {
        foreach (Vector3 impact in mImpact)
        {
            Vector2 pos;
            pos.x = impact.x;
            pos.y = impact.z;

            Item item;

            // Only Empty items in the pattern take damage, and they freeze for DelayOnGround
            // seconds.
            if (Game.Get.ItemsByPos.TryGetValue(Game.GetKey(pos), out item) && item.Type == ItemType.Empty)
            {
                Game.Get.ApplyBossDamage(item, Damage);
                IceItem(item, DelayOnGround);
            }
        }
    }

	/// <summary>
	/// Déclenche l'animation quand le Boss Sha'lu prend son envol.
	/// </summary>
    void Fly()
    {
        Sound.Get.Play3D("SFX_ShaoLu_Envol", transform.position);

        // While in TakeOff, Update waits until CompletedFly sets Flying.
        mMovingState = State.TakeOff;

        ShaoLuAnimator.SetTrigger("Launch");

        Hashtable hash = new Hashtable();

        Vector3 posTemp = transform.position;

        mTargetPoints = new Vector3[2];
        mTargetPoints[0] = posTemp;     
        posTemp.y = Height;                // Monte à la bonne hauteur
        mTargetPoints[1] = posTemp;
     
        hash.Add("path", mTargetPoints);
        hash.Add("time", FallTime);
        hash.Add("easetype", iTween.EaseType.easeInOutCubic);
        // iTween calls CompletedFly by name when the rise ends.
        hash.Add("oncomplete", "CompletedFly");
        iTween.MoveTo(gameObject, hash);
    }

	/// <summary>
	/// Termine le comportement associé à l'envol du Boss Sha'Lu.
	/// </summary>
    void CompletedFly()
    {
        mMovingState = State.Flying;
        mPreviousAction = null;
        mCurrentHitCristalTimer = 0;
    }

    /// <summary>
    /// Puts a pulsing, half-transparent red marker on each impact cell that holds an item; the
    /// markers stay in mHighlightTiles until DestroyHighlight runs on landing.
    /// </summary>
    void HighlightTiles()
    {
        //On passe sur l'impact
        Vector2 pos;

        foreach (Vector3 impact in mImpact)
        {
            pos.x = impact.x;
            pos.y = impact.z;

            Item usedItem;

            if (Game.Get.ItemsByPos.TryGetValue(Game.GetKey(pos), out usedItem) && usedItem != null)
            {
                Vector3 targetPos = usedItem.transform.localPosition;
                // Rounded so the marker sits exactly on the grid cell.
                targetPos.x = Mathf.Round(targetPos.x);
                targetPos.y = Mathf.Round(targetPos.y);
                targetPos.z = Mathf.Round(targetPos.z);

                GameObject highlightInstance = FxManager.Get.Play(FX.WarningHighlight, targetPos + FxManager.OFFSET_HIGHLIGHT_TILES);
                mHighlightTiles.Add(highlightInstance);
                HighlightTile highlightTile = highlightInstance.GetComponent<HighlightTile>();
                highlightTile.Pulse = true;
                highlightTile.SetColourWithAlpha(new Color(1f, 0f, 0f, 0.5f));
            }
        }
    }

    /// <summary>
    /// Deactivates the markers rather than destroying them, then empties the list.
    /// </summary>
    void DestroyHighlight()
    {
        foreach (var tile in mHighlightTiles)
            tile.SetActive(false);
        mHighlightTiles.Clear();
    }

	/// <summary>
	/// Bloque temporairement les déplacements du joueur lorsque Sha'lu touche une bordure.
	/// </summary>
    IEnumerator BlockMovementOnCrystalShards()
    {
        Vector2 pos;

        // Marks as IceShard only the cells already present in the background grid.
        foreach (Vector3 val in mImpact)
        {
            pos.x = val.x;
            pos.y = val.z;

            int key = Game.GetKey(pos);

            if (Game.Get.BackgroundItemsByPos.ContainsKey(key))
            {
                Game.Get.BackgroundItemsByPos[key] = (int)BackgroundType.IceShard;
            }
        }

        // After 0.8 seconds the same cells are set to Empty, whatever they held before.
        yield return new WaitForSeconds(0.8f);

        foreach (Vector3 val in mImpact)
        {
            pos.x = val.x;
            pos.y = val.z;

            int key = Game.GetKey(pos);

            if (Game.Get.BackgroundItemsByPos.ContainsKey(key))
            {
                Game.Get.BackgroundItemsByPos[key] = (int)BackgroundType.Empty;
            }
        }
    }

	/// <summary>
	/// Génère une zone d'impact allant à être utilisée par la prochaine attaque du Boss Sha'Lu.
	/// </summary>
    void GenerateImpactZone(PatternGeneration.Type impact)
    {
        // Stores the raw offsets, which FallToGround then turns into world positions.
        mImpact = PatternGeneration.GetPattern(impact);
    }

	/// <summary>
	/// Vérifie si Chouchou est dans le champ d'attaque du Boss Sha'Lu afin de déclencher une nouvelle attaque.
	/// </summary>
	bool CheckRange()
    {
		Vector3 myPos = transform.position;
        // Uses the boss's ground projection, while Chouchou's own height is kept.
        myPos.y = 0f;

        float distance = Vector3.Distance (mChouchou.transform.position, myPos);
		if (distance <= AttackRange) {
			return true;
		}

        return false;
    }

	/// <summary>
	/// Déclenche l'animation et l'attaque de Sha'Lu à Chouchou.
	/// </summary>
	void LaunchAttack()
    {
        // Restarts the attack animation from its first frame; the sound follows after 0.3 seconds
        // and the projectile after 0.8 seconds.
        ShaoLuAnimator.Play("ShaoLu_Attack", 0, 0);

        Invoke("PlayAttackSound", ATTACK_SOUND_DELAY);

        Invoke("ActivateProjectile", ATTACK_ANIMATION_LENGTH);
		mProjectileShaoLu = Instantiate (Prefab, transform.position, Quaternion.identity) as ProjectileShaoLu;

		// If the cast fails, the state stays Flying and the pending ActivateProjectile returns at
		// once.
		if (mProjectileShaoLu) 
		{
            switch (CurrentState)
            {
                case BossFightState.PhaseOne:
                    mProjectileShaoLu.Configure(PatternGeneration.Type.Square_1, CurrentState);
                    break;
                case BossFightState.PhaseTwo:
                    mProjectileShaoLu.Configure(PatternGeneration.Type.Star_5, CurrentState);
                    break;
                case BossFightState.PhaseThree:
                    mProjectileShaoLu.Configure(PatternGeneration.Type.Square_9, CurrentState);
                    break;
            }

			// While Attacking, Update returns early, so the boss holds still until
			// ActivateProjectile runs.
			mMovingState = State.Attacking;
		}
    }

	void PlayAttackSound()
	{
		switch (CurrentState)
		{
		case BossFightState.PhaseOne:
			Sound.Get.Play3D("S_ShaoLu_Attack1", transform.position);
			break;
		case BossFightState.PhaseTwo:
			Sound.Get.Play3D("S_ShaoLu_Attack2", transform.position);
			break;
		case BossFightState.PhaseThree:
			Sound.Get.Play3D("S_ShaoLu_Attack3", transform.position);
			break;
		}
	}

	/// <summary>
	/// Déclenche les effets de collisions de l'attaque.
	/// </summary>
    void ActivateProjectile()
    {
		if (mProjectileShaoLu == null)
			return;
		
        // If a fall or a hit changed the state during the wind-up, the projectile is removed
        // without firing.
        if (mMovingState != State.Attacking)
        {
            Destroy(mProjectileShaoLu.gameObject);
            return;
        }

        // The projectile aims at Chouchou's position when it activates, not at launch time.
        mProjectileShaoLu.Activate(mChouchou.transform.position);       
		mMovingState = State.Flying;
    }

	/// <summary>
	/// Enlève l'item qui empèche le Boss Sha'Lu de bouger avant de s'envoler.
	/// </summary>
    void RemoveHitItem()
    {
        // Returns when there is no hit item, so every take-off can call this method.
        if (mTriggerShaoLu == null)
            return;

        //Item Contener
        Item item = mTriggerShaoLu.GetComponent<Item>();

        //Pour qu'il soit tout le temps utilisable
        Game.Get.NotifyItemDeleted(item);
        // The item is also removed from ItemsByPos, or later lookups of that cell would still find
        // it.
        Game.Get.ItemsByPos.Remove(Game.GetKey(item.Pos));

        Destroy(mTriggerShaoLu.gameObject);

        mTriggerShaoLu = null;
    }

    void DisableNovaFx()
    {
        mCurrentNova.SetActive(false);
    }

    void DisableAttackFx()
    {
        mCurrentAttack.SetActive(false);
    }

	/// <summary>
	/// Tourne le modèle du Boss afin que le regard de celui-ci soit toujours dirigé vers Chouchou.
	/// </summary>
	void LookAtChouchou()
	{
		// The height difference is dropped, so the boss turns only around the vertical axis.
		Vector3 directionToLook = Game.Get.Chouchou.transform.position - transform.position;
		directionToLook.y = 0;

		transform.rotation =  Quaternion.LookRotation(directionToLook);
		// The extra half turn points the transform's back at Chouchou.
		transform.Rotate(Vector3.up, 180);
	}
}

/// <summary>
/// A crystal trigger that reports itself to the boss through OnHit, then runs its normal next
/// action; Index selects the matching pipe and cutscene.
/// </summary>
public class TriggerHitCrystal : TriggerHitItem
{
    public int Index;
    public ShaoLu ShaoLu;

    protected override void DoNextAction()
    {
        ShaoLu.OnHit(this);
        base.ExecuteNextAction();
    }
}
