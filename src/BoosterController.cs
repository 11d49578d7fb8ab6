using System.Collections.Generic;

// Tuning of the boosters and the boosters a level offers before it starts.
public static class BoosterController
{
	public static float dragonBreathObstacleFireBreakTime = 5f;

	public static int extraSwordCount = 3;
	public static bool extraSwordFistTimeIsFree = true;
	public static int extraSwordFreeOfferDismissCount = 3;
	public static int extraSlashCount = 3;

	// The boosters the player can take into a level: every kind the game sells as an item, ExtraSlash only in ninja
	// mode, where slashes are counted.
	public static List<BoosterType> GetPreBoosters(string levelSetName, LevelMode levelMode, int level)
	{
		List<BoosterType> boosters = new List<BoosterType>();
		DataManager dataManager = DataManager.Instance;
		foreach (BoosterType type in System.Enum.GetValues(typeof(BoosterType))) {
			if (type != BoosterType.None && (type != BoosterType.ExtraSlash || levelMode == LevelMode.Ninja) && dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type)) != null)
				boosters.Add(type);
		}
		return boosters;
	}
}
