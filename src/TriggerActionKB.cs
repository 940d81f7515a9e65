/*
 * Drives the King Bling fight from the trigger chain. The first call sets the camera distance and
 * starts the fight; later calls register a hit. After Delay seconds, the next step is chosen from
 * the boss state instead of NextAction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TriggerActionKB : TriggerAction
{
    public float Delay;
    public int DistanceFightCamera = 0;

    private KingBling mKingBling = null;
    public List<TriggerAction> ListNextAction = null;

    void Awake()
    {
        mKingBling = GetComponent<KingBling>();
        if (mKingBling == null)
        {
            Debug.LogError("No component KingBling on gameobject " + name);
            Destroy(this);
            return;
        }
    }
	
	// Update is called once per frame
	void Update () {
        // Pressing F10 runs the same step as a trigger.
        if (Input.GetKeyDown(KeyCode.F10))
        {
            ExecuteAction();
        }
	}

    public override void ExecuteAction()
    {
        GameUI.Get.Show(true);
       
        if (mKingBling.CurrentState == KingBling.State.None)
        {
            Game.Get.DistanceCamera = DistanceFightCamera;
            mKingBling.FightBegin();
        }
        else
        {
            mKingBling.OnHit();
        }
        ExecuteNextAction();
    }

    public override void ExecuteNextAction()
    {
        StartCoroutine(DelayNextAction());
    }

    /// <summary>
    /// ListNextAction needs indexes 0 to 2. Two_Rocket uses 0, Two_Rocket_Big uses 1, and Dead uses
    /// 2 after leaving Ultimate mode; any other state just re-enables input.
    /// </summary>
    IEnumerator DelayNextAction()
    {
        yield return new WaitForSeconds(Delay);
        if (ListNextAction != null)
        {
            switch (mKingBling.CurrentState)
            {
                case KingBling.State.Two_Rocket:
                    ListNextAction[0].ExecuteAction();
                    break;
                case KingBling.State.Two_Rocket_Big:
                    ListNextAction[1].ExecuteAction();
                    break;
                case KingBling.State.Dead:
                    if (Ultimate.Get.IsOn)
                    {
                        Ultimate.Get.GoBackToNormal();
                    }
                    ListNextAction[2].ExecuteAction();
                    break;
                default:
                    Game.Get.InputDisabled = false;
                    break;
            }
        }
        yield return null;
    }
}
