/*
 * Keeps one player's session statistics and per-level-set difficulty settings in memory and
 * mirrors every change into an XmlDocument, which Save writes through UserDataIO under a filename
 * built from the player id. The constructor tries to load and parse the existing file, and if that
 * fails it builds an empty document with SessionStats and LevelDiffs sections. Each public setter
 * finds the in-memory session record and its cached XML element, updates both, and saves only when
 * its flag asks. Dictionaries map session ids and level-set ids to their XML elements, and removal
 * and creation helpers keep those maps in step with the tree.
 */
using UnityEngine;
using System.Collections.Generic;// Required when Using Dictionary.
using System;
using System.Xml;
using System.Globalization;
using Ixtefen;


public class UserSessionData 
{
	private string									_playerId;
	public	 string									playerId						{ get { return _playerId ; }}
	/// <summary>
	/// Ordered oldest to newest: GetLastSession takes the final entry, and CreateNewSession derives
	/// the next order number from its id.
	/// </summary>
	private	 List<UserSessionStatsData>				_sessionStats					= null;
	private	 Dictionary<string, UserLevelDifficultyData>	 _levelDifficulties				= null;
	private	 string									_offerKeyToShow					= null;
	private	 string									_offerPlace						= null;
	
	// xml
	private XmlDocument xmlDoc = null;
	private	 XmlNode	rootNode				= null;
	// session stats nodes
	private	 XmlNode	sessionStatsRootNode	= null;
	/// <summary>
	/// Each entry is the "s" element for that session under sessionStatsRootNode; Save indexes it
	/// for every session in _sessionStats, so each listed session needs an entry here.
	/// </summary>
	private Dictionary<string, XmlNode> sessionStatsNodes = null;	// <uniqueId, node>
	// level diffs nodes
	private	 XmlNode	levelDiffRootNode	= null;
	/// <summary>
	/// Keys are level-set ids from Level.GetLevelSetId, and CreateLevelDiffNode also uses the same
	/// id as the element name.
	/// </summary>
	private Dictionary<string, XmlNode> levelDiffNodes = null;	// <levelSetId, node>
	private	 XmlNode	offerRootNode			= null;
	
	public UserSessionData(string playerId)
	{
		// The id must be stored before Load, because Load builds the filename from _playerId
		// rather than from its argument.
		_playerId = playerId;
		bool loadSuccessful = Load(playerId);
		if (!loadSuccessful)
		{
			// Load leaves xmlDoc null on an empty file or a parse error, so CreateXMLDoc builds a
			// fresh document here instead of returning early.
			CreateXMLDoc();
			
			sessionStatsRootNode = xmlDoc.CreateNode(XmlNodeType.Element, "SessionStats", string.Empty) ;
			rootNode.AppendChild(sessionStatsRootNode);
			_sessionStats = new List<UserSessionStatsData>();
			sessionStatsNodes = new Dictionary<string, XmlNode>();
			
			levelDiffRootNode = xmlDoc.CreateNode(XmlNodeType.Element, "LevelDiffs", string.Empty) ;
			rootNode.AppendChild(levelDiffRootNode);
			_levelDifficulties = new Dictionary<string, UserLevelDifficultyData>();
			levelDiffNodes = new Dictionary<string, XmlNode>();
		}
	}

	/// <summary>
	/// Only the stored file is moved to the new name; the in-memory data is kept, and the next Save
	/// writes it under the new filename.
	/// </summary>
	public void ChangePlayerId(string playerId)
	{
		if(_playerId == playerId)
		{
			return;
		}
		
		string oldPlayerId = _playerId;
		_playerId = playerId;
		
		string oldFileName = GetFilename(oldPlayerId);
		string newFileName = GetFilename(playerId);
		if(FileUtils.IsFileExists(oldFileName))
		{
			UserDataIO.RenameFile(oldFileName, newFileName, true);
		}
	}

	/// <summary>
	/// A random number is generated once and kept in PlayerPrefs, so every later session on this
	/// device reuses it as the suffix of its session id.
	/// </summary>
	string CustomDeviceId()
	{
		string deviceId = PlayerPrefs.GetString("Session_CustomDeviceId", null);
		if(!string.IsNullOrEmpty(deviceId))
		{
			return deviceId;
		}

		deviceId = UnityEngine.Random.Range(0, Int32.MaxValue).ToString();
		
		PlayerPrefs.SetString("Session_CustomDeviceId", deviceId);
		PlayerPrefs.Save();
		
		return deviceId;
	}

