/*
 * A dialog drawn in world space in front of the main camera. It has a dimmed background that
 * takes the touches behind it, a window with a title and a close button, and a content component
 * on the same object that fills the window (see PopupContent). Show and Close run a short scale
 * animation in unscaled time and call the content's screen hooks. Only the topmost popup that has
 * finished showing has its buttons enabled and answers the back key. Close may keep the popup for
 * a later Show, and afterwards it shows the next popup, if one was set, and sends the close
 * message to its receiver. The first popup shown raises EventManager.PopupLayerVisible, and the
 * last one closed raises PopupLayerInvisible.
 * While hidden, the object stays active, so the content keeps its event subscriptions, but every
 * child of the popup is switched off until the next Show.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Popup : MonoBehaviour {
	enum State { Hidden, Showing, Shown, Closing }

	const float animTime = 0.2f;
	const float hiddenScale = 0.85f;
	/// <summary>
	/// Distance of the lowest popup from the camera; each popup above it comes nearer by
	/// stackStep, so it is drawn and touched first.
	/// </summary>
	const float baseDistance = 5f;
	const float stackStep = 0.5f;

	/// <summary>
	/// Popups that are showing, shown or closing, lowest first; the last one is the top.
	/// </summary>
	static readonly List<Popup> openPopups = new List<Popup>();
	static bool isLayerVisible;
	static bool isBackKeyHooked;

	[Header("Linked Objects")]
	public PopupContent content;
	public SpriteRenderer background;
	public Transform window;
	public TextMeshPro titleLabel;
	public StandardButton closeButton;

	public PopupType type = PopupType.Standard;

	State state = State.Hidden;
	bool? buttonsEnabled;
	bool destroyOnClose;
	bool showAfterClose;

	Popup nextPopup;
	bool nextPopupAnimated;
	GameObject closeCallBackReceiver;
	string closeCallBackMethod;

	bool isHidden;
	readonly List<GameObject> hiddenChildren = new List<GameObject>();
	Coroutine transition;
	Coroutine shaking;
	Vector3 restPosition;
	float cameraDistance;

	#region Properties
	public string titleText {
		get { return titleLabel.text; }
		set { SetTitleText(value); }
	}

	public bool titleVisible {
		get { return titleLabel.gameObject.activeSelf; }
		set { titleLabel.gameObject.SetActive(value); }
	}

	public bool closeButtonVisible {
		get { return closeButton.gameObject.activeSelf; }
		set { closeButton.gameObject.SetActive(value); }
	}

	public float backgroundAlpha {
		get { return background.color.a; }
		set {
			Color c = background.color;
			c.a = value;
			background.color = c;
		}
	}
	#endregion

	public void SetTitleText(string text) {
		titleLabel.text = text;
	}

	#region Show & Close
	public void Show() {
		Show(true, true);
	}

	/// <summary>
	/// A popup that is not modal shows no background, so touches outside its window reach what
	/// lies behind it.
	/// </summary>
	public void Show(bool animated, bool modal) {
		if (state == State.Showing || state == State.Shown) {
			return;
		}
		if (state == State.Closing) {
			showAfterClose = true;
			return;
		}

		HookBackKey();
		openPopups.Remove(this);
		openPopups.Add(this);
		state = State.Showing;

		ShowChildren();
		background.gameObject.SetActive(modal);
		Place();

		if (content != null) {
			content.OnWillEnterScreen();
		}
		UpdateLayer();
		EventManager.PopupVisible(this);
		UpdateButtons();

		StartTransition(hiddenScale, 1f, animated);
	}

	public void Close() {
		Close(true, true);
	}

	/// <summary>
	/// With destroy false the popup stays hidden and can be shown again, for instance as the next
	/// popup of the one it opened.
	/// </summary>
	public void Close(bool destroy, bool animated) {
		if (state == State.Hidden) {
			if (destroy) {
				Destroy();
			}
			return;
		}
		if (state == State.Closing) {
			destroyOnClose |= destroy;
			return;
		}

		destroyOnClose = destroy;
		state = State.Closing;
		SetButtonsEnabled(false);

		if (content != null) {
			content.OnWillExitScreen();
		}

		StartTransition(1f, hiddenScale, animated);
	}

	/// <summary>
	/// Removes the popup at once, without the close hooks, the next popup or the close message.
	/// </summary>
	public void Destroy() {
		StopTransition();
		state = State.Hidden;
		Forget();
		UnityEngine.Object.Destroy(gameObject);
	}

	public void SetNextPopup(Popup popup) {
		SetNextPopup(popup, true);
	}

	/// <summary>
	/// The next popup is shown, with or without animation, when this one has closed.
	/// </summary>
	public void SetNextPopup(Popup popup, bool animated) {
		nextPopup = popup;
		nextPopupAnimated = animated;
	}

	/// <summary>
	/// The method is sent to the receiver by SendMessage when this popup has closed.
	/// </summary>
	public void SetCloseCallBack(GameObject receiver, string methodName) {
		closeCallBackReceiver = receiver;
		closeCallBackMethod = methodName;
	}

	/// <summary>
	/// Shakes the popup around its place after a delay, the offsets shrinking from magnitude to 0
	/// over time seconds of unscaled time.
	/// </summary>
	public void Shake(float magnitude, float time, float delay) {
		if (state == State.Hidden) {
			return;
		}
		if (shaking != null) {
			StopCoroutine(shaking);
		}
		transform.position = restPosition;
		shaking = StartCoroutine(ShakeRoutine(magnitude, time, delay));
	}
	#endregion

	/// <summary>
	/// Called by PopupManager once the content is set up, so the new popup waits hidden for its
	/// Show.
	/// </summary>
	internal void HideUntilShown() {
		if (state == State.Hidden) {
			HideChildren();
		}
	}

	#region Transitions
	void StartTransition(float fromScale, float toScale, bool animated) {
		StopTransition();
		if (animated && gameObject.activeInHierarchy) {
			transition = StartCoroutine(Transition(fromScale, toScale));
		} else {
			transform.localScale = Vector3.one * toScale;
			EndTransition();
		}
	}

	void StopTransition() {
		if (transition != null) {
			StopCoroutine(transition);
			transition = null;
		}
	}

	IEnumerator Transition(float fromScale, float toScale) {
		for (float t = 0f; t < animTime; t += Time.unscaledDeltaTime) {
			transform.localScale = Vector3.one * Mathf.Lerp(fromScale, toScale, t / animTime);
			yield return null;
		}
		transform.localScale = Vector3.one * toScale;
		transition = null;
		EndTransition();
	}

	void EndTransition() {
		if (state == State.Showing) {
			state = State.Shown;
			if (content != null) {
				content.OnEnterScreen();
			}
			UpdateButtons();
		} else if (state == State.Closing) {
			FinishClose();
		}
	}

	/// <summary>
	/// Order after the close animation: exit hook, hide, invisible event, next popup, close
	/// message, then the layer event, so a popup opened by the message keeps the layer visible.
	/// </summary>
	void FinishClose() {
		state = State.Hidden;
		if (shaking != null) {
			StopCoroutine(shaking);
			shaking = null;
		}
		transform.position = restPosition;

		if (content != null) {
			content.OnExitScreen();
		}
		foreach (BottomPopup bottomPopup in GetComponentsInChildren<BottomPopup>()) {
			bottomPopup.ExitScreen();
		}

		HideChildren();
		openPopups.Remove(this);
		EventManager.PopupInvisible(this);

		Popup next = nextPopup;
		nextPopup = null;
		if (next != null && next != this) {
			next.Show(nextPopupAnimated, true);
		}

		GameObject receiver = closeCallBackReceiver;
		string method = closeCallBackMethod;
		closeCallBackReceiver = null;
		closeCallBackMethod = null;
		if (receiver != null && !string.IsNullOrEmpty(method)) {
			receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		}

		UpdateLayer();
		UpdateButtons();

		if (destroyOnClose) {
			showAfterClose = false;
			UnityEngine.Object.Destroy(gameObject);
		} else if (showAfterClose || next == this) {
			showAfterClose = false;
			Show(nextPopupAnimated, true);
		}
	}
	#endregion

	#region Placement & visibility
	/// <summary>
	/// Faces the camera, nearer than the popup below it, with the background a little larger
	/// than the view.
	/// </summary>
	void Place() {
		int index = openPopups.IndexOf(this);
		float distance = index > 0 ? openPopups[index - 1].cameraDistance - stackStep : baseDistance;
		distance = cameraDistance = Mathf.Max(distance, 1f);
		float height = 10f;
		float aspect = (float)Screen.width / Screen.height;

		Camera cam = Camera.main;
		if (cam != null) {
			transform.position = cam.transform.position + cam.transform.forward * distance;
			transform.rotation = cam.transform.rotation;
			height = cam.orthographic ? cam.orthographicSize * 2f : 2f * distance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
			aspect = cam.aspect;
		} else {
			transform.position = new Vector3(0f, 0f, -distance);
		}

		restPosition = transform.position;
		background.transform.localScale = new Vector3(height * aspect * 1.2f, height * 1.2f, 1f);
	}

	void HideChildren() {
		isHidden = true;
		gameObject.hideFlags = HideFlags.HideInHierarchy;
		HideActiveChildren();
	}

	void HideActiveChildren() {
		foreach (Transform child in transform) {
			if (child.gameObject.activeSelf) {
				hiddenChildren.Add(child.gameObject);
				child.gameObject.SetActive(false);
			}
		}
	}

	void ShowChildren() {
		isHidden = false;
		gameObject.hideFlags = HideFlags.None;
		foreach (GameObject child in hiddenChildren) {
			if (child != null) {
				child.SetActive(true);
			}
		}
		hiddenChildren.Clear();
	}

	/// <summary>
	/// Children that the content adds or switches on while the popup is hidden are hidden too.
	/// </summary>
	void LateUpdate() {
		if (isHidden) {
			HideActiveChildren();
		}
	}

	IEnumerator ShakeRoutine(float magnitude, float time, float delay) {
		for (float t = 0f; t < delay; t += Time.unscaledDeltaTime) {
			yield return null;
		}
		for (float t = 0f; t < time; t += Time.unscaledDeltaTime) {
			float m = magnitude * (1f - t / time);
			transform.position = restPosition + new Vector3(Random.Range(-m, m), Random.Range(-m, m), 0f);
			yield return null;
		}
		transform.position = restPosition;
		shaking = null;
	}
	#endregion

	#region Buttons
	void SetButtonsEnabled(bool enabled) {
		if (buttonsEnabled == enabled) {
			return;
		}
		buttonsEnabled = enabled;

		closeButton.isActive = enabled;
		if (content != null) {
			content.OnButtonStatusChanged(enabled);
		}
		foreach (BottomPopup bottomPopup in GetComponentsInChildren<BottomPopup>()) {
			bottomPopup.ButtonStatusChanged(enabled);
		}
	}

	static Popup top {
		get { return openPopups.Count > 0 ? openPopups[openPopups.Count - 1] : null; }
	}

	static void UpdateButtons() {
		Popup topPopup = top;
		foreach (Popup p in openPopups.ToArray()) {
			p.SetButtonsEnabled(p == topPopup && p.state == State.Shown);
		}
	}

	static void UpdateLayer() {
		bool visible = openPopups.Count > 0;
		if (visible == isLayerVisible) {
			return;
		}
		isLayerVisible = visible;
		if (visible) {
			EventManager.PopupLayerVisible();
		} else {
			EventManager.PopupLayerInvisible();
		}
	}

	/// <summary>
	/// The close button sends this message instead of On_ButtonUp, so it never reaches the
	/// content's own button handler.
	/// </summary>
	void OnCloseButtonUp(Button button) {
		if (state != State.Shown) {
			return;
		}
		if (content != null) {
			content.OnCloseButtonPressed();
		} else {
			Close(true, true);
		}
	}

	static void HookBackKey() {
		if (!isBackKeyHooked) {
			isBackKeyHooked = true;
			EventManager.OnPhysicalBackButtonPressed += OnPhysicalBackButtonPressed;
		}
	}

	/// <summary>
	/// One handler for all popups, so a popup closed by the key does not pass the same press on
	/// to the popup below it.
	/// </summary>
	static void OnPhysicalBackButtonPressed() {
		Popup topPopup = top;
		if (topPopup == null || topPopup.state != State.Shown) {
			return;
		}
		if (topPopup.content != null) {
			topPopup.content.OnPhysicalBackButtonPressed();
		} else if (topPopup.closeButtonVisible) {
			topPopup.Close(true, true);
		}
	}
	#endregion

	/// <summary>
	/// Takes an open popup out of the stack, as if it had closed.
	/// </summary>
	void Forget() {
		if (openPopups.Remove(this)) {
			EventManager.PopupInvisible(this);
			UpdateLayer();
			UpdateButtons();
		}
	}

	void OnDestroy() {
		Forget();
	}
}
