/*
 * Starts the selected level through LevelMenuHandler when clicked.
 */
using UnityEngine;

public class Play : MonoBehaviour
{
    void OnClick()
    {
        LevelMenuHandler.Get.Play();
    }
}
