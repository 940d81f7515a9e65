/*
 * Spell button in a scrolling grid. Init sets its sprite from the spell's Prefab name and stores
 * the owning SpellGrid. Clicks play a sound and pass the spell to that grid, and drag end snaps
 * the grandparent scroll view back within bounds.
 */
using UnityEngine;

public class InGameSpell : MonoBehaviour {

	public UISprite SpellSprite;
	public UISprite Outline;
	public GameObject Lock;
	SpellGrid mSpellGrid;
	UIScrollView mScrollView;
    
	public Spell Spell { get; private set; }

	void Start () {
		mScrollView = transform.parent.parent.GetComponent<UIScrollView>();
	}
	
	void OnClick () {
		Sound.Get.Play("GUI_Click");
		mSpellGrid.OnClickSpell(Spell);
	}

	void OnDragEnd () {
		if (mScrollView != null) {
			mScrollView.RestrictWithinBounds(false, true, false);
		}
	}

	public void Init (SpellGrid grid, Spell spell) {
		SpellSprite.spriteName = spell.Desc.Prefab;
		mSpellGrid = grid;
		Spell = spell;
	}

	public void UpdateOutline (bool active, Color color) {
		Outline.gameObject.SetActive(active);
		Outline.color = color;
	}
}
