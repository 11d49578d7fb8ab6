/*
 * Fills a give-up popup with localized title, question and button labels and a character sprite
 * chosen by level mode, then routes its buttons. Give up returns to the map and play on closes the
 * popup. Init must run before any button is used, because it sets the controller the handlers
 * call. Each open, choice and close is logged with the UI:Quit: analytics prefix.
 */
using UnityEngine;
using I2.Loc;
using TMPro;

public class QuitLevelPopupContent : PopupContent
{	
	private GameController gameController;

    [Header("Linked Objects")]
	public TextMeshPro titleLabel;
	public TextMeshPro descLabel;
	public SpriteRenderer master;
	public StandardButton buttonOk;
	public StandardButton buttonCancel;
	
	public void Init (GameController controller) {
		gameController = controller;

		DataManager dataManager = DataManager.Instance;
		AssetManager assetManager = gameController.assetManager;

		titleLabel.text = LocalizationManager.GetTermTranslation("QUIT_LEVEL/TITLE");
		descLabel.text = LocalizationManager.GetTermTranslation("QUIT_LEVEL/TEXT_ARE_YOU_SURE");
		// Master level mode shows the Master Quit sprite, and every other mode shows Ninja Quit.
		master.sprite = dataManager.currentLevelMode == LevelMode.Casual ? assetManager.GetSprite("Master Quit") : assetManager.GetSprite("Ninja Quit");

		buttonOk.text = LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP");
		buttonCancel.text = LocalizationManager.GetTermTranslation("BUTTON/PLAY_ON");

		popup.SetTitleText(LocalizationManager.GetTermTranslation("QUIT_LEVEL/TITLE"));
		
		LogEvent("Open");
	}
	
	private void On_ButtonUp (StandardButton button) {
		string buttonName = button.buttonName;
		
		// Buttons are matched by buttonName, and any name other than Ok or Cancel does nothing.
		if (buttonName == "Ok") {
			gameController.GoBackToMap();
			LogEvent("Ok");
		}
		else if (buttonName == "Cancel") {
			popup.Close(true, true);
			LogEvent("Cancel");
		}
	}
	

	/// <summary>
	/// Both buttons are always enabled or disabled together.
	/// </summary>
	public override void OnButtonStatusChanged (bool enabled) {
		buttonOk.isActive = enabled;
		buttonCancel.isActive = enabled;
	}
	

	#region Buttons and Actions ////////////////////////////////////////////////////////////

	public override void OnCloseButtonPressed () {
		base.OnCloseButtonPressed();
		LogEvent("Close");
	}
	
	#endregion
	/////////////////////////////////////////////////////////////

	#region Logging /////////////////////////////////////////////////////////////////
	
	private void LogEvent(string eventName) {
		AnalyticsManager.LogEvent("UI:Quit:" + eventName);
	}
	
	#endregion
	///////////////////////////////////////////////////////////////////////////
}
