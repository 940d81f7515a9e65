/*
 * Polls its particle system every half second after each enable, then deactivates the object once
 * every particle, including those in child systems, has died. The inactive object can then be
 * reused by FxManager's pools.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class DisableFxOnEnd : MonoBehaviour
{
    // === PUBLIC MEMBERS ===
    public bool  Reparent;
    public bool  ParentIsRoot;

    // === PRIVATE MEMBERS ===
    private ParticleSystem  mParticleSystem;

    void Awake()
    {
        mParticleSystem = GetComponent<ParticleSystem>();
    }

    void OnEnable()
    {
        // This runs again on each enable, because Unity stops an object's coroutines when the
        // object is deactivated.
        StartCoroutine("CheckIfAlive");
    }

    private IEnumerator CheckIfAlive()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (!mParticleSystem.IsAlive(true))
            {
                if (Reparent)
                {
                    if(ParentIsRoot)
                    {
                        // With ParentIsRoot, the parent is hidden and moved under FxManager
                        // instead, which returns the whole effect rig to the pool's root rather
                        // than only this child.
                        transform.parent.gameObject.SetActive(false);
                        transform.parent.parent = FxManager.Get.transform;
                    }
                    else
                    {
                        transform.parent = FxManager.Get.transform;
                    }
                }
                gameObject.SetActive(false);
                break;
            }
        }
    }
}
