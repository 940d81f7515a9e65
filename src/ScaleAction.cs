/*
 * Switches from the intro light to the main light and enables every ScaleItem found, so they start
 * growing. It then disables itself and continues the chain.
 */
using UnityEngine;

public class ScaleAction : TriggerAction
{
    public GameObject IntroLight;
    public GameObject MainLight;

    public override void ExecuteAction()
    {
        if (IntroLight != null)
        {
            IntroLight.SetActive(false);
        }

        if (MainLight != null)
        {
            MainLight.SetActive(true);
        }

        // The base call disables input until the chain ends.
        base.ExecuteAction();
        ScaleItem[] items = FindObjectsOfType(typeof(ScaleItem)) as ScaleItem[];
        foreach (ScaleItem item in items)
        {
            item.enabled = true;
        }
        enabled = false;
        ExecuteNextAction();
    }
}
