using System.Collections.Generic;
using System.Xml;

// The daily challenge settings (children of <dailyChallenge> in GameSettings.xml): stars needed in
// the main set to unlock it, how long before the end no new part may start, and the rewards one of
// which a new challenge draws (each kept as the XML DailyChallengeReward reads).
public class DailyChallengeSettings
{
	public int requiredLevelStars;
	public long gapForNewLevelsInSeconds;
	public string[] rewardsInXML = new string[0];

	public DailyChallengeSettings(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "requiredLevelStars":
					requiredLevelStars = int.Parse(node.InnerText);
					break;
				case "gapForNewLevels":
					gapForNewLevelsInSeconds = long.Parse(node.InnerText);
					break;
				case "rewards":
					List<string> rewards = new List<string>();
					foreach (XmlNode reward in node.ChildNodes)
					{
						if (reward.NodeType == XmlNodeType.Element)
							rewards.Add(reward.OuterXml);
					}
					rewardsInXML = rewards.ToArray();
					break;
			}
		}
	}
}
