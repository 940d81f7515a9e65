using UnityEngine;

public static class Utils
{
    public const float EPSILON = 0.001f;

    // 6t^5 - 15t^4 + 10t^3: eases in and out with zero first and second derivatives at 0 and 1.
    public static float SmootherStep(float t)
    {
        return t * t * t * (t * (t * 6f - 15f) + 10f);
    }

    // Where the ray through a screen position meets the plane at depth z.
    public static Vector3 GetWorldPositionOnPlane(Vector3 screenPosition, float z)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPosition);
        float distance = (z - ray.origin.z) / ray.direction.z;
        return ray.origin + ray.direction * distance;
    }
}
