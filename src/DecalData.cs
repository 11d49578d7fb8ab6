using System.Xml;

// A decal or border picture a shape can show (<id>, <texture>: file under Resources/Decals or Resources/Borders).
public class DecalData
{
	public int id;
	public string textureFilename = string.Empty;

	public DecalData(XmlNode xmlNode)
		: this(xmlNode.ChildNodes)
	{
	}

	public DecalData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "id":
					id = int.Parse(node.InnerText);
					break;
				case "texture":
					textureFilename = node.InnerText;
					break;
			}
		}
	}
}
