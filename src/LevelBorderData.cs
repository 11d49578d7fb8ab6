/*
 * Describes a level border by id, alpha and size. It is read from the child nodes of an XML
 * element and written back as a "brd" element with "id", "a" and "s" tags. The name is kept only
 * in memory.
 */
using System.Xml;
using System.Globalization;

[System.Serializable]
public class LevelBorderData
{
	public string name;
	/// <summary>
	/// An id of -1 marks "no border". GetXMLString then writes nothing.
	/// </summary>
	public int id = -1;
	public float alpha = 1f;
	public float size = 50f;

	public LevelBorderData()
	{ }

	public LevelBorderData(string aName, int anId, float aSize, float anAlpha)
	{
		name = aName;
		id = anId;
		size = aSize;
		alpha = anAlpha;
	}

	public LevelBorderData(System.Xml.XmlNodeList xmlNodes)
	{
		// Unknown tags are skipped, and a missing tag keeps its field default. For example, with
		// only "id" present, the alpha stays 1 and the size stays 50.
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "id":
					id = int.Parse(node.InnerText);
					break;
				case "a":
					alpha = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
				case "s":
					size = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
					break;
			}
		}
	}

	public string GetXMLString(bool forLevelEditor)
	{
		// An empty string lets the caller append the result without adding an empty border
		// element.
		if (id == -1)
		{
			return string.Empty;
		}
		else
		{
			var str = "<brd>";
			str += "<id>" + id + "</id>";
			str += "<a>" + alpha.ToString(CultureInfo.InvariantCulture) + "</a>";
			str += "<s>" + size.ToString(CultureInfo.InvariantCulture) + "</s>";
			str += "</brd>";
			return str;
		}
	}

	public LevelBorderData Clone()
	{
		return new LevelBorderData(name, id, size, alpha);
	}
}
