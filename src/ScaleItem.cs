/*
 * Makes an object grow from zero to unit scale over Timer seconds once something, such as
 * ScaleAction, enables it. On a completed level it removes itself and keeps its authored scale.
 */
using UnityEngine;

public class ScaleItem : MonoBehaviour
{
    public float Timer=1;

    float mCurrentTimer = 0;

    void Start()
    {
        if (Global.Get.IsCurrentLevelCompleted())
        {
            Destroy(this);
            return;
        }
        // The object stays hidden at zero scale and idle until enabled.
        transform.localScale = new Vector3(0, 0, 0);
        enabled = false;
    }

    void Update()
    {
        mCurrentTimer += Time.deltaTime;

        float t = mCurrentTimer / Timer;
        float f = Mathf.Lerp(0, 1, t);
        transform.localScale = new Vector3(f, f, f);

        if (t >= 1)
        {
            Destroy(this);
        }
    }
}
