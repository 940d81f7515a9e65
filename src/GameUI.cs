/*
 * Singleton for the in-game HUD. Awake stores the instance that Get returns, and other code calls
 * it to show or hide the HUD and the spell panel, and to spawn floating text above the character
 * or a given transform. It also places a pointing hand and a direction arrow. Floating texts are
 * made from a prefab chosen by Icon and set up through their FadingText component. The hand and
 * arrow animations are set by rewriting their TweenPosition endpoints just before they are
 * activated.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameUI : MonoBehaviour
{
	/// <summary>
	/// Every value after None maps to TargetUI[value - 1], so TargetUI must follow this order: HP
	/// at index 0, Coin at 1, and so on up to Chouchou at 8.
	/// </summary>
	public enum UITarget { None, HP, Coin, Attack, Defense, Mana, FirstSpell, SpellsToggle, Ultimate, Chouchou }

	/// <summary>
	/// Local-space offsets for where the hand and arrow tweens start or end.
	/// </summary>
	private static int DISTANCE_ANIMATION_HAND = 50;
	private static int DISTANCE_ANIMATION_ARROW = 280;

	public GameObject Spells;
	public GameObject SpellsToggle;

	public GameObject Hand;
	public GameObject Arrow;
	public GameObject ChestOpacity;

	public GameObject LowHealthVignetting;

	public SpellGrid SpellGrid;

	public List<Transform> TargetUI;

	public GameObject FadingText;
	public GameObject FadingTextXP;
	public GameObject FadingTextAttack;
	public GameObject FadingTextDefense;
	public GameObject FadingTextMana;
	public GameObject FadingTextCoin;

	private static GameUI sInstance;

	public enum Icon { None, XP, Mana, Attack, Defense, Coin }
	private static Color TEXT_COLOR_XP = new Color(0.4509804f, 0.92156863f, 0.9372549f);
	private static Color LEVELUP_COLOR = new Color(1f, 0.9764706f, 0.49411765f, 1f);

	public static GameUI Get
	{
		get { return sInstance; }
	}

	private void Awake()
	{
		sInstance = this;
	}

    public void Show(bool show = true)
    {
        gameObject.SetActive(show);
    }

    public void ShowSpells(bool show = true)
    {
        // A Game flag can keep each panel hidden even when show is true; show false always hides
        // both.
        Spells.SetActive(show && !Game.Get.HideSpells);
        SpellsToggle.SetActive(show && !Game.Get.HideSpellsToggle);
    }

	public void ShowLevelUp()
	{
		GameObject text = (GameObject)Instantiate(FadingText);
		// Spawned two world units above the character.
		text.transform.position = Game.Get.Chouchou.transform.position + 2f * Vector3.up;

		text.GetComponent<FadingText>().Init(TextManager.Get.RequestText("LEVELUP_LABEL"), LEVELUP_COLOR);
		text.transform.localScale = 0.8f * Vector3.one;
		// The child's own scale is multiplied by 2.5 on top of the 0.8 parent scale, so it ends up
		// twice its prefab size.
		text.transform.GetChild(0).localScale *= 2.5f;
	}

	public void ShowFadingText(int value, Icon icon, float scale = 1f, Transform target = null)
	{
		bool showSign = true;
		Color textColor = Color.white;
		GameObject prefab;
		switch (icon)
		{
			case Icon.Attack:
				prefab = FadingTextAttack;
			break;

			case Icon.Defense:
				prefab = FadingTextDefense;
			break;

			case Icon.Mana:
				prefab = FadingTextMana;
			break;

			case Icon.XP:
				textColor = TEXT_COLOR_XP;
				prefab = FadingTextXP;
			break;

			case Icon.Coin:
				prefab = FadingTextCoin;
			break;

			// Covers Icon.None: plain prefab, red text and no plus or minus sign.
			default:
				textColor = Color.red;
				showSign = false;
				prefab = FadingText;
			break;
		}

		GameObject text = (GameObject)Instantiate(prefab);
		// Without a target the text appears above the character.
		if(target == null)
		{
			target = Game.Get.Chouchou.transform;
		}
		text.transform.localScale = scale * Vector3.one;
		text.transform.position = target.position + 2f * Vector3.up;
		text.GetComponent<FadingText>().Init(value, textColor, showSign);
	}

	public void SetHandTarget(UITarget target, bool leftToRight = false)
	{
		if (target == UITarget.None)
		{
			ShowHand(false);
			return;
		}

		// For example, UITarget.Mana (5) places the hand at TargetUI[4].
		Hand.transform.position = TargetUI[(int)target - 1].position;
		ShowHand(true, leftToRight);
	}

	public void ShowHand(bool show, bool leftToRight = false)
	{
		TweenPosition tweenPos = Hand.GetComponent<TweenPosition>();

		// The hand's current local position becomes the tween end. The start is 50 units to the
		// left (hand rotated 270°) or 50 units below, so the hand moves toward the target.
		var to = Hand.transform.localPosition;
		tweenPos.to = to;
		if (leftToRight)
		{
			Hand.transform.localRotation = Quaternion.Euler(270f * Vector3.forward);
			to.x -= DISTANCE_ANIMATION_HAND;
		}
		else
		{
			Hand.transform.localRotation = Quaternion.identity;
			to.y -= DISTANCE_ANIMATION_HAND;
		}

		tweenPos.from = to;

		// Even when hiding, the tween endpoints and rotation are rewritten first.
		Hand.SetActive(show);
	}

	public void SetArrowDirection(Vector2 direction)
	{
		// The tween runs from the current position to 280 units in the chosen direction. The
		// rotation is reset first, so Rotate gives an absolute angle, and any vector other than
		// Left, Down or Right counts as up with no rotation.
		var to = Arrow.transform.localPosition;
		Arrow.transform.rotation = Quaternion.identity;

		if (direction == Game.Left)
		{
			to.x -= DISTANCE_ANIMATION_ARROW;
			Arrow.transform.Rotate(0f, 0f, 90f);
		}
		else if (direction == Game.Down)
		{
			to.y -= DISTANCE_ANIMATION_ARROW;
			Arrow.transform.Rotate(0f, 0f, 180f);
		}
		else if (direction == Game.Right)
		{
			to.x += DISTANCE_ANIMATION_ARROW;
			Arrow.transform.Rotate(0f, 0f, -90f);
		}
		else
		{
			to.y += DISTANCE_ANIMATION_ARROW;
		}

		TweenPosition tweenPos = Arrow.GetComponent<TweenPosition>();

		// Without a TweenPosition only the rotation changes, but the arrow is still shown.
		if (tweenPos)
		{
			tweenPos.from = Arrow.transform.localPosition;
			tweenPos.to = to;
		}

		ShowDirectionArrow();
	}

	public void ShowDirectionArrow(bool show = true)
	{
		Arrow.SetActive(show);
	}
}