	/// <summary>
	/// Rebuilds the list and the node map from the children of the SessionStats element. Children
	/// whose parsed id is empty stay in the XML but are not tracked. If two children share an id,
	/// both go into the list and the map keeps the later element.
	/// </summary>
	void SetSessionStats(XmlNode node)
	{
		sessionStatsRootNode = node;
		sessionStatsNodes = new Dictionary<string, XmlNode>();
		
		_sessionStats = new List<UserSessionStatsData>();
		foreach (XmlNode sessionStatsNode in node.ChildNodes) 
		{
			UserSessionStatsData sessionStats = new UserSessionStatsData(sessionStatsNode);
			if(!string.IsNullOrEmpty(sessionStats.id))
			{
				_sessionStats.Add(sessionStats);
				sessionStatsNodes[sessionStats.id] = sessionStatsNode;
			}
		}
	}
	
	public int GetTotalSessionCount()
	{
		return _sessionStats.Count;
	}
	
	public UserSessionStatsData GetLastSession()
	{
		if(null == _sessionStats || _sessionStats.Count == 0)
		{
			return null;
		}
		
		return _sessionStats[_sessionStats.Count-1];
	}
	
	/// <summary>
	/// Builds the id "&lt;order&gt;_&lt;deviceId&gt;". Example: a last id of "4_123" gives the
	/// prefix "4", so the new id is "5_" plus the device id. With no earlier session, or a prefix
	/// that does not parse (TryParse then yields 0), the order is 0. The start time and the
	/// last-active time are both set to the current GMT seconds.
	/// </summary>
	public UserSessionStatsData CreateNewSession(bool save = true)
	{
		UserSessionStatsData lastSession = GetLastSession();
		int countOrder = 0;
		if (lastSession != null)
		{
			string prevId = lastSession.id;
			if (!string.IsNullOrEmpty(prevId))
			{
				string prevOrder = prevId.Substring(0, prevId.IndexOf('_'));
				if (int.TryParse(prevOrder, out countOrder))
				{
					countOrder++;
				}
			}
		}
		
		string id = countOrder + "_" + CustomDeviceId();
		long startTime = Utils.GetGMTInSeconds();
		UserSessionStatsData newSession = new UserSessionStatsData(id, startTime, startTime);
		
		_sessionStats.Add(newSession);
		CreateSessionStatsNode(id, startTime);
		
		if (save)
		{
			Save();
		}
		
		return newSession;
	}
	
	/// <summary>
	/// Removes the half-open range [fromIndex, toIndex), clamping toIndex to the count. Each pass
	/// removes at fromIndex because the list shifts left. Example: with 5 sessions, (1, 10) clamps
	/// to 5 and removes four entries, leaving only index 0. It returns false when fromIndex is at
	/// or past the end or the range is empty. It does not save, so the caller must call Save.
	/// </summary>
	public bool RemoveSessions(int fromIndex, int toIndex)
	{
		int totalSessionCount = _sessionStats.Count;
		if (totalSessionCount <= fromIndex || fromIndex >= toIndex)
		{
			return false;
		}
		if (toIndex > totalSessionCount)
		{
			toIndex = totalSessionCount;
		}
		
		Debug.Log(" - Remove Sessions [" + fromIndex + " - " + toIndex + "]");
		for (int i = fromIndex; i < toIndex; i++)
		{
			UserSessionStatsData stats = _sessionStats[fromIndex];
			if (stats != null && !string.IsNullOrEmpty(stats.id))
			{
				RemoveSessionStatsNode(stats.id);
			}
			_sessionStats.RemoveAt(fromIndex);
		}
		return true;
	}
	
