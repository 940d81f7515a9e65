/*
 * A two-tab shop panel that switches between equipment and spells, with on and off button graphics
 * for each tab. It also drives tweens for the equipment pop-up and the play button. Awake
 * registers the instance, selects the equipment tab and hides the panel.
 */
using UnityEngine;

public class ShopTabs : MonoBehaviour
{
    private static ShopTabs sInstance;

    public GameObject Equipment;

    public GameObject Spells;

    public GameObject EquipmentOn;

    public GameObject EquipmentOff;

    public GameObject SpellsOn;

    public GameObject SpellsOff;

    public TweenPosition PlayButton;

    public TweenPosition EquipmentPopUp;

    public static ShopTabs Get
    {
        get { return sInstance; }
    }

    void Awake()
    {
        sInstance = this;
        // Does nothing if the equipment content is already active in the scene.
        OnClickEquipment();
        Hide();
    }

    void OnEnable()
    {
        // Starts each tween, snaps it back to its start and disables it, so every enable begins
        // from the start pose without animating.
        PlayButton.PlayForward();
        PlayButton.ResetToBeginning();
        PlayButton.enabled = false;

        EquipmentPopUp.PlayForward();
        EquipmentPopUp.ResetToBeginning();
        EquipmentPopUp.enabled = false;
    }

    public void Show(bool levelSelected)
    {
        gameObject.SetActive(true);
        EquipmentPopUp.PlayForward();

        // The play button slides in only when a level is selected.
        if (levelSelected)
        {
            PlayButton.PlayForward();
        }
    }

    public void Hide()
    {
        EquipmentPopUp.PlayReverse();
        PlayButton.PlayReverse();
        gameObject.SetActive(false);
    }

    public bool IsVisible()
    {
        return gameObject.activeSelf;
    }

    public void OnClickEquipment()
    {
        // Repeated clicks on the active tab play no sound and change nothing.
        if (Equipment.activeSelf)
        {
            return;
        }

        Sound.Get.Play("GUI_Click");

        EquipmentOn.SetActive(true);
        EquipmentOff.SetActive(false);

        SpellsOn.SetActive(false);
        SpellsOff.SetActive(true);

        Equipment.SetActive(true);
        Spells.SetActive(false);
    }

    public void OnClickSpells()
    {
        if (Spells.activeSelf)
        {
            return;
        }

        Sound.Get.Play("GUI_Click");

        EquipmentOn.SetActive(false);
        EquipmentOff.SetActive(true);

        SpellsOn.SetActive(true);
        SpellsOff.SetActive(false);

        Equipment.SetActive(false);
        Spells.SetActive(true);
    }
}
