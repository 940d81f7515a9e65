/*
 * Pressing Space moves the object forward by Distance over Duration seconds with Effect shown,
 * then hides Effect when the move ends.
 */
using UnityEngine;

public class FxGenerator : MonoBehaviour
{
    public GameObject Effect;
    public float Duration;
    public float Distance;

    private bool Activated;
    private Vector3 EndPosition;
    private Vector3 StartPosition;
    private float TimeStartedLerping;

    void Start()
    {
        Effect.SetActive(false);
        StartPosition   = transform.position;    
    }

    void Update()
    {
        if ( Input.GetKeyDown( KeyCode.Space ) )
        {
            StartLerping();
            Effect.SetActive(true);
        }
    }

    void FixedUpdate()
    {
        if (Activated)
        {
            // Progress comes from elapsed time. For example, 0.5 s into a 2 s Duration gives 0.25,
            // a quarter of the way. Lerp clamps values past 1, so the last step lands exactly on
            // EndPosition.
            float LerpTimer     = Time.time - TimeStartedLerping;
            float percent       = LerpTimer / Duration;
            transform.position  = Vector3.Lerp(StartPosition, EndPosition, percent);

            if (percent >= 1)
            {
                Activated       = false;
                Effect.SetActive(false);
            }
        }
    }

    void StartLerping()
    {
        Activated           = true;
        TimeStartedLerping  = Time.time;
        // A restart mid-move begins from the current spot, so pressing Space again extends the
        // travel by another full Distance.
        StartPosition       = transform.position;

        EndPosition         = transform.position + Vector3.forward * Distance;
    }
}
