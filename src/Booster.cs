using System;

// Look-ups of boosters by name: a booster's in-game item key and vGoods key is its BoosterType name.
public static class Booster
{
	// BoosterType.None for null or a string that is not a booster name.
	public static BoosterType GetType(string key)
	{
		if (string.IsNullOrEmpty(key))
			return BoosterType.None;
		foreach (BoosterType boosterType in Enum.GetValues(typeof(BoosterType)))
		{
			if (string.Equals(boosterType.ToString(), key, StringComparison.OrdinalIgnoreCase))
				return boosterType;
		}
		return BoosterType.None;
	}

	// The I2 term "BOOSTER/<NAME>/NAME", or ".../NAME_PLURAL" for plural.
	public static string GetLocalizedName(BoosterType boosterType, bool plural)
	{
		string term = "BOOSTER/" + boosterType.ToString().ToUpperInvariant() + (plural ? "/NAME_PLURAL" : "/NAME");
		return I2.Loc.LocalizationManager.GetTermTranslation(term);
	}
}
