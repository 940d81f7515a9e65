/*
 * Tree of Item nodes in which each node records its item's world position when the node is built
 * and does not follow later moves. Traverse visits depth first, each parent before its children,
 * and ToList returns the items in that same order.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemNode
{
    private Item                mData;
    private Vector3             mPosition;
    private List<ItemNode>      mChildren;

    public ItemNode(Item data)
    {
        mData       = data;
        mPosition   = data.transform.position;
        mChildren   = new List<ItemNode>();
    }

    public Item                 Data
    {
        get { return mData;}
    }

    public Vector3              Position
    {
        get { return mPosition;}
    }

    public List<ItemNode>       Children
    {
        get { return mChildren; }
    }

    public void AddNode(ItemNode node)
    {
        mChildren.Add(node);
    }

    public void Traverse(TreeVisitor visitor)
    {
        visitor.Invoke(mData);
        foreach (var child in mChildren)
        {
            child.Traverse(visitor);
        }
    }

    public void Clear()
    {
        // Drops only the direct children, and this node keeps its own item.
        mChildren.Clear();
    }

    public List<Item> ToList()
    {
        var state       = new List<Item>();
        state.Add( mData );
        foreach ( var child in mChildren )
        {
            // Each child's list is built and then copied in, so a deep item is copied once for
            // every level above it.
            state.AddRange( child.ToList() );
        }
        return state;
    }
}
