/*
 * One spell entry in the shop. It shows the spell's name, mana cost, description, price and icon,
 * plus one of three states: purchased, buyable, or locked by a mana requirement. BuyItem spends
 * gold, grants the item, refreshes the states and saves. The price label is recolored every frame
 * against the current gold.
 */
using UnityEngine;

public class ShopSpell : MonoBehaviour
{
    public GameObject BuyButton;

    public GameObject Locked;

    public GameObject Purchased;

    public GameObject LockIcon;

    public UISprite Icon;

    public UILabel Title;

    public UILabel ManaCost;

    public UILabel Description;

    public UILabel Price;

    public UILabel LockedText;

    public ShopItemDesc SpellItem { get; set; }

    public Spell Spell { get; set; }

    private void OnEnable()
    {
        // Skipped on the enable that happens during instantiation, before the grid assigns Spell;
        // the grid then calls UpdateButtons itself.
        if (Spell != null)
        {
            UpdateButtons();
        }
    }

    private void Update()
    {
        // SpellItem must be assigned before the first frame.
        UpdateLabelPriceLabel(Price, SpellItem.Price);
    }

    public void BuyItem()
    {
        int price = SpellItem.Price;
        Sound.Get.Play("GUI_Click");

        // Not enough gold, for example 80 against a price of 100, changes nothing apart from the
        // click sound.
        if (ChouchouData.Get.Data.Gold - price < 0)
        {
            return;
        }

        ChouchouData.Get.Data.Gold -= SpellItem.Price;
        ChouchouData.Get.GiveItem(SpellItem.Name);
        Sound.Get.Play("SFX_CountingCoins");
        UpdateButtons();
        ChouchouData.Get.Save();
    }

    public void UpdateButtons()
    {
        // All four state objects are cleared first, so only one state shows after the checks
        // below.
        Purchased.SetActive(false);
        BuyButton.SetActive(false);
        Locked.SetActive(false);
        LockIcon.SetActive(false);

        bool unlocked = ChouchouData.Get.HasItem(SpellItem.Name);
        int mana = ChouchouData.Get.GetMana();
        bool lackingStatRequirement = mana < SpellItem.StatRequirement;

        string title = TextManager.Get.RequestText(SpellItem.Name);
        string manaCost = string.Format(TextManager.Get.RequestText("MANA_COST"), Spell.ManaCost);

        Title.text = title;
        ManaCost.text = manaCost;
        Description.text = TextManager.Get.RequestText(SpellItem.Desc);
        Price.text = SpellItem.Price.ToString();
        Icon.spriteName = SpellItem.Prefab;

        if (unlocked)
        {
            Purchased.SetActive(true);
        }
        else if (!lackingStatRequirement)
        {
            BuyButton.SetActive(true);
        }
        else
        {
            LockIcon.SetActive(true);
            Locked.SetActive(true);
            LockedText.text = string.Format(TextManager.Get.RequestText("STAT_REQUIREMENT"), SpellItem.StatRequirement, TextManager.Get.RequestText("MANA_LABEL"));
        }
    }

    private void UpdateLabelPriceLabel(UILabel label, int price)
    {
        label.text = price.ToString();
        
        if (ChouchouData.Get.Data.Gold >= price)
        {
            label.color = Color.white;
        }
        else
        {
            label.color = Color.red;
        }
    }
}
