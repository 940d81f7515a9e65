using UnityEngine;

public class CameraShake3D : MonoBehaviour
{
    private static CameraShake3D  sInstance;

    public float shakeTime;
    public float shakeAmount;

    private Vector3 mShakeOffset;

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
        // The last frame's offset is taken back first, so the shake never moves the camera from its place.
        transform.localPosition -= mShakeOffset;
        mShakeOffset = Vector3.zero;
        if (shakeTime > 0)
        {
            Vector3 shakePos = Random.insideUnitSphere * shakeAmount;
            shakePos.y = 0.0f;
            mShakeOffset = shakePos;
            transform.localPosition += shakePos;
            shakeTime -= Time.deltaTime;
        }
        else
        {
            shakeTime = 0f;
        }
    }
}
