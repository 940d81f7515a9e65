/*
 * Base link of the action chains. ExecuteAction disables input, and ExecuteNextAction hands
 * control to NextAction or, at the end of the chain, re-enables input. Triggered guards against
 * repeated runs, and Reset clears it.
 */
using UnityEngine;

public class TriggerAction : MonoBehaviour
{
    public TriggerAction NextAction;
    protected static float MINIMUM_CLICK_TIME_PASS = 0.8f;

    protected bool Triggered = false;
    protected bool mActivated = false;

    public bool IsActivated
    {
        get
        {
            return mActivated;
        }
    }

    virtual public void ExecuteAction()
    {
        Game.Get.InputDisabled = true;
    }

    virtual public void ExecuteNextAction()
    {
        if (NextAction != null)
        {
            NextAction.ExecuteAction();
        }
        else
        {
            Game.Get.InputDisabled = false;
        }
    }

    virtual public void Reset()
    {
        Triggered = false;
    }
}
