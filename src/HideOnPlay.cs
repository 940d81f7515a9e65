/*
 * Deactivates its own object as soon as it awakes at runtime.
 */
using UnityEngine;

public class HideOnPlay : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);
    }
}
