/*
 * Relays trigger contacts from the sliding object's child collider: a turn marker hands over its
 * up direction and position, a destroy marker lets the object end, and touching the player applies
 * a hit. The collider is then disabled until OnEnable runs again, so each activation hits once.
 */
using UnityEngine;

public class SlidingObjectCollider : MonoBehaviour 
{
	public SlidingObject SlidingObject;
	
    private Collider mCollider;
	
    void Awake()
    {
       	mCollider = GetComponent<Collider>();
    }

    void OnEnable()
    {
        mCollider.enabled = true;
    }

    void OnTriggerEnter(Collider other)
    {
        TriggerSlidingObject tso = other.GetComponent<TriggerSlidingObject>();

        if (tso != null)
        {
            SlidingObject.NextDirection = tso.transform.up;
            SlidingObject.PositionTrigger = tso.transform.position;
			// The marker is removed so the same turn is not taken twice.
			Destroy(tso.gameObject);
        }
		else
		{
			TriggerDestroyObject tdo = other.GetComponent<TriggerDestroyObject>();
	        if (tdo != null)
	        {
	            SlidingObject.DoNotDestroy = false;
				// Only the marker component is removed, not its object, so later contacts with it
				// do nothing.
				Destroy(tdo);
	        }
			else
			{
				Item item = other.GetComponent<Item>();
				
				if (item != null && item.Type == ItemType.Player)
				{
					SlidingObject.OnHitChouchou();
					mCollider.enabled = false;
				}
			}
		}
    }
}
