/*
 * Tile highlight whose _TintColor alpha pulses as a sawtooth, dropping from mPulseAlphaMax to 0
 * over each second and then jumping back. SetEnabled, SetDisabled and SetColourWithAlpha also
 * reset the maximum alpha and restart the pulse. SetAlphaOffset instead staggers tiles in 0.125 s
 * steps.
 */
using UnityEngine;

public class HighlightTile : MonoBehaviour {

	public Color Enabled;
	public Color Disabled;
	public bool Pulse = true;

	float mPulseAlpha;
	float mPulseAlphaMin;
	float mPulseAlphaMax;
	float mPulseAlphaOffset;
	const float PULSE_TIME = 0.125f;

	bool mVisible;
	public bool Visible {
		get { return mVisible; }
		set { 
			mVisible = value;
			GetComponent<Renderer>().enabled = mVisible;
		}
	}

	void OnEnable () {
		// The material's current alpha becomes the pulse maximum whenever the tile is enabled.
		Color color = GetComponent<Renderer>().material.GetColor("_TintColor");
		mPulseAlphaMax = color.a;
		mPulseAlpha = mPulseAlphaMax;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (!Pulse) {
			return;
		}
		// With time 5.3 and offset 5.0, the phase is 0.3, giving alpha 0.7 times the maximum. An
		// offset later than the current time makes % return a negative value, which is clamped to
		// 0. The tile then holds full alpha until its turn comes.
		mPulseAlpha = (Time.timeSinceLevelLoad - mPulseAlphaOffset) % 1;
		if (mPulseAlpha > 1) {
			mPulseAlpha = 1;
		}
		if (mPulseAlpha < 0) {
			mPulseAlpha = 0;
		}
		mPulseAlpha = 1 - mPulseAlpha;

		mPulseAlpha *= mPulseAlphaMax;

		Color color=GetComponent<Renderer>().material.GetColor("_TintColor");
		Color newWhite = new Color(color.r,color.g,color.b, color.a);
		newWhite.a = mPulseAlpha;
		GetComponent<Renderer>().material.SetColor("_TintColor", newWhite);
	}

	public void SetEnabled () {
		GetComponent<Renderer>().material.SetColor("_TintColor", Enabled);
		mPulseAlphaMax = Enabled.a;
		SetAlphaOffsetMax();
	}

	public void SetDisabled () {
		GetComponent<Renderer>().material.SetColor("_TintColor", Disabled);
		mPulseAlphaMax = Disabled.a;
		SetAlphaOffsetMax();
	}

	public void SetColourWithAlpha (Color color) {
		GetComponent<Renderer>().material.SetColor("_TintColor", color);
		mPulseAlphaMax = color.a;
		SetAlphaOffsetMax();
	}

	public void SetColour (Color color) {
		Color alpha = GetComponent<Renderer>().material.GetColor("_TintColor");
		Color newWhite = new Color(color.r,color.g,color.b, alpha.a);
		GetComponent<Renderer>().material.SetColor("_TintColor", newWhite);
	}
	
	public void SetPathColour (Color color, float alpha) {
		Color newColor = new Color(color.r,color.g,color.b, alpha);
		GetComponent<Renderer>().material.SetColor("_TintColor", newColor);
	}
	
	public void SetAlphaOffsetMax () {
		mPulseAlphaOffset = Time.timeSinceLevelLoad;
	}
	
	public void SetAlphaOffset (int offset) {
		mPulseAlphaOffset = offset * PULSE_TIME;
	}
}
