/*
 * Holds one level bonus as a type, a percentage and an enabled flag, and can write it as a short
 * comma-joined string or copy it.
 */
using System.Globalization;

[System.Serializable]
public class LevelBonusData
{
	public BonusType type;
	public float percentage;
	public bool enabled = true;

	public LevelBonusData(BonusType aType, float aPercentage, bool anEnabled = true)
	{
		type = aType;
		percentage = aPercentage;
		enabled = anEnabled;
	}

	public string GetXMLString(bool forLevelEditor)
	{
		// The type is written as its integer value and the percentage in invariant culture, so
		// 12.5 always prints as "12.5". The enabled flag is not part of the output.
		return (int)type + "," + percentage.ToString(CultureInfo.InvariantCulture);
	}

	public LevelBonusData Clone()
	{
		return new LevelBonusData(type, percentage, enabled);
	}
}
