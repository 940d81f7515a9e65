/*
 * Writes the current level number into the attached UILabel using the localized format text.
 */
using UnityEngine;

public class CurrentLevel : MonoBehaviour {

	void Start() {
		if(Global.Get.CurrentLevel != null) {
			GetComponent<UILabel>().text = string.Format(TextManager.Get.RequestText("SHOP_CHOUCHOU_LEVEL"), Global.Get.CurrentLevel.Number.ToString());
		}
	}
}
