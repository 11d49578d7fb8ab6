/*
 * Keeps one player's daily challenge progress in memory and mirrors it into an XML document that
 * is saved as a per-player file. The constructor loads that file, or builds a fresh "DCs" root
 * with its "cur", "ml" and "cdc" sections. Each setter skips unchanged input, updates its field,
 * writes the value into a child element of the matching section and then saves unless told not to.
 * Sections are created on demand, so setters work even when loading returned a document without
 * them.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class UserDailyChallengeData
{
	string _playerId;
	/// <summary>
	/// With an empty id only the bare root is created, and each section node is added later by the
	/// first setter that needs it.
	/// </summary>
	public UserDailyChallengeData (string playerId)
	{
		if (string.IsNullOrEmpty (playerId)) {
			CreateXMLDoc ();
			return;
		}
		// The id must be stored before Load, because Load builds the file name from the field and
		// not from its argument.
		_playerId = playerId;
		bool loadOK = Load (playerId);
		if (!loadOK) {
			CreateXMLDoc ();
			CreateCurrentDCNode ();
			CreateMarkedLevelNode ();
			CreateCompletedDCsNode ();
		}
	}

	public string playerId {
		get {
			return _playerId;
		}
	}

	/// <summary>
	/// Only the file on disk is renamed, and only if it exists; the in-memory document is not saved
	/// here.
	/// </summary>
	public void ChangePlayerId (string playerId)
	{
		if (_playerId == playerId)
			return;
		string oldPlayerId = _playerId;
		_playerId = playerId;

		string oldFileName = GetFilename (oldPlayerId);
		string newFileName = GetFilename (playerId);
		if (Ixtefen.FileUtils.IsFileExists (oldFileName))
			UserDataIO.RenameFile (oldFileName, newFileName, saveInFriendFolder: true);
	}

	int _currentDCId;
	public int currentDCId {
		get {
			return _currentDCId;
		}
	}

	/// <summary>
	/// Stored as the "id" child of "cur"; Load parses it back with int.Parse.
	/// </summary>
	public void SetCurrentDCId (int id, bool save = true)
	{
		if (_currentDCId == id)
			return;
		_currentDCId = id;
		if (currentNode == null)
			CreateCurrentDCNode ();
		ChangeNodeValue (currentNode, "id", id.ToString ());

		if (save)
			Save ();
	}

	long _currentDCExpireTimeInSeconds;

	public long currentDCExpireTimeInSeconds {
		get {
			return _currentDCExpireTimeInSeconds;
		}
	}

	public void SetDCExpireTimeInSeconds (long time, bool save = true)
	{
		if (_currentDCExpireTimeInSeconds == time)
			return;
		_currentDCExpireTimeInSeconds = time;

		if (currentNode == null)
			CreateCurrentDCNode ();
		ChangeNodeValue (currentNode, "exp", time.ToString ());

		if (save)
			Save ();
	}

	int[] _levelsInCurrentDC;

	public int[] levelsInCurrentDC {
		get {
			return _levelsInCurrentDC;
		}
	}

	/// <summary>
	/// Null or empty arrays are ignored. The array is cloned so later changes by the caller don't
	/// reach the stored copy.
	/// </summary>
	public void SetLevelsInCurrentDC (int[] ids, bool save = true)
	{
		if (ids == null || ids.Length == 0)
			return;
		_levelsInCurrentDC = (int[])ids.Clone ();
		if (currentNode == null)
			CreateCurrentDCNode ();
		// Joined with commas, so [3, 7, 12] is written as "3,7,12".
		string value = string.Empty;
		for (int i = 0; i < _levelsInCurrentDC.Length; i++) {
			if (i > 0)
				value += ",";
			value += _levelsInCurrentDC [i].ToString ();
		}
		ChangeNodeValue (currentNode, "lvls", value);

		if (save)
			Save ();
	}

	bool[] _hasCurrentDCPlayed = new bool[2] { false, false };

	/// <summary>
	/// The mode's integer value indexes the flag array, which starts with two entries and after
	/// loading has whatever length the "played" text parsed to.
	/// </summary>
	public bool HasCurrentDCPlayed (LevelMode levelMode)
	{
		return _hasCurrentDCPlayed [(int)levelMode];
	}

	public void SetHasCurrentDCPlayed (LevelMode levelMode, bool played, bool save = true)
	{
		int index = (int)levelMode;
		if (_hasCurrentDCPlayed [index] == played)
			return;
		_hasCurrentDCPlayed [index] = played;
		if (currentNode == null)
			CreateCurrentDCNode ();
		// Every flag is rewritten, not just the changed one: [true, false] becomes "1,0".
		string value = string.Empty;
		for (int i = 0; i < _hasCurrentDCPlayed.Length; i++) {
			if (i > 0)
				value += ",";
			value += _hasCurrentDCPlayed [i] ? "1" : "0";
		}
		ChangeNodeValue (currentNode, "played", value);

		if (save)
			Save ();
	}

	string _currentDCRewardData;

	public string rewardDataInXML {
		get {
			return _currentDCRewardData;
		}
	}

	/// <summary>
	/// Empty content is ignored. The XML string is stored as the inner text of "reward", so it is
	/// escaped rather than nested as elements.
	/// </summary>
	public void SetRewardDataInXML (string xmlContent, bool save)
	{
		if (string.IsNullOrEmpty (xmlContent))
			return;
		_currentDCRewardData = xmlContent;
		if (currentNode == null)
			CreateCurrentDCNode ();
		ChangeNodeValue (currentNode, "reward", xmlContent);

		if (save)
			Save ();
	}

	void CreateCurrentDCNode ()
	{
		if (currentNode != null)
			return;
		currentNode = xmlDoc.CreateNode (XmlNodeType.Element, "cur", string.Empty);
		rootNode.AppendChild (currentNode);
	}

	long _dailyChallengeProgressVersion;

	/// <summary>
	/// The version only moves forward: with 5 stored, 4 or 5 are ignored and 6 is accepted.
	/// </summary>
	public void SetDailyChallengeProgressVersion (long version, bool save = true)
	{
		if (_dailyChallengeProgressVersion >= version)
			return;

		_dailyChallengeProgressVersion = version;
		if(currentNode == null)
			CreateCurrentDCNode();
		ChangeNodeValue(currentNode, "dcPrgVer", version.ToString());

		if (save)
			Save();
	}

	public long dailyChallengeProgressVersion
	{
		get{
			return _dailyChallengeProgressVersion;
		}
	}

	void CreateCompletedDCsNode ()
	{
		if (completedDCsNode != null)
			return;
		completedDCsNode = xmlDoc.CreateNode (XmlNodeType.Element, "cdc", string.Empty);
		rootNode.AppendChild (completedDCsNode);
	}

	public bool DailyChallengeCompleted (int id, LevelMode levelMode, bool save = true)
	{
		return DailyChallengeCompleted (GetDailyChallengeStringId (id, levelMode), save);
	}
	
	/// <summary>
	/// Returns true only when the id is newly recorded. Each id becomes an empty element named
	/// after it, such as &lt;C_12/&gt;, which Load reads back by element name.
	/// </summary>
	public bool DailyChallengeCompleted (string levelId, bool save = true)
	{
		if (string.IsNullOrEmpty (levelId))
			return false;
		if (_completedDCs.Contains (levelId))
			return false;
		_completedDCs.Add (levelId);
		if (completedDCsNode == null)
			CreateCompletedDCsNode ();
		XmlNode node = xmlDoc.CreateNode (XmlNodeType.Element, levelId, string.Empty);
		completedDCsNode.AppendChild (node);
		if (save)
			Save ();
		return true;
	}
	
	public bool IsDailyChallengeCompleted (int id, LevelMode levelMode)
	{
		return IsDailyChallengeCompleted (GetDailyChallengeStringId (id, levelMode));
	}
	
	public bool IsDailyChallengeCompleted (string levelId)
	{
		return _completedDCs.Contains (levelId);
	}

	List<string> _completedDCs = new List<string> ();

	public static string GetDailyChallengeStringId (int id, LevelMode levelMode)
	{
		// Casual maps to "C" and every other mode to "N", so id 12 in Casual gives "C_12".
		return (levelMode == LevelMode.Casual ? "C" : "N") + "_" + id;
	}


	Dictionary<int, List<int>> _markedLevelIds = new Dictionary<int, List<int>> ();

	/// <summary>
	/// A new stage gets an empty list and falls through to add the level; a level already marked on
	/// a known stage returns without saving.
	/// </summary>
	public void MarkLevelAsUsed (int stage, int level, bool save = true)
	{
		if (!_markedLevelIds.ContainsKey (stage))
			_markedLevelIds.Add (stage, new List<int>());
		else if(_markedLevelIds[stage].Contains(level))
			return;

		List<int> list = _markedLevelIds[stage];
		list.Add(level);

		// Stage 3 with levels 5 then 9 is written as <s3>5,9</s3> under "ml".
		string value = string.Empty;
		for(int i = 0; i<list.Count; i++){
			if (i > 0)
				value += ",";
			value += list[i].ToString();
		}

		if(markedLevelsNode == null)
			CreateMarkedLevelNode();

		ChangeNodeValue(markedLevelsNode, "s" + stage, value);

		if (save)
			Save ();
	}

	/// <summary>
	/// The stage keeps an empty list in memory, but its element is blanked, and Load skips empty
	/// values. After a reload the stage is absent and GetMarkedLevelIds returns null instead of an
	/// empty list.
	/// </summary>
	public void UnmarkAllLevels(int stage, bool save = true)
	{
		if (!_markedLevelIds.ContainsKey (stage))
			return;

		_markedLevelIds[stage].Clear();

		if(markedLevelsNode == null)
			CreateMarkedLevelNode();

		ChangeNodeValue(markedLevelsNode, "s" + stage, string.Empty);

		if (save)
			Save ();
	}

	public List<int> GetMarkedLevelIds(int stage)
	{
		if (!_markedLevelIds.ContainsKey (stage))
			return null;
		// Returns the stored list itself, so caller changes alter this data without updating the
		// XML.
		return _markedLevelIds [stage];
	}

	void CreateMarkedLevelNode ()
	{
		if (markedLevelsNode != null)
			return;
		markedLevelsNode = xmlDoc.CreateNode (XmlNodeType.Element, "ml", string.Empty);
		rootNode.AppendChild (markedLevelsNode);
	}

	void CreateXMLDoc ()
	{
		if (xmlDoc != null)
			return;
		xmlDoc = new XmlDocument ();
		rootNode = xmlDoc.CreateNode (XmlNodeType.Element, "DCs", string.Empty);
		xmlDoc.AppendChild (rootNode);
	}

	bool Load (string playerId)
	{
		if (string.IsNullOrEmpty (playerId))
			return false;

		// An empty or missing file leaves xmlDoc unset, and the constructor then builds a fresh
		// document.
		string xmlString = UserDataIO.LoadFile (GetFilename ());
		if (string.IsNullOrEmpty (xmlString))
			return false;

		xmlDoc = new XmlDocument ();
		// A null resolver stops the parser from fetching external entities or DTDs.
		xmlDoc.XmlResolver = null;
		try {
			xmlDoc.LoadXml (xmlString);
		} catch (System.Exception er) {
			Debug.Log ("User Daily Challenge Data XML Parse Error: " + er);
			// Clearing the document lets CreateXMLDoc replace it, since that method only builds
			// when xmlDoc is null.
			xmlDoc = null;
			return false;
		}

		rootNode = xmlDoc.DocumentElement;
		int i;
		// Only the three known top-level names are read; any other element is ignored but kept in
		// the document and saved again.
		foreach (XmlNode node in rootNode) {
			string nodeName = node.Name;
			if (nodeName == "cur") {
				currentNode = node;
				foreach (XmlNode cNode in node.ChildNodes) {
					string cNodeName = cNode.Name;
					if (cNodeName == "id") {
						_currentDCId = int.Parse (cNode.InnerText);
					} else if (cNodeName == "exp") {
						_currentDCExpireTimeInSeconds = long.Parse (cNode.InnerText);
					} else if (cNodeName == "lvls") {
						_levelsInCurrentDC = Ixtefen.Utils.ConvertToIntArray (cNode.InnerText);
					} else if (cNodeName == "reward") {
						_currentDCRewardData = cNode.InnerText;
					} else if (cNodeName == "played")
						_hasCurrentDCPlayed = Ixtefen.Utils.ConvertToBoolArray (cNode.InnerText);
					else if (cNodeName == "dcPrgVer")
						_dailyChallengeProgressVersion = long.Parse(cNode.InnerText);
				}
			} else if (nodeName == "ml") {
				markedLevelsNode = node;
				foreach (XmlNode cNode in node.ChildNodes) {
					string cNodeName = cNode.Name;
					string value = cNode.InnerText;
					// The first character is dropped and the rest parsed as the stage number, so
					// "s3" maps to stage 3. Empty values are skipped.
					if (cNodeName.Contains ("s") && cNodeName.Length > 1 && !string.IsNullOrEmpty (value) && int.TryParse (cNodeName.Substring (1), out i)) {
						int[] ids = Ixtefen.Utils.ConvertToIntArray (value);
						if (ids.Length > 0)
							_markedLevelIds [i] = new List<int> (ids);
					}
				}
			} else if (nodeName == "cdc") {
				completedDCsNode = node;
				foreach (XmlNode cNode in node.ChildNodes) {
					string cNodeName = cNode.Name;
					if (!string.IsNullOrEmpty(cNodeName))
						_completedDCs.Add(cNodeName);
				}
			}
		}

		return true;
	}

	public void Save ()
	{
		if (xmlDoc == null)
			return;
		// The whole document is serialized each time, so a batch of setters called with save false
		// can be written by one final Save.
		UserDataIO.SaveFile (xmlDoc.InnerXml, GetFilename (), false);
	}

	void AppendValueToParent (XmlNode parentNode, string nodeName, string value)
	{
		XmlNode node = xmlDoc.CreateNode (XmlNodeType.Element, nodeName, string.Empty);
		node.InnerText = value;
		parentNode.AppendChild (node);
	}

	/// <summary>
	/// Updates the first direct child with that name, or appends a new one when none exists, so
	/// each key appears once per section.
	/// </summary>
	void ChangeNodeValue (XmlNode parentNode, string nodeName, string value)
	{
		XmlNode cNode = FindNode (parentNode, nodeName);
		if (cNode != null)
			cNode.InnerText = value;
		else
			AppendValueToParent (parentNode, nodeName, value);
	}

	XmlNode FindNode (XmlNode parentNode, string nodeName)
	{
		foreach (XmlNode node in parentNode) {
			if (node.Name == nodeName)
				return node;
		}
		return null;
	}

	string GetFilename (string playerId = null)
	{	
		// With no argument the current id is used: "p1" gives "UserDCData_p1".
		return "UserDCData_" + (playerId == null ? _playerId : playerId);
	}

	#region IN SO VARIABLES

	/// <summary>
	/// The document plus cached section nodes; each node stays null until Load finds it or a Create
	/// method adds it to the root.
	/// </summary>
	XmlDocument xmlDoc;
	XmlNode rootNode;
	XmlNode currentNode;
	XmlNode markedLevelsNode;
	XmlNode completedDCsNode;
	#endregion
}
