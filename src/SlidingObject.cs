/*
 * Moves a trap object forward along its own forward axis each frame, turning at points handed in
 * by SlidingObjectCollider, and ends its run when the ground ahead is missing. LaunchSlidingObject
 * arms it: it enables the component, shows the model and trail, starts a scale-in and a looping 3D
 * sound. Update then runs one of three phases: waiting for the death particles to finish, spinning
 * while the start animation plays, or moving. After each half unit of travel, CheckEnd samples the
 * background grid ahead, and a gap calls DestroySlidingObject, which plays the death effect,
 * starts a scale-out, or hides the object.
 */
using UnityEngine;

public class SlidingObject : MonoBehaviour 
{
	/// <summary>
	/// Degrees per second, scaled by Time.smoothDeltaTime.
	/// </summary>
	private static float ROTATION_SPEED = 80;
	/// <summary>
	/// Reference speed for the scale effect: a Speed of 5 divides the effect Timer by 2, so faster
	/// objects grow and shrink faster.
	/// </summary>
	private static float DEFAULT_SPEED = 2.5f;
	
	public int Width;
	public float Speed = 5.0f;
	public int Damage = 10;
	public bool Rotation;
	public GameObject FxTrail;
	
	public Animation StartAnimation;
	public ParticleSystem DeathFx;
	public GameObject Object;
	
	public string LoopSound;
	public string DeathSound;

	public bool DoNotDestroy;
	public bool ShakeCamera;
	public bool KillOnHit;
	public float TimerDamage = 1.0f;
	
	/// <summary>
	/// Distance travelled since the last ground check, reset each time it passes 0.5.
	/// </summary>
	private float mDistance;
	private ScaleEffect mScaleEffect;
	/// <summary>
	/// Set once the scale-out has started, so later ground checks do not restart it.
	/// </summary>
	private bool mScaleActive;
	private DarkTonic.MasterAudio.PlaySoundResult mLoopSound;
	private float mCurrentTimerDamage;
	private Collider mCollider;

    /// <summary>
    /// A non-zero value means a turn is pending at PositionTrigger; SwitchDirection clears it once
    /// the turn is made.
    /// </summary>
    public Vector3 NextDirection { get; set; }
    public Vector3 PositionTrigger { get; set; }

    void Awake()
    {
		// The collider lives on the first child, where SlidingObjectCollider also sits.
		mCollider = transform.GetChild(0).GetComponent<Collider>();
		mCollider.enabled = true;
        NextDirection = Vector3.zero;
    }

	void Update () 
	{
        if (Game.Get == null || Game.Get.InputDisabled)
        {
            return;
        }

		// After game over the shake is forced to zero every frame, and the moving branch stops
		// setting it.
		if (Game.Get.GameOver)
		{
			CameraShake3D.Get.shakeTime = 0.0f;
		  	CameraShake3D.Get.shakeAmount = 0.0f;
		}

		if (DeathFx != null && DeathFx.gameObject.activeSelf)
		{
			// IsAlive(true) also checks child particle systems, so the object is hidden only after
			// every part of the effect has finished.
			if (!DeathFx.IsAlive(true))
			{
				// Every child of the effect is set active again before the effect itself is
				// hidden.
				foreach (Transform t in DeathFx.transform)
				{
					t.gameObject.SetActive(true);
				}
				
				DeathFx.gameObject.SetActive(false);
				gameObject.SetActive(false);
			}
		}
		else if (StartAnimation != null && StartAnimation.isPlaying)
		{
			if (Rotation)
			{
				Object.transform.Rotate(-Vector3.right, ROTATION_SPEED * Time.smoothDeltaTime);
			}
		}
		else
		{
			if (ShakeCamera && !Game.Get.GameOver)
			{
				float dist = Vector3.Distance(transform.position, Game.Get.Chouchou.transform.position);
            	// The shake grows as the object nears the player: at distance 1 the amount is
            	// 0.25, at 5 it is 0.05. The huge shakeTime keeps it going until
            	// DestroySlidingObject or game over zeroes it.
            	CameraShake3D.Get.shakeAmount = 0.5f / (2.0f * dist);
            	CameraShake3D.Get.shakeTime = 99999;
			}
			
			UpdateMove();
		}
	}
	
	public void LaunchSlidingObject()
	{
		enabled = true;

		if (FxTrail)
		{
			FxTrail.SetActive(true);
		}
		
		if (Object != null)
		{
			Object.SetActive(true);
		}
		
		if (DeathFx != null)
		{
			DeathFx.gameObject.SetActive(false);
		}
		
		mScaleEffect = GetComponent<ScaleEffect>();
		if (mScaleEffect)
		{
			// Starting at zero scale lets the effect grow the object up to full size.
			transform.localScale = Vector3.zero;
			mScaleEffect.PlayScaleEffect(1.0f, false);
			mScaleEffect.Timer = mScaleEffect.Timer / (Speed / DEFAULT_SPEED);
			mScaleActive = false;
		}

		// The handle is kept so DestroySlidingObject can stop the loop; UpdateMove retries while
		// it is null.
		mLoopSound = Sound.Get.Play3DAndReturnSoundResult(LoopSound, transform, true);
		mCurrentTimerDamage = TimerDamage;
	}
	
