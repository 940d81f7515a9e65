/*
 * Plain singleton holding the item catalogue, deserialised from the items text resource on the
 * first access to Get. Load fills ItemList and rebuilds the name-to-index map used by Find.
 * GetRandom picks a name from a weighted list and resolves it through Find.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ItemsData
{
    static ItemsData sInstance;
    Dictionary<string, int> mItemIndices = new Dictionary<string, int>();

    public List<ItemDesc> ItemList;
    public List<string> ItemNames = new List<string>();

    public static ItemsData Get
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new ItemsData();
                sInstance.Load();
            }
            return sInstance;
        }
    }

    public void Load()
    {
        TextAsset res = Resources.Load<TextAsset>("items");
        if (res == null)
        {
            Debug.LogError("itemsText.xml not found");
        }

        ItemList = Serialization.DeserialiseFromTextAsset<List<ItemDesc>>(res);

        ItemNames.Clear();
        mItemIndices.Clear();
        // Names must be unique, because Dictionary.Add throws on a duplicate key and that aborts
        // the load.
        for (int i = 0; i < ItemList.Count; i++)
        {
            mItemIndices.Add(ItemList[i].Name, i);
            ItemNames.Add(ItemList[i].Name);
        }
    }

    public void Save()
    {
        Serialization.ToFile<List<ItemDesc>>(ItemList, "Assets/Resources/items.xml");
    }

    public ItemDesc Find(string name)
    {
        int index;
        if (mItemIndices.TryGetValue(name, out index))
        {
            return ItemList[index];
        }

        Debug.LogError("Item '" + name + "' not found");
        // Unknown names log an error and yield null, so callers receive null rather than an
        // exception.
        return null;
    }

    public ItemDesc GetRandom(List<ItemRate> itemRates)
    {
        float weight = 0;
        string itemName = string.Empty;
        // Single-pass weighted choice: each entry replaces the current pick with probability
        // weight divided by the running total. With weights 1 and 3, the first entry is always
        // taken. The second replaces it when the draw in [0,4] is at least 1, three times in four,
        // giving 25% and 75%.
        foreach (ItemRate item in itemRates)
        {
            var range = Random.Range(0f, weight + item.weight);
            if (range >= weight)
            {
                itemName = item.name;
            }
            weight += item.weight;
        }

        return Find(itemName);
    }


}
