using System.Xml;

// One level of a boss (<level><hp>60</hp></level>): its hit points.
public class BossSettings
{
	public float hitPoint;

	public BossSettings(XmlNode xmlNode)
		: this(xmlNode.ChildNodes)
	{
	}

	public BossSettings(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "hp":
					hitPoint = XmlConvert.ToSingle(node.InnerText);
					break;
			}
		}
	}
}
