using System.Xml;

// The per-level settings of the old level format: target percent (<p>) and slash count (<sc>).
public class LevelSettings
{
	public float targetPercent = LevelEditorSettings.defaultShapeTargetPercent;
	public int slashCount;

	public LevelSettings()
	{
	}

	public LevelSettings(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "p":
					targetPercent = XmlConvert.ToSingle(node.InnerText);
					break;
				case "sc":
					slashCount = int.Parse(node.InnerText);
					break;
			}
		}
	}
}
