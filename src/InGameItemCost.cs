/*
 * Holds one price of an in-game item, given directly or read from a cost node; the coin name
 * parses case-insensitively and defaults to Hard.
 */
using System;
using System.Xml;

// A price of an in-game item: <cost coin="Hard">10</cost>.
public class InGameItemCost
{
	public CoinType coinType;
	public int cost;

	public InGameItemCost(CoinType aCoinType, int aCost)
	{
		coinType = aCoinType;
		cost = aCost;
	}

	public InGameItemCost(XmlNode xmlNode)
	{
		XmlNode coinNode = xmlNode.Attributes.GetNamedItem("coin");
		coinType = coinNode != null ? (CoinType)Enum.Parse(typeof(CoinType), coinNode.Value, true) : CoinType.Hard;
		cost = int.Parse(xmlNode.InnerText);
	}
}
