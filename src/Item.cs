/*
 * Base behaviour for a board piece. It holds the type and flags copied from an ItemDesc, slides
 * toward a grid target each frame, and on deletion plays a short exit effect before returning
 * itself to ItemsPools. Grid coordinates are Vector2 values whose y maps to the transform's local
 * z. Movement and deletion both run from Update and switch the component on through enabled;
 * movement switches it off again on arrival and reports it to Game through NotifyReachedPos.
 * Subclasses override the zero-returning stat getters and ApplyDamage.
 */
using System;
using UnityEngine;


public class Item : MonoBehaviour
{
    public ItemType Type;
    public string Name;
    public bool Static;
    public bool Undestructible;
    public int Mana;

    public Anim Anim { get { return mAnim; } }
    public bool IsMoving { get { return mIsMoving; } }
    public bool Killed { get { return mKilled; } }
    public Vector2 Pos { get { return mPos; } }
    public Vector2 TargetPos { get { return mTargetPos; } }
    public bool Checked { get; set; }
    public bool IsInCombo { get; set; }

    /// <summary>
    /// Slide speed in local units per second along each axis. Both axes advance in the same frame,
    /// so a move with both x and z offsets travels diagonally until one axis lands.
    /// </summary>
    private const float cSpeed = 7;
    private Vector2 mPos;
    private Vector2 mTargetPos;
    private bool mIsMoving;
    protected bool mDeleted;
    private float mTimeElapsed;
    protected Anim mAnim;
    private bool mKilled;

    public virtual float GetHp()
    {
        return 0;
    }

    public virtual float GetAttack()
    {
        return 0;
    }


    public virtual int GetXP()
    {
        return 0;
    }

    public virtual int GetDamage()
    {
        return 0;
    }

    public virtual int GetDamageOnMonster()
    {
        return 0;
    }

    public virtual bool GetInitiative()
    {
        return false;
    }

    protected virtual void Awake()
    {
        mAnim = GetComponentInChildren<Anim>();
    }

    public virtual void Update()
    {
        // A deleted item does not move; its Update only drives the exit effect until
        // PlayDeletionAnim reports it finished.
        if (mDeleted)
        {
            if (PlayDeletionAnim())
            {
                if (Type == ItemType.Monster || Type == ItemType.DistanceMonster)
                {
                    Sound.Get.Play3D("SFX_EnemyPoof", transform.localPosition);
                    FxManager.Get.Play(FX.Death, transform.localPosition);
                }

                // These optional components are removed so a pooled instance carries no death or
                // chest behaviour into its next use; Unity applies component destruction at the
                // end of the frame.
                Destroy(GetComponent<ChestReward>());
                Destroy(GetComponent<DeathTrigger>());

                // The flags and timer are reset before the item goes back to the pool, so a reused
                // instance starts idle.
                mKilled = false;
                mDeleted = false;
                mTimeElapsed = 0;

                Game.Get.NotifyItemDeleted(this);
                ItemsPools.Get.EnqueueItem(this);
            }
        }
        else
        {
            if (mIsMoving)
            {
                UpdatePosition();
            }
        }
    }

    public virtual void Init(ItemDesc desc)
    {
        Type = desc.Type;
        Name = desc.Name;
        Static = desc.Static;
        Undestructible = desc.Undestructible;
    }

    public void SetPos(Vector2 pos)
    {
        // Moves the logical position and the target together; UpdatePosition then walks the
        // transform there and reports arrival.
        mIsMoving = true;
        mTargetPos = pos;
        mPos = pos;

        enabled = true;
    }

    public void SetTargetPos(Vector2 pos)
    {
        // Changes only the target; mPos keeps its value.
        mIsMoving = true;
        mTargetPos = pos;

        enabled = true;
    }

    public virtual void ApplyDamage(float damage)
    {

    }

    public void InstantKill()
    {
        Game.Get.NotifyItemDeleted(this);
        ItemsPools.Get.EnqueueItem(this);
    }

    public virtual void Kill()
    {
        mKilled = true;
        MarkForDeletion();
    }

    public virtual void MarkForDeletion()
    {
        mIsMoving = true;
        mDeleted = true;
        mTimeElapsed = 0;

        enabled = true;
    }

