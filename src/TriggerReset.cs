/*
 * Re-enables the Target TriggerAction, for example one switched off by TriggerDisable, without
 * continuing the chain. A missing Target destroys the whole GameObject.
 */
using UnityEngine;

public class TriggerReset : TriggerAction
{
    public TriggerAction Target = null;

    void Awake()
    {
        if(Target == null)
        {
            Debug.LogError("No target on gameobject " + name);
            Destroy(gameObject);
            return;
        }
    }

    public override void ExecuteAction()
    {
        Target.enabled = true;
    }
}
