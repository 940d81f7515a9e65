/*
 * Click handler that plays a click sound and slides the spell grid out when it is open, otherwise
 * in.
 */
using UnityEngine;

public class ToggleGrid : MonoBehaviour
{

	public SpellGrid SpellGrid;

	bool mSelected = false;
	bool mReady = false;
	UISprite mSprite;

	void OnClick ()
	{
		Sound.Get.Play("GUI_Click");

		if (SpellGrid.CurrentState == global::SpellGrid.State.Open)
		{
			SpellGrid.TweenOut();
		}
		else
		{
			SpellGrid.TweenIn();
		}
	}
}
