using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TutorialMessage {
	public string TextId;
	public MessageBox.Icon Icon;
	public GameUI.UITarget TargetUI;
	public bool InvertIcon;
	public bool LeftToRight = false;
}

public class TutorialAction : TriggerAction {

	public bool UseCurrentCamPos;
	public List<TutorialMessage> Messages;
	public List<Vector2> Directions; //Action can be done by any direction listed here
	public bool ShowUI;

	/// <summary>
	/// Tiles to highlight in the rendering
	/// </summary>
	public List<Transform> TilesToHighlight;
	List<GameObject> mHighlightTiles = new List<GameObject>();

	/// <summary>
	/// Items to highlight in the rendering
	/// </summary>
	public List<ItemType> ItemToHighlight;

	/// <summary>
	/// If the player must select a spell to continue
	/// </summary>
	public bool MustSelectSpell;

	/// <summary>
	/// If the player must deselect a spell to continue
	/// </summary>
	public bool MustDeselectSpell;

	/// <summary>
	/// If the player must cast a spell to continue
	/// </summary>
	public SpellName MustCastSpell;

	/// <summary>
	/// If the player must toggle the spell list to continue
	/// </summary>
	public bool MustToggleSpellList;

	/// <summary>
	/// If the spells must be shown (needed if someone want to use MustSelectSpell without being forced to use another of the listing)
	/// </summary>
	public bool ShowSpells;
	public GameObject CameraTarget;
	public float CameraSpeed = 3f;
	public float CamWaitTime = 0;
	private Camera mCam;
	private Animation mAnim;
	private bool mAllTextSeen = false;
	private int mCurrentText = 0;
	private SpellName mSpellCast = SpellName.NONE;
	private bool mWaitForTriggering = false;
	private bool mShowHand = false;

	void Update() {
		if(Game.Get.GamePaused) { //No logic while paused (from spells or options)
			return;
		}

		if(mWaitForTriggering && !Global.Get.Loading) {
			mWaitForTriggering = false;
			ExecuteAction();
		}

		if(mShowHand && Game.Get.CurrentCameraBehaviour == Game.CameraBehaviour.None && !GameUI.Get.Hand.activeSelf) {
			GameUI.Get.Hand.SetActive(true);
		}

		if(Triggered && !Game.Get.Closing) { //Wait for the action to be triggered
			if(mCurrentText + 1 >= Messages.Count) { //Last messages need to validate the conditions before closing
				Vector2 dir = Game.Get.GetMoveDirection(); //Get the direction of the arrow key, Drag or Swipe
				if(Directions.Contains(dir)) {
					Game.Get.ExecuteInputAction(dir);
					EndAction();
				} else if(MustSelectSpell) {
					if(SpellManager.Get.SelectedSpell != null) {
						EndAction();
					}
				} else if(MustDeselectSpell) {
					dir = Game.Get.GetMoveDirection();
					if(dir != Vector2.zero && Game.Get.ExecuteInputAction(dir)) { //In case the user can't execute one of the actions
						SpellManager.Get.DeselectedSpell(false);
					}

					if(SpellManager.Get.SelectedSpell == null) {
						EndAction();
					}
				} else if(MustCastSpell != SpellName.NONE) {
					if(!MustDeselectSpell && (MustCastSpell == SpellName.SPELL_HEAL || MustCastSpell == SpellName.SPELL_HEAL2)) { //Highlight the cells we can heal on
						SpellManager.Get.UpdateSpellHighlights(true);
					}
					if(mSpellCast == MustCastSpell) {
						EndAction();
					}
				} else if(MustToggleSpellList) {
					if(GameUI.Get.SpellGrid.CurrentState == SpellGrid.State.Open) {
						EndAction();
					}
				} else {
					if(mAnim != null && !mAnim.isPlaying) {
						mAnim = null;
					}
					if(CameraTarget && Game.Get.CurrentCameraBehaviour == Game.CameraBehaviour.None  && !MessageBox.Get.IsVisible())  { //wait until cam is done
						if(CamWaitTime > 0) {
							CamWaitTime -= Time.deltaTime;
						} else {
							EndAction();
						}
					}
				}
			}
		}
	}

	void OnDestroy() { //Done at the end of the level
		ClearHighlightTiles();
	}

