/*
 * Init fills in the title and the switches from DataManager and the current sign-in state. After
 * that, each button press flips the stored setting, and the auth event keeps the Facebook button
 * in step while the popup is enabled.
 */
using I2.Loc;

/// <summary>
/// The settings popup of the map: the sound and music switches, kept in DataManager, and the
/// Facebook button, CONNECT or DISCONNECT by the sign-in state.
/// </summary>
public class SettingsContent : PopupContent
{
	public CircleButton btnMusic;
	public CircleButton btnSound;
	public FacebookButton btnFacebook;

	public void Init()
	{
		DataManager dataManager = DataManager.Instance;
		popup.SetTitleText(LocalizationManager.GetTermTranslation("SETTINGS/TITLE"));
		btnSound.isOn = dataManager.isSoundEnabled;
		btnMusic.isOn = dataManager.isMusicEnabled;
		// The event handler is reused with the current state, so the button is right before any
		// change is reported.
		OnFacebookAuthChange(GSManager.Instance.IsFacebookLoggedIn());
	}

	void On_ButtonUp(Button button)
	{
		DataManager dataManager = DataManager.Instance;
		// Buttons are told apart by buttonName, and a name not listed here does nothing.
		if (button.buttonName == "Sound") {
			dataManager.isSoundEnabled = !dataManager.isSoundEnabled;
		} else if (button.buttonName == "Music") {
			dataManager.isMusicEnabled = !dataManager.isMusicEnabled;
		} else if (button.buttonName == "Facebook") {
			FacebookConnectContent.SignInOrOut(btnFacebook, "Settings");
		}
	}

	void OnFacebookAuthChange(bool signedIn)
	{
		if (signedIn) {
			btnFacebook.SetAsDisconnectButton();
		} else {
			btnFacebook.SetAsConnectButton();
		}
	}

	void OnEnable()
	{
		GSEventManager.OnFacebookAuthChange += OnFacebookAuthChange;
	}

	void OnDisable()
	{
		GSEventManager.OnFacebookAuthChange -= OnFacebookAuthChange;
	}

	/// <summary>
	/// All three buttons are switched on or off together.
	/// </summary>
	public override void OnButtonStatusChanged(bool enabled)
	{
		btnMusic.isActive = enabled;
		btnSound.isActive = enabled;
		btnFacebook.isActive = enabled;
	}
}
