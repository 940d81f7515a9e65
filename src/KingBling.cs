/*
 * Runs a boss that fires rockets from two launchers and escalates through its State values as it
 * is hit. FightBegin starts the fight in One_Rocket, and each OnHit advances the state by one, so
 * three hits reach Dead. Each frame, Update counts up to DelayAttack and then fires according to
 * the state, but only when the launchers it needs report Reloaded. While input is disabled or a
 * message box is visible, it instead laughs every few seconds. A static instance lets other code
 * reach the boss through Get.
 */
using UnityEngine;

public class KingBling : MonoBehaviour
{
    public enum State
    {
        None,
        One_Rocket,
        Two_Rocket,
        Two_Rocket_Big,
        Dead
    }

    public Launcher LeftLauncher;
    public Launcher RightLauncher;
    public float DelayAttack;

    /// <summary>
    /// Assigned in Awake, so Get returns null until this object has awoken, and the last KingBling
    /// to wake replaces any earlier one.
    /// </summary>
    private static KingBling mInstance = null;
    private const float LAUGH_TIMER = 4.0f;

    private State mState = State.None;
    private float mCurrentDelay;
    private Launcher mNextLauncher;
    private Animator mAnimator;
    private float mCurrentLaughDelay;

    //--------------------------------------------------------------

    public static KingBling Get { get { return mInstance; } }
    public KingBling.State CurrentState
    {
        get { return this.mState; }
        set { this.mState = value; }
    }

    //--------------------------------------------------------------

    private void Awake()
    {
        mInstance = this;
        mNextLauncher = LeftLauncher;
        // Starting the counter at DelayAttack lets the first attack fire as soon as the fight
        // begins and a launcher is reloaded.
        mCurrentDelay = DelayAttack;
        mAnimator = GetComponent<Animator>();
    }

    //--------------------------------------------------------------

    private void Update()
    {
        if (mState == State.Dead)
            return;

        if (Game.Get.InputDisabled || MessageBox.Get.IsVisible())
        {
            // The laugh timer advances only during these pauses and is reset in Laugh, so with
            // LAUGH_TIMER at 4 the boss laughs about every four seconds while a dialogue is open.
            mCurrentLaughDelay += Time.deltaTime;
            if (mCurrentLaughDelay >= LAUGH_TIMER)
                Laugh();
            
            return;
        }

        if (mState == State.None) 
            return;

        // Once Chouchou has no HP, the boss drops to None and stops attacking until something sets
        // a state again.
        if (Game.Get.Chouchou.HP == 0)
        {
            mState = State.None;
            return;
        }

        mCurrentDelay += Time.deltaTime;
        if (mCurrentDelay < DelayAttack)
            return;

        switch (mState)
        {
            case State.One_Rocket:
                // If the chosen launcher is not ready, the method returns before mCurrentDelay is
                // reset, so the attack fires on the first frame that launcher becomes reloaded.
                if (mNextLauncher.Reloaded == false)
                    return;

                Shoot(mNextLauncher, PatternGeneration.Type.Star_5, PositionTarget.Center);
                Attack();

                // Alternates launchers Left, Right, Left and so on, one rocket per attack.
                if (mNextLauncher == LeftLauncher)
                    mNextLauncher = RightLauncher;
                else mNextLauncher = LeftLauncher;

                break;

            case State.Two_Rocket:
                if (LeftLauncher.Reloaded == false || RightLauncher.Reloaded == false)
                    return;

                ShootTwoRockets();
                Attack();
                break;

            case State.Two_Rocket_Big:
                if (LeftLauncher.Reloaded == false || RightLauncher.Reloaded == false)
                    return;

                ShootTwoRockets(true);
                Attack();
                break;

            default:
                break;
        }

        // Restarts the wait for the next attack after a shot.
        mCurrentDelay = 0;
    }

    //--------------------------------------------------------------

    public void FightBegin()
    {
        Sound.Get.PlayMusicClip(Sound.MusicClip.BossFight, false);
        mState = State.One_Rocket;
    }

    //--------------------------------------------------------------

    public void OnHit()
    {
        // Relies on the enum's declared order, so a hit in One_Rocket gives Two_Rocket and a hit
        // in Two_Rocket_Big gives Dead.
        mState = (State)((int)mState + 1);
        if (mState == State.Dead)
        {
            Sound.Get.Play3D("SFX_KingBling_Death_3D", transform.localPosition);
            Sound.Get.PlayMusicClip(Sound.MusicClip.Shop, false);
        }
        else
        {
            mAnimator.SetTrigger("Laugh");
            Sound.Get.Play3D("SFX_KingBling_Hurt_3D", transform.localPosition);
        }
    }

    //--------------------------------------------------------------

    public void Laugh()
    {
        mAnimator.SetTrigger("Laugh");
        Sound.Get.Play3D("SFX_KingBling_Laugh", transform.localPosition);
        mCurrentLaughDelay = 0;
    }

    //--------------------------------------------------------------

    private void Attack()
    {
        mAnimator.SetTrigger("Attack");
        Sound.Get.Play("SFX_KingBling_Attack");
    }

    //--------------------------------------------------------------

    private void Shoot(Launcher launcher, PatternGeneration.Type impact, PositionTarget target = PositionTarget.Center)
    {
        launcher.enabled = true;
        launcher.Shoot(impact, target);
    }

    //--------------------------------------------------------------

    private void ShootTwoRockets(bool bigImpact = false)
    {
        // The right launcher always aims at the PositionTarget value one step after the left
        // launcher's target.
        PositionTarget target = RandomRocket();

        if (bigImpact) 
        {
            // A coin flip decides which launcher gets the larger Star_13 pattern; the other
            // launcher fires Star_5.
            if (Random.Range(0, 10) % 2 == 0)
            {
                Shoot(LeftLauncher, PatternGeneration.Type.Star_5, target);
                Shoot(RightLauncher, PatternGeneration.Type.Star_13, target + 1);
            }
            else
            {
                Shoot(LeftLauncher, PatternGeneration.Type.Star_13, target);
                Shoot(RightLauncher, PatternGeneration.Type.Star_5, target + 1);
            }
        }
        else
        {
            Shoot(LeftLauncher, PatternGeneration.Type.Star_5, target);
            Shoot(RightLauncher, PatternGeneration.Type.Star_5, target + 1);
        }
    }

    //--------------------------------------------------------------

    private PositionTarget RandomRocket()
    {
        // Random.Range(0, 10) returns 0 to 9, so the remainder is 0 or 1, and each comes from five
        // of the ten values.
        switch (Random.Range(0, 10) % 2)
        {
            case 0: return PositionTarget.Right;
            case 1: return PositionTarget.Up;
            default: break;
        }

        return PositionTarget.Center;
    }
}