    public void PlayAnim(Anims anim)
    {
        if (mAnim != null)
        {
            mAnim.Play(anim);
        }
    }

    public void CheckForCombosAround()
    {
        // Stops movement and reports the stored Pos as if the item had just arrived, letting Game
        // re-check combos without a move.
        mIsMoving = false;
        Game.Get.NotifyReachedPos(this, Pos);
    }

    private void UpdatePosition()
    {
        // destPos ends up equal to mTargetPos in both branches.
        Vector2 destPos = mPos;
        if (mTargetPos != mPos)
        {
            destPos = mTargetPos;
        }

        // When the transform already sits on the target within Utils.EPSILON, movement stops here
        // without a NotifyReachedPos call.
        if (Mathf.Abs(transform.localPosition.x-destPos.x) < Utils.EPSILON)
        {
            if (Mathf.Abs(transform.localPosition.z-destPos.y) < Utils.EPSILON)
            {
                mIsMoving = false;

                enabled = false;

                return;
            }
        }

        if (transform.localPosition.z > destPos.y)
        {
            Vector3 p = transform.localPosition;
            // The step is clamped so it never overshoots. At 7 units per second and a 0.02 s
            // frame, each step is 0.14, and a last step from 0.9 toward a target of 1.0 is cut to
            // 1.0.
            p.z -= cSpeed * Time.smoothDeltaTime;
            if (p.z < destPos.y)
            {
                p.z = destPos.y;
            }

            transform.localPosition = p;
        }
        else if (transform.localPosition.z < destPos.y)
        {
            Vector3 p = transform.localPosition;
            p.z += cSpeed * Time.smoothDeltaTime;
            if (p.z > destPos.y)
            {
                p.z = destPos.y;
            }

            transform.localPosition = p;
        }

        if (transform.localPosition.x > destPos.x)
        {
            Vector3 p = transform.localPosition;
            p.x -= cSpeed * Time.smoothDeltaTime;
            if (p.x < destPos.x)
            {
                p.x = destPos.x;
            }

            transform.localPosition = p;
        }
        else if (transform.localPosition.x < destPos.x)
        {
            Vector3 p = transform.localPosition;
            p.x += cSpeed * Time.smoothDeltaTime;
            if (p.x > destPos.x)
            {
                p.x = destPos.x;
            }

            transform.localPosition = p;
        }

        // Arriving within this frame's step is the only path here that calls NotifyReachedPos.
        if (mIsMoving)
        {
            if (Mathf.Abs(transform.localPosition.x - mTargetPos.x) < Utils.EPSILON)
            {
                if (Mathf.Abs(transform.localPosition.z - mTargetPos.y) < Utils.EPSILON)
                {
                    mIsMoving = false;
                    enabled = false;
                    Game.Get.NotifyReachedPos(this, mTargetPos);
                }
            }
        }
    }

    /// <summary>
    /// Seconds a monster's kill effect lasts when it has no Animation component.
    /// </summary>
    static float DEATH_ANIM_LENGTH = 0.6f;
    private bool PlayDeletionAnim()
    {
        mTimeElapsed += Time.smoothDeltaTime;

        if (!mKilled)
        {
            // k swings between 1 and 0 with a period of 2/15 s; at 0.3 s the argument is 4.5π, so
            // near the cutoff k is about 0.5.
            float k = (1 + Mathf.Cos(15 * Mathf.PI * mTimeElapsed)) / 2;
            transform.localScale = new Vector3(k, k, k);

            return mTimeElapsed > 0.3f;
        }


        // If we have a animation to play, assume the update of the position is done, check the animation
        Animation a = GetComponent<Animation>();
        // A killed item with an Animation waits until it stops playing; otherwise monsters wait
        // DEATH_ANIM_LENGTH and other types finish on the first frame.
        if (a != null)
        {
            return !a.isPlaying;
        }
        else
        {
            if(Type == ItemType.Monster || Type == ItemType.DistanceMonster)
            {
                return mTimeElapsed > DEATH_ANIM_LENGTH;
            }
            
        }

        return true;
    }

}
