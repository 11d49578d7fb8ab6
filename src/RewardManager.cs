/*
 * Every value here is kept in UserData under string keys: a collected flag for each reward id and
 * one helper-button show count. CollectReward adds the reward's amounts through DataManager, then
 * saves UserData once, reports the gift to GSManager when one exists and raises
 * UserRewardsChanged.
 */
using System.Collections.Generic;

// Collects rewards into the player's coins and items, remembers which rewards were collected, and
// keeps the level reward popup's helper-button settings and show count (in UserData's values).
public class RewardManager
{
	public static string facebookConnectRewardsKey = "FacebookConnect";

	const string collectedKeyPrefix = "RewardCollected_";
	const string helperButtonShowCountKey = "LevelRewardHelperButtonShowCount";

	public int levelRewardPopupHelperButtonShowCountForPermanent = 3;
	public float levelRewardPopupSlashCountForSlashTheBox = 3f;
	public int levelRewardPopupSlashCountForHelperButton = 5;
	public int levelRewardPopupTouchCountForHelperButton = 3;

	UserData userData
	{
		get { return DataManager.Instance.userData; }
	}

	public int levelRewardPopupHelperButtonShowCount
	{
		get { return userData.GetInt(helperButtonShowCountKey, 0); }
	}

	/// <summary>
	/// The count is saved only when save is true; otherwise it waits for a later userData.Save(),
	/// such as the one in CollectReward.
	/// </summary>
	public void SetLevelRewardPopupHelperButtonShowCount(int count, bool save)
	{
		userData.SetInt(helperButtonShowCountKey, count);
		if (save)
			userData.Save();
	}

	/// <summary>
	/// Any non-zero value marks a reward as collected; a missing key reads as 0, so an id never
	/// collected gives false.
	/// </summary>
	public bool IsRewardCollected(string rewardId)
	{
		return userData.GetInt(collectedKeyPrefix + rewardId, 0) != 0;
	}

	public void CollectReward(RewardData reward, string source)
	{
		if (reward == null)
			return;

		DataManager dataManager = DataManager.Instance;
		// Only positive amounts are added, so zero or negative ones leave the balance as it is;
		// for example, softCoin 50 on a balance of 120 sets 170.
		if (reward.hardCoin > 0)
			dataManager.SetHardCoin(dataManager.hardCoin + reward.hardCoin, false);
		if (reward.softCoin > 0)
			dataManager.SetSoftCoin(dataManager.softCoin + reward.softCoin, false);
		if (reward.vGoods != null) {
			foreach (KeyValuePair<string, int> good in reward.vGoods) {
				InGameItem item = dataManager.GetInGameItem(good.Key);
				// An item key that DataManager doesn't know, or a count of zero or less, is
				// skipped; any other count is added to the item's current count.
				if (item != null && good.Value > 0)
					dataManager.ChangeInGameItemCount(item, item.count + good.Value, false);
			}
		}
		// A reward without an id is still paid out but never marked, so IsRewardCollected can't
		// report it and it can be collected again.
		if (!string.IsNullOrEmpty(reward.id))
			userData.SetInt(collectedKeyPrefix + reward.id, 1);
		userData.Save();

		if (GSManager.Instance != null)
			GSManager.Instance.ProcessGift(source, reward.id, reward.hardCoin, reward.softCoin, reward.vGoods);
		EventManager.UserRewardsChanged();
	}
}
