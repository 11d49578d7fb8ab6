using I2.Loc;

/// <summary>
/// The settings popup of the map: the sound and music switches, kept in DataManager.
/// </summary>
public class SettingsContent : PopupContent
{
	public CircleButton btnMusic;
	public CircleButton btnSound;

	public void Init()
	{
		DataManager dataManager = DataManager.Instance;
		popup.SetTitleText(LocalizationManager.GetTermTranslation("SETTINGS/TITLE"));
		btnSound.isOn = dataManager.isSoundEnabled;
		btnMusic.isOn = dataManager.isMusicEnabled;
	}

	void On_ButtonUp(Button button)
	{
		DataManager dataManager = DataManager.Instance;
		if (button.buttonName == "Sound") {
			dataManager.isSoundEnabled = !dataManager.isSoundEnabled;
		} else if (button.buttonName == "Music") {
			dataManager.isMusicEnabled = !dataManager.isMusicEnabled;
		}
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		btnMusic.isActive = enabled;
		btnSound.isActive = enabled;
	}
}
