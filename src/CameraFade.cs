/*
 * Wraps iTween's camera fade. Awake builds a white full-screen overlay, and FadeTo and FadeFrom
 * animate its alpha in unscaled time, so fades still play while Time.timeScale is 0.
 */
using UnityEngine;

public class CameraFade : MonoBehaviour {

	private Color defaultColor;
	private GUITexture guiTex ;

	// Use this for initialization
	void Awake () {
		Texture2D tex = null;
		try {
			tex = iTween.CameraTexture( Color.white );
		} catch ( System.OutOfMemoryException ) {
			tex = null;
		}

		if ( tex != null ) {
			guiTex = iTween.CameraFadeAdd(tex).GetComponent<GUITexture>();
		}

		defaultColor = Color.white;
		defaultColor.a = 0f;
	}
	
	public void FadeTo (float amount, float duration) {
		if (guiTex == null){
			return;
		}
		iTween.CameraFadeTo(iTween.Hash("amount", amount, "time", duration, "ignoretimescale", true));
	}

	public void FadeFrom (float amount, float duration) {
		if (guiTex == null){
			return;
		}
		// Resets the overlay to fully transparent first, so the fade runs from the given amount
		// back to clear.
		guiTex.color = defaultColor;
		iTween.CameraFadeFrom(iTween.Hash("amount", amount, "time", duration, "ignoretimescale", true));
	}
}
