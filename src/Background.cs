/*
 * Scales its object uniformly so that a sprite of the given size covers the whole orthographic
 * view, cropping whichever side overflows, times an extra multiplier.
 */
using UnityEngine;

public class Background : MonoBehaviour {

	public Vector2 size = new Vector2(692f, 1024f);
	public float scaleFactor = 1f;
	
	void Awake () {
		UpdateContent();
	}

	public void SetScaleFactor(float scaleFactor)
	{
		this.scaleFactor = scaleFactor;
		UpdateContent();
	}

	private void UpdateContent()
	{
		float scaleX = (size.x/100f) / Device.orthoScreenWidth;
		float scaleY = (size.y/100f) / Device.orthoScreenHeight;
		// Takes 1 over the smaller ratio so both sides cover the view: 692×1024 on a 5.625×10 view
		// gives ratios 1.23 and 1.024, so the scale is 0.977. This relies on Device.InitDeviceData
		// having run first; with zero view sizes the scale comes out 0.
		float scale = (scaleX<scaleY) ? 1f / scaleX : 1f / scaleY;
		scale *= scaleFactor;
		transform.localScale = new Vector3(scale, scale, scale);
	}
}
