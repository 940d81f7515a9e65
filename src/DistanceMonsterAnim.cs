using UnityEngine;

// An archer's model: its distance attack lasts DistanceAttackAnim, and the arrow leaves from Projectile.
public class DistanceMonsterAnim : Anim
{
    public AnimationClip DistanceAttackAnim;
    public GameObject Projectile;

    public bool IsDoingDistanceAttack()
    {
        return mDistanceAttack;
    }

    protected override float PlayClip(string clipName)
    {
        float length = base.PlayClip(clipName);
        return clipName == Anims.DistanceAttack.ToString() ? DistanceAttackAnim.length : length;
    }
}
