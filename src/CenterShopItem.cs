/*
 * Spins the first child of whichever item a UICenterOnChild has centred, around the world up axis.
 * When another item becomes centred, the previously spun child is put back to the rotation it had
 * when it was taken over. Each frame, Update compares the centred object with the one it last saw.
 * On a change it restores the old child, records the new child's rotation, and pushes the item's
 * index and description into ShopMenuHandler as the current selection. Spell items are selected
 * but not spun.
 */
using UnityEngine;
using System;

public class CenterShopItem : MonoBehaviour
{
    public float RotationSpeed = 50f;
    private UICenterOnChild mCenterOnChild;
    private GameObject mCenterItem;
    private Transform mChildTransform;
    private Quaternion mDefaultRotationItem;

    void OnEnable() 
    {
        mCenterOnChild = GetComponent<UICenterOnChild>();
        if (mCenterOnChild == null ) 
        {
            Debug.LogError(GetType() + " requires " + typeof(UICenterOnChild) + " on a parent object in order to work", this);
            Destroy(this);
            return;
        }

        mCenterItem = mCenterOnChild.centeredObject;

        // Nothing is centred yet, so Update adopts the first centred item later; because
        // mCenterItem is still null then, no earlier rotation is restored.
        if ( mCenterItem == null )
            return;
        mChildTransform = mCenterItem.transform.childCount > 0 ? mCenterItem.transform.GetChild(0) : null;
        if ( mChildTransform == null )
        {
            Debug.LogWarning("No child on currentCenterItem " + mChildTransform);
            return;
        }

        mDefaultRotationItem = mChildTransform.rotation;
    }

    void Update()
    {
        if (mCenterOnChild == null)
            return;
        GameObject centerItem = mCenterOnChild.centeredObject;

        if (centerItem != mCenterItem)
        { // Center item changed
            if (centerItem == null || centerItem.transform.childCount == 0)
                return;
            Transform newChild = centerItem.transform.GetChild(0);
            if (mCenterItem != null)
            { // Not first time
                mChildTransform.rotation = mDefaultRotationItem;
            }
            mChildTransform = newChild;
            mDefaultRotationItem = newChild.rotation;

            ShopItem selectedItem = centerItem.GetComponent<ShopItem>();
            if ( selectedItem != null )
            {
                ShopMenuHandler.Get.SelectedItemIndex = selectedItem.Index;
                ShopMenuHandler.Get.SelectedItem = selectedItem.ItemDesc;
            }

            mCenterItem = centerItem;
        }

        if (ShopMenuHandler.Get.CurrentItemType != ShopItemType.Spell)
            RotateCenterItem(mChildTransform);
    }

    private void RotateCenterItem(Transform transform)
    {
        if (transform == null)
            return;
        // RotationSpeed is in degrees per second: at the default 50 and a 0.02 s frame, the child
        // turns 1 degree.
        transform.Rotate(Vector3.up, Time.deltaTime * RotationSpeed);
    }

}
