/*
 * Stores a boss type, level and two optional hit-point overrides. These are read from and written
 * to a "boss" XML element. GetBossHp picks the override for the current level mode. If no positive
 * override applies, it falls back to the hit points from the boss's own settings for that level,
 * obtained through DataManager.
 */
using System.Xml;
using UnityEngine;

[System.Serializable]
public class LevelBossData
{
	public BossType type;
	public int level = 1;
	/// <summary>
	/// Index 0 is the casual hit points and index 1 the ninja-mode hit points. A value of -1 means
	/// no override.
	/// </summary>
	public int[] hps = new int[] { -1, -1 };

	public LevelBossData()
	{	}
	public LevelBossData(BossType aType, int aLevel, int hpInCasual, int hpInNinjaMode)
	{
		type = aType;
		level = aLevel;
		hps[0] = hpInCasual;
		hps[1] = hpInNinjaMode;
	}
	public LevelBossData(System.Xml.XmlNodeList xmlNodes)
	{
		foreach (XmlNode node in xmlNodes)
		{
			switch (node.Name)
			{
				case "t":
					type = (BossType)int.Parse(node.InnerText);
					break;
				case "l":
					level = int.Parse(node.InnerText);
					break;
				case "hp":
					hps[0] = int.Parse(node.InnerText);
					break;
				case "hp_n":
					hps[1] = int.Parse(node.InnerText);
					break;
			}
		}
	}

	public string GetXMLString(bool forLevelEditor)
	{
		var str = "<boss>";
		str += "<t>" + (int)type + "</t>";
		str += "<l>" + level + "</l>";
		// Overrides of zero or less are left out, so reloading such data keeps the -1 default.
		if (hps[0] > 0)
		{
			str += "<hp>" + hps[0] + "</hp>";
		}
		if (hps[1] > 0)
		{
			str += "<hp_n>" + hps[1] + "</hp_n>";
		}
		str += "</boss>";
		return str;
	}

	public LevelBossData Clone()
	{
		return new LevelBossData(type, level, hps[0], hps[1]);
	}

	/// <summary>
	/// Any positive override wins. For example, hps {-1, -1} in casual mode gives -1, so the value
	/// comes from the boss settings for the stored level instead.
	/// </summary>
	public float GetBossHp(LevelMode levelMode)
	{
		float levelDataHp = GetBossDataHp(levelMode);
		if (levelDataHp > 0)
		{
			return levelDataHp;
		} else
		{
			////returns original hp
			DataManager dtMan = DataManager.Instance;
			Boss b = dtMan.GetBoss(type);
			BossSettings setting = b.GetBossSettings(level);
			return setting.hitPoint;
		}
	}

	private float GetBossDataHp(LevelMode levelMode)
	{
		if (levelMode == LevelMode.Casual)
		{
			return hps[0];
		} else
		{
			// Outside casual mode, an unset ninja value falls back to the casual one. For example,
			// hps {300, -1} gives 300 and hps {300, 450} gives 450.
			return (hps[1] > 0) ? hps[1] : hps[0];
		}
	}
}
