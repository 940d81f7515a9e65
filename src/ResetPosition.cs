/*
 * On Awake, moves the object to its parent's origin and, if UIRoot is set, anchors its UIRect to
 * it.
 */
using UnityEngine;

public class ResetPosition : MonoBehaviour
{
    public GameObject UIRoot;

    void Awake()
    {
        transform.localPosition = Vector3.zero;

        if (UIRoot != null)
        {
            GetComponent<UIRect>().SetAnchor(UIRoot);
        }
    }

}
