/*
 * Keeps one label of the shop's detail panel in step with the selection. On every ShopItemChanged
 * it reads ShopMenuHandler's selected item and writes the property chosen by Type, clearing the
 * text when nothing is selected. The label keeps its inspector text until the first such event.
 */
using System;
using UnityEngine;

//  This script sets the text of a UILabel based on the value given in the inspector

public class ShopUILabel : MonoBehaviour
{
    public LabelType Type;          //  What property of the shop item this label will show

    private UILabel mLabel;     //  This object's UILabel

    //  The different attribtues this label will represent
    public enum LabelType { Name, Desc, Bonus, Level, Price, SpellInfo}

    private void Awake()
    {
        mLabel = GetComponent<UILabel>();

        // Without a UILabel there is nothing to update, so the error is logged and this component
        // removes itself.
        if (!mLabel)
        {
            Debug.LogError("No UILabel on " + name);
            Destroy(this);
            return;
        }
    }

    private void Start()
    {
        ShopMenuHandler.Get.ShopItemChanged += HandleShopItemChanged;
    }
    private void OnDestroy()
    {
        ShopMenuHandler.Get.ShopItemChanged -= HandleShopItemChanged;
    }

    private void HandleShopItemChanged(object sender, EventArgs e)
    {
        ShopItemDesc selectedItem = ShopMenuHandler.Get.SelectedItem;

        if (selectedItem == null)
        {
            mLabel.text = string.Empty;
            return;
        }

        //  Set its text based on what property the label represents
        switch (Type)
        {
            case LabelType.Name:    //  Display name
                mLabel.text = TextManager.Get.RequestText(selectedItem.Name);
                break;
            case LabelType.Desc:    //  Display description of the item and what it does.
                mLabel.text = TextManager.Get.RequestText(selectedItem.Desc);
                break;
            case LabelType.Bonus:   //  Display stat bonus of applying the item - MP cost if it's a spell
                // For a spell, the mana cost is read from ShopMenuHandler.SelectedSpell rather
                // than from the item description.
                if (selectedItem.Type == ShopItemType.Spell)
                    mLabel.text = ShopMenuHandler.Get.SelectedSpell.ManaCost.ToString();
                else
                    mLabel.text = "+" + selectedItem.Bonus;
                break;
            case LabelType.SpellInfo:   //  Display the target HP when casting a healing spell
                // Only spells with a positive Value show this; for example, Value 20 with
                // SpellPower 1.5 shows 30. Otherwise the label is disabled, not cleared.
                if (selectedItem.Type == ShopItemType.Spell && ShopMenuHandler.Get.SelectedSpell.Value > 0)
                {
                    mLabel.enabled = true;
                    mLabel.text = Mathf.RoundToInt(ShopMenuHandler.Get.SelectedSpell.Value * ChouchouData.Get.SpellPower).ToString();
                }
                else
                {
                    mLabel.enabled = false;
                }
                break;
            case LabelType.Level:   //  Display the stat requirment to have access to the card
                mLabel.text = selectedItem.StatRequirement.ToString();
                break;
            case LabelType.Price:   //  Display the price in TC
                mLabel.text = selectedItem.Price.ToString();
                break;
            // Reached only by a Type value outside the declared names.
            default:
                mLabel.text = string.Empty;
                break;
        }
    }
}
