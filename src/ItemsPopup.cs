/*
 * Fills a popup with the shop's weapons or shields. Show creates one row per ShopItemDesc under
 * the grid and fills its icon, texture, stat range and localized name, then activates the popup,
 * repositions the grid and resets the scroll bar. Close destroys the rows through Clear, so the
 * next Show starts from an empty grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemsPopup : MonoBehaviour
{
	public GameObject ItemPrefab;
	public UIGrid Grid;
	public UIProgressBar ProgressBar;

	private List<GameObject> mItems = new List<GameObject>();

	public void Show(ShopItemType type)
    {
		List<ShopItemDesc> itemList = GetItemList(type);

		for (int i = 0; i < itemList.Count; ++i)
        {
			ShopItemDesc item = itemList[i];
			GameObject go = (GameObject)Instantiate(ItemPrefab);
			go.name = item.Name;
			go.transform.parent = Grid.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			// Kept so Clear can destroy exactly the rows this popup created.
			mItems.Add(go);

			PopUpItem popupItem = go.GetComponent<PopUpItem>();
			
			// Any type other than Weapon gets the shield sprite, texture and defense stats.
			if (type == ShopItemType.Weapon)
			{
				popupItem.Icon.spriteName = "Sword";
				popupItem.ItemTexture.mainTexture = ShopItems.Get.GetWeaponTexture(i);
				// Shows the stat range between the values returned for second arguments 0 and 5,
				// as "low - high".
				popupItem.ItemStats.text = string.Format("{0} - {1}", ChouchouData.GetAttack(item, 0), ChouchouData.GetAttack(item, 5));
			}
			else
			{
				popupItem.Icon.spriteName = "Shield";
				popupItem.ItemTexture.mainTexture = ShopItems.Get.GetShieldTexture(i);
				popupItem.ItemStats.text = string.Format("{0} - {1}", ChouchouData.GetDefense(item, 0), ChouchouData.GetDefense(item, 5));
			}

			popupItem.ItemName.text = TextManager.Get.RequestText(item.Name);
        }

        gameObject.SetActive(true);
        // Runs after every row is parented and the popup is active, so the layout includes all
        // items.
        Grid.Reposition();
        ProgressBar.value = 0f;
    }

    public void Close()
    {
        Sound.Get.Play("GUI_Back");
        Clear();
        gameObject.SetActive(false);
    }

	private void Clear()
    {
        for (int i = 0; i < mItems.Count; ++i)
        {
            Destroy(mItems[i]);
        }
        mItems.Clear();
    }

	private List<ShopItemDesc> GetItemList(ShopItemType type)
    {
		if (type == ShopItemType.Weapon)
        {
			return ShopItems.Get.Weapons;
		}
		else if (type == ShopItemType.Shield)
        {
			return ShopItems.Get.Shields;
		}

		// Types other than Weapon and Shield get no list.
		Debug.LogError("Unexpected item type");
		return null;
	}
}
