/*
 * Drives one card in the shop scroll. Init fills the title and bonus from a ShopItemDesc.
 * UpdateButton then recomputes lock, ownership, affordability and equip state from ChouchouData,
 * and shows the matching lock banner, price text and buy or equip button. Every card re-runs
 * UpdateButton when ShopMenuHandler raises ShopItemChanged or ShopItemEquipped, and whenever the
 * card is enabled, so all cards follow the shared selection and the player's coins. The buy, equip
 * and info handlers act on ShopMenuHandler's selected item, and only the selected card has live
 * button colliders.
 */
using System;
using UnityEngine;

//  This script manages an individual shop item's properties.

public class ShopItem : MonoBehaviour
{
    public ShopItemDesc ItemDesc;       //  The item this will represent

    /// <summary>
    /// Static, so all cards share one pair; UpdateBonusTextColour assigns them to Bonus.color when
    /// this item would raise or lower the stat.
    /// </summary>
    private static Color32 GREEN = new Color(95.0f / 255.0f, 154.0f / 255.0f, 33.0f / 255.0f, 1.0f);
    private static Color32 RED = new Color(1.0f, 40.0f / 255.0f, 0.0f, 1.0f);

    //  Labels and buttons
    public UILabel Title;
    public UILabel Bonus;
    public UILabel Price;
    public UISprite Lock;
    public GameObject LockBanner;
    public UILabel LockRequirement;
    public GameObject InfoButton;
    public GameObject BuyButton;
    public GameObject EquipButton;
    public GameObject EquippedSprite;

    //  Colliders for each button
    public BoxCollider InfoButtonCollider;
    public BoxCollider BuyButtonCollider;
    public BoxCollider EquipButtonCollider;

    public Transform Contour;   //  Highlight around the card
    public UISprite[] Corners;  //  Edge of the card

    /// <summary>
    /// Static, so every card shares one flag: any card that refreshes or gets disabled closes the
    /// info box, whichever card opened it.
    /// </summary>
    private static bool sInfoVisible = false;   //  Whether the info button has been pressed to show general info for the item

    public bool CanUnlock { get; private set; } //  Whether the player can unlock the item via an unlock kit
    public bool CanAfford { get; private set; } //  Whether the player can afford the item
    public bool Locked { get; private set; }    //  Whether the item is locked
    public bool HasItem { get; private set; }   //  Whether the player has the item
    public bool Equipped { get; private set; }  //  Whether the item is currently equipped
    public int Index { get; set; }              //  Index in the scroll
    public int ShopItemsIndex { get; set; }     //  Index in the manager

    private void Start()
    {
        // Subscribing in Start relies on ShopMenuHandler having set its singleton in its own
        // Awake; the matching removal in OnDestroy keeps destroyed cards from being called back.
        ShopMenuHandler.Get.ShopItemChanged += HandleShopItemChanged;
        ShopMenuHandler.Get.ShopItemEquipped += HandleShopItemEquipped;
    }
    private void OnDestroy()
    {
        ShopMenuHandler.Get.ShopItemChanged -= HandleShopItemChanged;
        ShopMenuHandler.Get.ShopItemEquipped -= HandleShopItemEquipped;
    }

    private void HandleShopItemChanged(object sender, EventArgs e)
    {
        UpdateButton();
    }
    private void HandleShopItemEquipped(object sender, EventArgs e)
    {
        UpdateButton();
    }

    private void OnEnable()
    {
        UpdateButton();
    }
    private void OnDisable()
    {
        if(sInfoVisible)    //  Make sure we hide the info screen for the item when the panel closes
        {
            sInfoVisible = false;
            MessageBox.Get.Hide();
        }
    }

    public void Init(ShopItemDesc shopItemDesc)
    {
        ItemDesc = shopItemDesc;

        Title.text = TextManager.Get.RequestText(shopItemDesc.Name);
        Bonus.text = "+" + shopItemDesc.Bonus;

        // Corners depend only on the description, so they are set once here, while the button
        // state is refreshed on every event.
        UpdateCorners();
        UpdateButton();
    }

