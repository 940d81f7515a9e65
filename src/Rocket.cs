/*
 * A projectile that reacts to OnHit with a GameObject target. If the target has a TriggerActionKB,
 * the rocket runs that action and destroys itself. If instead Range is positive, it damages
 * monsters in a square around the target, hides itself, and after a delay restores the UI and
 * camera. OnEnable reactivates every child particle system each time the rocket is enabled.
 */
using UnityEngine;
using System;

public class Rocket : MonoBehaviour
{
    public int Range; // Rayon autour du projectile destructible.
    private static int DAMAGE = 500; // on met volontairement une grosse valeur pour que tous les monstres soient détruits
    private static float CAM_SPEED = 5f;
    private static float CAM_BACK_DELAY = 1.5f;

    //--------------------------------------------------------------

    private void OnEnable()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform tr = transform.GetChild(i);
            ParticleSystem fx = tr.GetComponent<ParticleSystem>();

            if (fx)
                fx.gameObject.SetActive(true);
        }
    }

    //--------------------------------------------------------------

    private void OnHit(object target)
    {
        Sound.Get.Play3D("SFX_Explosion_3D", transform.position);

        // The target must be a GameObject or null; a null target plays only the explosion sound.
        GameObject tgt = (GameObject)target;

        if (tgt)
        {
            TriggerActionKB trigger = tgt.GetComponent<TriggerActionKB>();
            
            if (trigger)
            {
                trigger.ExecuteAction();
                FxManager.Get.Play(FX.RockExplosion, transform.position);
                Destroy(gameObject);
            }
            else if (Range > 0) // on est sur une cible destructible
            {
                DestroyEnnemies(tgt.transform.position);
                FxManager.Get.Play(FX.RockExplosion, transform.position);

                // Only hidden here; MoveCamBack destroys the object after the delay.
                gameObject.SetActive(false);

                Invoke("MoveCamBack", CAM_BACK_DELAY);
            }
        }
    }

    //--------------------------------------------------------------

    void MoveCamBack()
    {
        GameUI.Get.Show(true);
        Game.Get.MoveCamBack(CAM_SPEED);
        Destroy(gameObject);
    }

    //--------------------------------------------------------------

    // on ne detruit QUE les ennemies
    private void DestroyEnnemies(Vector3 target)
    {
        // Odd ranges drop to even before halving, and the change persists in Range. Range 5
        // becomes 4 with half 2, covering x and z from target minus 2 to target plus 2, a 5-by-5
        // square; Range 3 gives a 3-by-3 square.
        if (Range % 2 == 1) 
            Range--;

        int half = Range / 2;
        Vector2 pos;
        pos.x = target.x - half;
        pos.y = target.z - half;

        while (pos.x <= target.x + half)
        {
            while (pos.y <= target.z + half)
            {
                Item item;

                if (Game.Get.ItemsByPos.TryGetValue(Game.GetKey(pos), out item))
                {
                    // Other item types in the square are left untouched.
                    if (item.Type == ItemType.Monster || item.Type == ItemType.DistanceMonster)
                        Game.Get.ApplyDamage(item, DAMAGE, false);
                }

                pos.y++;
            }

            pos.y = target.z - half;
            pos.x++;
        }
    }

}
