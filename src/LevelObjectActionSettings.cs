/*
 * Holds a timed action mode (None, Fire or Invisible) with its interval, delay and starting on
 * flag. It is read from and written to a "set" XML element. The mode is written as its integer
 * value and parsed back through GetObstacleMode. A mode of None writes an empty "set" element.
 */
using System.Xml;
using System.Globalization;

[System.Serializable]
public class LevelObjectActionSettings
{
	public enum ActionMode
	{
		None,
		Fire,
		Invisible
	}

	public ActionMode actionMode;
	public float modeInterval;
	public float modeDelay;
	public bool isModeOn = true;

	public LevelObjectActionSettings()
	{}
	public LevelObjectActionSettings(ActionMode aActionMode, float aModeInterval, float aModeDelay, bool anIsModeOn)
	{
		actionMode = aActionMode;
		modeInterval = aModeInterval;
		modeDelay = aModeDelay;
		isModeOn = anIsModeOn;
	}
	public LevelObjectActionSettings(System.Xml.XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "fe":
					actionMode = GetObstacleMode(node.InnerText);
					break;
				case "fi":
					modeInterval = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "fd":
					modeDelay = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "fo":
					// Only the exact text "1" turns the mode on. If "fo" is absent, the default of
					// true is kept.
					isModeOn = node.InnerText == "1";
					break;
			}
		}
	}

	public string GetXMLString(bool forLevelEditor)
	{
		var str = "<set>";
		// The interval, delay and flag are written only when a mode is set. Reading back a None
		// entry leaves them at their defaults.
		if (actionMode != ActionMode.None)
		{
			str += "<fe>" + (int)actionMode + "</fe>";
			str += "<fi>" + modeInterval.ToString(CultureInfo.InvariantCulture) + "</fi>";
			str += "<fd>" + modeDelay.ToString(CultureInfo.InvariantCulture) + "</fd>";
			str += "<fo>" + (isModeOn ? "1" : "0") + "</fo>";
		}
		str += "</set>";
		return str;
	}

	public LevelObjectActionSettings Clone()
	{
		return new LevelObjectActionSettings(actionMode, modeInterval, modeDelay, isModeOn);
	}

	/// <summary>
	/// Enum.Parse accepts both names and numeric strings. For example, "Fire" and "1" both give
	/// Fire. Any text that fails to parse gives None.
	/// </summary>
	public static ActionMode GetObstacleMode(string type)
	{
		var actionMode = ActionMode.None;
		try
		{
			actionMode = (ActionMode)System.Enum.Parse(typeof(ActionMode), type);
		}
		catch (System.Exception)
		{}

		return actionMode;
	}
}
