/*
 * Animates a rocket launch and spawns a falling rocket aimed near Chouchou. Shoot records the
 * pattern and target, shows the rocket and the respawn cart, instantiates a RocketDown configured
 * with the pattern, plays the launch animation and clears Reloaded. Update then reads the
 * animation time and toggles the launch effects. Once the clip has played past its length, Update
 * hides the rocket and sends the RocketDown to its target. Past twice the length, it reloads and
 * disables itself until the boss enables it again before the next shot.
 */
using UnityEngine;
using System.Collections.Generic;

public class Launcher : MonoBehaviour
{
    // --- Attributes --- //
    public GameObject Rocket;
    public RocketDown Obj;
    public GameObject Respawn; // le charriot qui remonte
    public List<GameObject> LaunchFx;

    private RocketDown mRocketDown;
    private PositionTarget mPositionTarget;
    private PatternGeneration.Type mImpact;
    private Animation mAnimation;
    private AnimationState mAnimationState;
    private float mAnimationLength;
    /// <summary>
    /// Seconds into the launch clip after which the first launch effect turns off and the other two
    /// turn on.
    /// </summary>
    private static float ANIMATION_LAUNCH_TIME = 2.0f;
    private static float ANIMATION_SPEED = 1.0f;
    /// <summary>
    /// Seconds after Shoot before the launch sound plays.
    /// </summary>
    private static float LAUNCH_DELAY = 2.1f;

    // --- Properties --- //
    public bool Reloaded { get; set; }

    ///////////////////////////////////////////////////////////////

    // --- MonoBehaviour methods --- //
    void Awake()
    {
        Reloaded = true;
        mAnimation = GetComponent<Animation>();

        if (mAnimation)
        {
            // Update reads this state without a null check, so the object needs an Animation
            // component holding a clip named KB_RocketLaunch.
            mAnimationState = mAnimation["KB_RocketLaunch"];
            mAnimationState.speed = ANIMATION_SPEED;
            mAnimationLength = mAnimation.clip.length;
        }
    }

    void Update()
    {
        // activation des particules lors du lancement
         if (mAnimationState.time >= ANIMATION_LAUNCH_TIME && mAnimationState.time <= mAnimationLength + 1)
            LaunchFx[0].SetActive(false);
        else
            LaunchFx[0].SetActive(true);

        if (mAnimationState.time >= ANIMATION_LAUNCH_TIME)
        {
            LaunchFx[1].SetActive(true);
            LaunchFx[2].SetActive(true);
        }

        // activation de la roquette lors du chargement 
        if (mAnimationState.time >= mAnimationLength * 2) // la roquette apparait à la fin de l'animation
        {
            Reload();
            LaunchFx[0].SetActive(false);
            enabled = false;
        }
        
        // check animation end
        if (mRocketDown && mAnimation.isPlaying && mAnimationState.time >= mAnimationLength)
        {
            Rocket.SetActive(false);

            if (Game.Get.InputDisabled)
                Destroy(mRocketDown.gameObject); // destroy rocket if game is win
            else SetTarget();

            mRocketDown = null;
        }

    }

    ///////////////////////////////////////////////////////////////

    // --- Methods --- //
    public void Shoot(PatternGeneration.Type impact, PositionTarget position)
    {
        Invoke("PlayLaunchSound", LAUNCH_DELAY);
        
        mPositionTarget = position;
        mImpact = impact;

        if (Rocket.activeSelf == false)
        {
            Respawn.SetActive(true);
            Rocket.SetActive(true);
        }

        mRocketDown = Instantiate(Obj, Vector3.zero, Quaternion.identity) as RocketDown;
        if (mRocketDown)
            mRocketDown.Configure(impact);

        mAnimation.Play();
        Reloaded = false;
    }

    private void PlayLaunchSound()
    {
        Sound.Get.Play3D("SFX_KingBling_RocketLaunch", transform.localPosition);
    }

    //--------------------------------------------------------------

    private void Reload()
    {
        Respawn.SetActive(false);
        mAnimation.Stop();

        LaunchFx[1].SetActive(false);
        LaunchFx[2].SetActive(false);

        Reloaded = true;
    }

    //--------------------------------------------------------------

    private void SetTarget()
    {
        if (!mRocketDown)
            return;

        Vector3 target = Game.Get.Chouchou.transform.position;
        Vector2 offset = Vector2.zero;
        // Star_13 widens the range to 2 and shifts the aim one tile across the aim direction. For
        // Right, the offset becomes (2, 1), so the rocket lands two tiles along x and one along z
        // from Chouchou.
        int range = 1;

        if (mImpact == PatternGeneration.Type.Star_13)
        {
            range++;

            if (mPositionTarget == PositionTarget.Left || mPositionTarget == PositionTarget.Right)
                offset.y++;
            else offset.x++;
        }

        switch (mPositionTarget)
        {
            case PositionTarget.Left: offset.x -= range; break;
            case PositionTarget.Right: offset.x += range; break;
            case PositionTarget.Down: offset.y -= range; break;
            case PositionTarget.Up: offset.y += range; break;
            default: break;
        }

        target.x += offset.x;
        // The offset's y is applied to world z, matching how tiles are keyed by x and z elsewhere.
        target.z += offset.y;

        mRocketDown.Activate(target);
    }
    
}