    //  Updates whether the information button available and what interaction the use can take on the item based
    //  on the player's stats and GarterioCoins.
    public void UpdateButton()
    {
        //  Get the required stat based on the item type
        int requiredStat = 0;
        // For a type outside the three cases, the stat stays 0 and the name stays empty, so any
        // positive StatRequirement leaves the item locked.
        string requiredStatName = string.Empty;
        switch(ItemDesc.Type)
        {
            case ShopItemType.Weapon:
                requiredStat = ChouchouData.Get.Data.Attack;
                requiredStatName = TextManager.Get.RequestText("STRENGTH_LABEL");
                break;
            case ShopItemType.Shield:
                requiredStat = ChouchouData.Get.Data.Defense;
                requiredStatName = TextManager.Get.RequestText("ARMOR_LABEL");
                break;
            case ShopItemType.Spell:
                requiredStat = ChouchouData.Get.Data.Mana;
                requiredStatName = TextManager.Get.RequestText("MANA_LABEL");
                break;
            default:
                break;
        }

        // Gameplay-locked items the player doesn't own show neither a lock nor buttons. The early
        // return leaves Locked, CanAfford, CanUnlock, the contour, the bonus colour and the
        // colliders at whatever values they last had.
        if(ItemDesc.GameplayLocked && !ChouchouData.Get.HasItem(ItemDesc.Name))
        {
            LockBanner.SetActive(false);
            Lock.enabled = false;

            BuyButton.SetActive(false);
            EquipButton.SetActive(false);

            return;
        }

        // Example: Attack 12 against a requirement of 15 gives Locked true; Gold 300 against a
        // price of 300 gives CanAfford true, because the test is inclusive.
        Locked = requiredStat < ItemDesc.StatRequirement;   //  Check stat requirement
        CanAfford = ItemDesc.Price <= ChouchouData.Get.Data.Gold;   //  Check whether player has enough TC
        HasItem = ChouchouData.Get.HasItem(ItemDesc.Name);  //  Checker whether the player has already purchased the item
        Equipped = ChouchouData.Get.IsEquipped(ItemDesc.Type, ItemDesc.Name);   //  Check if item is equipped
        CanUnlock = false;

        //  Check if the player can unlock with an unlock kit.
        if(Locked)  
        {
            // The unlock rule uses the entry just before this one in ShopItems.ShopItemList,
            // stepping back one more if that entry is gameplay locked. ShopItemsIndex must
            // therefore be at least 1, or 2 in that case.
            ShopItemDesc requiredItem = ShopItems.Get.ShopItemList[ShopItemsIndex - 1];
            
            //  Gameplay locked weapons are in the list, but not cleanly, so skip them
            if (requiredItem.GameplayLocked)
            {
                requiredItem = ShopItems.Get.ShopItemList[ShopItemsIndex - 2];
            }

            //  Next, check that the item is the same type and the player has the previous item or has the required prev. item stat
            if (requiredItem.Type == ItemDesc.Type)
            {
                // Example: Attack 12, this weapon needs 15, and the previous weapon needs 10.
                // Since 12 >= 10, CanUnlock is true even if that weapon was never bought. A
                // previous entry of another type never allows unlocking.
                if (ChouchouData.Get.HasItem(requiredItem.Name) || requiredStat >= requiredItem.StatRequirement)
                {
                    CanUnlock = true;
                }
            }
        }

        LockBanner.SetActive(Locked && !HasItem);
        LockRequirement.text = string.Format(TextManager.Get.RequestText("STAT_REQUIREMENT"), ItemDesc.StatRequirement, requiredStatName);
        Lock.enabled = Locked && !HasItem;

        // For an owned or unowned item, exactly one of the buy button, equip button and equipped
        // marker is shown; the branches below may still hide the buy button.
        BuyButton.SetActive(!HasItem);
        EquipButton.SetActive(HasItem && !Equipped);
        EquippedSprite.SetActive(HasItem && Equipped);

        Price.text = ItemDesc.Price.ToString();

        // Branch order matters: an unlockable item is also Locked, so CanUnlock must be tested
        // first or the item would fall into the hidden-button case.
        if(CanUnlock) //  Purchase gameplay lock
        {
            if (ChouchouData.Get.HasSeenTutorial(TutorialManager.Tutorial.SHOP))
            {
                // Example: a price of 200 with the multiplier 3 shows an unlock price of 600, the
                // same amount that BuySelectedItem(true) checks and UnlockItem deducts.
                Price.text = string.Format(TextManager.Get.RequestText("UNLOCK"), ShopMenuHandler.UNLOCK_PRICE_MULTIPLIER * ItemDesc.Price);
                BuyButton.transform.FindChild("Button").GetComponent<UIButton>().normalSprite = "ButtonWideOrange";
            }
            else    //  Player gets it for free on first try
            {
                BuyButton.SetActive(false);
            }
        }
        else if(Locked)
        {
            BuyButton.SetActive(false);
        }
        else if(!CanAfford)
        {
            // An unaffordable item keeps a visible buy button with the plain sprite; pressing it
            // makes BuySelectedItem open the in-app purchase screen instead.
            BuyButton.transform.FindChild("Button").GetComponent<UIButton>().normalSprite = "ButtonWide";
        }
        else
        {
            BuyButton.transform.FindChild("Button").GetComponent<UIButton>().normalSprite = "ButtonWideGreen";
        }

        UpdateContourColor();
        UpdateBonusTextColour();

        // Reference comparison against the handler's selection. Only the selected card gets
        // working info, buy and equip colliders, so OnBuy and OnEquip, which act on the selected
        // item, can't be reached from another card.
        bool selected = ShopMenuHandler.Get.SelectedItem == ItemDesc;

        InfoButtonCollider.enabled = selected;
        BuyButtonCollider.enabled = selected;
        EquipButtonCollider.enabled = selected;

        //  Force hide the info if anything related to the button state changes
        if(sInfoVisible)
        {
            sInfoVisible = false;
            MessageBox.Get.Hide();
        }
    }

