using UnityEngine;

public class CameraShake3D : MonoBehaviour
{
    private static CameraShake3D  sInstance;

    public float shakeTime;
    public float shakeAmount;

    public static CameraShake3D Get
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
            Vector3 shakePos = Random.insideUnitSphere * shakeAmount;
            shakePos.y = 0.0f;
            transform.localPosition += shakePos;
            shakeTime -= Time.deltaTime;
        }
        else
        {
            shakeTime = 0f;
        }
    }
}
