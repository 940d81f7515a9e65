/*
 * Scene-level access point to the item catalogue. The Items component keeps the weighted spawn
 * table ItemRates set in the scene and forwards loading, saving, lookup and random picks to the
 * ItemsData singleton. ItemRate pairs an item name with its relative spawn weight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class ItemRate
{
    [ItemName]
    public string name;
    public float weight;
}


[ExecuteInEditMode]
public class Items : MonoBehaviour
{
    [SerializeField]
    static public string[] sItemNames
    {
        get
        {
            // Builds a new array from the loaded catalogue names on each read.
            return ItemsData.Get.ItemNames.ToArray();
        }
    }

    public bool LoadFromFile;
    public bool SaveToFile;
    public List<ItemDesc> ItemList;
    public List<ItemRate> ItemRates;

    static Items sInstance;
    public static Items Get { get { return sInstance; } }

    void Awake()
    {
        sInstance = this;

        Load();

        // CreatePools and the parameterless GetRandom draw from ItemRates, so an empty table
        // leaves nothing to spawn or pool.
        if (ItemRates.Count == 0)
        {
            Debug.LogError("ItemRates is empty, fill in Map gameobject, Items component");
        }
    }

    public void Load()
    {
        ItemsData.Get.Load();
        ItemList = ItemsData.Get.ItemList;
    }

    public void Save()
    {
        ItemsData.Get.Save();
    }

    public ItemDesc Find(string name)
    {
        return ItemsData.Get.Find(name);
    }

    public ItemDesc GetRandom()
    {
        return ItemsData.Get.GetRandom(ItemRates);
    }

    public ItemDesc GetRandom(List<ItemRate> itemRates)
    {
        return ItemsData.Get.GetRandom(itemRates);
    }

}
