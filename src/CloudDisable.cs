/*
 * Invisible trigger volume that hides the Particle object when any collider enters. Its mesh is
 * stripped at Awake, and without a Particle the component removes itself so the trigger handler
 * never runs on a null reference.
 */
using UnityEngine;

public class CloudDisable : MonoBehaviour
{
    public GameObject Particle;

    private void Awake()
    {
        MeshRenderer renderer = GetComponent<MeshRenderer>();
        if (renderer != null)
            Destroy(renderer);

        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter != null)
            Destroy(filter);

        if (Particle == null)
        {
            Destroy(this);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        Particle.SetActive(false);
    }
}
