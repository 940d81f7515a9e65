/*
 * Drives one spell button in a grid. UpdateButton loads the spell for slot Number from saved data
 * and shows or hides the slot. OnClick selects or deselects that spell through SpellManager.
 * Update recolors the button and its glow when mana readiness or selection changes. Clicks and
 * visual updates are ignored while a spell is being cast.
 */
using UnityEngine;

public class UISpell : MonoBehaviour
{
	public SpellGrid SpellGrid;
	public int Number;
    public Spell CurrentSpell { get; private set; }
    public GameObject Glow;
    bool mSelected;
    bool mReady;
    UISprite mSprite;

	void Start ()
	{
		// Starts grey to match the initial not-ready, not-selected flags, so Update recolors only
		// once mana or selection differ.
		GetComponent<UISprite>().color = Color.grey;
        mSprite = GetComponent<UISprite>();
		UpdateButton();
        transform.localPosition = Vector3.zero;
	}
	
	void OnClick ()
	{
        if (SpellManager.Get.Casting)
        {
            return;
        }

        if (Game.Get.Chouchou.Static)
        {
            return;
        }

        Sound.Get.Play("GUI_Click");

        if (SpellGrid.CurrentState == SpellGrid.State.Open)
	    {
	        SpellGrid.TweenOut();
	    }
				
		if (CurrentSpell != null)
		{
			// Clicking another spell selects this one if mana suffices; clicking the selected
			// spell, or lacking the mana, deselects instead.
			if (SpellManager.Get.SelectedSpell != CurrentSpell)
			{
			    if (Game.Get.Chouchou.Mana >= CurrentSpell.ManaCost)
			    {
					SpellManager.Get.SelectSpell(CurrentSpell);
				}
			    else
			    {
			        SpellManager.Get.DeselectedSpell(false);
			    }
			}
			else
			{
                SpellManager.Get.DeselectedSpell(false);
			}
		}
	}

    void Update ()
    {
        if (CurrentSpell == null)
        {
            return;
        }

        if (SpellManager.Get.Casting)
        {
            return;
        }

        bool selected = SpellManager.Get.SelectedSpell == CurrentSpell;
        bool ready = Game.Get.Chouchou.Mana >= CurrentSpell.ManaCost;

        // Acts only when either flag changes, so colors and the glow are not reset every frame.
        if (ready != mReady || selected != mSelected)
        {
            mReady = ready;
            mSelected = selected;

            Glow.SetActive(false);

            if (selected)
            {
                if (ready)
                {
                    mSprite.color = Color.white;
                    Glow.SetActive(true);
                }
                else
                {
                    // A selected spell that can no longer be afforded is deselected; the next
                    // frame sees it unselected and turns the button grey.
                    SpellManager.Get.DeselectedSpell(false);
                }
            }
            else if (ready)
            {
                mSprite.color = Color.white;
            }
            else
            {
                mSprite.color = Color.grey;
            }
        }
    }

	public void UpdateButton ()
	{
		string key = ChouchouData.Get.GetSpell(Number);
		CurrentSpell = SpellManager.Get.Find(key);
		
		if (CurrentSpell != null)
		{
		    mSprite.spriteName = ShopItems.Get.FindSpell(CurrentSpell.Name.ToString()).Prefab;
            mSprite.MakePixelPerfect();
		    mSprite.alpha = 1f;
		    transform.parent.gameObject.SetActive(true);
		}
		else
		{
            // Alpha 3/255 keeps the sprite almost invisible while its parent slot is also
            // deactivated.
            mSprite.alpha = 3f/255f;
		    Glow.SetActive(false);
		    transform.parent.gameObject.SetActive(false);
		}
	}
}
