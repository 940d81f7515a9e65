/*
 * Forces this renderer's material instance to render in queue Order, and applies it again every
 * frame.
 */
using UnityEngine;

public class RenderQueue : MonoBehaviour
{

    public int Order;
	void Start ()
    {
        MeshRenderer mr = GetComponent<MeshRenderer>();
        mr.material.renderQueue = Order;
	}
	
	void Update ()
    {
        MeshRenderer mr = GetComponent<MeshRenderer>();
        mr.material.renderQueue = Order;
    }
}
