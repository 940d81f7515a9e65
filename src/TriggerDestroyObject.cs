/*
 * Strips the mesh renderer and filter at load, so only the required BoxCollider remains as an
 * invisible collider.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TriggerDestroyObject : MonoBehaviour
{
    void Awake()
    {
        MeshRenderer mesh = GetComponent<MeshRenderer>();
		if(mesh != null)
			Destroy(mesh);

        MeshFilter meshFilter = GetComponent<MeshFilter>();
		if(meshFilter != null)
        Destroy(meshFilter);
    }
}
