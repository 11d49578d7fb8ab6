/*
 * Keeps per-player, per-level statistics twice over: as UserLevelStatsData objects in memory and
 * as a mirrored XML document saved through UserDataIO. The constructor either loads the player's
 * file or builds an empty document with a LevelData root and a LevelStats child. Each child of
 * LevelStats is a level-set element named by the id from Level.GetLevelSetId, and it holds one lvl
 * element per level, in order. Every public Set method takes the same path: write the value into
 * the in-memory stats object, find or grow the matching XML node, replace or add a short-named
 * child element, then optionally Save. Both stores grow on demand in the same way, so position
 * level-1 refers to the same level in the list and among the XML children.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System;

public class UserLevelData
{
	/// <summary>
	/// Names the save file through GetFilename; ChangePlayerId replaces it without reloading
	/// anything.
	/// </summary>
	private string _playerId;
	public string playerId { get{ return _playerId; } }
	/// <summary>
	/// Keyed by level-set id; position level-1 in each list holds that level's stats, kept in step
	/// with the children of the matching element in levelStatsNodes.
	/// </summary>
	private Dictionary<string, List<UserLevelStatsData>> _levelStats;

	/// <summary>
	/// Stays null until Load parses a file or CreateXMLDoc builds one; Save does nothing while it
	/// is null.
	/// </summary>
	private XmlDocument xmlDoc;
	private XmlNode rootNode;
	/// <summary>
	/// Parent of every level-set element; GetLevelStatsNode appends new level sets here.
	/// </summary>
	private XmlNode levelStatsRootNode;
	/// <summary>
	/// Maps a level-set id to its element under levelStatsRootNode, so lookups need no tree scan.
	/// </summary>
	private Dictionary<string, XmlNode> levelStatsNodes;

	public UserLevelData(string playerId)
	{
		// Must be assigned before Load, because Load builds the filename from _playerId rather
		// than from its argument.
		_playerId = playerId;
		var loaded = Load(playerId);

		// xml파일 없으면 생성
		if(loaded == false)
		{
			// Every false return from Load leaves xmlDoc null (never set, or reset after a parse
			// error), so the early return in CreateXMLDoc cannot skip building the document here.
			CreateXMLDoc();
			// Load looks for a root child with this exact name when the file is read back.
			levelStatsRootNode = xmlDoc.CreateNode(XmlNodeType.Element, "LevelStats", string.Empty);
			rootNode.AppendChild(levelStatsRootNode);

			_levelStats = new Dictionary<string, List<UserLevelStatsData>>();
			levelStatsNodes = new Dictionary<string, XmlNode>();
		}
	}

	/// <summary>
	/// Renames the saved file to match the new id but keeps the document already in memory, so the
	/// next Save writes it under the new name. If no file exists yet, nothing is moved and only
	/// later saves use the new name.
	/// </summary>
	public void ChangePlayerId(string playerId)
	{
		if(_playerId == playerId) return;

		var oldPlayerId = _playerId;
		_playerId = playerId;

		var oldFileName = GetFilename(oldPlayerId);
		var newFileName = GetFilename(playerId);

		if(Ixtefen.FileUtils.IsFileExists(oldFileName))
			UserDataIO.RenameFile(oldFileName, newFileName, true);
	}

	/// <summary>
	/// Rebuilds both lookups from a loaded LevelStats element. Each child's element name becomes
	/// the level-set key, and its children are parsed in document order, so stats at list index i
	/// come from child node i. A repeated element name overwrites the earlier entry in both
	/// dictionaries.
	/// </summary>
	private void SetLevelStats(XmlNode node)
	{
		levelStatsRootNode = node;
		levelStatsNodes = new Dictionary<string, XmlNode>();
		_levelStats = new Dictionary<string, List<UserLevelStatsData>>();

		foreach(XmlNode a in node.ChildNodes)
		{
			var list = new List<UserLevelStatsData>();
			foreach(XmlNode b in a.ChildNodes)
			{
				list.Add(new UserLevelStatsData(b));
			}
			var levelSetId = a.Name;
			_levelStats[levelSetId] = list;
			levelStatsNodes[levelSetId] = a;
		}
	}

	/// <summary>
	/// With save false a caller can apply several setters and call Save once. The element name,
	/// "pc" here, is what is written to the file, so changing it leaves older files holding values
	/// under the old name.
	/// </summary>
	public void SetLevelPlayCount(string levelSetName, LevelMode levelMode, int level, int playCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.playCount = playCount;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		// The in-memory value is already updated at this point; the file is saved only inside this
		// branch.
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "pc", playCount);
			if(save) Save();
		}
	}

	public void SetLevelCompleteCount(string levelSetName, LevelMode levelMode, int level, int completeCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.completeCount = completeCount;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "cc", completeCount);
			if(save) Save();
		}
	}

	/// <summary>
	/// Times are stored as long and written with long.ToString; the pattern is otherwise the same
	/// as the int counters.
	/// </summary>
	public void SetLevelMinCompleteTime(string levelSetName, LevelMode levelMode, int level, long completetime, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.minCompleteTime = completetime;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "mct", completetime);
			if(save) Save();
		}
	}

	public void SetFirstCompleteTime(string levelSetName, LevelMode levelMode, int level, long completetime, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.firstCompleteTime = completetime;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "fct", completetime);
			if(save) Save();
		}
	}

	public void SetLevelTotalPlayTime(string levelSetName, LevelMode levelMode, int level, long totalPlayTime, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.totalPlayTime = totalPlayTime;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "tpt", totalPlayTime);
			if(save) Save();
		}
	}

	public void SetLevelTotalPlayTimeBeforeFinish(string levelSetName, LevelMode levelMode, int level, long totalPlayTime, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.totalPlayTimeBeforeFinishLevel = totalPlayTime;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "tptbf", totalPlayTime);
			if(save) Save();
		}
	}

	public void SetLevelTotalPlayTimeBeforeVGoodUse(string levelSetName, LevelMode levelMode, int level, long totalPlayTime, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.totalPlayTimeBeforeVGoodUse = totalPlayTime;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "tptbvg", totalPlayTime);
			if(save) Save();
		}
	}

	public void SetLevelTotalPlayTimeBeforeHardCoinPurchase(string levelSetName, LevelMode levelMode, int level, long totalPlayTime, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.totalPlayTimeBeforeHardCoinPurchase = totalPlayTime;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "tptbhp", totalPlayTime);
			if(save) Save();
		}
	}

	public void SetLevelTotalPlayTimeBeforeIAP(string levelSetName, LevelMode levelMode, int level, long totalPlayTime, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.totalPlayTimeBeforeIAP = totalPlayTime;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "tptbiap", totalPlayTime);
			if(save) Save();
		}
	}

	public void SetLastDifficulty(string levelSetName, LevelMode levelMode, int level, int difficulty, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.lastDifficulty = difficulty;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "ld", difficulty);
			if(save) Save();
		}
	}

	public void SetLevelTotalFailCount(string levelSetName, LevelMode levelMode, int level, int totalFailCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.totalFailCount = totalFailCount;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "tfc", totalFailCount);
			if(save) Save();
		}
	}

	public void SetLevelFailCountBeforeFinishLevel(string levelSetName, LevelMode levelMode, int level, int failCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.failCountBeforeFinishLevel = failCount;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "fcbf", failCount);
			if(save) Save();
		}
	}
	
	public void SetLevelFailCountBeforeVGoodUse(string levelSetName, LevelMode levelMode, int level, int failCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.failCountBeforeVGoodUse = failCount;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "fcbvg", failCount);
			if(save) Save();
		}
	}
	
	public void SetLevelFailCountBeforeHardCoinPurchase(string levelSetName, LevelMode levelMode, int level, int failCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.failCountBeforeHardCoinPurchase = failCount;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "fcbhp", failCount);
			if(save) Save();
		}
	}

	public void SetLevelFailCountBeforeIAP(string levelSetName, LevelMode levelMode, int level, int failCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.failCountBeforeIAP = failCount;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "fcbiap", failCount);
			if(save) Save();
		}
	}
	
	public void SetLevelTotalDamageCount(string levelSetName, LevelMode levelMode, int level, int totalDamageCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.totalDamageCount = totalDamageCount;
		
		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "tdc", totalDamageCount);
			if(save) Save();
		}
	}
	
	public void SetLevelDamageCountBeforeFinishLevel(string levelSetName, LevelMode levelMode, int level, int damageCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.damageCountBeforeFinishLevel = damageCount;
		
		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "dcbf", damageCount);
			if(save) Save();
		}
	}
	
	public void SetLevelDamageCountBeforeVGoodUse(string levelSetName, LevelMode levelMode, int level, int damageCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.damageCountBeforeVGoodUse = damageCount;
		
		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "dcbvg", damageCount);
			if(save) Save();
		}
	}
	
	public void SetLevelDamageCountBeforeHardCoinPurchase(string levelSetName, LevelMode levelMode, int level, int damageCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.damageCountBeforeHardCoinPurchase = damageCount;
		
		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "dcbhp", damageCount);
			if(save) Save();
		}
	}
	
	public void SetLevelDamageCountBeforeIAP(string levelSetName, LevelMode levelMode, int level, int damageCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.damageCountBeforeIAP = damageCount;
		
		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "dcbiap", damageCount);
			if(save) Save();
		}
	}

	public void SetLevelQuitCount(string levelSetName, LevelMode levelMode, int level, int quitCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.quitCount = quitCount;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "qc", quitCount);
			if(save) Save();
		}
	}

	/// <summary>
	/// The indexer adds the name if it is new and replaces its count otherwise.
	/// </summary>
	public void SetUsedVGoodCount(string levelSetName, LevelMode levelMode, int level, string vGoodName, int vGoodCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.usedVGoods[vGoodName] = vGoodCount;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			// Each call serializes the whole dictionary into the single "uvg" element, replacing
			// its previous text, so the work grows with the number of distinct names.
			ChangeNodeValue(levelStatsNode, "uvg", UserStatsTools.ConvertDictionaryToString(levelStats.usedVGoods));
			if(save) Save();
		}
	}

	/// <summary>
	/// Soft and hard purchases go into separate dictionaries and separate elements, "pvgs" and
	/// "pvgh".
	/// </summary>
	public void SetSoftPurchasedVGoodCount(string levelSetName, LevelMode levelMode, int level, string vGoodName, int vGoodCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.softPurchasedVGoods[vGoodName] = vGoodCount;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "pvgs", UserStatsTools.ConvertDictionaryToString(levelStats.softPurchasedVGoods));
			if(save) Save();
		}
	}
	
	public void SetHardPurchasedVGoodCount(string levelSetName, LevelMode levelMode, int level, string vGoodName, int vGoodCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.hardPurchasedVGoods[vGoodName] = vGoodCount;

		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "pvgh", UserStatsTools.ConvertDictionaryToString(levelStats.hardPurchasedVGoods));
			if(save) Save();
		}
	}

	/// <summary>
	/// IAP counts go into their own dictionary, serialized whole into the "iap" element like the
	/// other name-to-count maps.
	/// </summary>
	public void SetIAPCount(string levelSetName, LevelMode levelMode, int level, string iapName, int iapCount, bool save)
	{
		var levelStats = GetLevelStats(levelSetName, levelMode, level);
		levelStats.iaps[iapName] = iapCount;
		
		var levelStatsNode = GetLevelStatsNode(levelSetName, levelMode, level);
		if(levelStatsNode != null)
		{
			ChangeNodeValue(levelStatsNode, "iap", UserStatsTools.ConvertDictionaryToString(levelStats.iaps));
			if(save) Save();
		}
	}

	/// <summary>
	/// Never returns null for level 1 or higher. A level set or level that has not been seen yet is
	/// created on the spot, so callers can set values without checking first.
	/// </summary>
	public UserLevelStatsData GetLevelStats(string levelSetName, LevelMode levelMode, int level)
	{
		var levelSetId = Level.GetLevelSetId(levelSetName, levelMode);

		List<UserLevelStatsData> levelStats;
		// An unknown level set gets an empty list, which is registered so later calls reuse it.
		if(_levelStats.ContainsKey(levelSetId))
		{
			levelStats = _levelStats[levelSetId];
		}
		else
		{
			levelStats = new List<UserLevelStatsData>();
			_levelStats.Add(levelSetId, levelStats);
		}

		// level보다 낮으면 추가
		var count = levelStats.Count;
		// Pads with blank entries up to the requested level. For example, with 2 entries and level
		// 5, three are added and index 4 is returned; with level 2 or lower, nothing is added.
		for(int i = 0; i < level - count; ++i)
		{
			levelStats.Add( new UserLevelStatsData() );
		}

		// Levels are 1-based; level 0 or less indexes below zero and the List indexer throws.
		return levelStats[level - 1];
	}

	/// <summary>
	/// XML counterpart of GetLevelStats. It pads in the same way, so the node returned here and the
	/// stats object returned there sit at the same position.
	/// </summary>
	private XmlNode GetLevelStatsNode(string levelSetName, LevelMode levelMode, int level)
	{
		var levelSetId = Level.GetLevelSetId(levelSetName, levelMode);

		if(levelStatsNodes.ContainsKey(levelSetId) == false)
		{
			// The element is named by the level-set id itself, which is how SetLevelStats recovers
			// the key from a.Name on load.
			var newNode = xmlDoc.CreateNode(XmlNodeType.Element, levelSetId, string.Empty);
			levelStatsRootNode.AppendChild(newNode);
			levelStatsNodes[levelSetId] = newNode;
		}

		var node = levelStatsNodes[levelSetId];

		// level보다 낮으면 추가
		var count = node.ChildNodes.Count;
		// Adds empty lvl elements until at least level children exist, so ChildNodes[level-1] is
		// present.
		for(int i = 0; i < level - count; ++i)
		{
			var childNode = xmlDoc.CreateNode(XmlNodeType.Element, "lvl", string.Empty);
			node.AppendChild(childNode);
		}

		return node.ChildNodes[level - 1];
	}

	private void CreateXMLDoc()
	{
		// Keeps an existing document instead of discarding its data.
		if(xmlDoc != null) return;

		xmlDoc = new XmlDocument();
		rootNode = xmlDoc.CreateNode(XmlNodeType.Element, "LevelData", string.Empty);
		xmlDoc.AppendChild(rootNode);
	}

	//파일이 없으면 false를 반환한다.
	private bool Load(string playerId)
	{
		// An empty id returns before any storage access, so the constructor builds a fresh
		// document.
		if(string.IsNullOrEmpty(playerId)) return false;

		// GetFilename() with no argument uses _playerId, not this method's parameter; the
		// constructor sets both to the same value first.
		var contents = UserDataIO.LoadFile(GetFilename());
		if(string.IsNullOrEmpty(contents)) return false;


		xmlDoc = new XmlDocument();
		try
		{
			xmlDoc.LoadXml(contents);
		}
		catch(Exception e)
		{
			// A parse failure is logged and treated like a missing file. The constructor then
			// builds an empty document, and the next Save writes it under the same filename.
			Debug.Log("User Stats XML Parse Error: " + e);
			xmlDoc = null;
			return false;
		}
		rootNode = xmlDoc.DocumentElement;

		// Only the LevelStats child is read into the lookups; any other root children stay in the
		// document and are saved back as they were.
		foreach(XmlNode a in rootNode.ChildNodes)
		{
			var aName = a.Name;
			if(aName == "LevelStats") SetLevelStats(a);
		}

		return true;
	}

	public void Save()
	{
		if(xmlDoc == null) return;

		// Writes the whole document as one string on every call, whatever changed.
		UserDataIO.SaveFile(xmlDoc.InnerXml, GetFilename(), false);
	}

	/// <summary>
	/// These overloads create and attach a new element; the int and long versions use ToString, and
	/// the bool version writes "1" or "0".
	/// </summary>
	private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, string value)
	{
		var node = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
		node.InnerText = value;
		parentNode.AppendChild(node);
		return node;
	}

	private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, int value)
	{
		var node = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
		node.InnerText = value.ToString();
		parentNode.AppendChild(node);
		return node;
	}

	private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, long value)
	{
		var node = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
		node.InnerText = value.ToString();
		parentNode.AppendChild(node);
		return node;
	}

	private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, bool value)
	{
		var node = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
		node.InnerText = value ? "1" : "0";
		parentNode.AppendChild(node);
		return node;
	}

	/// <summary>
	/// Updates the element if it exists, otherwise appends it, so as long as values are written
	/// only through here each name appears once per lvl node.
	/// </summary>
	private void ChangeNodeValue(XmlNode parentNode, string nodeName, string value)
	{
		var node = FindNode(parentNode, nodeName);
		if(node != null) node.InnerText = value;
		else AppendValueToParent(parentNode, nodeName, value);
	}

	private void ChangeNodeValue(XmlNode parentNode, string nodeName, int value)
	{
		var node = FindNode(parentNode, nodeName);
		if(node != null) node.InnerText = value.ToString();
		else AppendValueToParent(parentNode, nodeName, value);
	}

	private void ChangeNodeValue(XmlNode parentNode, string nodeName, long value)
	{
		var node = FindNode(parentNode, nodeName);
		if(node != null) node.InnerText = value.ToString();
		else AppendValueToParent(parentNode, nodeName, value);
	}

	private void ChangeNodeValue(XmlNode parentNode, string nodeName, bool value)
	{
		var node = FindNode(parentNode, nodeName);
		if(node != null) node.InnerText = value ? "1" : "0";
		else AppendValueToParent(parentNode, nodeName, value);
	}

	/// <summary>
	/// Scans direct children only, in order, and returns the first whose name matches; null means
	/// none matched.
	/// </summary>
	private XmlNode FindNode(XmlNode parentNode, string nodeName)
	{
		foreach(XmlNode node in parentNode)
		{
			if(node.Name == nodeName) return node;
		}
		return null;
	}

	/// <summary>
	/// The optional argument lets ChangePlayerId build both the old and the new filename; null
	/// falls back to the current _playerId.
	/// </summary>
	private string GetFilename(string playerId = null)
	{
		return "UserLevelData_" + (playerId == null ? _playerId : playerId);
	}
}
