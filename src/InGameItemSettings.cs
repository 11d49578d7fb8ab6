using System.Xml;

// One kind of in-game item (<item key="Energy" start="5" max="5" refillTime="1200">): its key, the
// count a new player has, the top the refill timer fills to (0: no top), the seconds to refill one
// (0: no refill) and its prices. Without <specialCost> the special price is the normal one.
public class InGameItemSettings
{
	public string key;
	public int startCount;
	public int maxAmount;
	public long refillTimeInSeconds;
	public InGameItemCost cost;
	public InGameItemCost specialCost;

	public InGameItemSettings(XmlNode xmlNode)
	{
		XmlAttributeCollection attributes = xmlNode.Attributes;
		key = attributes.GetNamedItem("key").Value;
		startCount = ReadInt(attributes, "start");
		maxAmount = ReadInt(attributes, "max");
		refillTimeInSeconds = ReadInt(attributes, "refillTime");

		foreach (XmlNode node in xmlNode.ChildNodes)
		{
			switch (node.Name)
			{
				case "cost":
					cost = new InGameItemCost(node);
					break;
				case "specialCost":
					specialCost = new InGameItemCost(node);
					break;
			}
		}

		if (cost == null)
			cost = new InGameItemCost(CoinType.Hard, 0);
		if (specialCost == null)
			specialCost = cost;
	}

	static int ReadInt(XmlAttributeCollection attributes, string name)
	{
		XmlNode node = attributes.GetNamedItem(name);
		return node != null ? int.Parse(node.Value) : 0;
	}
}
