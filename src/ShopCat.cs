/*
 * Clicking plays a cat sound and pops the object to 1.1 scale, then eases it back.
 */
using UnityEngine;

public class ShopCat : MonoBehaviour
{
	private void OnClick()
	{
		Sound.Get.Play("SFX_Simlish_Cat_Short");
		base.transform.localScale = 1.1f * Vector3.one;
		TweenScale.Begin(base.gameObject, 0.3f, Vector3.one);
	}
}
