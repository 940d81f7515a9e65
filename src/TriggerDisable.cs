/*
 * Disables a TriggerAction component, a Collider or both, plays an optional FX, then continues the
 * chain. TriggerReset can re-enable such a target.
 */
using UnityEngine;

public class TriggerDisable : TriggerAction
{
    public TriggerAction Target = null;
    public Collider Collider = null;
    public FX DisableFX = FX.COUNT;

    void Awake()
    {
        // With neither Target nor Collider set, the whole GameObject is destroyed.
        if(Target == null && Collider == null)
        {
            Debug.LogError("No target on gameobject " + name);
            Destroy(gameObject);
            return;
        }
    }

    public override void ExecuteAction()
    {
        if (Target != null)
        {
            Target.enabled = false;
        }
        if (DisableFX != FX.COUNT)
        {
        FxManager.Get.Play(DisableFX, transform.position);
        }
        if (Collider != null)
        {
            Collider.enabled = false;
        }
        ExecuteNextAction();
    }
}
