/*
 * Clicking reselects the current spell, so on the spell tab SelectSpell casts it.
 */
using UnityEngine;

public class TestSpell : MonoBehaviour 
{
    void OnClick()
    {
        ShopMenuHandler.Get.SelectSpell(ShopMenuHandler.Get.SelectedSpell);
    }
}
