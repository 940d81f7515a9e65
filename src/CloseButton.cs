/*
 * When a press is released, forwards the close to the MessageBox singleton.
 */
using UnityEngine;

public class CloseButton : MonoBehaviour
{
    void OnPress(bool isPressed)
    {
        if (!isPressed)
        {
            MessageBox.Get.OnClickCloseButton();
        }
    }
}
