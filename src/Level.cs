using System.Xml;

// Names of level sets and levels as the player files and the server reports use them.
// A level id is "<set>_<mode letter>_<level>", e.g. "Main_C_12"; a level set id is "<set>_<mode letter>",
// made safe to serve as an XML element name.
public static class Level
{
	public const string mainLevelSetName = "Main";

	const string casualLetter = "C";
	const string ninjaLetter = "N";

	static string GetModeLetter(LevelMode levelMode)
	{
		return levelMode == LevelMode.Ninja ? ninjaLetter : casualLetter;
	}

	public static string GetLevelId(string levelSetName, LevelMode levelMode, int level)
	{
		return levelSetName + "_" + GetModeLetter(levelMode) + "_" + level;
	}

	// Reads a level id made by GetLevelId; false if it is not one.
	public static bool GetLevel(string levelId, out string levelSetName, out LevelMode levelMode, out int level)
	{
		levelSetName = null;
		levelMode = LevelMode.Casual;
		level = 0;

		if (string.IsNullOrEmpty(levelId))
			return false;

		int levelSep = levelId.LastIndexOf('_');
		if (levelSep <= 0)
			return false;
		int modeSep = levelId.LastIndexOf('_', levelSep - 1);
		if (modeSep <= 0)
			return false;

		int number;
		if (!int.TryParse(levelId.Substring(levelSep + 1), out number) || number <= 0)
			return false;

		string letter = levelId.Substring(modeSep + 1, levelSep - modeSep - 1);
		if (letter == casualLetter)
			levelMode = LevelMode.Casual;
		else if (letter == ninjaLetter)
			levelMode = LevelMode.Ninja;
		else
			return false;

		levelSetName = levelId.Substring(0, modeSep);
		level = number;
		return true;
	}

	public static string GetLevelSetId(string levelSetName, LevelMode levelMode)
	{
		return XmlConvert.EncodeLocalName(levelSetName + "_" + GetModeLetter(levelMode));
	}
}
