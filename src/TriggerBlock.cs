/*
 * Activates this object on its rounded x,z cell. It kills the item there, removes the cell's
 * background entry and plays FxToPlay unless it is FX.COUNT, then continues the chain.
 */
using UnityEngine;

public class TriggerBlock : TriggerAction
{
    public FX FxToPlay;

	public override void ExecuteAction()
    {
        gameObject.SetActive(true);
        Vector2 pos = new Vector2(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z));
        int key = Game.GetKey(pos);
        Item item = null;
        if (Game.Get.ItemsByPos.TryGetValue(key, out item))
        {
            item.InstantKill();
        }
        Game.Get.BackgroundItemsByPos.Remove(key);
		if (FxToPlay != FX.COUNT)
			FxManager.Get.Play(FxToPlay, transform.position);
        ExecuteNextAction();
    }
}
