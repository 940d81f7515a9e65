/*
 * Advances the ShaoLu on the same object by one state per trigger and continues the chain. Without
 * a ShaoLu, the component removes itself.
 */
using UnityEngine;

public class TriggerActionSL : TriggerAction
{
    ShaoLu mShaoLu = null;

    void Awake()
    {
        mShaoLu = GetComponent<ShaoLu>();
        if (mShaoLu == null)
        {
            Debug.LogError("No component Shao Lu on gameobject " + name);
            Destroy(this);
            return;
        }
    }

    public override void ExecuteAction()
    {
        mShaoLu.GoToNextState();
        ExecuteNextAction();
    }
}
