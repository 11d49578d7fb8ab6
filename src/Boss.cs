using System.Collections.Generic;
using System.Xml;

// A boss kind and its settings per boss level (<boss><type>1</type><level>…</level>…</boss>).
public class Boss
{
	public BossType type;
	public List<BossSettings> levels = new List<BossSettings>();

	public Boss(XmlNode xmlNode)
		: this(xmlNode.ChildNodes)
	{
	}

	public Boss(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "type":
					type = (BossType)int.Parse(node.InnerText);
					break;
				case "level":
					levels.Add(new BossSettings(node.ChildNodes));
					break;
			}
		}
	}

	// level is 1-based; levels past the last use the last; null when the boss has no levels.
	public BossSettings GetBossSettings(int level)
	{
		if (levels.Count == 0)
		{
			return null;
		}
		int index = level < 1 ? 0 : (level > levels.Count ? levels.Count - 1 : level - 1);
		return levels[index];
	}
}
