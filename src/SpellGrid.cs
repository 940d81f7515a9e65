/*
 * Spell is the data for one spell; Desc is left out of XML and is attached at runtime. SpellGrid
 * is a slide-in spell book. TweenIn enables its colliders, slides the content left, rebuilds the
 * list from owned spells, and pauses the game when the slide ends. TweenOut and a click reverse
 * this and resume the game. UpdateCategory rebuilds the buttons filtered by the first ticked
 * toggle. OnClickSpell rewrites the player's equipped spell names, and equipped buttons are
 * outlined in green.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Spell
{
	public SpellName Name;
    public int Value;
    public int ManaCost;
    public int Range;
    public List<ItemType> Targets;
    public FX TrailingEffect;
    public FX TargetEffect;
    public bool EffectOnGround;
    public SpellType Type;

	[System.Xml.Serialization.XmlIgnore]
	public ShopItemDesc Desc;
}

public class SpellGrid : MonoBehaviour 
{
	public enum State
	{
		Closed,
		Open,
	}
	
	public UIGrid Grid;
	public List<UISpell> SelectSpellButtons;
	public UILabel SpellName;
	public UILabel SpellDesc;
	public List<UIToggle> Categories;
	
	public GameObject BuyButton;
	public UILabel PriceLabel;

	public UILabel ManaCost;
	public GameObject ManaCostSprite;
	public GameObject EquippedSprite;

	public GameObject RequirementsPanel;
	public UILabel RequirementsLabel;
	
	public State CurrentState { get; private set; }

	public bool CanAfford { get; private set; }
	public bool Locked { get; private set; }
	public bool HasItem { get; private set; }
	public bool Equipped { get; private set; }
	public bool CanUnlock { get; private set; }
	
	/// <summary>
	/// Slide distance in local units. TweenIn subtracts it and TweenOut adds it, so the two calls
	/// must alternate or the content drifts.
	/// </summary>
	private static float WIDTH = 767.0f;
	
	private List<Spell> mSpells = new List<Spell>();
	private List<InGameSpell> mSpellButtons = new List<InGameSpell>();
	private Spell mCurrentSpell;
	private Collider[] mColliders = new Collider[2];

	private GameObject mSpellResource;
	private Transform mBookContent;
	
	void Start () 
	{
		mBookContent = transform.GetChild(0);
		CurrentState = State.Closed;
		// Replaces the preset array with every BoxCollider on this object.
		mColliders = GetComponents<BoxCollider>();
		EnableColliders(false);
	}

	void OnClick()
	{
		Game.Get.Resume();
		TweenOut();
	}
	
	public void FillGrid()
	{
		mSpells.Clear();
		
		foreach (ShopItemDesc item in ShopItems.Get.Spells)
		{
			if (item.Type != ShopItemType.Spell)
			{
				continue;
			}

            // Only spells the player owns are listed.
            if (!ChouchouData.Get.HasItem(item.Name))
			{
				continue;
			}
			
			Spell spell = SpellManager.Get.Find(item.Name);
			spell.Desc = item;
			
			mSpells.Add(spell);
		}
		
		UpdateCategory();
		
		if (mSpells.Count > 0)
		{
			// The last owned spell is shown first in the detail labels.
			SelectSpell(mSpells[mSpells.Count - 1]);
		}
		else
		{
			SelectSpell(null);
		}
	}
	
	public void UpdateCategory()
	{
		SpellType type = GetSpellType();
		
		Clear();

		foreach (Spell s in mSpells)
		{
			// With no category ticked, every spell is shown.
			if (type == SpellType.None || s.Type == type)
			{
				CreateInGameSpell(s);
			}
		}
		
		Grid.repositionNow = true;
		UpdateSelection();
	}
	
	public void TweenIn()
	{
		EnableColliders(true);
		CurrentState = State.Open;

	    // The oncomplete callback calls TweenedIn after 0.1 s, so the game pauses only once the
	    // book is fully in.
	    iTween.MoveTo(mBookContent.gameObject,
                      iTween.Hash("position", mBookContent.localPosition + WIDTH * Vector3.left, "islocal", true,
                                  "time", 0.1f, "oncomplete", "TweenedIn", "oncompletetarget", gameObject));

		SpellManager.Get.DeselectedSpell(false);
        FillGrid();

        foreach (Collider c in mColliders)
        {
            c.enabled = true;
        }
	}

    private void TweenedIn()
    {
        Game.Get.Pause(true);
    }

	public void TweenOut()
	{
		Game.Get.Resume();
		EnableColliders(false);
		CurrentState = State.Closed;

	    iTween.MoveTo(mBookContent.gameObject,
                      iTween.Hash("position", mBookContent.localPosition - WIDTH * Vector3.left, "islocal", true,
                                  "time", 0.1f));

		// Unticking every category makes the next opening show all spells.
		for (int i = 0; i < Categories.Count; ++i)
		{
			Categories[i].value = false;
		}

		foreach (Collider c in mColliders)
		{
			c.enabled = false;
		}
	}
	
	public void OnClickSpell(Spell spell)
	{
        string[] spells = ChouchouData.Get.Data.Spells;
        List<string> spellList = new List<string>();
		bool found = false;
		
		// Copies the non-empty equipped names except the clicked one, so clicking an equipped
		// spell unequips it and empty slots are dropped.
		for (int i = 0; i < spells.Length; ++i)
		{
			if(spells[i] != spell.Desc.Name)
			{
				if (string.IsNullOrEmpty(spells[i]))
				{
					continue;
				}
				
				spellList.Add(spells[i]);
			}
			else
			{
				found = true;
			}
		}
		
		if (found == false)
		{
			// A new spell goes to the front. With A to E equipped, clicking F gives F, B, C, D, E;
			// with A, B, C equipped, it gives F, A, B, C.
			if (spellList.Count > 4)
			{
				spellList[0] = spell.Desc.Name;
			}
			else
			{
				spellList.Insert(0, spell.Desc.Name);
			}
        }

        ChouchouData.Get.Data.Spells = spellList.ToArray();
		
		SelectSpell(spell);
		UpdateSelection();
		
		for (int i = 0; i < SelectSpellButtons.Count; ++i)
		{
            SelectSpellButtons[i].UpdateButton();
		}
	}
	
	public void SelectSpell(Spell spell)
	{
		if (spell == null)
		{
			SpellName.text = string.Empty;
			ManaCost.text = string.Empty;
			this.SpellName.text = string.Empty;
			
			ManaCostSprite.SetActive(false);
				
			return;
		}
		
		this.SpellName.text = TextManager.Get.RequestText(spell.Desc.Name);
		ManaCostSprite.SetActive(true);
		ManaCost.text = spell.ManaCost.ToString();
		UpdateSelection();
	}
	
	private void UpdateSelection()
	{
		foreach (InGameSpell sb in mSpellButtons)
		{
			// A button counts as equipped when its spell name appears in the saved array.
			bool found = (System.Array.IndexOf<string>(ChouchouData.Get.Data.Spells, sb.Spell.Desc.Name) > -1);

			if (found)
			{
				sb.UpdateOutline(true, Color.green);
			}
			else
			{
		        sb.UpdateOutline(false, Color.white);
			}
		}
	}
	
	private SpellType GetSpellType()
	{
		SpellType type = SpellType.None;
		
		for (int i = 0; i < Categories.Count; ++i)
		{
			if (Categories[i].value)
			{
				// Toggle i maps to SpellType value i + 1, and the first ticked toggle wins; with
				// none ticked, the type stays None.
				type = (SpellType)(i + 1);
				break;
			}
		}

		return type;
	}
	
	private void Clear()
	{
		mSpellButtons.Clear();
	
		foreach (Transform t in Grid.transform)
		{
			// Unity's Destroy takes effect at the end of the frame, so the old buttons are still
			// under Grid during this call.
			Destroy(t.gameObject);
		}
	}
	
	private GameObject CreateInGameSpell(Spell spell)
	{
		// The prefab comes from GetSpellResource, which loads it once and reuses it.
		GameObject button = Instantiate(GetSpellResource()) as GameObject;
		button.name = spell.Name.ToString();
        // Parenting to the grid and resetting scale and position leaves the layout to the grid's
        // reposition.
        button.transform.parent = Grid.transform;
        button.transform.localScale = Vector3.one;
        button.transform.localPosition = Vector3.zero;
		
        InGameSpell isb = button.GetComponent<InGameSpell>();
		isb.Init(this, spell);
		mSpellButtons.Add(isb);
        
		return button;
	}	
	
	private void EnableColliders(bool enable)
	{
		foreach (Collider c  in mColliders)
		{
			c.enabled = enable;
		}
	}

	private GameObject GetSpellResource()
	{
		if (mSpellResource == null)
		{
			mSpellResource = Resources.Load("Prefabs/InGameSpell") as GameObject;
		}
		return mSpellResource;
	}
}
