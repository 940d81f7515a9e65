/*
 * Moves a lift platform, and whatever item stands on it, between its starting position and
 * Destination, easing in and out and scrubbing a cogs animation to match. ExecuteAction takes the
 * lift and item out of Game's position maps and starts the trip. Update calls MoveTo each frame
 * until arrival, when the endpoints swap so the next trigger travels back.
 */
using UnityEngine;

public class TriggerActionAscenseur : TriggerAction {

    private static float CAMERA_SPEED = 8.0f;
    private static float ACCELERATION = 0.1f;

    public Vector3 Destination = new Vector3();
    public Transform Target = null;

    /// <summary>
    /// Start point of the current trip; becomes the next Destination on arrival.
    /// </summary>
    private Vector3 mPosition;
    private Item mItem = null;
    private Animation mAnimation;
    private float mElapsedDistance = 0;
    private float mDistance = 0;
    private bool mReverse = false;
    private float mSpeed = 0;
    private bool mDecelerate = false;

    void Awake()
    {
        if (Target == null)
        {
            Debug.LogError("No target on gameobject " + name);
            Destroy(this);
            return;
        }
        mPosition = Target.position;
        mAnimation = Target.GetComponent<Animation>();
    }

    /// <summary>
    /// Registers the lift's height in BackgroundItemsByPos at its x,z cell, unless that cell
    /// already has an entry.
    /// </summary>
    void Start()
    {
        // Ajout de la position au background item par défaut
        int oldPos = Game.GetKey(new Vector2(Target.position.x, Target.position.z));
        int retValue;
        if (!Game.Get.BackgroundItemsByPos.TryGetValue(oldPos, out retValue))
        {
            Game.Get.BackgroundItemsByPos.Add(oldPos, Mathf.RoundToInt(Target.position.y));
        }
    }
	
	/// <summary>
	/// Re-enabling the lift, as TriggerReset does, also clears Triggered.
	/// </summary>
	void OnEnable () {
        Triggered = false;
    }
	
	// Update is called once per frame
	void Update () {

        if (Game.Get.GamePaused)
        {
            return;
        }

	    // Movement waits while the camera is still travelling to its target.
	    if (Triggered && Game.Get.CurrentCameraBehaviour != Game.CameraBehaviour.MoveToTarget)
        {
            MoveTo();
        }
	}

    public override void ExecuteAction()
    {
        if (Triggered)
        {
            return;
        }

        GameUI.Get.ShowSpells(false);

        base.ExecuteAction();
        Triggered = true;

        mPosition = Target.position;

        // For the length of the move, the item on the lift's cell is taken out of ItemsByPos and
        // the lift out of BackgroundItemsByPos.
        Game.Get.ItemsByPos.TryGetValue(Game.GetKey(new Vector2(Target.position.x, Target.position.z)), out mItem);
        Game.Get.BackgroundItemsByPos.Remove(Game.GetKey(new Vector2(Target.position.x, Target.position.z)));
        Game.Get.ItemsByPos.Remove(Game.GetKey(mItem.Pos));
   
        if (mItem != Game.Get.Chouchou)
        {
            Game.Get.MoveCamTo(mItem.gameObject, CAMERA_SPEED, true);
        }

        mSpeed = 0;
        mElapsedDistance = 0;

        mDistance = (Target.position - Destination).magnitude;
        if (mReverse)
        {
            Sound.Get.Play("SFX_Lift_Down");
        }
        else
        {
            Sound.Get.Play("SFX_Lift_Up");
        }
    }

    /// <summary>
    /// mSpeed is a distance per frame. It grows by 0.1 × deltaTime each frame until more than half
    /// the distance is covered, then shrinks, but never below 0.05. At 60 fps it rises by about
    /// 0.0017 per frame.
    /// </summary>
    private void MoveTo()
    {
        if (!mDecelerate)
        {
            mSpeed += ACCELERATION * Time.deltaTime;
        }
        else
        {
            mSpeed -= ACCELERATION * Time.deltaTime;
            mSpeed = Mathf.Max(0.05f, mSpeed);
        }

        if(!mDecelerate && mElapsedDistance > mDistance / 2)
        {
            mDecelerate = true;
        }

        mElapsedDistance += mSpeed;

        Target.position = Vector3.MoveTowards(Target.position, Destination, mSpeed);
        mItem.transform.position = Target.position;
        Vector2 pos = new Vector2(Target.position.x, Target.position.z);
        mItem.SetPos(pos);

        if (mReverse)
        {
            // The cogs animation is scrubbed by hand: every 10 units travelled map to the full
            // clip, clamped to 0..1, and counted backwards on the return trip.
            mAnimation["Lift_cogs_anim"].normalizedTime = Mathf.Max(0, (mDistance - mElapsedDistance)/10);
        }
        else
        {
            mAnimation["Lift_cogs_anim"].normalizedTime = Mathf.Min(1, (mElapsedDistance) / 10);
        }
        mAnimation.Play();
        mAnimation.Sample();
        mAnimation.Stop();

        if (Target.position == Destination)
        {
            GameUI.Get.ShowSpells(!Ultimate.Get.IsOn);
            mDecelerate = false;
            mReverse = !mReverse;
            Destination = mPosition;
            // The lift is registered again at its new cell with its new height.
            Game.Get.BackgroundItemsByPos.Add(Game.GetKey(pos), Mathf.RoundToInt(Target.position.y));

			// With Chouchou riding, the lift disables itself and stays put. Otherwise it resets so
			// it can be called again, and the camera returns.
			if (mItem == Game.Get.Chouchou)
			{
				enabled = false;
				ExecuteNextAction();
			}
			else
			{
				Triggered = false;
				ExecuteNextAction();
                Game.Get.MoveCamBack(CAMERA_SPEED);
			}
        }
    }
}
