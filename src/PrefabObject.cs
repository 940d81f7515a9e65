/*
 * Records one transform's name, local position, scale and rotation together with a nesting depth.
 * It rebuilds that transform by instantiating the resource of the same name from DecorsPrefabs
 * under a given parent.
 */
using UnityEngine;
/// <summary>
/// This class contain the data of each gameObject of a level, needed to create
/// his tranform and his children
/// </summary>
public class PrefabObject
{
    /// <summary>
    /// Nesting depth, read by PrefabHierarchy.Create to choose a parent; 0 means directly under the
    /// root.
    /// </summary>
    public int Level;
    public string Name;
    public Vector3 Position;
    public Vector3 Scale;
    public Quaternion Rotation;

    private PrefabObject()
    {
    }

    public PrefabObject(Transform transform, int _level)
    {
        Name = transform.name;
        Level = _level;
        Position = transform.localPosition;
        Scale = transform.localScale;
        Rotation = transform.localRotation;
    }

    public override string ToString()
    {
        return "name: " + Name + ", level: " + Level;
    }

    public Transform Create(Transform parent)
    {
        // Name must match a prefab under a Resources/DecorsPrefabs folder; otherwise an error is
        // logged and null is returned with nothing created.
        Object ressource = Resources.Load("DecorsPrefabs/" + Name);
        if (ressource == null)
        {
            Debug.LogError("Resource " + Name + " not found!");
            return null;
        }
        GameObject go = Object.Instantiate(ressource) as GameObject;

        if (go == null)
        {
            Debug.LogError("GameObject null " + Name);
            return null;
        }

        go.name = Name;
       
        // The parent is set first, so the local values that follow are relative to it.
        go.transform.parent = parent;
        go.transform.localScale = Scale;
        go.transform.localPosition = Position;
        go.transform.localRotation = Rotation;
        return go.transform;
    }
}
