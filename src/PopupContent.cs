/*
 * Base of the component that fills a popup's window. It sits on the popup's own object, so the
 * buttons of the content send their messages there. The popup calls the hooks below: the screen
 * hooks around its show and close animations, OnButtonStatusChanged when the content's buttons
 * may or may not be used (only the topmost idle popup has them enabled), OnCloseButtonPressed for
 * the close button and OnPhysicalBackButtonPressed for the device's back key. By default the close
 * button closes and destroys the popup, and the back key does the same while the close button is
 * visible.
 */
using UnityEngine;

public class PopupContent : MonoBehaviour {

	public Popup popup;

	public virtual void OnButtonStatusChanged(bool enabled) {
	}

	public virtual void OnCloseButtonPressed() {
		popup.Close(true, true);
	}

	public virtual void OnPhysicalBackButtonPressed() {
		if (popup.closeButtonVisible) {
			OnCloseButtonPressed();
		}
	}

	public virtual void OnWillEnterScreen() {
	}

	public virtual void OnEnterScreen() {
	}

	public virtual void OnWillExitScreen() {
	}

	public virtual void OnExitScreen() {
	}
}
