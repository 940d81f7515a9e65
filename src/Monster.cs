/*
 * Item subclass for enemies. Init copies attack, defense, HP, XP and an initiative flag from the
 * ItemDesc. Monsters with initiative subscribe to Game.ReachedPos, so after any piece reaches its
 * spot they attack Chouchou if it stands on an orthogonally adjacent cell at the same height.
 * Damage lowers HP and lazily creates a health bar from a shared prefab. Kill and MarkForDeletion
 * both drop the event subscription and the bar before the base deletion runs.
 */
using System;
using UnityEngine;


public class Monster : Item
{
    public float MaxHP;
    public float HP;
    public float Attack;
    public int Defense;
    public int XP;

    /// <summary>
    /// Loaded once in Awake and shared by all monsters.
    /// </summary>
    static GameObject sHealthBarResource;
    protected HealthBar mHealthBar;


    bool mInitiative;

    public override float GetHp()
    {
        return HP;
    }

    public override float GetAttack()
    {
        return Attack;
    }


    public override int GetXP()
    {
        return XP;
    }

    public override bool GetInitiative()
    {
        return mInitiative;
    }

    protected override void Awake()
    {
        base.Awake();

        if(sHealthBarResource == null)
        {
            sHealthBarResource = Resources.Load("Prefabs/HealthBar") as GameObject;
        }
    }

    public override void Update()
    {
        base.Update();
    }

    public override void Init(ItemDesc desc)
    {
        Attack = desc.GetAtt();
        Defense = desc.GetDef();
        // HP and MaxHP start equal, so the bar ratio begins at 1.
        HP = MaxHP = desc.GetHp();
        XP = desc.GetXp();
        mInitiative = desc.GetInitiative();

        // Each Init with initiative adds one subscription; Kill and MarkForDeletion each remove
        // one.
        if (mInitiative)
        {
            Game.Get.ReachedPos += AttackChouchou;
        }

        base.Init(desc);
    }

    public override void ApplyDamage(float damage)
    {
        HP -= damage;

        if (mHealthBar == null)
        {
            GameObject newBarObject = Instantiate(sHealthBarResource) as GameObject;

            newBarObject.transform.parent = this.transform;
            newBarObject.transform.localPosition = Vector3.zero;

            mHealthBar = newBarObject.GetComponent<HealthBar>();
        }

        // With MaxHP 10 and a hit of 3, the bar is set to 0.7. HP is not clamped, so overkill
        // passes a negative ratio.
        mHealthBar.SetHealth(HP / MaxHP);
    }

    public override void Kill()
    {
        // Kill reaches this class's MarkForDeletion through base.Kill, so the unsubscribe and bar
        // removal run twice; removing an event handler that is no longer attached does nothing.
        if (mInitiative)
        {
            Game.Get.ReachedPos -= AttackChouchou;
        }

        DestroyHealthBar();

        base.Kill();
    }

    public override void MarkForDeletion()
    {
        if (mInitiative)
        {
            Game.Get.ReachedPos -= AttackChouchou;
        }

        DestroyHealthBar();

        base.MarkForDeletion();
    }

    private void DestroyHealthBar()
    {
        if (mHealthBar != null)
        {
            Destroy(mHealthBar.gameObject);
        }
    }

    private void FirstAttack()
    {
        if (Type == ItemType.IceBlock)
        {
            return;
        }

        Vector2 chouchouPos = Game.Get.Chouchou.Pos;

        // Qué dist hay entre el monster y chouchou

        Vector2 diff = chouchouPos - Pos;

        // Manhattan distance on the grid after truncating each axis to int. Chouchou at (3,4) and
        // the monster at (3,5) give 0+1 = 1, an orthogonal neighbour; diagonal cells give 2 and
        // are skipped.
        int dist = (int)Mathf.Abs(diff.x) + (int)Mathf.Abs(diff.y);
        if (dist != 1)
        {
            return;
        }

        // Also requires equal rounded local heights, so a neighbour on another level is not
        // attacked.
        if (Mathf.RoundToInt(Game.Get.Chouchou.transform.localPosition.y) != Mathf.RoundToInt(this.transform.localPosition.y))
        {
            return;
        }

        LookAtChouchou();

        // Game.Attacking is set and Game.HandleAttackPlayed is hooked to the animation's
        // HalfAttackPlayed event, so Game handles the hit when that event fires.
        Game.Get.Attacking = true;
        mAnim.Play(Anims.FirstAttack);

        mAnim.HalfAttackPlayed += Game.Get.HandleAttackPlayed;

        // Only the listed names play an attack sound; other monsters attack silently.
        switch (Name)
        {
            case "Mononoke":
            case "MononokeFaible":
            case "MononokeC0L2":
            case "MononokeC2":
                {

                    Sound.Get.Play("SFX_MononokeBlack_Attack");
                    break;
                }

            case "Mononoke2":
                {
                    Sound.Get.Play("SFX_MononokePink_Attack");
                    break;
                }

            case "Rat":
            case "RatFaible":
                {
                    Sound.Get.Play("SFX_SmallRat_Attack");
                    break;
                }

            case "Ratboss":
                {
                    Sound.Get.Play("SFX_BigRat_Attack");
                    break;
                }

            case "RabbitSoldier":
            case "RabbitSoldierC2L3":
                {
                    Sound.Get.Play("SFX_Rabbit_Hit");
                    break;
                }

            case "RabbitArcher":
                {
                    Sound.Get.Play("SFX_Rabbit_Hit");
                    break;
                }

            case "YokaiC2":
                {
                    Sound.Get.Play("SFX_MononokePink_Attack");
                    break;
                }
        }

    }

    private void AttackChouchou(System.Object sender, EventArgs e)
    {
        // With QuickMove on, monsters do not launch this first attack.
        if (DebugSettings.Get.QuickMove)
            return;
        
        FirstAttack();
    }

    protected void LookAtChouchou()
    {
        if (Game.Get.Chouchou == null)
        {
            return;
        }

        Vector3 relativeToChouchou = Game.Get.Chouchou.transform.position - this.transform.position;
        // Height is flattened so the monster only turns around the vertical axis.
        relativeToChouchou.y = 0;

        this.transform.rotation = Quaternion.LookRotation(relativeToChouchou);
        // LookRotation points the forward axis at Chouchou; the extra 180° yaw turns it away,
        // leaving the model's -Z side toward Chouchou.
        this.transform.Rotate(Vector3.up, 180.0f);
    }
}
