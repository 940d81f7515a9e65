/*
 * Hides this object after a delay, or on a click once it is ready, and may show ActivateObject in
 * its place.
 */
using UnityEngine;

public class DeactivateObject : MonoBehaviour
{
    public bool AfterClick;
    public float MinDelay;
    public float MaxDelay;
    public GameObject ActivateObject;
    private bool mReady;
 
	// Use this for initialization
	void Start ()
    {
        // With AfterClick set, the earlier timer only makes a click able to close, and the later
        // one closes anyway. Without it, the earlier timer closes the object at once.
        Invoke("Deactivate", MinDelay);
        Invoke("Deactivate", MaxDelay);
	}

    void OnClick()
    {
        if (mReady)
        {
            Close();
        }
    }

    void Deactivate()
    {
        if (AfterClick)
        {
            mReady      = true;
            AfterClick  = false;
        }
        else
        {
            Close();
        }
    }

    private void Close()
    {
        // Cancelling stops the other pending timer from running Deactivate again after the object
        // has already closed.
        CancelInvoke("Deactivate");
        gameObject.SetActive(false);
        if (ActivateObject)
        {
            ActivateObject.SetActive(true);
        }
    }
}