	/// <summary>
	/// sessionId must name a session in _sessionStats, because the returned record is used without
	/// a null check. The same holds for every setter below.
	/// </summary>
	public void SetLastPlayedLevelStatus(string sessionId, string levelId, UserSessionStatsData.LevelStatus levelStatus, bool save)
	{
		UserSessionStatsData sessionStats = GetSessionStats(sessionId);
		sessionStats.lastPlayedLevelId = levelId;
		sessionStats.lastPlayedLevelStatus = levelStatus;
		// GetSessionStatsNode creates the element if it is missing, so the values still reach the
		// XML for a session loaded without a tracked node.
		XmlNode sessionStatsNode = GetSessionStatsNode(sessionId);
		if(null != sessionStatsNode)
		{
			ChangeNodeValue(sessionStatsNode, "lpli", levelId);
			ChangeNodeValue(sessionStatsNode, "lpls", (int)levelStatus);
			if (save)
			{
				Save();
			}
		}
	}
	
	/// <summary>
	/// A level already in the list is ignored, with no timestamp update and no save. Otherwise the
	/// whole list is rewritten into "cls" as a comma-joined string, for example ["L1","L2"] becomes
	/// "L1,L2".
	/// </summary>
	public void AddToSessionCompletedLevels(string sessionId, string levelId, bool save)
	{
		UserSessionStatsData sessionStats = GetSessionStats(sessionId);
		// check if we have this levelId in the list.
		if (!sessionStats.completedLevels.Contains(levelId))
		{
			sessionStats.completedLevels.Add(levelId);
			// Only the in-memory time changes here; Save copies lastActiveTime into each session's
			// "lat" element.
			sessionStats.lastActiveTime = Utils.GetGMTInSeconds();
			XmlNode sessionStatsNode = GetSessionStatsNode(sessionId);
			if(null != sessionStatsNode)
			{
				// Convert the list to comma dilimeted value
				string completedLevelsValue = string.Empty;
				List<string> completedLevelsList = sessionStats.completedLevels;
				for (int i = 0; i < completedLevelsList.Count; i ++)
				{
					if (i > 0)
					{
						completedLevelsValue += ",";
					}
					completedLevelsValue += completedLevelsList[i];
				}
				ChangeNodeValue(sessionStatsNode, "cls", completedLevelsValue);
				if (save)
				{
					Save();
				}
			}
		}
	}
	
	public void SetSessionTotalFailCount(string sessionId, int totalFailCount, bool save)
	{
		UserSessionStatsData sessionStats = GetSessionStats(sessionId);
		sessionStats.totalFailCount = totalFailCount;
		sessionStats.lastActiveTime = Utils.GetGMTInSeconds();
		XmlNode sessionStatsNode = GetSessionStatsNode(sessionId);
		if(null != sessionStatsNode)
		{
			ChangeNodeValue(sessionStatsNode, "tfc", totalFailCount);
			if (save)
			{
				Save();
			}
		}
	}

	public void SetSessionTotalPlayTime(string sessionId, long totalPlayTime, bool save)
	{
		UserSessionStatsData sessionStats = GetSessionStats(sessionId);
		sessionStats.totalPlayTime = totalPlayTime;
		sessionStats.lastActiveTime = Utils.GetGMTInSeconds();
		XmlNode sessionStatsNode = GetSessionStatsNode(sessionId);
		if(null != sessionStatsNode)
		{
			ChangeNodeValue(sessionStatsNode, "tpt", totalPlayTime);
			if (save)
			{
				Save();
			}
		}
	}
	
	public void SetSessionLength(string sessionId, long length, bool save)
	{
		UserSessionStatsData sessionStats = GetSessionStats(sessionId);
		sessionStats.sessionLength = length;
		sessionStats.lastActiveTime = Utils.GetGMTInSeconds();
		XmlNode sessionStatsNode = GetSessionStatsNode(sessionId);
		if(null != sessionStatsNode)
		{
			ChangeNodeValue(sessionStatsNode, "sl", length);
			if (save)
			{
				Save();
			}
		}
	}
	
	public void SetInterstitialAdImpression(string sessionId, int impression, bool save)
	{
		UserSessionStatsData sessionStats = GetSessionStats(sessionId);
		sessionStats.interstitialAdImpression = impression;
		sessionStats.lastActiveTime = Utils.GetGMTInSeconds();
		XmlNode sessionStatsNode = GetSessionStatsNode(sessionId);
		if(null != sessionStatsNode)
		{
			ChangeNodeValue(sessionStatsNode, "iai", impression);
			if (save)
			{
				Save();
			}
		}
	}
	
