/*
 * Shows an approximate frame rate on a label, refreshed every tenth frame.
 */
using UnityEngine;
public class FPSUtil : MonoBehaviour {
	public UILabel Label;
	private void Update () {
		if(Time.frameCount % 10 == 0) {
			// Uses only the latest frame's duration, so 0.02 seconds shows 50 fps.
			Label.text = (1f / Time.deltaTime).ToString("N0") + " fps";
		}
	}
}
