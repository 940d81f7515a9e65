/*
 * On enable, scales the object up uniformly when the screen is wider than a 640:1136 aspect, never
 * below 1.
 */
using UnityEngine;

public class LoadingScreenTexture : MonoBehaviour
{

    void OnEnable()
    {
        // scale a bit up to have continuation under masks

        float factor = 640 * ((float)Screen.height) / 1136;
        float scale = System.Math.Max(1, Screen.width / factor);
        transform.localScale = scale * Vector3.one;
    }

    void OnClick()
    {
    }
}
