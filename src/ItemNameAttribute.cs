/*
 * Marker attribute with no members, built on Unity's PropertyAttribute.
 */
using UnityEngine;

public class ItemNameAttribute : PropertyAttribute {
}
