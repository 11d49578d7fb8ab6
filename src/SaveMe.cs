/*
 * Decides whether to offer the save-me option after a failure, and reports why. ShouldOffer checks
 * three conditions in order: the left percentage under a base threshold, a booster used with its
 * own threshold, and stage time past configured borders. Each threshold grows by a modifier when
 * the player can afford the hard-coin cost or has failed the stage often. Once the dismiss cap is
 * reached the modifiers stay zero and only the base check runs.
 */
using UnityEngine;

public class SaveMe {

	public enum SaveMeOfferReason {
		NoOffered = 0,
		Percentage,
		BoosterUsed,
		LevelTime
	}

	public static bool ShouldOffer(int level, int stage, float leftPercentage, LevelStats levelStats, out SaveMeOfferReason offerReason) {
		DataManager dataManager = DataManager.Instance;
		SaveMeSettings settings = dataManager.saveMeSettings;

		if (settings.isEnabled) {

			// Check hard coins
        	InGameItemCost cost;
			cost = dataManager.GetInGameItem(InGameItemKeys.GetSaveMeKey ()).settings.cost;
			
			bool isOfferDismissedMuchForToday = false;
			// A capDismissCount of 0 turns the cap off.
			if (settings.capDismissCount > 0 && dataManager.userData.saveMeOfferDismissCountAfterLastUse >= settings.capDismissCount) {
				isOfferDismissedMuchForToday = true;
			}

			float percentageHasEnoughCoin = 0f;
			if (!isOfferDismissedMuchForToday && cost.coinType == CoinType.Hard && dataManager.hardCoin >= cost.cost) {
				percentageHasEnoughCoin = settings.hasEnoughCoinModifier;
			}

			float percentageFailedMultipleTimes = 0f;
			if (!isOfferDismissedMuchForToday && levelStats.GetStageFailCount(stage) >= settings.minFailByCollideCountToModifyPercentage){
				percentageFailedMultipleTimes = settings.levelFailByCollideCountModifier;
			}

			// Takes the larger modifier, not the sum: modifiers 5 and 10 with a base of 20 offer
			// at a left percentage of 30 or less.
			float percentageModifier = Mathf.Max(percentageHasEnoughCoin, percentageFailedMultipleTimes);
			if (leftPercentage <= settings.maxLeftPercentageToOffer + percentageModifier){
				offerReason = SaveMeOfferReason.Percentage;
				return true;
			}

			if (!isOfferDismissedMuchForToday) {
				// Check booster has been used
				if (levelStats.GetTotalBoosterUseCount(stage) > 0 && leftPercentage <= settings.maxLeftPercentageToOfferIfBoosterUsed + percentageModifier) {
					offerReason = SaveMeOfferReason.BoosterUsed;
					return true;
				}
				
				// Check level time is expended
				float levelTime = levelStats.stagePlayTime;
				float[] timeBorders = settings.levelTimesToOffer;
				float[] leftPercentages = settings.maxLeftPercentagesToOfferIfTimeSpends;

				// Pairs the arrays by index, ignoring extra entries in the longer one; the first
				// pair that matches wins.
				int timeBorderCount = Mathf.Min(timeBorders.Length, leftPercentages.Length);
				for (int i=0; i<timeBorderCount; i++){
					if (levelTime > timeBorders[i] && leftPercentage <= leftPercentages[i] + percentageModifier){
						offerReason = SaveMeOfferReason.LevelTime;
						return true;
					}
				}
			}

		}

		offerReason = SaveMeOfferReason.NoOffered;
		return false;
	}
}
