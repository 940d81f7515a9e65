// The game's small event arguments and data types. MessageEventArgs and WWWEventArgs come with the
// asset bundle loader (stubs/Plugins/AssetBundles), which raises them.
using System;
using UnityEngine;

public class ItemEventArgs : EventArgs
{
    public Item Item { get; private set; }
    public ItemEventArgs(Item item) { Item = item; }
}

public class BoolEventArgs : EventArgs
{
    public bool Value { get; private set; }
    public BoolEventArgs(bool value) { Value = value; }
}

public class UserDataEventArgs : EventArgs
{
    public byte[] Data { get; private set; }
    public UserDataEventArgs(byte[] data) { Data = data; }
}

public delegate void TreeVisitor(Item item);

// One ground square of a level file ("x|y|z|tag"); tag 1 is frozen ground.
public struct SquareData
{
    public Vector3 Pos;
    public int Tag;
}

// One item of a level file ("x|y|z|name[|rx|ry|rz]").
public struct ItemData
{
    public string Name;
    public Vector3 Pos;
    public Vector3 Rot;
}