	public override void ExecuteAction() {
		if(Global.Get.Loading) {
			mWaitForTriggering = true;
			return;
		}

		if(Triggered) {
			return;
		}

		base.ExecuteAction();
		if(!ShowUI) {
			GameUI.Get.Show(false);
		}

		ShowSpells = ShowSpells || MustToggleSpellList || MustSelectSpell || MustDeselectSpell || MustCastSpell != SpellName.NONE;
		//If player must do some action linked to the spells we need to display them
		if(ShowSpells) { 
			Game.Get.HideSpells = false;
			Game.Get.HideSpellsToggle = false;
		}
		GameUI.Get.ShowSpells(ShowSpells);
		if(Directions.Count > 0) {
			GameUI.Get.SetArrowDirection(Directions[0]);

		}
		Triggered = true;
		mCurrentText = 0;

		//Show 1st message
		if(Messages.Count > 0 && !string.IsNullOrEmpty(Messages[0].TextId)) {
			MessageBox.Get.Close += HandleClose;
			MessageBox.Get.Show(Messages[0].TextId, Messages[0].Icon, ShouldHideOnClick(), Messages[0].InvertIcon);
			GameUI.Get.SetHandTarget(Messages[0].TargetUI, Messages[mCurrentText].LeftToRight);
		}

		//Highlight tiles if needed
		foreach(Transform tTile in TilesToHighlight) {
			if(tTile == null) {
				continue;
			}
			GameObject fxItem = FxManager.Get.Play(FX.TileHighlight, tTile.localPosition + FxManager.OFFSET_HIGHLIGHT_TILES);
			HighlightTile hl = fxItem.GetComponent<HighlightTile>();
			hl.Pulse = true;
			hl.SetEnabled();
			mHighlightTiles.Add(fxItem); //Keep to delete after the tuto
		}

		//Highlight item if needed
		if(ItemToHighlight.Count > 0) {
			foreach(KeyValuePair<int, Item> item in Game.Get.ItemsByPos) {
				foreach(ItemType type in ItemToHighlight) {
					if(item.Value.Type == type) {
						GameObject fxItem = FxManager.Get.Play(FX.TileHighlight, item.Value.transform.localPosition + FxManager.OFFSET_HIGHLIGHT_TILES);
						HighlightTile hl = fxItem.GetComponent<HighlightTile>();
						hl.Pulse = true;
						hl.SetEnabled();
						mHighlightTiles.Add(fxItem); //Keep to delete after the tuto
					}
				}
			}
		}

		if(MustCastSpell != SpellName.NONE) {
			SpellManager.Get.SpellCast += HandleSpellCast;
		}

		//If there is a target for the camera, move to it
		if(CameraTarget) {
			if(GameUI.Get.Hand.activeSelf) { //Hide the hand until cam is done
				mShowHand = true;
				GameUI.Get.Hand.SetActive(false);
			}
			Game.Get.MoveCamTo(CameraTarget, CameraSpeed);
			
		} else { //Else, no target, we can play cam animation if there is one
			mAnim = base.GetComponent<Animation>();
			if(mAnim != null) {
				if(UseCurrentCamPos) { //Keep the cam in current position, needed if we don't start from station
					transform.parent.localPosition = Camera.main.transform.localPosition;
				}
				mAnim.enabled = true;
				mAnim.Play();
			}

			mCam = base.GetComponent<Camera>();
			if(mCam != null) {
				mCam.enabled = true;
			}
		}
	}

	public void MakeKBLaugh() {
		KingBling.Get.Laugh();
	}

	void HandleClose (object sender, EventArgs e) {
		mCurrentText++;
		if(mCurrentText < Messages.Count) {
			MessageBox.Get.Show(Messages[mCurrentText].TextId, Messages[mCurrentText].Icon, ShouldHideOnClick(), Messages[mCurrentText].InvertIcon);
			GameUI.Get.SetHandTarget(Messages[mCurrentText].TargetUI, Messages[mCurrentText].LeftToRight);
		} else if(ShouldHideOnClick()) { //Only if no validation needed from player
			EndAction();
		}
	}

	void HandleSpellCast (object sender, MessageEventArgs e) {
		mSpellCast = (SpellName)Enum.Parse(typeof(SpellName), e.Message);
		if(mSpellCast == MustCastSpell) {
			SpellManager.Get.SpellCast -= HandleSpellCast;
		}
	}

	bool ShouldHideOnClick() {
		if(mCurrentText + 1 < Messages.Count) {
			return true;
		}
		if(Directions.Count > 0 || MustSelectSpell || MustDeselectSpell || MustCastSpell != SpellName.NONE || MustToggleSpellList) {
			return false;
		}
		return true;
	}

	private void EndAction() {
		MessageBox.Get.Close -= HandleClose;
		ClearHighlightTiles();
		mCurrentText = 0;
		MessageBox.Get.Hide();
		if(mAnim != null) {
			mAnim.enabled = false;
		}

		if(mCam != null) {
			mCam.enabled = false;
		}

		enabled = false; //WARNING : If extra logic is put in the Update, add conditions before this."
		GameUI.Get.Show(true);
		GameUI.Get.ShowSpells(!Ultimate.Get.IsOn);
		GameUI.Get.ShowDirectionArrow(false);
		GameUI.Get.ShowHand(false, false);

		if(CameraTarget) {
			Game.Get.MoveCamBack(CameraSpeed);
		}

		ExecuteNextAction();
	}

	void ClearHighlightTiles() {
		//Clear tiles highlighting
		foreach(GameObject highlightTile in mHighlightTiles) {
			highlightTile.SetActive(false);
		}
		mHighlightTiles.Clear();
	}
}
