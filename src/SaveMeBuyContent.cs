using I2.Loc;

/// <summary>
/// The save-me offer of a failed stage, or in ninja mode out of slashes the extra-slash offer, for
/// hard coins: bought, the stage goes on; dismissed, the level fails.
/// </summary>
public class SaveMeBuyContent : GameHelperContent
{
	public void Init(GameController gameCtrl, string inGameItemKey)
	{
		string name = inGameItemKey == InGameItemKeys.GetSaveMeKey() ? "SAVE_ME" : "EXTRA_SLASH";
		string title = LocalizationManager.GetTermTranslation("GAME_HELPER/" + name + "/TITLE");
		string buyText = LocalizationManager.GetTermTranslation("GAME_HELPER/" + name + "/BUY");
		Init(gameCtrl, title, buyText, LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP"), inGameItemKey, GameHelperOfferTypes.Standard);
	}

	protected override void OnItemSuccessfullyPurchased()
	{
		base.OnItemSuccessfullyPurchased();

		gameController.OnSaveMePurchasedOnHelperPopup(popup);
		dataManager.userData.SetSaveMeOfferDismissCountAfterLastUse(0, false);
	}

	protected override void OnItemPurchaseDismissed()
	{
		base.OnItemPurchaseDismissed();

		gameController.OnExtraSwordDismissedOnHelperPopup(popup);
		UserData userData = dataManager.userData;
		userData.SetSaveMeOfferDismissCountAfterLastUse(userData.saveMeOfferDismissCountAfterLastUse + 1, false);
	}
}
