/*
 * How much of the screen a popup takes. The top bar hides its store button while a full-screen
 * popup is visible.
 */
public enum PopupType {
	Standard,
	FullScreen
}
