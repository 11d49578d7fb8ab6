/*
 * Builds the out-of-swords helper popup that sells extra swords. Init decides between a free and a
 * standard offer from saved user data, passes localized texts to the base Init, then fills the
 * description for either a normal level or a daily challenge level. The purchase and dismiss
 * callbacks tell the game controller and update the saved dismiss count and purchase time, which
 * the next Init reads to choose the offer type.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class ExtraSwordBuyContent : GameHelperContent
{
	[Header("Linked Objects - Extra Sword")]
	public TextMeshPro labelDesc;
	public Transform blacksmith;

	[Header("Prefabs - Extra Sword")]
	public GameObject dailyChallengePartsPrefab;

	
	public void Init(GameController gameCtrl)
	{
		string title = LocalizationManager.GetTermTranslation("GAME_HELPER/EXTRA_SWORD/TITLE");
		string desc = string.Format(LocalizationManager.GetTermTranslation("GAME_HELPER/EXTRA_SWORD/PLUS_X_SWORDS"), BoosterController.extraSwordCount);
		string skipText = LocalizationManager.GetTermTranslation("BUTTON/GIVE_UP");

		UserData userData = dataManager.userData;
		// Free if nothing was ever bought (time 0) and the first time is free, or if at least one
		// dismissal since the last use has reached the threshold. For example, with a threshold of
		// 3 and 3 dismissals, the offer is free.
		bool offerFree = (userData.outOfSwordOfferLastPurchaseTime == 0 && BoosterController.extraSwordFistTimeIsFree) ||
						 (userData.outOfSwordOfferDismissCountAfterLastUse > 0 && userData.outOfSwordOfferDismissCountAfterLastUse >= BoosterController.extraSwordFreeOfferDismissCount);
		Init (gameCtrl, title, desc, skipText, InGameItemKeys.GetExtraSwordKey(), offerFree ? GameHelperOfferTypes.Free : GameHelperOfferTypes.Standard, false);
		popup.backgroundAlpha = 0.75f;

		if (!gameCtrl.isDailyChallengeLevel)
		{
			// Shapes still to cut: 5 stages at stage 3 gives 2, while exactly 1 uses its own
			// singular text.
			int shapeLeft = gameCtrl.levelData.stages.Count - gameCtrl.stage;
			if (shapeLeft == 1)
			{
				labelDesc.text = LocalizationManager.GetTermTranslation("GAME_HELPER/EXTRA_SWORD/1_SHAPE_LEFT");
			} else {
				labelDesc.text = string.Format (LocalizationManager.GetTermTranslation ("GAME_HELPER/EXTRA_SWORD/X_SHAPES_LEFT"), shapeLeft);
			}
		} else {
			// Daily challenges move the title, the description, the blacksmith and both buttons to
			// fixed heights, making room for the parts display placed at y 2.03.
			Vector3 pos = titleLabel.transform.localPosition;
			pos.y = 3.7f;
			titleLabel.transform.localPosition = pos;

			pos = labelDesc.transform.localPosition;
			pos.y = 3.26f;
			labelDesc.transform.localPosition = pos;

			pos = blacksmith.localPosition;
			pos.y = -0.01f;
			blacksmith.localPosition = pos;

			pos = purchaseButton.transform.localPosition;
			pos.y = -2.85f;
			purchaseButton.transform.localPosition = pos;

			pos = skipButton.transform.localPosition;
			pos.y = -4.49f;
			skipButton.transform.localPosition = pos;

			DailyChallengeManager dailyChallengeManager = dataManager.dailyChallengeManager;
			int currentPart = dailyChallengeManager.GetCurrentPart(gameCtrl.levelMode);
			DailyChallengeParts challengeParts = Instantiate(dailyChallengePartsPrefab).GetComponent<DailyChallengeParts>();
			challengeParts.transform.parent = transform;
			challengeParts.transform.localPosition = new Vector3(0f, 2.03f, -0.1f);
			challengeParts.Init (dailyChallengeManager, popup, currentPart, gameCtrl.levelMode);

			// Treats currentPart as zero-based: with 3 parts and currentPart 2, none are left and
			// the final-level text is shown.
			int levelLeft = DailyChallengeManager.totalPart - (currentPart + 1);
			if (levelLeft == 0) {
				labelDesc.text = LocalizationManager.GetTermTranslation("GAME_HELPER/DAILY_CHALLENGE/0_FINAL_LEVEL");
			} else if (levelLeft == 1) {
				labelDesc.text = LocalizationManager.GetTermTranslation("GAME_HELPER/DAILY_CHALLENGE/1_LEVEL_LEFT");
			} else {
				labelDesc.text = string.Format(LocalizationManager.GetTermTranslation("GAME_HELPER/DAILY_CHALLENGE/X_LEVELS_LEFT"), levelLeft);
			}
		}
	}


	protected override void OnItemSuccessfullyPurchased ()
	{
		base.OnItemSuccessfullyPurchased ();

		gameController.OnExtraSwordPurchasedOnHelperPopup (popup);

		//save purchase time
		UserData userData = dataManager.userData;
		// A purchase resets the dismiss count and stores a non-zero time, so the next free offer
		// needs new dismissals.
		userData.SetOutOfSwordOfferDismissCountAfterLastUse (0, false);
		userData.SetOutOfSwordOfferLastPurchaseTime (Ixtefen.Utils.GetGMTInSeconds (), false);
	}

	protected override void OnItemPurchaseDismissed ()
	{
		base.OnItemPurchaseDismissed();

		gameController.OnExtraSwordDismissedOnHelperPopup (popup);

		//save dismiss count
		UserData userData = dataManager.userData;
		// Each dismissal adds one toward the free-offer threshold checked in Init.
		userData.SetOutOfSwordOfferDismissCountAfterLastUse (userData.outOfSwordOfferDismissCountAfterLastUse + 1, false);
	}
}
