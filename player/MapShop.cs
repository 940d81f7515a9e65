// The shop of the "Map3D" scene (blank art), under the MenuManager's object: the tabs (equipment: weapon, shield and mana
// upgrades; spells: the spell grid), the cat, the gold counter with its video and in-app buttons, the items popup, the
// video popup and the in-app panel, and the managers they use (ShopItems, SpellManager, FxManager).
using System.Collections.Generic;
using UnityEngine;
using B = Build;

/// <summary>
/// Build depends on RegisterAssets having run first. That call fills sFxPools and sets up the
/// PopUpItem and ShopSpell prefabs, which Build then loads from Resources by path.
/// </summary>
public static class MapShop
{
    /// <summary>
    /// This list is null until RegisterAssets runs. Build gives it to the shop's FxManager.
    /// </summary>
    private static List<FxPool> sFxPools;

    public static void Build()
    {
        // The shop's managers are created with no parent, so they sit outside the menu hierarchy.
        // ShopItems starts with empty weapon, shield and spell lists.
        ShopItems items = B.Add<ShopItems>("ShopItems", null);
        items.Weapons = new List<ShopItemDesc>();
        items.Shields = new List<ShopItemDesc>();
        items.Spells = new List<ShopItemDesc>();
        B.Add<SpellManager>("SpellManager", null);
        B.Add<FxManager>("FxManager", null).FxPools = sFxPools;

        // This takes the first MenuManager found. If the scene has none, indexing the empty array
        // throws.
        MenuManager menu = Object.FindObjectsOfType<MenuManager>()[0];
        GameObject root = menu.gameObject;

        // Shown by MenuManager.ShowShop; ShopTabs wakes with Equipment and Spells off, turns the equipment tab on and hides.
        ShopTabs tabs = B.Add<ShopTabs>("Shop", root);
        GameObject popUp = B.Node("PopUp", tabs.gameObject);
        tabs.EquipmentPopUp = popUp.AddComponent<TweenPosition>();
        // The panel starts 1200 units below its place and slides in over 0.3 s. The Play button
        // below gets the same values.
        tabs.EquipmentPopUp.from = new Vector3(0f, -1200f, 0f);
        tabs.EquipmentPopUp.duration = 0.3f;
        GameObject tab = B.OnClick(B.Button("EquipmentTab", popUp), tabs, nameof(tabs.OnClickEquipment));
        tabs.EquipmentOn = B.Sprite("On", tab).gameObject;
        tabs.EquipmentOff = B.Sprite("Off", tab).gameObject;
        tab = B.OnClick(B.Button("SpellsTab", popUp), tabs, nameof(tabs.OnClickSpells));
        tabs.SpellsOn = B.Sprite("On", tab).gameObject;
        tabs.SpellsOff = B.Sprite("Off", tab).gameObject;
        // Both tab contents start inactive, as ShopTabs expects when it wakes.
        tabs.Equipment = Off(B.Node("Equipment", popUp));
        tabs.Spells = Off(B.Node("Spells", popUp));
        tabs.PlayButton = B.Button("PlayButton", tabs.gameObject).AddComponent<TweenPosition>();
        tabs.PlayButton.gameObject.AddComponent<Play>();
        tabs.PlayButton.from = new Vector3(0f, -1200f, 0f);
        tabs.PlayButton.duration = 0.3f;

        // The popup gets its close button and is then made inactive. Only the weapon and shield
        // panels receive it.
        ItemsPopup itemsPopup = B.Add<ItemsPopup>("ItemsPopup", tabs.gameObject);
        itemsPopup.ItemPrefab = (GameObject)Resources.Load("Prefabs/Shop/PopUpItem");
        itemsPopup.Grid = B.Add<UIGrid>("Grid", itemsPopup.gameObject);
        itemsPopup.Grid.arrangement = UIGrid.Arrangement.Vertical;
        itemsPopup.ProgressBar = B.Add<UIProgressBar>("ScrollBar", itemsPopup.gameObject);
        B.OnClick(B.Button("CloseButton", itemsPopup.gameObject), itemsPopup, nameof(itemsPopup.Close));
        Off(itemsPopup.gameObject);
        Upgrade("Weapon", tabs.Equipment, ShopItemType.Weapon, itemsPopup);
        Upgrade("Shield", tabs.Equipment, ShopItemType.Shield, itemsPopup);
        // Mana uses the Spell item type with no popup. That gives it mana-level sprites and no
        // info button.
        Upgrade("Mana", tabs.Equipment, ShopItemType.Spell, null);

        // The spell grid is nested: Spells holds a ScrollView, the ScrollView holds a Grid, and
        // ShopSpellGrid on the Grid uses the ShopSpell prefab.
        GameObject grid = B.Add<UIGrid>("Grid", B.Add<UIScrollView>("ScrollView", tabs.Spells).gameObject).gameObject;
        grid.AddComponent<ShopSpellGrid>().SpellPrefab = (GameObject)Resources.Load("Prefabs/Shop/ShopSpell");

        B.Button("Cat", popUp).AddComponent<ShopCat>();

        // The gold counter: a video for gold (AddGold), and the in-app panel (BuyGold).
        GameObject gold = B.Node("Gold", popUp);
        // UIInfo with the Gold type drives this label, so it shows the current gold.
        B.Label("Value", gold).gameObject.AddComponent<UIInfo>().Type = UIInfo.LabelType.Gold;
        AddGold add = B.Button("AddGold", gold).AddComponent<AddGold>();
        add.ButtonSprite = add.GetComponent<UISprite>();
        add.ButtonBackgroundSprite = B.Sprite("Background", add.gameObject);
        B.OnClick(B.Button("BuyGold", gold), menu, nameof(menu.ShowInAppPurchases));

        // Awake outside the shop, so PopUpWatchVideo.Get is there before the shop first opens.
        PopUpWatchVideo video = B.Add<PopUpWatchVideo>("PopUpWatchVideo", root);
        video.Label = B.Label("Label", video.gameObject);
        B.OnClick(B.Button("WatchButton", video.gameObject), video, nameof(video.PlayAd));
        B.OnClick(B.Button("CloseButton", video.gameObject), video, nameof(video.Hide));

        // The store's products, in the order of Skus.
        InAppManager store = B.Add<InAppManager>("InAppPurchases", root);
        // Products[i] is built for Skus[i], so the two lists keep the same order.
        store.Skus = new[] { "gold_pack_small", "gold_pack_medium", "gold_pack_large" };
        store.Products = new List<InAppProduct>();
        for (int i = 0; i < store.Skus.Length; i++)
        {
            InAppProduct product = B.Button("Product" + i, store.gameObject).AddComponent<InAppProduct>();
            // The gold shown doubles per product: 500 << 0 = 500, then 1000, then 2000.
            product.Value = B.Label("Value", product.gameObject, (500 * (1 << i)).ToString());
            product.Price = B.Label("Price", product.gameObject);
            store.Products.Add(product);
        }
        // Off returns the same object, so the menu keeps a reference to the panel, which starts
        // hidden.
        menu.InAppPurchases = Off(store.gameObject);
    }

