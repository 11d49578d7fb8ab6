using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// The reward of a daily challenge, read from its XML:
// <reward><hardCoins>2</hardCoins><softCoins>50</softCoins><item key="Energy">1</item></reward>.
// vGoods holds the items by key and is null when there are none; empty or broken XML gives no reward.
public class DailyChallengeReward
{
	public int hardCoinCount;
	public int softCoinCount;
	public Dictionary<string, int> vGoods;

	public DailyChallengeReward(string xml)
	{
		if (string.IsNullOrEmpty(xml))
			return;

		XmlDocument doc = new XmlDocument();
		try
		{
			doc.LoadXml(xml);
		}
		catch (XmlException e)
		{
			Debug.LogWarning("Daily challenge reward XML error: " + e.Message);
			return;
		}

		foreach (XmlNode node in doc.DocumentElement.ChildNodes)
		{
			switch (node.Name)
			{
				case "hardCoins":
					hardCoinCount = int.Parse(node.InnerText);
					break;
				case "softCoins":
					softCoinCount = int.Parse(node.InnerText);
					break;
				case "item":
					XmlNode keyNode = node.Attributes.GetNamedItem("key");
					if (keyNode != null)
					{
						if (vGoods == null)
							vGoods = new Dictionary<string, int>();
						vGoods[keyNode.Value] = int.Parse(node.InnerText);
					}
					break;
			}
		}
	}
}
