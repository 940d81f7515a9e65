/*
 * One spell-slot button. Init shows the icon of the spell saved in slot SpellNumber, using the
 * spell's Prefab name as the sprite name, or hides the icon and shows the empty background when no
 * matching spell is found. Equip shows the spell currently selected in the shop.
 */
using UnityEngine;

public class SelectSpell : MonoBehaviour {

    public UIButton Background;
    public int SpellNumber;
    public GameObject Glow;

    UISprite mSprite;
    bool mActive = false;

    public void Init ()
    {
        Glow.SetActive(false);
        
        mSprite = GetComponent<UISprite>();

        string spellName = ChouchouData.Get.GetSpell(SpellNumber);
        ShopItemDesc shopItemDesc = ShopItems.Get.FindSpell(spellName);

        if (shopItemDesc != null)
        {
            mSprite.enabled = true;
            mSprite.spriteName = ShopItems.Get.FindSpell(spellName).Prefab;
            mSprite.MakePixelPerfect();
            Background.normalSprite = "PastilleWSpell";
        }
        else
        {
            mSprite.enabled = false;
            Background.normalSprite = "Pastille";
        }
    }

    public void Select()
    {
        Sound.Get.Play("GUI_HUB_SelectCategory");
    }

    public void ShowGlow(bool show)
    {
        Glow.SetActive(show);
    }

    public void Equip()
    {
        mSprite.enabled = true;
        mSprite.spriteName = ShopMenuHandler.Get.SelectedItem.Prefab;
        mSprite.MakePixelPerfect();
        Background.normalSprite = "PastilleWSpell";
    }
}
