/*
 * A full-screen dim overlay with a loader animation that fades in after a short wait and fades out
 * on request, then destroys itself. A status value ignores repeated Show or Hide calls. An
 * optional receiver set by Init gets SendMessage notices when showing starts and when hiding ends.
 * Each instance lasts one show-hide cycle.
 */
using UnityEngine;

public class WaitIndicator : MonoBehaviour {
	enum WaitIndicatorStatus {
		WillVisible,
		Visible,
		WillInvisible,
		Invisible
	}
	WaitIndicatorStatus status = WaitIndicatorStatus.Invisible;

	public LoaderAnimation loaderAnimation;
	public Transform background;

	SpriteRenderer backgroundRenderer;
	float backgroundAlpha = 0.8f;

	GameObject receiverObject;
	public void Init(GameObject eventReceiverObject)
	{
		receiverObject = eventReceiverObject;
	}
	
	void Awake()
	{
		backgroundRenderer = background.GetComponent<SpriteRenderer>();
		
		Vector3 imageSize = backgroundRenderer.bounds.size;
		// Divides the screen size reported by Device by the sprite's rendered size, so the
		// background covers that whole area.
		background.localScale = new Vector3(Device.orthoScreenWidth / imageSize.x, Device.orthoScreenHeight / imageSize.y, 1);
		
		backgroundRenderer.color = new Color(0, 0, 0, 0);
	}
	
	public void Show()
	{
		if ((status == WaitIndicatorStatus.Visible || status == WaitIndicatorStatus.WillVisible))
			return;
		
		float waitTime = 0.5f;
		// The fade starts only after the same half-second delay given to the loader, so a wait
		// hidden within that delay never darkens the screen.
		Holoville.HOTween.HOTween.To(backgroundRenderer, 0.15f, new Holoville.HOTween.TweenParms()
		                             .Delay(waitTime)
		                             .Prop("color", new Color(0, 0, 0, backgroundAlpha)));
		loaderAnimation.Show(waitTime);
		status = WaitIndicatorStatus.WillVisible;
		
		if(receiverObject != null)
			receiverObject.SendMessage("OnWaitIndicatorWillVisible", SendMessageOptions.DontRequireReceiver);
	}
	
	public void Hide()
	{
		if (status == WaitIndicatorStatus.WillInvisible || status == WaitIndicatorStatus.Invisible)
			return;
		
		switch (status) {
		case WaitIndicatorStatus.WillVisible:
			// Killing the pending fade-in first stops it from running after, or alongside, the
			// fade-out below.
			Holoville.HOTween.HOTween.Kill(backgroundRenderer);
			break;
		}
		
		Holoville.HOTween.HOTween.To(backgroundRenderer, 0.15f, new Holoville.HOTween.TweenParms()
		                             .Prop ("color", new Color(0, 0, 0, 0))
		                             .OnComplete(OnHideAnimDidFinish));
		loaderAnimation.Hide(true);
		status = WaitIndicatorStatus.WillInvisible;
	}
	
	void OnShowAnimDidFinish()
	{
		status = WaitIndicatorStatus.Visible;
	}
	
	void OnHideAnimDidFinish()
	{
		status = WaitIndicatorStatus.Invisible;
		
		if(receiverObject != null)
			receiverObject.SendMessage("OnWaitIndicatorInvisible", SendMessageOptions.DontRequireReceiver);
		
		Destroy(this.gameObject);
	}
}