	public void SetRewardedVideoImpression(string sessionId, int impression, bool save)
	{
		UserSessionStatsData sessionStats = GetSessionStats(sessionId);
		sessionStats.rewardedVideoImpression = impression;
		sessionStats.lastActiveTime = Utils.GetGMTInSeconds();
		XmlNode sessionStatsNode = GetSessionStatsNode(sessionId);
		if(null != sessionStatsNode)
		{
			ChangeNodeValue(sessionStatsNode, "rvi", impression);
			if (save)
			{
				Save();
			}
		}
	}
	
	/// <summary>
	/// The count replaces any earlier value for that name rather than adding to it, and the whole
	/// dictionary is re-serialized into "uvg" as "name,count,...". The soft, hard and IAP setters
	/// below follow the same pattern with their own element names.
	/// </summary>
	public void SetUsedVGoodCount(string sessionId, string vGoodName, int vGoodCount, bool save)
	{
		UserSessionStatsData sessionStats = GetSessionStats(sessionId);
		sessionStats.usedVGoods[vGoodName] = vGoodCount;
		sessionStats.lastActiveTime = Utils.GetGMTInSeconds();
		XmlNode sessionStatsNode = GetSessionStatsNode(sessionId);
		if(null != sessionStatsNode)
		{
			ChangeNodeValue(sessionStatsNode, "uvg", UserStatsTools.ConvertDictionaryToString(sessionStats.usedVGoods));
			if (save)
			{
				Save();
			}
		}
	}
	
	public void SetSoftPurchasedVGoodCount(string sessionId, string vGoodName, int vGoodCount, bool save)
	{
		UserSessionStatsData sessionStats = GetSessionStats(sessionId);
		sessionStats.softPurchasedVGoods[vGoodName] = vGoodCount;
		sessionStats.lastActiveTime = Utils.GetGMTInSeconds();
		XmlNode sessionStatsNode = GetSessionStatsNode(sessionId);
		if(null != sessionStatsNode)
		{
			ChangeNodeValue(sessionStatsNode, "pvgs", UserStatsTools.ConvertDictionaryToString(sessionStats.softPurchasedVGoods));
			if (save)
			{
				Save();
			}
		}
	}

	public void SetHardPurchasedVGoodCount(string sessionId, string vGoodName, int vGoodCount, bool save)
	{
		UserSessionStatsData sessionStats = GetSessionStats(sessionId);
		sessionStats.hardPurchasedVGoods[vGoodName] = vGoodCount;
		sessionStats.lastActiveTime = Utils.GetGMTInSeconds();
		XmlNode sessionStatsNode = GetSessionStatsNode(sessionId);
		if(null != sessionStatsNode)
		{
			ChangeNodeValue(sessionStatsNode, "pvgh", UserStatsTools.ConvertDictionaryToString(sessionStats.hardPurchasedVGoods));
			if (save)
			{
				Save();
			}
		}
	}

	public void SetIAPCount(string sessionId, string iapName, int iapCount, bool save)
	{
		UserSessionStatsData sessionStats = GetSessionStats(sessionId);
		sessionStats.iaps[iapName] = iapCount;
		sessionStats.lastActiveTime = Utils.GetGMTInSeconds();
		XmlNode sessionStatsNode = GetSessionStatsNode(sessionId);
		if(null != sessionStatsNode)
		{
			ChangeNodeValue(sessionStatsNode, "iap", UserStatsTools.ConvertDictionaryToString(sessionStats.iaps));
			if (save)
			{
				Save();
			}
		}
	}
	
	// private
	
