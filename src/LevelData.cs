using System.Collections.Generic;
using System.Xml;

// One level of a level set (<lvl>): its stages, its id, and the daily challenge part it belongs to.
[System.Serializable]
public class LevelData
{
	public int id;
	public int dcPartId = -1;
	public bool isDisabled;
	public List<LevelStageData> stages = new List<LevelStageData>();

	public LevelData()
	{
	}

	public LevelData(XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "id":
					id = int.Parse(node.InnerText);
					break;
				case "dc":
					dcPartId = int.Parse(node.InnerText);
					break;
				case "disabled":
					isDisabled = node.InnerText != "0";
					break;
				case "stg":
					stages.Add(new LevelStageData(node.ChildNodes));
					break;
			}
		}
	}

	public string GetXMLString(bool forLevelEditor)
	{
		string str = "<lvl>";
		str += "<id>" + id + "</id>";
		if (dcPartId >= 0) { str += "<dc>" + dcPartId + "</dc>"; }
		if (isDisabled) { str += "<disabled>1</disabled>"; }
		for (int i = 0; i < stages.Count; i++)
		{
			str += stages[i].GetXMLString(forLevelEditor);
		}
		str += "</lvl>";
		return str;
	}

	// The boss of the level's boss stages when they share one kind, else None;
	// containsMoreThanOneBoss tells whether the level has more than one boss stage.
	public BossType GetBossType(out bool containsMoreThanOneBoss)
	{
		BossType type = BossType.None;
		int bossStageCount = 0;
		bool mixed = false;

		foreach (LevelStageData stage in stages)
		{
			if (stage.gameMode != GameMode.Boss || stage.boss == null)
			{
				continue;
			}

			if (bossStageCount == 0)
			{
				type = stage.boss.type;
			}
			else if (stage.boss.type != type)
			{
				mixed = true;
			}
			bossStageCount++;
		}

		containsMoreThanOneBoss = bossStageCount > 1;
		return mixed ? BossType.None : type;
	}
}