    // An upgrade panel: the item (or mana level) and the next one, five stars, upgrade and unlock buttons and the info button.
    private static void Upgrade(string name, GameObject parent, ShopItemType type, ItemsPopup popup)
    {
        ShopUpgrade up = B.Add<ShopUpgrade>(name, parent);
        GameObject go = up.gameObject;
        up.ItemType = type;
        up.NotGoldColorLabel = Color.red;
        up.Stars = B.Node("Stars", go).transform;
        // One star sprite is created per upgrade step, ChouchouData.MAX_ITEM_UPGRADE in all.
        for (int i = 0; i < ChouchouData.MAX_ITEM_UPGRADE; i++)
        {
            B.Sprite("Star" + i, up.Stars.gameObject);
        }
        up.ItemName = B.Label("Name", go);
        up.ItemPower = B.Label("Power", go);
        up.LabelScale = up.ItemPower.gameObject.AddComponent<TweenScale>();
        up.ItemTexture = B.Texture("Item", go);
        up.ItemScale = up.ItemTexture.gameObject.AddComponent<TweenScale>();
        up.NextItemTexture = B.Texture("NextItem", go);
        // A mana panel gets MAX_MANA_LEVEL + 1 level sprites. Weapon and shield panels get empty
        // arrays, so the loop below does nothing for them.
        int levels = type == ShopItemType.Spell ? ChouchouData.MAX_MANA_LEVEL + 1 : 0;
        up.ManaLevels = new GameObject[levels];
        up.NextManaLevels = new GameObject[levels];
        for (int i = 0; i < levels; i++)
        {
            up.ManaLevels[i] = B.Sprite("ManaLevel" + i, up.ItemTexture.gameObject).gameObject;
            // The next-level sprites are named one step ahead. With i = 0, Item gets ManaLevel0
            // and NextItem gets ManaLevel1.
            up.NextManaLevels[i] = B.Sprite("ManaLevel" + (i + 1), up.NextItemTexture.gameObject).gameObject;
        }
        // B.OnClick hands back the button object, which is why its UIButton is fetched afterwards.
        up.UpgradeButton = B.OnClick(B.Button("Button", B.Node("Upgrade", go)), up, nameof(up.OnClickUpgrade)).GetComponent<UIButton>();
        up.UpgradePrice = B.Label("Price", up.UpgradeButton.gameObject);
        up.UnlockButton = B.OnClick(B.Button("Button", B.Node("Unlock", go)), up, nameof(up.OnClickUnlock)).GetComponent<UIButton>();
        up.UnlockPrice = B.Label("Price", up.UnlockButton.gameObject);
        // The glow starts hidden.
        up.Glow = Off(B.Sprite("Glow", go).gameObject);
        up.PopUp = popup;
        // Without a popup there is nothing to show, so no info button is added.
        if (popup != null)
        {
            B.OnClick(B.Button("InfoButton", go), up, nameof(up.OnClickInfo));
        }
    }

