/*
 * Scrolls a UITexture's UV rectangle each frame by XSpeed and YSpeed per second.
 */
using UnityEngine;

public class ScrollUITextureUVs : MonoBehaviour
{
    public float XSpeed = 0f;
    public float YSpeed = 0f;
    UITexture mTexture;
    void Start()
    {
        mTexture = GetComponent<UITexture>();
    }

    void Update()
    {
        Rect uv = mTexture.uvRect;

        // Only the step is wrapped below 1: 0.02 s at XSpeed 0.5 adds 0.01.
        uv.x += Time.deltaTime * XSpeed % 1f;
        uv.y += Time.deltaTime * YSpeed % 1f;

        mTexture.uvRect = uv;
    }
}
