using UnityEngine;

public class ChestReward : MonoBehaviour {
	public ChestRewardAction Action;

	void Start() {
		EditorItem editorItem = GetComponent<EditorItem>();
		if(editorItem == null) { //If the Editor item is not there
			Debug.LogWarning(name + " has no EditorItem component");
			Destroy(gameObject);
			return;
		}

		//Check if the player opened the chest before to display it
		bool displayReward = true;
		if(Global.Get.CurrentLevel != null) {
			ChouchouData.LevelProgress level = ChouchouData.Get.FindLevelProgress(Global.Get.CurrentLevel.Number);
			if(level != null && level.OpenedChest) {
				displayReward = false;
			}
		}

		Item item;
		if(editorItem.Name == "Chest" && !displayReward) { //Replace closed chest by random bush if player already collected them
			ChestReward chest = GetComponent<ChestReward>();
			if(chest != null) {
				chest.Action = null;
			}

			Destroy(transform.gameObject);

			ItemDesc type = null;
			if (Global.Get.CurrentChapter == 2) {
				type = Items.Get.Find("BushSnow");
			} else {
				type = Items.Get.Find("Bush");
			}
				
			item = Game.Get.AddItem(type, transform.localPosition, new Vector3(), null);
		} else {
			ItemDesc i = Items.Get.Find(editorItem.Name);
			item = Game.Get.AddItem(i, transform.localPosition, Vector3.zero, gameObject);	
			IceBlock thisIceBlock = GetComponent<IceBlock>();
			if(thisIceBlock) { //Set ice state not burnable
				thisIceBlock.Init(false, true);
			}

		}

		Game.Get.ItemsByPos[Game.GetKey(item.Pos)] = item;
	}

	void OnDestroy() { //No idea why, but OnDisable is called at the victory
		if(!Game.Get.Closing && Action != null) {  //When the chest is destroyed
			Action.ExecuteAction();
		}
	}
}