	private UserSessionStatsData GetSessionStats(string sessionId)
	{
		if(null == _sessionStats || _sessionStats.Count == 0)
		{
			return null;
		}

		foreach (UserSessionStatsData sessionStats in _sessionStats)
		{
			if(sessionStats.id == sessionId)
			{
				return sessionStats;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Creates an "s" element with id, st and lat children and registers it in the map, replacing
	/// any earlier mapping for the same id.
	/// </summary>
	private XmlNode CreateSessionStatsNode(string sessionId, long startTime)
	{
		XmlNode newSessionStatsNode = xmlDoc.CreateNode(XmlNodeType.Element, "s", string.Empty);
		sessionStatsRootNode.AppendChild(newSessionStatsNode);
		ChangeNodeValue(newSessionStatsNode, "id", sessionId);
		ChangeNodeValue(newSessionStatsNode, "st", startTime);
		ChangeNodeValue(newSessionStatsNode, "lat", startTime);
		sessionStatsNodes[sessionId] = newSessionStatsNode;
		return newSessionStatsNode;
	}
	
	private XmlNode GetSessionStatsNode(string sessionId)
	{
		// A missing element is created on demand, with the current time as both its start and
		// last-active values.
		return (sessionStatsNodes.ContainsKey(sessionId)) ? sessionStatsNodes[sessionId] : CreateSessionStatsNode(sessionId, Utils.GetGMTInSeconds());
	}
	
	/// <summary>
	/// Removes the element from both the XML tree and the map; an unknown id does nothing.
	/// </summary>
	private void RemoveSessionStatsNode(string sessionId)
	{
		if (sessionStatsNodes.ContainsKey(sessionId))
		{
			XmlNode node = sessionStatsNodes[sessionId];
			sessionStatsRootNode.RemoveChild(node);
			sessionStatsNodes.Remove(sessionId);
		}
	}
	
	/// <summary>
	/// Each key is recomputed from the parsed set name and mode rather than taken from the element
	/// name. When keys are duplicated, the last child wins in both maps.
	/// </summary>
	private void SetLevelDifficulties(XmlNode node)
	{
		levelDiffRootNode = node;
		levelDiffNodes = new Dictionary<string, XmlNode>();
		
		_levelDifficulties = new Dictionary<string, UserLevelDifficultyData>();
		foreach (XmlNode diffNode in node.ChildNodes) 
		{
			UserLevelDifficultyData diffData = new UserLevelDifficultyData(diffNode);
			string id = Level.GetLevelSetId(diffData.levelSetName, diffData.levelMode);
			_levelDifficulties[id] = diffData;
			levelDiffNodes[id] = diffNode;
		}
	}
	
	/// <summary>
	/// Replaces any stored difficulty for this set and mode. Because the old element is removed and
	/// a fresh one created, the fields are written with AppendValueToParent rather than
	/// ChangeNodeValue.
	/// </summary>
	public UserLevelDifficultyData AddLevelDifficulty(string levelSetName, LevelMode levelMode, GSManager.LevelStartParameters parms, bool save = true)
	{
		string id = Level.GetLevelSetId(levelSetName, levelMode);
		UserLevelDifficultyData newDiff = new UserLevelDifficultyData(levelSetName, levelMode, parms.levelNumber, parms);
		if (null == newDiff)
			return null;

		_levelDifficulties[id] = newDiff;

		// Without this removal, CreateLevelDiffNode would return the old element, and the new
		// children would be appended next to its earlier values.
		RemoveLevelDiffNode(id);
		XmlNode diffNode = CreateLevelDiffNode(id);
		if (null != diffNode)
		{
			AppendValueToParent(diffNode, "lsn", levelSetName);
			AppendValueToParent(diffNode, "lm", (int)levelMode);
			AppendValueToParent(diffNode, "l", newDiff.level);
			AppendValueToParent(diffNode, "d", newDiff.difficulty);
			AppendValueToParent(diffNode, "kuic", (newDiff.keepUsingIfNoConnection) ? "1" : "0");

			// The invariant culture keeps "." as the decimal mark on every device locale, so the
			// values never clash with the comma separator. Example: [1, 0.5] becomes "1,0.5".
			List<float> shapePercentageMults = newDiff.shapePercentageMults;
			if(null != shapePercentageMults)
			{
				string tmp = string.Empty;
				for(int t = 0; t < shapePercentageMults.Count; t++)
				{
					if(t > 0)
					{
						tmp += ",";
					}
					tmp += shapePercentageMults[t].ToString(CultureInfo.InvariantCulture);
				}
				AppendValueToParent(diffNode, "spd", tmp);
			}

			// Writes one "stg" child under "bm" for each dictionary, holding a flat list of four
			// fields per bonus: key, threshold multiplier, weight multiplier and cap. Example: a
			// single entry A with (1.5, 2, 3) gives "A,1.5,2,3".
			List<Dictionary<BonusType, UserLevelDifficultyData.BonusModifier>> bonusModifiers = newDiff.bonusModifiers;
			if(null != bonusModifiers && bonusModifiers.Count > 0)
			{
				XmlNode bmNode = AppendValueToParent(diffNode, "bm", null);
				foreach(Dictionary<BonusType, UserLevelDifficultyData.BonusModifier> bm in newDiff.bonusModifiers)
				{
					string tmp = string.Empty;
					int t = 0;
					foreach(KeyValuePair<BonusType, UserLevelDifficultyData.BonusModifier> pair in bm)
					{
						UserLevelDifficultyData.BonusModifier bonusModifier = pair.Value;
						if(t > 0)
						{
							tmp += ",";
						}
						tmp += pair.Key.ToString() + "," + bonusModifier.thresholdMultiplier.ToString(CultureInfo.InvariantCulture) + "," + bonusModifier.weightMultiplier.ToString(CultureInfo.InvariantCulture) + "," + bonusModifier.cap;
						t++;
					}
					AppendValueToParent(bmNode, "stg", tmp);
				}
			}

			// Writes one "stg" child under "pm" for each physics modifier, in the form
			// "haMult,sMult".
			List<UserLevelDifficultyData.PhysicsModifier> physicsModifiers = newDiff.physicsModifiers;
			if(null != physicsModifiers && physicsModifiers.Count > 0)
			{
				XmlNode pmNode = AppendValueToParent(diffNode, "pm", null);
				foreach(UserLevelDifficultyData.PhysicsModifier physicsModifier in physicsModifiers)
				{
					AppendValueToParent(pmNode, "stg", physicsModifier.haMult.ToString(CultureInfo.InvariantCulture) + "," + physicsModifier.sMult.ToString(CultureInfo.InvariantCulture));
				}
			}

			if (save)
			{
				Save();
			}
		}
		
		return newDiff;
	}
	
	/// <summary>
	/// Returns the existing element when one is registered. The level-set id becomes the element
	/// name, so it must be a valid XML name, or CreateNode throws.
	/// </summary>
	XmlNode CreateLevelDiffNode(string levelSetId)
	{
		if (levelDiffNodes.ContainsKey(levelSetId))
		{
			return levelDiffNodes[levelSetId];
		}
		
		XmlNode newDiffNode = xmlDoc.CreateNode(XmlNodeType.Element, levelSetId, string.Empty);
		levelDiffRootNode.AppendChild(newDiffNode);
		levelDiffNodes[levelSetId] = newDiffNode;
		return newDiffNode;
	}
	
	void RemoveLevelDiffNode(string levelSetId)
	{
		if (!levelDiffNodes.ContainsKey(levelSetId))
		{
			return;
		}
		
		XmlNode node = levelDiffNodes[levelSetId];
		levelDiffRootNode.RemoveChild(node);
		levelDiffNodes.Remove(levelSetId);
	}
	
	
	/// <summary>
	/// Returns null when no difficulty has been stored for this set and mode.
	/// </summary>
	public UserLevelDifficultyData GetLevelDifficulty(string levelSetName, LevelMode levelMode)
	{
		string id = Level.GetLevelSetId(levelSetName, levelMode);
		return _levelDifficulties.ContainsKey(id) ? _levelDifficulties[id] : null;
	}
	
	private void CreateXMLDoc()
	{
		if (null != xmlDoc)
		{
			return;
		}
		
		xmlDoc = new XmlDocument();
		rootNode = xmlDoc.CreateNode(XmlNodeType.Element, "SessionData", string.Empty) ;
		xmlDoc.AppendChild(rootNode);
	}
	
	/// <summary>
	/// A null or empty id, an empty file, or XML that fails to parse all return false, which makes
	/// the constructor start a new empty document.
	/// </summary>
	private bool  Load(string playerId)
	{
		if (string.IsNullOrEmpty(playerId))
		{
			return false;
		}
		
		string xmlString = UserDataIO.LoadFile(GetFilename());
		if (string.IsNullOrEmpty(xmlString))
		{
			return false;
		}

		xmlDoc = new XmlDocument();
		// Setting the resolver to null stops the parser from fetching external resources such as
		// DTDs.
		xmlDoc.XmlResolver = null;
		try
		{
			xmlDoc.LoadXml(xmlString);
		}
		catch (Exception e)
		{
			Debug.Log("User Stats XML Parse Error: " + e);
			xmlDoc = null;
			return false;
		}
		
		rootNode = xmlDoc.DocumentElement;
		// Only the SessionStats and LevelDiffs children are read. Other children stay in the
		// document and are written back on Save.
		foreach (XmlNode node in rootNode.ChildNodes)
		{
			string nodeName = node.Name;
			if (nodeName == "SessionStats")
			{
				SetSessionStats(node);
			}
			else if(nodeName == "LevelDiffs")
			{
				SetLevelDifficulties(node);
			}
		}
		
		return true;
	}
	
	public void Save()
	{
		if (null == xmlDoc)
		{
			return;
		}
		// Setters change lastActiveTime only in memory, so this loop copies it into each session's
		// "lat" element before the document is serialized.
		foreach (UserSessionStatsData sessionStats in _sessionStats)
			ChangeNodeValue(sessionStatsNodes[sessionStats.id], "lat", sessionStats.lastActiveTime);
		string xmlString = xmlDoc.InnerXml;
		UserDataIO.SaveFile(xmlString, GetFilename(), false);
	}

	/// <summary>
	/// Passing a null value creates an empty element, which "bm" and "pm" use as containers for
	/// their "stg" children.
	/// </summary>
	XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, string value)
	{
		XmlNode newSubNode = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
		newSubNode.InnerText = value;
		parentNode.AppendChild(newSubNode) ;
		return newSubNode;
	}

	XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, int value)
	{
		XmlNode newSubNode = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
		newSubNode.InnerText = value.ToString();
		parentNode.AppendChild(newSubNode) ;
		return newSubNode;
	}

	XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, long value)
	{
		XmlNode newSubNode = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
		newSubNode.InnerText = value.ToString();
		parentNode.AppendChild(newSubNode) ;
		return newSubNode;
	}

	XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, bool value)
	{
		XmlNode newSubNode = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
		newSubNode.InnerText = (value) ? "1" : "0";
		parentNode.AppendChild(newSubNode) ;
		return newSubNode;
	}

	/// <summary>
	/// Updates the first direct child with this name, or appends a new child if there is none. For
	/// example, setting "tfc" on a session that has no "tfc" element yet creates that element.
	/// </summary>
	void ChangeNodeValue(XmlNode parentNode, string nodeName, string value)
	{
		XmlNode subNode = FindNode(parentNode, nodeName);
		if(null != subNode)
		{
			subNode.InnerText = value;
		}
		else
		{
			AppendValueToParent(parentNode, nodeName, value);
		}
	}

	void ChangeNodeValue(XmlNode parentNode, string nodeName, int value)
	{
		XmlNode subNode = FindNode(parentNode, nodeName);
		if(null != subNode)
		{
			subNode.InnerText = value.ToString();
		}
		else
		{
			AppendValueToParent(parentNode, nodeName, value);
		}
	}

	void ChangeNodeValue(XmlNode parentNode, string nodeName, long value)
	{
		XmlNode subNode = FindNode(parentNode, nodeName);
		if(null != subNode)
		{
			subNode.InnerText = value.ToString();
		}
		else
		{
			AppendValueToParent(parentNode, nodeName, value);
		}
	}

	void ChangeNodeValue(XmlNode parentNode, string nodeName, bool value)
	{
		XmlNode subNode = FindNode(parentNode, nodeName);
		if(null != subNode)
		{
			subNode.InnerText = (value) ? "1" : "0";
		}
		else
		{
			AppendValueToParent(parentNode, nodeName, value);
		}
	}

	/// <summary>
	/// Searches only the direct children and returns the first match by name.
	/// </summary>
	XmlNode FindNode(XmlNode parentNode, string nodeName)
	{
		foreach (XmlNode node in parentNode)
		{
			if (node.Name == nodeName)
			{
				return node;
			}
		}
		return null;
	}
	
	/// <summary>
	/// A null argument means the current _playerId, so the result is "UserSessionData_" followed by
	/// that id.
	/// </summary>
	private	string GetFilename(string playerId = null)	
	{
		return "UserSessionData_" + ((null == playerId) ? _playerId : playerId);
	}
}
