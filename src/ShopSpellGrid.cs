/*
 * Builds the spell shop list at start. It instantiates one entry per spell from index 2 onward and
 * wires each entry to its shop data and spell.
 */
using UnityEngine;

public class ShopSpellGrid : MonoBehaviour
{
    public GameObject SpellPrefab;

    private void Start()
    {
        FillGrid();
    }

    private void FillGrid()
    {
        for (int i = 2; i < ShopItems.Get.Spells.Count; i++)
        {
            ShopItemDesc spellItem = ShopItems.Get.Spells[i];
            GameObject instance = Instantiate(SpellPrefab);
            instance.name = spellItem.Name.ToString();
            // Assigning the parent this way keeps the world transform, so local scale and position
            // are reset afterwards.
            instance.transform.parent = transform;
            instance.transform.localScale = Vector3.one;
            instance.transform.localPosition = Vector3.zero;

            Spell spell = SpellManager.Get.Find(spellItem.Name);
            ShopSpell shopSpell = instance.GetComponent<ShopSpell>();
            shopSpell.SpellItem = spellItem;
            shopSpell.Spell = spell;
            shopSpell.UpdateButtons();
        }
    }
}
