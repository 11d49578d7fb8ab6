/*
 * Base of a panel inside a popup's window that can close on its own, sliding down and out. The
 * popup holding it passes on its button status and its exit from the screen. Subclasses add their
 * event handlers in RegisterEvents, which runs from Awake, and remove them in UnregisterEvents,
 * which runs from OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class BottomPopup : MonoBehaviour {

	const float closeTime = 0.2f;
	const float slideDistance = 2f;

	bool isClosing;

	protected virtual void Awake() {
		RegisterEvents();
	}

	protected virtual void OnDestroy() {
		UnregisterEvents();
	}

	protected virtual void RegisterEvents() {
	}

	protected virtual void UnregisterEvents() {
	}

	protected virtual void OnButtonStatusChanged(bool enabled) {
	}

	protected virtual void OnExitScreen() {
	}

	/// <summary>
	/// After the delay, in unscaled time, the panel slides down and leaves; then it is destroyed
	/// or only switched off.
	/// </summary>
	public void Close(bool destroy, bool animated, float delay) {
		if (isClosing) {
			return;
		}
		isClosing = true;
		OnButtonStatusChanged(false);
		StartCoroutine(CloseRoutine(destroy, animated, delay));
	}

	IEnumerator CloseRoutine(bool destroy, bool animated, float delay) {
		for (float t = 0f; t < delay; t += Time.unscaledDeltaTime) {
			yield return null;
		}

		Vector3 start = transform.localPosition;
		if (animated) {
			for (float t = 0f; t < closeTime; t += Time.unscaledDeltaTime) {
				transform.localPosition = start + Vector3.down * (slideDistance * t / closeTime);
				yield return null;
			}
		}

		OnExitScreen();
		if (destroy) {
			Destroy(gameObject);
		} else {
			transform.localPosition = start;
			isClosing = false;
			gameObject.SetActive(false);
		}
	}

	internal void ButtonStatusChanged(bool enabled) {
		if (!isClosing) {
			OnButtonStatusChanged(enabled);
		}
	}

	internal void ExitScreen() {
		if (!isClosing) {
			OnExitScreen();
		}
	}
}