    /// <summary>
    /// This deactivates the object and returns it, so the result can be assigned in the same
    /// expression.
    /// </summary>
    private static GameObject Off(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    // ---- assets ----

    public static void RegisterAssets()
    {
        // A shop picture per weapon and shield, by name without "ITEM_" (ShopItems.GetWeaponTexture).
        foreach (ShopItemDesc item in Serialization.DeserialiseFromTextAsset<List<ShopItemDesc>>(Resources.Load<TextAsset>("ShopItems")))
        {
            // Spells get no picture here. Only weapons and shields do.
            if (item.Type != ShopItemType.Spell)
            {
                // Substring(5) removes the five-character "ITEM_" prefix. For example, "ITEM_X"
                // registers "ItemsTextures/X". A name shorter than five characters throws
                // ArgumentOutOfRangeException.
                EngineHost.RegisterAsset("ItemsTextures/" + item.Name.Substring(5), new Texture2D(2, 2));
            }
        }

        // This sets up the row prefab that ItemsPopup loads as ItemPrefab in Build.
        PopUpItem row = B.Prefab("Prefabs/Shop/PopUpItem").AddComponent<PopUpItem>();
        row.Icon = B.Sprite("Icon", row.gameObject);
        row.ItemTexture = B.Texture("Texture", row.gameObject);
        row.ItemName = B.Label("Name", row.gameObject);
        row.ItemStats = B.Label("Stats", row.gameObject);

        // A spell card: click its BuyButton.
        ShopSpell spell = B.Prefab("Prefabs/Shop/ShopSpell").AddComponent<ShopSpell>();
        GameObject go = spell.gameObject;
        spell.Icon = B.Sprite("Icon", go);
        spell.Title = B.Label("Title", go);
        spell.ManaCost = B.Label("ManaCost", go);
        spell.Description = B.Label("Description", go);
        spell.BuyButton = B.OnClick(B.Button("BuyButton", go), spell, nameof(spell.BuyItem));
        // The price label is a child of the buy button itself, not of the card.
        spell.Price = B.Label("Price", spell.BuyButton);
        spell.Purchased = B.Sprite("Purchased", go).gameObject;
        spell.Locked = B.Node("Locked", go);
        spell.LockedText = B.Label("Text", spell.Locked);
        spell.LockIcon = B.Sprite("LockIcon", go).gameObject;

        // The shop's effects (star burst, unlock) through FxManager, which pools every effect by FX order.
        sFxPools = new List<FxPool>();
        // The loop starts after None and stops before COUNT, giving one pool per real effect. Each
        // pool's list position equals (int)fx - 1, the order FxManager indexes by.
        for (FX fx = FX.None + 1; fx < FX.COUNT; fx++)
        {
            GameObject fxGo = EngineHost.NewPrefab(fx.ToString());
            fxGo.AddComponent<MeshRenderer>();
            // Each effect is a one-second particle system that does not loop.
            fxGo.AddComponent<ParticleSystem>().loop = false;
            fxGo.GetComponent<ParticleSystem>().duration = 1f;
            // DisableFxOnEnd is set with Reparent on.
            fxGo.AddComponent<DisableFxOnEnd>().Reparent = true;
            // No instance is made in advance, and a pool holds at most 10.
            sFxPools.Add(new FxPool { Prefab = fxGo, InitialPoolSize = 0, MaxPoolSize = 10 });
        }
    }
}
