/*
 * Loads and saves level lists as XML. Loading requires a "version" element and a "levels" element
 * and reads the optional "format" value. It then builds one LevelData per "lvl" element, falling
 * back to the legacy loader when there are none. Saving writes one line per kept level between a
 * fixed header and footer.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class LevelEditorFileHelper
{
	/// <summary>
	/// Returns null on a parse error, a missing version, a missing "levels" element, or a failed
	/// legacy conversion. The format defaults to Standard when the tag is absent.
	/// </summary>
	public static List<LevelData> LoadLevelsFromXML(string filePath, out LevelEditor.FileFormatType fileFormat, out int version)
	{
		List<LevelData> levels = null;
		fileFormat = LevelEditor.FileFormatType.Standard;
		version = -1;

		string fileXML = File.ReadAllText(filePath);
		var doc = new XmlDocument();
		// With no resolver, external entities and DTDs referenced by the file are not fetched
		// while parsing.
		doc.XmlResolver = null;

		try
		{
			doc.LoadXml(fileXML);
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("XML Parse Error: " + e);
			return null;
		}

		var formatNodeList = doc.GetElementsByTagName("format");
		if (formatNodeList != null &&
			formatNodeList.Count > 0)
		{
			fileFormat = (LevelEditor.FileFormatType)int.Parse(formatNodeList[0].InnerText);
		}

		var versionNodeList = doc.GetElementsByTagName("version");
		if (versionNodeList != null &&
			versionNodeList.Count > 0)
		{
			version = int.Parse(versionNodeList[0].InnerText);
		}
		// The version stays -1 only if no "version" tag was found, so that case rejects the file.
		if (version == -1)
		{
			Debug.LogWarning("Wrong XML Format");
			return null;
		}
		var registeredLevelsList = doc.GetElementsByTagName("levels");
		if (registeredLevelsList.Count == 0)
		{
			Debug.LogWarning("Wrong XML Format");
			return null;
		}

		var levelList = doc.GetElementsByTagName("lvl");
		var len = levelList.Count;
		if (len > 0)
		{
			levels = new List<LevelData>(len);
			for (var i = 0; i < len; i++)
			{
				levels.Add(new LevelData(levelList[i].ChildNodes));
			}
		}
		else if (len == 0)
		{
			// With a "levels" element but no "lvl" entries, the file is handed to the legacy
			// loader instead.
			var legacyLevelLoader = new LegacyLevelDataLoader(filePath);
			if (legacyLevelLoader.Generate())
			{
				levels = legacyLevelLoader.GetLevels();
			}
		}
		return levels;
	}

	public static void SaveLevelsIntoXML(string filename, List<LevelData> levels, LevelEditor.FileFormatType fileFormat, int version, bool forLevelEditor)
	{
		// Nothing is written for an empty list, so an existing file keeps its contents.
		if (levels.Count == 0) { return; }

		int levelsCount = 0;
		if (forLevelEditor)
		{
			levelsCount = levels.Count;
		}
		else
		{
			foreach (var l in levels)
			{
				if (!l.isDisabled) levelsCount++;
			}
		}

		// There are five header slots (0 to 4), one line per kept level, and two closing tags. For
		// example, 3 levels with one disabled, saved for the game: the level count is 2, the array
		// has 9 slots, levels go in slots 5 and 6, "</levels>" in slot 7 and "</data>" in slot 8.
		var str = new string[levelsCount + 7];
		str[0] = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
		str[1] = "<data>";
		str[2] = "<version>" + version + "</version>";
		if (forLevelEditor &&
			fileFormat != LevelEditor.FileFormatType.Standard)
		{
			// Without this branch, slot 3 stays null.
			str[3] = "<format>" + (int)fileFormat + "</format>";
		}
		str[4] = "<levels>";
		var lineIdx = 5;
		for (var i = 0; i < levels.Count; i++)
		{
			if (forLevelEditor || (!forLevelEditor && !levels[i].isDisabled))
			{
				// Appending to a null slot yields just the level string.
				str[lineIdx++] += levels[i].GetXMLString(forLevelEditor);
			}
		}
		str[levelsCount + 5] = "</levels>";
		str[levelsCount + 6] = "</data>";
		File.WriteAllLines(filename, str);
	}
}
