/*
 * Runs the shop panel as a singleton. It owns the selected item and spell, the current tab, the
 * preview character and the shop camera, and it broadcasts ShopItemChanged, ShopItemEquipped and
 * ShopItemTypeChanged so that cards and labels refresh themselves. Init must be called when the
 * panel opens: it swaps to the shop camera, dresses the preview in the equipped gear and reopens
 * the last tab. Cards call BuySelectedItem and EquipSelectedItem, which spend coins, record items
 * in ChouchouData and save. OnDisable restores the main camera unless the player moved to the
 * Chouchou menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//  This script manages the shop panel. Stores and controls the current chouchou preview, selector scrolls,
//  camera, item descriptions and buttons.

public class ShopMenuHandler : MonoBehaviour
{
    public delegate void EventHandler(object sender, EventArgs e);
    public event EventHandler ShopItemChanged;              //  Invoked when the player selects a new item
    public event EventHandler ShopItemEquipped;             //  Invoked when an item is equipped
    public event EventHandler ShopItemTypeChanged;          //  Invoked when the player switches tabs
    /// <summary>
    /// Unlocking costs this multiple of the normal price: with 3, a 200-coin item costs 600.
    /// ShopItem uses it for the displayed price, and BuySelectedItem and UnlockItem use it for the
    /// check and the charge.
    /// </summary>
    public static int UNLOCK_PRICE_MULTIPLIER = 3;          //  Amount to multiple an item's price by if it's an unlockable

    //  Scroll objects
    public GameObject Spells;                               //  Spell grid scroller
    public GameObject WeaponsGrid;                          //  Weapon scroller
    public GameObject ShieldsGrid;                          //  Shield scroller
    public GenerateShopPanel WeaponsShopPanel;              //  Weapon scroller controller
    public GenerateShopPanel ShieldsShopPanel;              //  Shield scroller controller
    public SpellGrid SpellGrid;                             //  Spell grid controller
    public GameObject ShopCamera;                           //  Camera used for shop panel
    public GameObject Chouchou;                             //  Chouchou shown in panel
    public GameObject DirectionalLight;                     //  Directional light shown in panel

    //  Tabs
    public List<GameObject> TabsOn;                         //  Highlighted tab sprites
    public List<GameObject> TabsOff;                        //  Not highlighted tab sprites

    private static ShopMenuHandler sInstance;               //  Singleton reference

    private Camera mMainCamera;                             //  Main overworld camera
    private Vector3 mClickedPos;                            //  Position of the last click (unused)

    /// <summary>
    /// Set through SelectedItem for weapons and shields, and directly by SelectSpell, which
    /// bypasses the setter and raises no event.
    /// </summary>
    private ShopItemDesc mSelectedItem;                     //  Description of the currently selected shop item

    //  Getters
    public ShopItemDesc SelectedItem
    {
        get { return mSelectedItem; }
        set
        {
            // Order matters: the spell selection is cleared and the preview re-equipped before
            // listeners are told, so handlers see the new item and no spell.
            mSelectedItem = value;
            SelectedSpell = null;
            SpellManager.Get.DeselectedSpell();             //  If the selected item isn't a spell, deselect the selected spell
            Chouchou.GetComponent<EquipItemsOnMesh>().EquipItem(mSelectedItem); //  Equip the selected item on the Chouchou preview
            OnShopItemChanged(EventArgs.Empty);             //  Notify the app that a new item has been selected
        }
    }
    public Spell SelectedSpell { get; set; }                //  Description of the current selected spell
    public ShopItemType CurrentItemType { get; private set; } //  Type of item currently being viewed - weapon/shield/spell

    public bool TabsDisabled { get; set; }                  //  Whether the player can switch tabs in the shop
    public int SelectedItemIndex { get; set; }              //  Index in the list of shop items of what's selected
    /// <summary>
    /// Valid once Awake has run; a later Awake on another instance replaces it.
    /// </summary>
    public static ShopMenuHandler Get { get { return sInstance; } }

    private void Awake()
    {
        sInstance = this;
        // Captured here because Init later deactivates this camera, and Camera.main only finds
        // enabled cameras, so OnDisable could not find it again to restore it.
        mMainCamera = Camera.main;
    }

    private void Start()
    {
        //  Set match up the spell manager and this manager
        SpellManager.Get.Chouchou = Chouchou.GetComponent<Chouchou>();
    }

    private void OnDisable()
    {
        SelectedSpell = null;   //  Deselect the spell

        if (SpellManager.Get != null)   //  Make sure to Remove Heal/J Cover animation
        {
            SpellManager.Get.DeselectedSpell();
        }

        // Returning before the camera swap keeps the shop camera active and the main camera hidden
        // while on the Chouchou menu.
        if (MenuManager.Get.CurrentMenu == MenuManager.MenuType.Chouchou) //  If the player just went to chouchou screen, don't switch to the main cam
        {
            return;
        }

        //  These are null if we're on a different scene
        if (DirectionalLight != null)
        {
            DirectionalLight.SetActive(true);
        }
        if (ShopCamera != null)
        {
            ShopCamera.SetActive(false);
        }
        if (mMainCamera != null)
        {
            mMainCamera.gameObject.SetActive(true);
        }
    }

    //  Initialize initial states of everything
    public void Init()
    {
        // Switches from the overworld view to the shop camera and lighting; OnDisable undoes this.
        mMainCamera.gameObject.SetActive(false);
        ShopCamera.SetActive(true);
        DirectionalLight.SetActive(false);

        Chouchou.GetComponent<EquipItemsOnMesh>().EquipItem(ShopItems.Get.GetCurrentWeapon());  //  Display current weapon/shield
        Chouchou.GetComponent<EquipItemsOnMesh>().EquipItem(ShopItems.Get.GetCurrentShield());

        if (!TutorialManager.Get.TutorialInProgress)
            Sound.Get.Play("GUI_HUB_Enter");    //  Play shop enter sound

    	// Reopens whichever tab was last shown (the first enum value on the first open) and
    	// refreshes its panel.
    	ShowCurrentItems();                 //  Reset view to what the current item type is
        SpellGrid.FillGrid();               //  Update/sort spells with current player stats
    }

    //  Purchase item or unlock. Does not check if the player can actually afford or unlock the item.
    public void BuySelectedItem(bool unlock)
    {
        // Coins are checked here. An unlock needs the multiplier times the price and a buy needs
        // the price, so 300 coins buys a 200-coin item but can't unlock it for 600. Either
        // shortfall opens the in-app purchase screen, and nothing is charged.
        if (unlock && (ChouchouData.Get.Data.Gold >= UNLOCK_PRICE_MULTIPLIER * mSelectedItem.Price))    //  Unlock
        {
            Sound.Get.Play("GUI_HUB_Buy");
            UnlockItem();
            // After charging, the new item is equipped and saved, which also raises
            // ShopItemEquipped so the cards refresh.
            EquipSelectedItem(true);
        }
        else if (!unlock && ChouchouData.Get.Data.Gold >= mSelectedItem.Price)                          //  Buy
        {
            Sound.Get.Play("GUI_HUB_Buy");
            BuyItem();
            EquipSelectedItem(true);
        }
        else
        {
            MenuManager.Get.ShowInAppPurchases();
        }
    }
    //  Equip the item, storing it as the current item only when saving
    public void EquipSelectedItem(bool save)
    {
        PlayEquipAnim();
        bool itemEquipped = ChouchouData.Get.IsEquipped(mSelectedItem.Type, mSelectedItem.Name);    //  Check if already equipped

        // Only an item that is not yet equipped is stored, and only when save is true. The slot is
        // chosen by the current tab, so spells are never stored here.
        if (!itemEquipped && save)
        {
            switch (CurrentItemType)
            {
                case ShopItemType.Weapon:
                    ChouchouData.Get.Data.Weapon = ShopItems.Get.Weapons.IndexOf(mSelectedItem);
                    break;
                case ShopItemType.Shield:
                    ChouchouData.Get.Data.Shield = ShopItems.Get.Shields.IndexOf(mSelectedItem);
                    break;
                default:
                    break;
            }

            if (save)
            {
                ChouchouData.Get.Save();
            }
        }

        // Raised in every case, even when nothing changed, so the cards recompute their buttons.
        OnShopItemEquipped(EventArgs.Empty);
    }
    //  Select a spell
    public void SelectSpell(Spell spell)
    {
        // Ignored outside the spell tab. The first click on a spell selects it and adds its
        // preview effect; a second click on the same spell plays the heal animation and casts it
        // on the preview. mSelectedItem is set directly, so no ShopItemChanged is raised.
        if (CurrentItemType == ShopItemType.Spell)
        {
            mSelectedItem = spell.Desc;

            if (spell == SelectedSpell) //  If we click selected spell, play sound and animation
            {
                //  Play heal or J cover based on spell values
                Chouchou.transform.GetChild(0).GetComponent<Anim>().Play(Anims.Heal);
                SpellManager.Get.ShopCastSpell(Chouchou, SelectedSpell);
            }
            else    //  If we click a new spell
            {
                SelectedSpell = spell;

                //  Add Heal or J Cover animation
                SpellManager.Get.ShopSelectSpell(Chouchou, SelectedSpell);
            }
        }
    }
    public void OnClickWeapons()
    {
        if (TabsDisabled) { return; }   //  Ignore if moving between tabs or tabs are disabled

        Sound.Get.Play("GUI_HUB_SelectCategory");
        ShowWeaponsScroll();
    }
    public void OnClickShields()
    {
        if (TabsDisabled) { return; }   //  Ignore if moving between tabs or tabs are disabled

        Sound.Get.Play("GUI_HUB_SelectCategory");
        ShowShieldsScroll();
    }
    public void OnClickSpells()
    {
        if (TabsDisabled) { return; }   //  Ignore if moving between tabs or tabs are disabled

        Sound.Get.Play("GUI_HUB_SelectCategory");
        ShowSpellsScroll();
    }

    //  Swtich to the tab based on the current item type, used for reseting the state when opening the menu
    public void ShowCurrentItems()
    {
        switch (CurrentItemType)
        {
            case ShopItemType.Weapon:
                ShowWeaponsScroll();
                break;
            case ShopItemType.Shield:
                ShowShieldsScroll();
                break;
            case ShopItemType.Spell:
                ShowSpellsScroll();
                break;
            default:
                break;
        }
    }
    //  Tab handlers
    public void ShowWeaponsScroll()
    {
        UpdateCurrentItemType(ShopItemType.Weapon);

        SelectedSpell = null;
        SpellManager.Get.DeselectedSpell();

        WeaponsGrid.SetActive(true);
        ShieldsGrid.SetActive(false);
        Spells.SetActive(false);

        // Weapon previews stay on the character, but a previewed shield is put back to the
        // equipped one; ShowShieldsScroll does the reverse, and the spell tab restores both.
        Chouchou.GetComponent<EquipItemsOnMesh>().EquipItem(ShopItems.Get.GetCurrentShield()); //  Switch Chouchou's shield back to the equipped

        WeaponsShopPanel.Refresh();
    }
    public void ShowShieldsScroll()
    {
    
        UpdateCurrentItemType(ShopItemType.Shield);

        SelectedSpell = null;
        SpellManager.Get.DeselectedSpell();

        WeaponsGrid.SetActive(false);
        ShieldsGrid.SetActive(true);
        Spells.SetActive(false);

        Chouchou.GetComponent<EquipItemsOnMesh>().EquipItem(ShopItems.Get.GetCurrentWeapon()); //  Switch Chouchou's weapon back to the equipped

        ShieldsShopPanel.Refresh();
    }
    public void ShowSpellsScroll()
    {
        UpdateCurrentItemType(ShopItemType.Spell);

        WeaponsGrid.SetActive(false);
        ShieldsGrid.SetActive(false);
        Spells.SetActive(true);

        //  Switch Chouchou's weapon back to the equipped
        Chouchou.GetComponent<EquipItemsOnMesh>().EquipItem(ShopItems.Get.GetCurrentWeapon());
        Chouchou.GetComponent<EquipItemsOnMesh>().EquipItem(ShopItems.Get.GetCurrentShield());
    }
    //  Play animation on Chouchou for the respective item
    public void PlayEquipAnim()
    {
        switch (CurrentItemType)
        {
            case ShopItemType.Weapon:
                Sound.Get.Play("GUI_HUB_SelectSword");
                Chouchou.transform.GetChild(0).GetComponent<Anim>().Play(Anims.Attack);  //  Attack animation
                break;
            case ShopItemType.Shield:
                Sound.Get.Play("GUI_HUB_SelectShield");
                Chouchou.transform.GetChild(0).GetComponent<Anim>().Play(Anims.Defense); //  Defense animation
                break;
            default:
                break;
        }
    }


    //  Set the sprites on the tab bar
    private void UpdateCurrentItemType(ShopItemType type)
    {
        //  0 = weapons, 1 = shields, 2 = spells
        for (int i = 0; i < 3; i++)
        {
            // The tab lists are indexed by the enum's integer value, so TabsOn and TabsOff need at
            // least three entries, in weapon, shield, spell order.
            bool active = ((int)type == i);
            TabsOn[i].SetActive(active);
            TabsOff[i].SetActive(!active);
        }

        // Set before the event is raised, so ShopItemTypeChanged listeners read the new tab.
        CurrentItemType = type;

        OnShopItemTypeChanged(EventArgs.Empty);
    }

    //  Item purchased, update Garterio Coins and add to the inventory
    private void BuyItem()
    {
        // Gold is reduced without a check here because BuySelectedItem has already confirmed the
        // player has enough. The item is given but not saved; ChouchouData.Save runs afterwards in
        // EquipSelectedItem when the item is equipped.
        ChouchouData.Get.Data.Gold -= mSelectedItem.Price;
        ChouchouData.Get.GiveItem(mSelectedItem.Name);

        AnalyticsManager.Get.LogEvent("BuyItem", mSelectedItem.Name, mSelectedItem.Price.ToString(), ChouchouData.Get.Data.Level);
    }
    //  Item unlocked, update Garterio Coins and add to the inventory
    private void UnlockItem()
    {
        ChouchouData.Get.Data.Gold -= (UNLOCK_PRICE_MULTIPLIER * mSelectedItem.Price);
        ChouchouData.Get.GiveItem(mSelectedItem.Name);

        // Logs the base price, not the multiplied amount that was charged.
        AnalyticsManager.Get.LogEvent("UnlockItem", mSelectedItem.Name, mSelectedItem.Price.ToString(), ChouchouData.Get.Data.Level);
    }

    private void OnShopItemChanged(EventArgs e)
    {
        // Null check because an event with no subscribers is null.
        if (ShopItemChanged != null)
        {
            ShopItemChanged(this, e);
        }
    }
    private void OnShopItemEquipped(EventArgs e)
    {
        if (ShopItemEquipped != null)
        {
            ShopItemEquipped(this, e);
        }
    }
    private void OnShopItemTypeChanged(EventArgs e)
    {
        if (ShopItemTypeChanged != null)
        {
            ShopItemTypeChanged(this, e);
        }
    }
}
