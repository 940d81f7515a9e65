/*
 * Holds a Name string marked with the ItemName attribute.
 */
using UnityEngine;

public class EditorItem : MonoBehaviour
{
	[ItemName]
	public string Name;
}