    //  Buy/unlock the item
    public void OnBuy()
    {
        Sound.Get.Play("GUI_Click");

        if(CanUnlock)
        {
            ShopMenuHandler.Get.BuySelectedItem(true);
        }
        else if(Locked)
        {
            // A locked item that can't be unlocked isn't bought: EquipSelectedItem(false) only
            // plays the equip animation and raises ShopItemEquipped, without saving.
            ShopMenuHandler.Get.EquipSelectedItem(false);
        }
        else
        {
            ShopMenuHandler.Get.BuySelectedItem(false);
        }
    }

    //  Equip the item
    public void OnEquip()
    {
        Sound.Get.Play("GUI_Click");

        ShopMenuHandler.Get.EquipSelectedItem(true);
    }

    //  Show general info for the item
    public void OnClickInfoButton()
    {
        if(sInfoVisible)
        {
            sInfoVisible = false;
            MessageBox.Get.Hide();
        }
        else
        {
            // Moves the shared message box before showing it; ClickLockedItem uses a different
            // height, so each caller sets the position it needs.
            MessageBox.Get.transform.localPosition = new Vector3(0.0f, 950.0f, MessageBox.Get.transform.localPosition.z);
            MessageBox.Get.Show(ItemDesc.Desc, MessageBox.Icon.Chat, true);

            sInfoVisible = true;
        }
    }

    //  Click handler for a locked item, show the player what they need to be able to access the item.
    private void ClickLockedItem()
    {
        switch(ItemDesc.Type)
        {
            case ShopItemType.Weapon:   //  Lock text for weapon
                // The localisation key is chosen by type, and StatRequirement is passed as the
                // format argument. For a type outside the three cases no message is shown, but the
                // box is still repositioned.
                MessageBox.Get.ShowTimed("SHOP_WEAPON_LOCKED", MessageBox.Icon.None, false, new object[] { ItemDesc.StatRequirement });
                break;
            case ShopItemType.Shield:   //  Lock text for shield
                MessageBox.Get.ShowTimed("SHOP_SHIELD_LOCKED", MessageBox.Icon.None, false, new object[] { ItemDesc.StatRequirement });
                break;
            case ShopItemType.Spell:    //  Lock text for spell
                MessageBox.Get.ShowTimed("SHOP_SPELL_LOCKED", MessageBox.Icon.None, false, new object[] { ItemDesc.StatRequirement });
                break;
        }

        MessageBox.Get.transform.localPosition = new Vector3(0.0f, 900.0f, MessageBox.Get.transform.localPosition.z);
    }


