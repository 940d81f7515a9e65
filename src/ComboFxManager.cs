/*
 * Animates a combo effect down a tree of ItemNode positions. StartComboFx spawns one effect per
 * child of the root. Each effect lerps from its parent to its node over LerpTime, then moves on to
 * the first child while new effects start for the other children. At a leaf the effect lingers for
 * DestroyDelay seconds, then is deactivated and removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ComboFxManager : MonoBehaviour 
{
	private static ComboFxManager mInstance = null;

	public float LerpTime = 0.01f;
	public float DestroyDelay = 0.5f;

	private class ComboFx
	{
		public bool Finished { get; private set; }
		private Vector3 StartPos;
		private Vector3 EndPos;
		public GameObject FxInstance;
		public ItemNode Tree;
		public FX Fx;

		private float mCurrentTime;
		public float LerpTime = 0.01f;
		public float DestroyDelay = 0.5f;

		public ComboFx(ItemNode tree, Vector3 startPos, FX fx) {
			Fx = fx;
			GoToNode(tree, startPos);

			FxInstance = FxManager.Get.Play(Fx, StartPos);
		}

		public bool Move() {
			mCurrentTime += Time.deltaTime;

			bool movementFinished = false;
			// Clamping makes t exactly 1 on the last frame, so the effect rests on EndPos.
			if(mCurrentTime > LerpTime) {
				mCurrentTime = LerpTime;
				movementFinished = true; //Mark as finished, don't return it right away, we need to see the arrow pointing
			}

			float t = mCurrentTime / LerpTime;
			FxInstance.transform.localPosition = Vector3.Lerp(StartPos, EndPos, t);

			return movementFinished;
		}

		public bool Update() {
			mCurrentTime += Time.deltaTime;
			if(mCurrentTime > DestroyDelay) {
				return true;
			}

			return false;
		}

		public void SetFinished() {
			Finished = true;
			mCurrentTime = 0;
		}

		public void GoToNode(ItemNode tree, Vector3 startPos) {
			mCurrentTime = 0f;
			Tree = tree;
			// Positions are raised by half a unit, e.g. a node at (2,0,3) is aimed at (2,0.5,3).
			StartPos = startPos + Vector3.up/2;
			EndPos = tree.Position + Vector3.up/2;
		}
	}

	private List<ComboFx> CombosFx = new List<ComboFx>();

	public static ComboFxManager Get
	{
		get { return mInstance; }
	}

	void Awake()
	{
		mInstance = this;
	}

	void Update() {
		//Update tile fx
		for(int i = CombosFx.Count-1; i >= 0; i--) {
			ComboFx tFx = CombosFx[i];
			if(tFx.Finished) { //Normal update
				if(tFx.Update()) {
					tFx.FxInstance.SetActive(false);
					CombosFx.RemoveAt(i);
				}
			} else { //Combo move update
				bool hasFinishedMovement = tFx.Move();

				if(hasFinishedMovement) {
					if(tFx.Tree.Children.Count > 0) {
						for(int j = 1; j < tFx.Tree.Children.Count; j++) {
							PlayComboFx(tFx.Tree.Children[j], tFx.Tree.Position, tFx.Fx);	
						}
						// The current effect continues to the first child, so n children add n-1
						// new effects.
						tFx.GoToNode(tFx.Tree.Children[0], tFx.Tree.Position);
					} else {
						tFx.SetFinished();
					}
				}
			}
		}
	}

	public void StartComboFx(ItemNode tree, FX fx)
	{
		for(int j = 0; j < tree.Children.Count; j++) {
			PlayComboFx(tree.Children[j], tree.Position, fx);	
		}
	}

	private void PlayComboFx(ItemNode tree, Vector3 pos, FX fx)
	{
		ComboFx comboFx = new ComboFx(tree, pos, fx);
		comboFx.LerpTime = LerpTime;
		comboFx.DestroyDelay = DestroyDelay;
		CombosFx.Add(comboFx);
	}
}
