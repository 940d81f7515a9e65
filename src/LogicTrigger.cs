/*
 * Checks a set of levers against required on/off states and exposes the result through
 * IsActivated. Start removes the component if any lever is unset. Each ExecuteAction recomputes
 * the result and then always continues the chain.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class StateLever
{
    public TriggerAction Lever;
    public bool Activated = true;
}

public class LogicTrigger : TriggerAction
{
    public List<StateLever> Combinaison;

	// Use this for initialization
	void Start ()
    {
        foreach (StateLever state in Combinaison)
        {
            if (state.Lever == null)
            {
                Debug.LogError("No lever set on " + name, this);
                Destroy(this);
                return;
            }        
        }
	}

    public override void ExecuteAction()
    {
        IsValidCombinaison();
        ExecuteNextAction();
    }

    /// <summary>
    /// mActivated becomes true only when every lever matches its required state; an empty list
    /// gives true.
    /// </summary>
    void IsValidCombinaison()
    {
        foreach (StateLever state in Combinaison)
        {
            if (state.Lever.IsActivated != state.Activated)
            {
                mActivated = false;
                return;
            }
        }
        mActivated = true;
	}
}
