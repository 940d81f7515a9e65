/*
 * Box marker that spawns a random item on the grid cell below it when ExecuteAction is called and
 * that cell is empty. Items whose name contains "Iced" also get an IceBlock.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(BoxCollider))]
public class Generator : MonoBehaviour
{
    public List<ItemRate> ItemRates;

    /// <summary>
    /// Grid position taken from localPosition x and z, so Pos.y holds the z coordinate.
    /// </summary>
    protected Vector2 Pos;

    protected void Awake()
    {
        MeshRenderer renderer = GetComponent<MeshRenderer>();
        if (renderer != null)
            Destroy(renderer);

        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter != null)
            Destroy(filter);
                
        Pos = new Vector2(transform.localPosition.x, transform.localPosition.z);

        // Only one Generator per object is kept. Any extra one logs an error and removes itself.
        if (GetComponents<Generator>().Length > 1)
        {
            Debug.LogError("Multiple Generator component on gameobject " + name +
                                       " at pos " + transform.localPosition, this);
            Destroy(this);
        }
    }

    public void ExecuteAction()
    {
        // Nothing spawns if an item already occupies the cell below, so repeated calls never stack
        // items.
        if (!Game.Get.ItemsByPos.ContainsKey(Game.GetKey(Pos + Game.Down)))
        {
            ItemDesc item = GetRandomItemDesc();
            Item newItem = Game.Get.AddItem(item, transform.localPosition);
            newItem.SetPos(Pos + Game.Down);

            if (item.Name.Contains("Iced"))
            {
                IceBlock iceBlock = newItem.gameObject.AddComponent<IceBlock>();
                if (iceBlock)
                {
                    iceBlock.Init(false, true);                                        
                }
            }
        }
    }

    private ItemDesc GetRandomItemDesc()
    {
        // Uses the weighted ItemRates list when it has entries, otherwise any item.
        if (ItemRates.Count > 0)
            return Items.Get.GetRandom(ItemRates);
        else
            return Items.Get.GetRandom();
    }
}
