/*
 * Jitters the object's local position every frame while shakeTime is above zero, then pins it at
 * the local origin. Awake stores the last awoken instance for the static Get.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    private static CameraShake  sInstance;

    public float shakeTime;
    public float shakeAmount = 20.0f;

    public static CameraShake Get
    {
        get { return sInstance; }
    }

    private void Awake()
    {
        sInstance = this;
    }

    private void Update()
    {
        if (shakeTime > 0)
        {
            // The offset is a random point inside a sphere of radius shakeAmount, so by default it
            // is up to 20 units from the origin.
            transform.localPosition = Random.insideUnitSphere * shakeAmount;
            shakeTime -= Time.deltaTime;
        }
        else 
        { 
            shakeTime       = 0f;
            transform.localPosition = Vector3.zero;
        }
    }
}
