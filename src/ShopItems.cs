/*
 * Loads the item catalogue from the ShopItems text asset in Resources when the singleton wakes. It
 * sorts the entries by Type into weapons, shields and, for any other type, spells. Weapons and
 * shields are found by list index, the form stored in ChouchouData, and spells by name; an index
 * out of range throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ShopItemDesc
{
	public string Name;

	public ShopItemType Type;

	public string Desc;

	public int Bonus;

	public int StatRequirement;

	public bool GameplayLocked;

	public string Prefab;

	public int Price;

	public Color TrailColor;
}
public class ShopItems : MonoBehaviour
{
	public List<ShopItemDesc> Weapons;

	public List<ShopItemDesc> Shields;

	public List<ShopItemDesc> Spells;

	public List<ShopItemDesc> ShopItemList { get; private set; }

	private static ShopItems sInstance;

	public static ShopItems Get
	{
		get
		{
			return sInstance;
		}
	}

	private void Awake()
	{
		sInstance = this;
		Load();
	}

	public ShopItemDesc FindWeapon(int index)
	{
		return Weapons[index];
	}

	public ShopItemDesc FindShield(int index)
	{
		return Shields[index];
	}

	public ShopItemDesc GetCurrentWeapon()
	{
		return FindWeapon(ChouchouData.Get.Data.Weapon);
	}

	public ShopItemDesc GetCurrentShield()
	{
		return FindShield(ChouchouData.Get.Data.Shield);
	}

	public ShopItemDesc FindSpell(string name)
	{
		// Returns null when no spell has that name.
		return Spells.Find((ShopItemDesc x) => x.Name == name);
	}

	public Texture2D GetWeaponTexture(int index)
	{
		ShopItemDesc shopItemDesc = FindWeapon(index);
		// The texture name is Name without its first five characters, so a Name shorter than five
		// characters throws.
		string textureName = shopItemDesc.Name.Substring(5, shopItemDesc.Name.Length - 5);
		// Instantiate gives the caller a new copy of the loaded texture.
		UnityEngine.Object asset = Resources.Load("ItemsTextures/" + textureName);
		Texture2D texture = asset ? UnityEngine.Object.Instantiate(asset) as Texture2D : null;
		if (!texture)
		{
			Debug.LogError("No texture with name " + textureName + " in ItemsTextures");
			return null;
		}
		return texture;
	}

	public Texture2D GetShieldTexture(int index)
	{
		ShopItemDesc shopItemDesc = FindShield(index);
		string textureName = shopItemDesc.Name.Substring(5, shopItemDesc.Name.Length - 5);
		UnityEngine.Object asset = Resources.Load("ItemsTextures/" + textureName);
		Texture2D texture = asset ? UnityEngine.Object.Instantiate(asset) as Texture2D : null;
		if (!texture)
		{
			Debug.LogError("No texture with name " + textureName + " in ItemsTextures");
			return null;
		}
		return texture;
	}

	private void Load()
	{
		TextAsset textAsset = Resources.Load<TextAsset>("ShopItems");
		if (textAsset == null)
		{
			Debug.LogError("ShopItems.xml not found");
		}
		List<ShopItemDesc> list = ShopItemList = Serialization.DeserialiseFromTextAsset<List<ShopItemDesc>>(textAsset);
		// Entries are appended after whatever the lists already hold, so the lists must be
		// non-null before Awake.
		for (int i = 0; i < list.Count; i++)
		{
			ShopItemDesc shopItemDesc = list[i];
			if (shopItemDesc.Type == ShopItemType.Weapon)
			{
				Weapons.Add(shopItemDesc);
			}
			else if (shopItemDesc.Type == ShopItemType.Shield)
			{
				Shields.Add(shopItemDesc);
			}
			else
			{
				Spells.Add(shopItemDesc);
			}
		}
	}
}