	public void OnHitChouchou()
	{
		// Only a living player is hit: either killed outright or damaged, with the trap hit
		// counter raised.
		if (Game.Get.Chouchou.GetHp() > 0)
		{
			if (KillOnHit)
			{
				Game.Get.KillChouchou(false);
			}
			else
			{
				Game.Get.ApplyDamage(Game.Get.Chouchou, Damage, false);
				Game.Get.HitByTrap++;
			}
			
			mCurrentTimerDamage = 0.0f;

			// If this hit killed the player, the object may end at the next gap even if it was
			// flagged to persist.
			if (Game.Get.Chouchou.GetHp() <= 0)
			{
				DoNotDestroy = false;
			}
		}
	}
	
	private void UpdateMove()
	{
		if (Rotation)
		{
			Object.transform.Rotate(Vector3.right, ROTATION_SPEED * Time.smoothDeltaTime);
		}

		float movement = Speed * Time.deltaTime;
		mCurrentTimerDamage += Time.deltaTime;
		mDistance += movement;
		// Moves first, so SwitchDirection can see that the trigger point has been passed.
		transform.localPosition += movement * transform.forward;
		
		if (NextDirection != Vector3.zero)
		{
			SwitchDirection();
		}

        // The ground is checked at most once per half unit; objects with DoNotDestroy set never
        // end here.
        if (mDistance > 0.5f)
        {
            mDistance = 0.0f;

            if (!DoNotDestroy)
            {
                if (CheckEnd())
                {
                    DestroySlidingObject();
                }
            }
        }
		
		if (mLoopSound == null)
		{
			mLoopSound = Sound.Get.Play3DAndReturnSoundResult(LoopSound, transform, true);
		}
	}
	
	private bool CheckEnd()
	{
		// Samples Width points across the object. For Width 3, i runs 1, 0, -1. For Width 2, i
		// runs 1, 0, then breaks at -1 because it equals -1.0. For Width 0, it breaks at once and
		// returns false.
		for (int i = Width / 2; i >= -Width / 2; i--)
		{
			if (-(float)Width / 2.0f == i)
			{
				break;
			}

			// Each point is shifted sideways by i and forward by half the width, then rounded on x
			// and z to a grid key. Any point without a background item counts as the end.
			Vector3 origin = transform.localPosition - i * transform.right + Width / 2.0f * transform.forward;
			Vector2 pos = new Vector2(Mathf.RoundToInt(origin.x), Mathf.RoundToInt(origin.z));
			int index;
			if (!Game.Get.BackgroundItemsByPos.TryGetValue(Game.GetKey(pos), out index))
			{
				return true;
			}
		}
				
		return false;
	}
	
	private void DestroySlidingObject()
	{
        mDistance = 0.0f;
        mCurrentTimerDamage = 0.0f;
        // Disabling the collider stops further hits while the object dies.
        mCollider.enabled = false;

	    CameraShake3D.Get.shakeTime = 0.0f;
		CameraShake3D.Get.shakeAmount = 0.0f;

		if (mLoopSound != null)
		{
			mLoopSound.ActingVariation.Stop(false, false);
		}
	
	    if (FxTrail)
	    {
	        FxTrail.SetActive(false);
	    }

        if (DeathFx != null)
        {
            if (!string.IsNullOrEmpty(DeathSound))
            {
				Sound.Get.Play3D(DeathSound, transform.localPosition);
            }
            
            // Death particles play only if the model is on screen; otherwise the object is simply
            // hidden.
            if (Object.GetComponent<Renderer>().isVisible)
            {
                DeathFx.gameObject.SetActive(true);
                Object.SetActive(false);
            }
            else
            {
            	gameObject.SetActive(false);
            }
        }
        else if (mScaleEffect)
        {
            if (!mScaleActive)
            {
                mScaleEffect.PlayScaleEffect(0.0f, true);
                mScaleEffect.Timer = mScaleEffect.Timer / (Speed / DEFAULT_SPEED);
                mScaleActive = true;
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
	}

    void SwitchDirection()
    {
        // A dot product of zero or less means the trigger point is beside or behind the object, so
        // it has been reached or passed.
        Vector3 dirTrigger = Vector3.Normalize(PositionTrigger - transform.localPosition);
        float prod = Vector3.Dot(transform.forward, dirTrigger);

        if (prod <= 0)
        {
            // Snapping to the trigger undoes the overshoot of this frame's move.
            transform.localPosition = PositionTrigger;
            
            float angle = Vector3.Angle(transform.forward, NextDirection);
            // The cross product's y sign sets the turn direction: forward (0,0,1) toward next
            // (1,0,0) gives a y of +1, so the object rotates +90 degrees about up and now faces
            // (1,0,0).
            angle *= Mathf.Sign(Vector3.Cross(transform.forward, NextDirection).y);
            
            transform.Rotate(Vector3.up, angle);

            NextDirection = Vector3.zero;
        }
    }
}