    //  Set the selected card
    private void OnClick()
    {
        // Clicking the card that is already selected plays the weapon or shield animation for the
        // current tab.
        if(ShopMenuHandler.Get.SelectedItem == ItemDesc)   //  If we click selected item, play animation
        {
            ShopMenuHandler.Get.PlayEquipAnim();
        }

        // Re-assigning the same selection runs the setter again. The setter clears the selected
        // spell, re-equips the item on the preview and raises ShopItemChanged, so every card and
        // label refreshes.
        ShopItemDesc selectedItem = ShopMenuHandler.Get.SelectedItem;   //  Reapply the current selection
        ShopMenuHandler.Get.SelectedItem = selectedItem;
    }
    
    //  Set the contour around the card, colour based on what the interaction the user can take on the card
    private void UpdateContourColor()
    {
        if(Equipped)
        {
            Contour.gameObject.SetActive(true);
        }
        else
        {
            Contour.gameObject.SetActive(false);
        }
    }
    //  Make all of the edge sprites the right colour, active if an info button is needed
    private void UpdateCorners()
    {
        // Every corner gets the same sprite, and InfoButton is set to the same value once per
        // corner; with an empty Corners array the info button is left as it was.
        bool hasDesc = !string.IsNullOrEmpty(ItemDesc.Desc);

        //  One for each corner
        for(int i = 0; i < Corners.Length; ++i)
        {
            if(hasDesc)
            {
                Corners[i].spriteName = "PlayCorner";
                InfoButton.SetActive(true);
            }
            else
            {
                Corners[i].spriteName = "PlayCornerGrey";
                InfoButton.SetActive(false);
            }
        }
    }
    //  Set the bonus text to green or red based on whether the bonus is positive or negative, black if no change.
    private void UpdateBonusTextColour()
    {
        switch(ItemDesc.Type)
        {
            case ShopItemType.Weapon:
                // Both sums add the same base Attack, so the colour really compares this item's
                // bonus with the equipped weapon's. Example: Attack 10 plus an equipped bonus of 4
                // gives 14, and this bonus of 6 gives 16, so green; equal bonuses give black.
                int equippedAttack = ChouchouData.Get.Data.Attack + ShopItems.Get.GetCurrentWeapon().Bonus;
                int itemAttack = equippedAttack;

                //  Attack the player would have with this item equipped
                itemAttack = ChouchouData.Get.Data.Attack + ItemDesc.Bonus;

                if(itemAttack < equippedAttack)
                {
                    Bonus.color = RED;
                }
                else if(itemAttack > equippedAttack)
                {
                    Bonus.color = GREEN;
                }
                else
                {
                    Bonus.color = Color.black;
                }
                break;
            case ShopItemType.Shield:
                // Same comparison for shields, against the equipped shield's bonus; spells fall to
                // default and keep their current colour.
                int equippedDefense = ChouchouData.Get.Data.Defense + ShopItems.Get.GetCurrentShield().Bonus;
                int itemDefense = equippedDefense;

                //  Defense the player would have with this item equipped
                itemDefense = ChouchouData.Get.Data.Defense + ItemDesc.Bonus;

                if(itemDefense < equippedDefense)
                {
                    Bonus.color = RED;
                }
                else if(itemDefense > equippedDefense)
                {
                    Bonus.color = GREEN;
                }
                else
                {
                    Bonus.color = Color.black;
                }
                break;
            default:
                break;
        }
    }
}
