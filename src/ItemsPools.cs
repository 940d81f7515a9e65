/*
 * Object pool for board pieces, keyed by item name. LevelItems supplies the prefabs, looked up by
 * prefab name. CreatePools needs Items.Get already set and pre-creates eight inactive instances
 * for every name in ItemRates. GetItemInstance hands out pooled objects or builds new ones, and
 * when a pool drops below three it sets a flag that Update turns into the CheckPools coroutine,
 * which refills every pool to three across several frames. Items come back through EnqueueItem,
 * which deactivates them and re-parents them under Game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemsPools : MonoBehaviour
{
    static ItemsPools mInstance;
    Dictionary<string, GameObject> mResources = new Dictionary<string, GameObject>();
    Dictionary<string, Queue<GameObject>> mPools = new Dictionary<string, Queue<GameObject>>();
    public List<GameObject> LevelItems;

    static int MINIMUM_POOL_SIZE = 3;
    static int INITIAL_POOL_SIZE = 8;

    /// <summary>
    /// mCheckPools requests a refill; mCheckingPools stays true while the coroutine runs, so no new
    /// request is raised until it finishes.
    /// </summary>
    private bool mCheckPools;
    bool mCheckingPools;

    public static ItemsPools Get { get { return mInstance; } }

    void Awake()
    {
        mInstance = this;

        for (int i = 0; i < LevelItems.Count; i++)
        {
            // Prefab names must be unique, as Dictionary.Add throws on a duplicate.
            mResources.Add(LevelItems[i].name, LevelItems[i]);
        }
    }


    void Update()
    {
        if (mCheckPools)
        {
            mCheckPools = false;
            mCheckingPools = true;
            StartCoroutine("CheckPools");
        }
    }

    public void CreatePools()
    {
        mPools.Clear();

        for (int i = 0; i < Items.Get.ItemRates.Count; i++)
        {
            Queue<GameObject> queue = new Queue<GameObject>();

            string itemName = Items.Get.ItemRates[i].name;
            ItemDesc desc = Items.Get.Find(itemName);

            mPools.Add(itemName, queue);

            for (int j = 0; j < INITIAL_POOL_SIZE; j++)
            {
                GameObject newItem = CreateItem(desc);
                newItem.transform.parent = Game.Get.transform;

                queue.Enqueue(newItem);
            }

        }

    }

    public GameObject GetItemInstance(ItemDesc desc)
    {
        Queue<GameObject> pool;
        mPools.TryGetValue(desc.Name, out pool);

        GameObject item = null;

        // Names absent from ItemRates have no pool, so every request for them instantiates a new
        // object and never triggers a refill.
        if (pool == null || pool.Count == 0)
        {
            item = CreateItem(desc);
        }
        else
        {
            item = pool.Dequeue();
            // A queued object that Unity has since destroyed compares equal to null and is
            // replaced by a fresh instance.
            if (item == null)
            {
                item = CreateItem(desc);
            }
        }

        // The check uses the count after the dequeue: taking an item when 3 remain leaves 2, below
        // MINIMUM_POOL_SIZE, so a refill is requested.
        if (pool != null)
        {
            if (pool.Count < MINIMUM_POOL_SIZE)
            {
                if (!mCheckingPools)
                {
                    mCheckPools = true;
                }
            }
        }

        return item;
    }

    public void EnqueueItem(Item item)
    {
        // The Item component is re-enabled before the object is deactivated, so it is enabled when
        // the object is next activated.
        item.enabled = true;
        GameObject go = item.gameObject;

        go.SetActive(false);
        go.transform.parent = Game.Get.transform;

        Queue<GameObject> pool;
        if (mPools.TryGetValue(item.Name, out pool))
        {
            pool.Enqueue(go);
        }
        else
        {
            // Items whose name has no pool are destroyed instead of kept.
            Destroy(go);
        }
    }

    IEnumerator CheckPools()
    {
        while (true)
        {
            for (int i = 0; i < Items.Get.ItemRates.Count; i++)
            {
                string name = Items.Get.ItemRates[i].name;
                ItemDesc desc = Items.Get.Find(name);

                // Indexing relies on CreatePools having made a queue for every rated name.
                Queue<GameObject> pool = mPools[name];

                while (pool.Count < MINIMUM_POOL_SIZE)
                {
                    GameObject item = CreateItem(desc);
                    item.transform.parent = Game.Get.transform;

                    pool.Enqueue(item);

                    // Creating one instance per frame spreads the instantiation cost; the outer
                    // while exits after a single pass through the break.
                    yield return null;
                }

            }

            mCheckingPools = false;
            break;
        }
    }

    private GameObject CreateItem(ItemDesc desc)
    {
        GameObject go = GetObject(desc.Prefab);

        GameObject newGo = Instantiate(go) as GameObject;
        newGo.name = desc.Name;

        // New instances start inactive, like returned ones.
        newGo.SetActive(false);

        return newGo;
    }

    private GameObject GetObject(string resourceName)
    {
        GameObject go = null;
        if (!mResources.TryGetValue(resourceName, out go))
        {
            Debug.LogError(resourceName + " not found");
        }

        return go;
    }
}
