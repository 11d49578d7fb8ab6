/*
 * Generate reads the file, takes the first levels element and makes one LevelData for each child
 * element, each holding a single stage built by CreateStage. GetLevels returns that list after a
 * successful Generate and null otherwise. A read or parse error, a missing levels element or an
 * empty one makes Generate return false.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

// Reads a level file of the old format (each child of <levels> is one single-stage level)
// and turns its levels into LevelData.
public class LegacyLevelDataLoader
{
	private string _filePath;
	private List<LevelData> _levels;

	public LegacyLevelDataLoader(string filePath)
	{
		_filePath = filePath;
	}

	public bool Generate()
	{
		// Cleared first, so any failed run leaves GetLevels returning null.
		_levels = null;

		var doc = new XmlDocument();
		// With no resolver, parsing fetches no external entities or DTDs.
		doc.XmlResolver = null;
		try
		{
			doc.LoadXml(File.ReadAllText(_filePath));
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("XML Parse Error: " + e);
			return false;
		}

		var levelsNodes = doc.GetElementsByTagName("levels");
		if (levelsNodes.Count == 0)
		{
			return false;
		}

		var levels = new List<LevelData>();
		foreach (XmlNode node in levelsNodes[0].ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
			{
				continue;
			}

			var legacy = new LegacyLevelData(node.ChildNodes);
			var level = new LevelData();
			// Ids run from 1 in element order; skipped non-element nodes take no number.
			level.id = levels.Count + 1;
			level.isDisabled = legacy.isDisabled;
			level.stages.Add(CreateStage(legacy));
			levels.Add(level);
		}

		if (levels.Count == 0)
		{
			return false;
		}

		_levels = levels;
		return true;
	}

	public List<LevelData> GetLevels()
	{
		return _levels;
	}

	private static LevelStageData CreateStage(LegacyLevelData legacy)
	{
		var stage = new LevelStageData();

		if (legacy.settings != null)
		{
			// Only the first target percent is set, from the legacy settings' single value.
			stage.targetPercents[0] = legacy.settings.targetPercent;
			stage.slashCount = legacy.settings.slashCount;
		}
		if (legacy.shape != null)
		{
			stage.shape = legacy.shape;
		}
		if (legacy.boss != null)
		{
			stage.boss = legacy.boss;
			// A boss of type None leaves the stage in the game mode it starts with.
			if (legacy.boss.type != BossType.None)
			{
				stage.gameMode = GameMode.Boss;
			}
		}

		stage.bonuses = legacy.bonuses;
		stage.stars = legacy.stars;
		stage.obstacles = legacy.obstacles;
		stage.electricPods = legacy.electricPods;
		stage.flamethrowers = legacy.flamethrowers;
		stage.windBlades = legacy.windBlades;
		stage.deathRings = legacy.deathRings;

		return stage;
	}
}
