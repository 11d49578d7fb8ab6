/*
 * Picks a player id (the given one, else the last remembered one, else "local"), then works on one
 * XML file split into five sections that ReadNodes finds or creates on both file creation and
 * load. ReadNodes also builds in-memory indexes over them: named values by their "k" attribute,
 * special offers by "id" and special events by name. Setters change the XML nodes (and the
 * indexes) in memory; nothing reaches disk until Save or one of the methods that call base.Save.
 * Save and ChangePlayerId pass through to the three owned files so they stay with the same player.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

// The player's own data, kept in "UserData_<playerId>": level set progress, offer states, counters
// and the named values DataManager keeps (coins, items, energy, level stars). It owns the player's
// level statistics, session and daily challenge files, which are saved and renamed with it.
public class UserData : UserDataFile
{
	const string fileName = "UserData";
	const string lastPlayerIdKey = "UserData_PlayerId";
	/// <summary>
	/// Used whenever a player id is null or empty, both here and in GetLastPlayerId.
	/// </summary>
	const string localPlayerId = "local";

	/// <summary>
	/// Each is created with this file's resolved player id and follows it through Save and
	/// ChangePlayerId.
	/// </summary>
	UserSessionData _sessionData;
	UserLevelData _levelData;
	UserDailyChallengeData _dailyChallengeData;

	/// <summary>
	/// Section elements under the root, set by ReadNodes; every lookup and add below works on their
	/// children.
	/// </summary>
	XmlNode valuesNode;
	XmlNode levelSetsNode;
	XmlNode offersNode;
	XmlNode specialOffersNode;
	XmlNode specialEventsNode;

	/// <summary>
	/// values maps a key to its XML node, so SetValue writes the node's text directly.
	/// specialOffers holds parsed objects, written back to XML only by SetSpecialOfferStatus.
	/// </summary>
	Dictionary<string, XmlNode> values;
	Dictionary<string, SpecialOfferData> specialOffers;
	Dictionary<string, SpecialEventUserData> specialEvents;

	bool _handshakeComplete;

	// The player of the last run, or the local player on a first run.
	public UserData() : this(GetLastPlayerId())
	{
	}

	/// <summary>
	/// this.playerId is the id the base class kept after the empty check. Remembering it lets the
	/// parameterless constructor reopen this player next run.
	/// </summary>
	public UserData(string playerId) : base(string.IsNullOrEmpty(playerId) ? localPlayerId : playerId)
	{
		Init(fileName, fileName);
		_sessionData = new UserSessionData(this.playerId);
		_levelData = new UserLevelData(this.playerId);
		_dailyChallengeData = new UserDailyChallengeData(this.playerId);
		RememberPlayerId(this.playerId);
	}

	static string GetLastPlayerId()
	{
		// A stored empty string is treated like no entry.
		string id = PlayerPrefs.GetString(lastPlayerIdKey, null);
		return string.IsNullOrEmpty(id) ? localPlayerId : id;
	}

	static void RememberPlayerId(string playerId)
	{
		// Skips the PlayerPrefs write and flush when the id is already stored.
		if (PlayerPrefs.GetString(lastPlayerIdKey, null) == playerId)
			return;
		PlayerPrefs.SetString(lastPlayerIdKey, playerId);
		PlayerPrefs.Save();
	}

	// ==============================================================
	// FILE
	// ==============================================================
	protected override void OnXmlCreated(XmlNode rootNode)
	{
		ReadNodes(rootNode);
	}

	protected override void OnXmlLoaded(XmlNode rootNode)
	{
		ReadNodes(rootNode);
	}

	void ReadNodes(XmlNode root)
	{
		// A file missing a section gets an empty one, so the section fields are never null after
		// reading.
		valuesNode = GetOrAddNode(root, "Values");
		levelSetsNode = GetOrAddNode(root, "LevelSets");
		offersNode = GetOrAddNode(root, "Offers");
		specialOffersNode = GetOrAddNode(root, "SpecialOffers");
		specialEventsNode = GetOrAddNode(root, "SpecialEvents");

		// Children without a "k" attribute are left out. With duplicate keys the later node wins
		// in the index, while both stay in the XML.
		values = new Dictionary<string, XmlNode>();
		foreach (XmlNode node in valuesNode.ChildNodes)
		{
			string key = GetAttribute(node, "k");
			if (key != null)
				values[key] = node;
		}

		// ReadSpecialOffer returns null for an entry without an id, and such entries are skipped.
		specialOffers = new Dictionary<string, SpecialOfferData>();
		foreach (XmlNode node in specialOffersNode.ChildNodes)
		{
			SpecialOfferData offer = ReadSpecialOffer(node);
			if (offer != null)
				specialOffers[offer.id] = offer;
		}

		specialEvents = new Dictionary<string, SpecialEventUserData>();
		foreach (XmlNode node in specialEventsNode.ChildNodes)
		{
			// A damaged event is logged and skipped so the rest still load.
			try
			{
				SpecialEventUserData specialEvent = new SpecialEventUserData(node.ChildNodes);
				if (!string.IsNullOrEmpty(specialEvent.eventName))
					specialEvents[specialEvent.eventName] = specialEvent;
			}
			catch (Exception e)
			{
				Debug.Log("UserData: skipping a damaged special event: " + e.Message);
			}
		}
	}

	// Saves this file and the files it owns.
	public new void Save()
	{
		// This file is written first, then each owned file.
		base.Save();
		_sessionData.Save();
		_levelData.Save();
		_dailyChallengeData.Save();
	}

	// Moves every file of the player to the new id; later saves go to the new files.
	public new void ChangePlayerId(string playerId)
	{
		// Null, empty or unchanged ids do nothing, so the files are never moved onto themselves.
		if (string.IsNullOrEmpty(playerId) || playerId == this.playerId)
			return;

		base.ChangePlayerId(playerId);
		_sessionData.ChangePlayerId(playerId);
		_levelData.ChangePlayerId(playerId);
		_dailyChallengeData.ChangePlayerId(playerId);
		RememberPlayerId(playerId);
	}

	// ==============================================================
	// OWNED DATA
	// ==============================================================
	public UserSessionData sessionData { get { return _sessionData; } }
	public UserLevelData levelData { get { return _levelData; } }
	public UserDailyChallengeData dailyChallengeData { get { return _dailyChallengeData; } }

	// ==============================================================
	// NAMED VALUES (written by the next Save)
	// ==============================================================
	public int GetInt(string key, int defaultValue)
	{
		int value;
		XmlNode node;
		// A missing key or text that isn't an integer gives defaultValue. Parsing uses the
		// invariant culture, as the setters write it.
		if (values.TryGetValue(key, out node) && int.TryParse(node.InnerText, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			return value;
		return defaultValue;
	}

	public void SetInt(string key, int value)
	{
		SetValue(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public long GetLong(string key, long defaultValue)
	{
		long value;
		XmlNode node;
		if (values.TryGetValue(key, out node) && long.TryParse(node.InnerText, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			return value;
		return defaultValue;
	}

	public void SetLong(string key, long value)
	{
		SetValue(key, value.ToString(CultureInfo.InvariantCulture));
	}

	string GetString(string key, string defaultValue)
	{
		XmlNode node;
		return values.TryGetValue(key, out node) ? node.InnerText : defaultValue;
	}

	void SetValue(string key, string value)
	{
		XmlNode node;
		if (!values.TryGetValue(key, out node))
		{
			// A new key appends a <v k="key"> element under Values and indexes it. Later sets only
			// change its text.
			node = AddKeyedNode(valuesNode, "v", "k", key);
			values[key] = node;
		}
		node.InnerText = value;
	}

	// ==============================================================
	// PLAYER
	// ==============================================================
	public string currentLevelSetName
	{
		get { return GetString("currentLevelSet", Level.mainLevelSetName); }
		// Setting null stores the main set name, so the getter never returns null once set.
		set { SetValue("currentLevelSet", value ?? Level.mainLevelSetName); }
	}

	public LevelMode currentLevelMode
	{
		// Any stored number other than Ninja's value reads as Casual, including a missing key's 0.
		get { return GetInt("currentLevelMode", 0) == (int)LevelMode.Ninja ? LevelMode.Ninja : LevelMode.Casual; }
		set { SetInt("currentLevelMode", (int)value); }
	}

	public string facebookId
	{
		get
		{
			string id = GetString("facebookId", null);
			return string.IsNullOrEmpty(id) ? null : id;
		}
		// Null is stored as an empty string, which the getter turns back into null.
		set { SetValue("facebookId", value ?? string.Empty); }
	}

	public bool hasInfiniteEnergy
	{
		// Any nonzero stored number counts as true.
		get { return GetInt("infiniteEnergy", 0) != 0; }
		set { SetInt("infiniteEnergy", value ? 1 : 0); }
	}

	// Set once the server has answered this run's handshake; not kept in the file.
	public bool handshakeComplete
	{
		get { return _handshakeComplete; }
		set { _handshakeComplete = value; }
	}

	// ==============================================================
	// LEVEL SETS
	// ==============================================================
	// The main set's first mode is open from the start.
	public bool IsLevelSetUnlocked(string levelSetName, LevelMode levelMode)
	{
		if (levelSetName == Level.mainLevelSetName && levelMode == LevelMode.Casual)
			return true;
		// FindLevelSetValue creates nothing, so asking about a locked set leaves the XML
		// unchanged.
		XmlNode node = FindLevelSetValue(levelSetName, levelMode, "u");
		return node != null && node.InnerText == "1";
	}

	public void LevelSetUnlocked(string levelSetName, LevelMode levelMode, bool save)
	{
		ChangeNodeValue(GetLevelSetNode(levelSetName, levelMode), "u", true);
		// base.Save writes this file only, not the owned ones.
		if (save)
			base.Save();
	}

	// A set counts as played once its first level has been started (the level statistics count each start).
	public bool IsLevelSetPlayed(string levelSetName, LevelMode levelMode)
	{
		// Level 1's statistics decide, read from the owned level data.
		return _levelData.GetLevelStats(levelSetName, levelMode, 1).playCount > 0;
	}

	public int LastSeenLevelCount(string levelSetName, LevelMode levelMode)
	{
		XmlNode node = FindLevelSetValue(levelSetName, levelMode, "seen");
		int count;
		// A missing or unparsable node reads as 0.
		if (node != null && int.TryParse(node.InnerText, out count))
			return count;
		return 0;
	}

	public void SetLastSeenLevelCount(string levelSetName, LevelMode levelMode, int count)
	{
		// An unchanged count costs no write and no save.
		if (LastSeenLevelCount(levelSetName, levelMode) == count)
			return;
		ChangeNodeValue(GetLevelSetNode(levelSetName, levelMode), "seen", count);
		base.Save();
	}

	XmlNode GetLevelSetNode(string levelSetName, LevelMode levelMode)
	{
		// One child element per set and mode, named by Level.GetLevelSetId, created on first use.
		return GetOrAddNode(levelSetsNode, Level.GetLevelSetId(levelSetName, levelMode));
	}

	XmlNode FindLevelSetValue(string levelSetName, LevelMode levelMode, string name)
	{
		XmlNode setNode = FindNode(levelSetsNode, Level.GetLevelSetId(levelSetName, levelMode));
		return setNode != null ? FindNode(setNode, name) : null;
	}

	// ==============================================================
	// OFFERS
	// ==============================================================
	// Offers the server allows for this player, by key ("starterPack", "coinStarterPack").
	public bool IsOfferAvailable(string key)
	{
		// Only the text "1" counts; a missing key is unavailable.
		XmlNode node = FindKeyedNode(offersNode, "k", key);
		return node != null && node.InnerText == "1";
	}

	// The offers the server sent (none leaves the stored ones), saved.
	public void SetOffers(Dictionary<string, bool> offers)
	{
		if (offers == null)
			return;
		// Existing keys are overwritten and new ones get an <o k="..."> element. Keys not in the
		// dictionary keep their stored value.
		foreach (KeyValuePair<string, bool> offer in offers)
			(FindKeyedNode(offersNode, "k", offer.Key) ?? AddKeyedNode(offersNode, "o", "k", offer.Key)).InnerText = offer.Value ? "1" : "0";
		base.Save();
	}

	// The stored state of a special offer, or null.
	public SpecialOfferData GetSpecialOfferStatus(string id)
	{
		SpecialOfferData offer;
		if (id != null && specialOffers.TryGetValue(id, out offer))
			return offer;
		return null;
	}

	public List<SpecialOfferData> GetSpecialOfferStatuses()
	{
		// A new list, so a caller may change statuses while looping.
		// StoreOfferManager.GetActiveSpecialOffer expires offers inside its loop. The entries are
		// the stored objects themselves.
		return new List<SpecialOfferData>(specialOffers.Values);
	}

	// Stores the offer's id, number, end time and status (replacing the entry of the same id).
	public void SetSpecialOfferStatus(SpecialOfferData offer, bool save)
	{
		if (offer == null || string.IsNullOrEmpty(offer.id))
			return;
		// The index entry is replaced first; the XML element is found or added by id and its three
		// attributes rewritten.
		specialOffers[offer.id] = offer;
		XmlNode node = FindKeyedNode(specialOffersNode, "id", offer.id) ?? AddKeyedNode(specialOffersNode, "so", "id", offer.id);
		SetAttribute(node, "n", offer.number.ToString(CultureInfo.InvariantCulture));
		SetAttribute(node, "et", offer.endTime.ToString(CultureInfo.InvariantCulture));
		// The status is stored as its enum number, as ReadSpecialOffer reads it.
		SetAttribute(node, "s", ((int)offer.status).ToString(CultureInfo.InvariantCulture));
		if (save)
			base.Save();
	}

	SpecialOfferData ReadSpecialOffer(XmlNode node)
	{
		string id = GetAttribute(node, "id");
		if (string.IsNullOrEmpty(id))
			return null;
		int number, status;
		long endTime;
		// A failed parse leaves 0. For example, an entry without "et" gets end time 0, which
		// StoreOfferManager treats as already ended.
		int.TryParse(GetAttribute(node, "n"), NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
		long.TryParse(GetAttribute(node, "et"), NumberStyles.Integer, CultureInfo.InvariantCulture, out endTime);
		int.TryParse(GetAttribute(node, "s"), NumberStyles.Integer, CultureInfo.InvariantCulture, out status);
		SpecialOfferData offer = new SpecialOfferData();
		offer.id = id;
		offer.number = number;
		offer.endTime = endTime;
		// The number is cast without a range check.
		offer.status = (SpecialOfferData.SpecialOfferStatus)status;
		return offer;
	}

	// ==============================================================
	// SPECIAL EVENTS the player has met, by event name
	// ==============================================================
	public List<SpecialEventUserData> GetSpecialEvents()
	{
		return new List<SpecialEventUserData>(specialEvents.Values);
	}

	// ==============================================================
	// EXTRA SWORD AND SAVE ME OFFERS
	// ==============================================================
	public long outOfSwordOfferLastPurchaseTime
	{
		// 0 until a purchase time has been set.
		get { return GetLong("outOfSwordLastPurchase", 0); }
	}

	public int outOfSwordOfferDismissCountAfterLastUse
	{
		get { return GetInt("outOfSwordDismissCount", 0); }
	}

	public void SetOutOfSwordOfferLastPurchaseTime(long time, bool save)
	{
		// With save false the value waits for the next Save.
		SetLong("outOfSwordLastPurchase", time);
		if (save)
			base.Save();
	}

	public void SetOutOfSwordOfferDismissCountAfterLastUse(int count, bool save)
	{
		SetInt("outOfSwordDismissCount", count);
		if (save)
			base.Save();
	}

	public int saveMeOfferDismissCountAfterLastUse
	{
		get { return GetInt("saveMeDismissCount", 0); }
	}

	public void SetSaveMeOfferDismissCountAfterLastUse(int count, bool save)
	{
		SetInt("saveMeDismissCount", count);
		if (save)
			base.Save();
	}

	// ==============================================================
	// XML HELPERS
	// ==============================================================
	XmlNode GetOrAddNode(XmlNode parent, string name)
	{
		XmlNode node = FindNode(parent, name);
		if (node == null)
		{
			// Elements are created without a namespace, matching what FindNode looks up by name.
			node = xmlDoc.CreateNode(XmlNodeType.Element, name, string.Empty);
			parent.AppendChild(node);
		}
		return node;
	}

	XmlNode AddKeyedNode(XmlNode parent, string name, string attribute, string key)
	{
		XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, name, string.Empty);
		// The key attribute is set before the node is attached, so FindKeyedNode finds it right
		// away.
		SetAttribute(node, attribute, key);
		parent.AppendChild(node);
		return node;
	}

	static XmlNode FindKeyedNode(XmlNode parent, string attribute, string key)
	{
		foreach (XmlNode node in parent.ChildNodes)
		{
			// A linear scan where the first match wins; non-element children never match a
			// non-null key.
			if (GetAttribute(node, attribute) == key)
				return node;
		}
		return null;
	}

	static string GetAttribute(XmlNode node, string name)
	{
		XmlElement element = node as XmlElement;
		// Returns null, not an empty string, when the node is not an element or lacks the
		// attribute, so "absent" and "empty" stay apart.
		return element != null && element.HasAttribute(name) ? element.GetAttribute(name) : null;
	}

	/// <summary>
	/// The cast holds for every caller here: nodes come from AddKeyedNode or from FindKeyedNode,
	/// which matches only elements carrying the attribute.
	/// </summary>
	static void SetAttribute(XmlNode node, string name, string value)
	{
		((XmlElement)node).SetAttribute(name, value);
	}
}
