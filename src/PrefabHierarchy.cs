/*
 * Save records the root's descendants in depth order with their depth. Create rebuilds such a list,
 * keeping a stack of open parents with the root at the bottom.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Turns the children of a transform into a list of PrefabObject and
/// creates them again under a transform from such a list
/// </summary>
public class PrefabHierarchy
{
    public static List<PrefabObject> Save(Transform root)
    {
        List<PrefabObject> prefabs = new List<PrefabObject>();
        SaveHierarchy(prefabs, root, 0);
        return prefabs;
    }

    public static void Create(Transform root, List<PrefabObject> prefabs)
    {
        Stack<Transform> stack = new Stack<Transform>();
        stack.Push(root);
        int lastLevel = 0;
        foreach (PrefabObject prefab in prefabs)
        {

            // Pops back to the parent for this depth while always keeping the root. For levels
            // 0,1,1,0: the first entry goes under the root, the second under the first, the third
            // pops one and goes under the first, and the fourth pops two and goes under the root.
            for (int i = 0; i < lastLevel - prefab.Level + 1 && stack.Count > 1; i++)
                stack.Pop();
            lastLevel = prefab.Level;
            Transform newParent = prefab.Create(stack.Peek());
            stack.Push(newParent);
        }
    }

    private static void SaveHierarchy(List<PrefabObject> prefabs, Transform root, int level)
    {
        foreach (Transform child in root)
        {
            prefabs.Add(new PrefabObject(child, level));
            SaveHierarchy(prefabs, child, level + 1);
        }
    }
}
