/*
 * Builds one horizontally scrolling shop row for a single ShopItemType and keeps it centred on the
 * item the player has equipped. Start loads the row's container prefab from Resources by the
 * type's name, filters the global shop list down to that type, and creates one container per
 * unlocked item. Each item's equipment model is placed under the container's "Scale" child.
 * Centring is deferred: Show and Refresh only store the name to centre on and raise mRefresh, and
 * the next Update performs the move and clears both.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class GenerateShopPanel : MonoBehaviour
{
    public ShopItemType ItemType;

    private UICenterOnChild mCenterOnChild;
	private UIGrid mUIGrid;
    private UIScrollView mScroll;
    private ScaleOnCenter mScaleCenter;
    private List<ShopItemDesc> mShopItemsList = new List<ShopItemDesc>();
    private List<ShopItemDesc> mItemsList = new List<ShopItemDesc>();
    /// <summary>
    /// mRefresh and mNameCenterShopItem together form a pending request that Update consumes once;
    /// an empty name means centre on the first child.
    /// </summary>
    private bool mRefresh = false; // refreash the center of the shop		
	private string mNameCenterShopItem = "";

    private GameObject mContainerResource;

	#region UnityMethod
	void Awake() 
	{
		mUIGrid = transform.GetComponent<UIGrid>();
		if (mUIGrid == null) 
		{
			Debug.LogError("No UIGrid on " + transform.name);
			Destroy(this);
		}
		
		mCenterOnChild = transform.GetComponent<UICenterOnChild>();
		if (mCenterOnChild == null) 
		{
			Debug.LogError("No UICenter in child on " + transform.name);
			Destroy(this);
		}
		
        mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (mScroll == null)
		{
			Debug.LogError("No UIScrollView in parent on " + transform.name);
			Destroy(this);
		}

        mScaleCenter = transform.GetComponent<ScaleOnCenter>();
	}
	
	void Start()
	{
        mContainerResource = Resources.Load("Prefabs/Shop/" + ItemType) as GameObject;

        LoadShopItems();
	}
	
	void Update()
	{
		if (mRefresh) {
			CenterOn(mNameCenterShopItem);
			mRefresh = false;
			mNameCenterShopItem = "";
		}
	}
	#endregion
	
    public void Refresh()
    {
		if (transform.childCount > 0)
		{
			mNameCenterShopItem = GetItem();
			mRefresh = true;
		}
    }

    #region Privates

    void LoadShopItems()
    {		
		mShopItemsList = ShopItems.Get.ShopItemList;
		
        if ( mShopItemsList == null || mShopItemsList.Count==0)
            return;

        foreach (ShopItemDesc itemDesc in mShopItemsList)
            if (itemDesc.Type == ItemType)
                mItemsList.Add(itemDesc);
        Show();
    }

	private void Show()
	{
		Clear();
		
		CreateContainer(mItemsList);

        if (transform.childCount > 0)
        {
            mNameCenterShopItem = GetItem();
            mRefresh = true;
        }
        mScaleCenter.Init();
	}
	
	private void Clear()
	{
		foreach (Transform child in transform)
		{
			Destroy(child.gameObject);
		}
		
		// Destroy only takes effect at the end of the frame, so the children are also detached
		// immediately; childCount and GetChild(0) in Show and CenterOn then see only the newly
		// created containers.
		transform.DetachChildren();
	}

	private void CenterOn(string nameShopItem = "")
	{
		ShopItem curItem = null;

		if (nameShopItem == string.Empty)
		{ // No ShopItem defined, center on the first one
            CenterOnPos(transform.GetChild(0));
			return;
        }

		foreach (Transform child in transform)
		{
			curItem = child.GetComponent<ShopItem>();
			if (curItem != null && curItem.ItemDesc.Name == nameShopItem)
			{
                CenterOnPos(curItem.transform);
                ShopMenuHandler.Get.SelectedItem = curItem.ItemDesc;
				return;
			}
		}
	}

    /// <summary>
    /// Moves the grid to a fixed local offset, stops the scroll spring, and shifts the parent
    /// panel's clip offset and position so the target sits in the middle. It then lets the
    /// UICenterOnChild on the parent's first child finish the centring. For a target at local (300,
    /// 0), the clip offset becomes (300, 0) and the parent moves to x = -300.
    /// </summary>
    private void CenterOnPos(Transform targetItem)
    {
        // To center on object due to NGUI issue
        Vector3 targetPos = targetItem.localPosition;
        Transform parent = transform.parent;
        UICenterOnChild centerOnChild = parent.GetChild(0).GetComponent<UICenterOnChild>();

        transform.localPosition = new Vector3(0, 120, 0);
        parent.GetComponent<UIScrollView>().DisableSpring();
        parent.GetComponent<UIPanel>().clipOffset = new Vector2(targetPos.x, targetPos.y);
        parent.localPosition = new Vector3(-targetPos.x, parent.localPosition.y, 0);
        centerOnChild.CenterOn(targetItem);
    }
	private void CreateContainer(List<ShopItemDesc> shopItemsList)
	{
        int count = 0;
		foreach (ShopItemDesc itemDesc in shopItemsList)
		{
			if (itemDesc.GameplayLocked && !ChouchouData.Get.HasItem(itemDesc.Name))
			{ // if this item is locked, we don't load it
			    continue;
			}

            GameObject newItem = (GameObject)Instantiate(mContainerResource);
			SetParent(newItem, transform);

            // Positions use the count of containers actually created, not the list index, so
            // skipped locked items leave no gaps: the third shown item sits at 2 * cellWidth.
            newItem.transform.localPosition = new Vector3(count * mUIGrid.cellWidth, 0, 0);
			ShopItem shopItem = newItem.GetComponent<ShopItem>();
			if (shopItem != null)
			{
				// Index is the position in this row, while ShopItemsIndex is the position in the
				// global ShopItems list; once a locked item is skipped, the two differ.
				shopItem.Index = count;
				shopItem.ShopItemsIndex = ShopItems.Get.ShopItemList.IndexOf(itemDesc);
                shopItem.Init(itemDesc);
			}
			
			Transform scale = newItem.transform.FindChild("Scale");
			
			GameObject prefWeap = Instantiate(Resources.Load("EquipmentsPrefabs/" + itemDesc.Prefab)) as GameObject;
            SetParent(prefWeap, scale);
			prefWeap.transform.localPosition = Vector3.zero;
			
			count++;
		}
	}
	
	private void SetParent(GameObject obj, Transform parent)
	{
		Vector3 position = obj.transform.position;
		Quaternion rotation = obj.transform.rotation;
		Vector3 scale = obj.transform.localScale;

	    obj.transform.parent = parent;
		
		obj.transform.localPosition = position;
		obj.transform.localRotation = rotation;
		obj.transform.localScale = scale;

		obj.layer = parent.gameObject.layer;
	}

	private string GetItem()
	{
        switch (ItemType)
        {
            case ShopItemType.Weapon:
                return ShopItems.Get.GetCurrentWeapon().Name;
            case ShopItemType.Shield:
                return ShopItems.Get.GetCurrentShield().Name;
            case ShopItemType.Spell:
                return ChouchouData.Get.Data.Spells[0];
            default:
                Debug.LogWarning("Error: type " + ItemType + " does not exist");
                return string.Empty;
        }
	}

    #endregion
}
