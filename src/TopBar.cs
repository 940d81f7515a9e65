/*
 * Singleton that finds the back, shop and options DisableButtons by name under its first child in
 * Awake.
 */
using UnityEngine;

public class TopBar : MonoBehaviour
{
    static TopBar sInstance;

    public static TopBar Get
    {
        get { return sInstance;  }
    }

    public DisableButton BackButton { get; private set; }
    public DisableButton ShopButton { get; private set; }
    public DisableButton OptionsButton { get; private set; }

    void Awake()
    {
        sInstance = this;

        // Find searches only direct children, so each button must sit directly under the first
        // child.
        BackButton = transform.GetChild(0).Find("BackButton").GetComponent<DisableButton>();
        ShopButton = transform.GetChild(0).Find("ShopButton").GetComponent<DisableButton>();
        OptionsButton = transform.GetChild(0).Find("OptionsButton").GetComponent<DisableButton>();
    }
}
