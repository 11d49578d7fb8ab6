// The keys of the in-game items, as GameSettings.xml, the player's file and the server's vGoods
// name them. A booster's key is its BoosterType name.
public static class InGameItemKeys
{
	const string energyKey = "Energy";
	const string saveMeKey = "SaveMe";
	const string extraSwordKey = "ExtraSword";

	public static string GetEnergyKey()
	{
		return energyKey;
	}

	public static string GetSaveMeKey()
	{
		return saveMeKey;
	}

	public static string GetExtraSwordKey()
	{
		return extraSwordKey;
	}

	public static string GetBoosterKey(BoosterType boosterType)
	{
		return boosterType.ToString();
	}

	// BoosterType.None for a key that names no booster.
	public static BoosterType GetBoosterType(string key)
	{
		return Booster.GetType(key);
	}
}
