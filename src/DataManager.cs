using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using Ixtefen;

// The game's data hub, made by the first scene. It reads the settings (Resources/Settings/GameSettings.xml)
// and the level sets (Resources/Levels/<set>.xml), and holds the player's coins, in-game items and
// energy, level stars, offer state and counters in UserData (saved in the player's files), and the
// sound and music switches in PlayerPrefs. Changes raise the EventManager events the screens wait for.
public class DataManager : MonoBehaviour
{
	const string settingsPath = "Settings/GameSettings";
	const string levelsPath = "Levels/";
	const string musicKey = "MusicEnabled";
	const string soundKey = "SoundEnabled";

	// Keys of the values kept in UserData.
	const string hardCoinKey = "hardCoin";
	const string softCoinKey = "softCoin";
	const string itemKeyPrefix = "item:";
	const string starsKeyPrefix = "stars:";
	const string energyRefillEndKey = "energyRefillEnd";
	const string collectedEnergyKey = "collectedEnergy";
	const string didSpendMoneyKey = "didSpendMoney";
	const string starterPackStartKey = "spStart";
	const string starterPackOfferKey = "spOffer";
	const string starterPackPurchasedKey = "spPurchased";
	const string starterPackPurchasedOfferKey = "spPurchasedOffer";
	const string welcomeSocialLastKey = "welcomeSocialLast";
	const string launchCountKey = "launchCount";

	static DataManager _instance;
	public static DataManager Instance
	{
		get { return _instance; }
	}

	UserData _userData;

	BasicGameSettings _basicSettings;
	SaveMeSettings _saveMeSettings;
	PowerUpSettings _powerUpSettings;
	HardCoinPurchaseSettings[] _hardCoinSettings;
	SoftCoinPurchaseSettings[] _softCoinSettings;
	CoinStarterPackSettings _coinStarterPackSettings;
	StarterPackSettings _starterPackSettings;
	XmlNodeList dailyChallengeSettingsNodes;
	XmlNodeList storeOfferNodes;
	List<XmlNode> rewardNodes;
	List<InGameItemSettings> itemSettings;
	List<ShapeSettingsData> shapeSettings;
	DecalData[] _shapeDecals;
	DecalData[] _shapeBorders;
	Dictionary<BossType, Boss> bosses;

	Dictionary<string, InGameItem> inGameItems = new Dictionary<string, InGameItem>();
	InGameItemTimer _energyTimer;
	Dictionary<string, LevelData[]> levelSets = new Dictionary<string, LevelData[]>();
	List<SpecialEventData> _specialEvents = new List<SpecialEventData>();

	DailyChallengeManager _dailyChallengeManager;
	RewardManager _rewardManager;
	StoreOfferManager _storeOfferManager;

	bool _shouldPromptUpdateDialog;

	// ==============================================================
	// LIFE
	// ==============================================================
	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;

		_userData = new UserData();
		LoadSettings();
		LoadPlayerItems();
		LoadSpecialEvents();
		_userData.SetInt(launchCountKey, gameLaunchCount + 1);
		_userData.Save();

		_dailyChallengeManager = new DailyChallengeManager(this);
		_dailyChallengeManager.SetSettings(dailyChallengeSettingsNodes);
		_rewardManager = new RewardManager();
		_storeOfferManager = new StoreOfferManager();
		_storeOfferManager.SetSettings(storeOfferNodes);

		RegisterTimers();
		RegisterEvents();
	}

	// MainTimer is made after DataManager, so the energy timer is handed to it here at the latest.
	void Start()
	{
		RegisterTimers();
	}

	void OnDestroy()
	{
		if (_instance != this)
			return;
		UnregisterEvents();
		_instance = null;
	}

	void OnApplicationPause(bool paused)
	{
		if (paused && _userData != null)
			_userData.Save();
	}

	void OnApplicationQuit()
	{
		if (_userData != null)
			_userData.Save();
	}

	void RegisterTimers()
	{
		if (_energyTimer != null && MainTimer.Instance != null)
			MainTimer.Instance.Add(_energyTimer);
	}

	void RegisterEvents()
	{
		EventManager.OnTimerStatusChanged += OnTimerStatusChanged;
		EventManager.OnEnergyReceivedFromFriend += OnEnergyReceivedFromFriend;
		EventManager.OnIAPMade += OnIAPMade;
		EventManager.OnAppUpdateRecommended += OnAppUpdateRecommended;
		GSEventManager.OnHandShakeCompleted += OnHandShakeCompleted;
	}

	void UnregisterEvents()
	{
		EventManager.OnTimerStatusChanged -= OnTimerStatusChanged;
		EventManager.OnEnergyReceivedFromFriend -= OnEnergyReceivedFromFriend;
		EventManager.OnIAPMade -= OnIAPMade;
		EventManager.OnAppUpdateRecommended -= OnAppUpdateRecommended;
		GSEventManager.OnHandShakeCompleted -= OnHandShakeCompleted;
	}

	// ==============================================================
	// SUB-OBJECTS
	// ==============================================================
	public UserData userData
	{
		get { return _userData; }
	}

	public DailyChallengeManager dailyChallengeManager
	{
		get { return _dailyChallengeManager; }
	}

	public RewardManager rewardManager
	{
		get { return _rewardManager; }
	}

	public StoreOfferManager storeOfferManager
	{
		get { return _storeOfferManager; }
	}

	// ==============================================================
	// SETTINGS
	// ==============================================================
	public BasicGameSettings basicSettings
	{
		get { return _basicSettings; }
	}

	public SaveMeSettings saveMeSettings
	{
		get { return _saveMeSettings; }
	}

	public PowerUpSettings powerUpSettings
	{
		get { return _powerUpSettings; }
	}

	public HardCoinPurchaseSettings[] hardCoinSettings
	{
		get { return _hardCoinSettings; }
	}

	public SoftCoinPurchaseSettings[] softCoinSettings
	{
		get { return _softCoinSettings; }
	}

	public CoinStarterPackSettings coinStarterPackSettings
	{
		get { return _coinStarterPackSettings; }
	}

	public StarterPackSettings starterPackSettings
	{
		get { return _starterPackSettings; }
	}

	// The preset of that id; the first preset when there is none of that id.
	public ShapeSettingsData GetShapeSettings(int presetId)
	{
		ShapeSettingsData found = shapeSettings.Find(s => s.id == presetId);
		return found != null ? found : (shapeSettings.Count > 0 ? shapeSettings[0] : null);
	}

	// Indexed by decal id; an id without a decal holds null.
	public DecalData[] shapeDecals
	{
		get { return _shapeDecals; }
	}

	// Indexed by border id; an id without a border holds null.
	public DecalData[] shapeBorders
	{
		get { return _shapeBorders; }
	}

	// Null for a boss kind the settings do not list.
	public Boss GetBoss(BossType bossType)
	{
		Boss boss;
		return bosses.TryGetValue(bossType, out boss) ? boss : null;
	}

	// Reads the settings and drops the loaded level sets again, so both are read afresh (from the
	// documents folder first when Config.LOAD_DATA_FROM_DOCUMENTS is set).
	public void UpdateGameData()
	{
		LoadSettings();
		foreach (InGameItem item in inGameItems.Values)
		{
			InGameItemSettings settings = itemSettings.Find(s => s.key == item.settings.key);
			if (settings != null)
				item.settings = settings;
		}
		_dailyChallengeManager.SetSettings(dailyChallengeSettingsNodes);
		_storeOfferManager.SetSettings(storeOfferNodes);
		levelSets.Clear();

		EventManager.GameSettingsChanged();
		EventManager.LevelDataChanged();
		EventManager.OfferDataChanged();
	}

	void LoadSettings()
	{
		XmlDocument doc = LoadXml(settingsPath);
		XmlNode root = doc != null ? doc.DocumentElement : null;
		XmlNodeList empty = new XmlDocument().CreateElement("none").ChildNodes;

		_basicSettings = new BasicGameSettings(ChildNodes(root, "basic") ?? empty);
		_saveMeSettings = new SaveMeSettings(FindChild(root, "saveMe"));
		_powerUpSettings = new PowerUpSettings(ChildNodes(root, "powerUps") ?? empty);
		_coinStarterPackSettings = new CoinStarterPackSettings(ChildNodes(root, "coinStarterPack") ?? empty);
		_starterPackSettings = new StarterPackSettings(ChildNodes(root, "starterPack") ?? empty);
		dailyChallengeSettingsNodes = ChildNodes(root, "dailyChallenge") ?? empty;
		storeOfferNodes = ChildNodes(root, "storeOffers") ?? empty;
		rewardNodes = Elements(root, "rewards");

		itemSettings = new List<InGameItemSettings>();
		foreach (XmlNode node in Elements(root, "inGameItems"))
			itemSettings.Add(new InGameItemSettings(node));

		List<HardCoinPurchaseSettings> hardPacks = new List<HardCoinPurchaseSettings>();
		foreach (XmlNode node in Elements(root, "hardCoinPacks"))
			hardPacks.Add(new HardCoinPurchaseSettings(node));
		_hardCoinSettings = hardPacks.ToArray();

		List<SoftCoinPurchaseSettings> softPacks = new List<SoftCoinPurchaseSettings>();
		foreach (XmlNode node in Elements(root, "softCoinPacks"))
			softPacks.Add(new SoftCoinPurchaseSettings(node));
		_softCoinSettings = softPacks.ToArray();

		bosses = new Dictionary<BossType, Boss>();
		foreach (XmlNode node in Elements(root, "bosses"))
		{
			Boss boss = new Boss(node);
			bosses[boss.type] = boss;
		}

		shapeSettings = new List<ShapeSettingsData>();
		foreach (XmlNode node in Elements(root, "shapes"))
			shapeSettings.Add(new ShapeSettingsData(node));

		_shapeDecals = ReadDecals(root, "decals");
		_shapeBorders = ReadDecals(root, "borders");
	}

	// The reward the settings give under the key (<rewards><reward key="...">), or null.
	public RewardData GetReward(string rewardKey)
	{
		XmlNode node = rewardNodes.Find(n => n.Attributes["key"] != null && n.Attributes["key"].Value == rewardKey);
		if (node == null)
			return null;
		DailyChallengeReward reward = new DailyChallengeReward(node.OuterXml);
		return new RewardData { id = rewardKey, hardCoin = reward.hardCoinCount, softCoin = reward.softCoinCount, vGoods = reward.vGoods };
	}

	static DecalData[] ReadDecals(XmlNode root, string name)
	{
		List<DecalData> decals = new List<DecalData>();
		int size = 0;
		foreach (XmlNode node in Elements(root, name))
		{
			DecalData decal = new DecalData(node);
			decals.Add(decal);
			size = Mathf.Max(size, decal.id + 1);
		}

		DecalData[] byId = new DecalData[size];
		foreach (DecalData decal in decals)
		{
			if (decal.id >= 0)
				byId[decal.id] = decal;
		}
		return byId;
	}

	static XmlNode FindChild(XmlNode parent, string name)
	{
		return parent != null ? parent[name] : null;
	}

	static XmlNodeList ChildNodes(XmlNode parent, string name)
	{
		XmlNode node = FindChild(parent, name);
		return node != null ? node.ChildNodes : null;
	}

	// The element children of the named child of parent.
	static List<XmlNode> Elements(XmlNode parent, string name)
	{
		List<XmlNode> list = new List<XmlNode>();
		XmlNodeList nodes = ChildNodes(parent, name);
		if (nodes != null)
		{
			foreach (XmlNode node in nodes)
			{
				if (node.NodeType == XmlNodeType.Element)
					list.Add(node);
			}
		}
		return list;
	}

	// The document at a Resources path (without ".xml"), or null when it is missing or broken.
	static XmlDocument LoadXml(string path)
	{
		string text = null;
		if (miraTo.Config.LOAD_DATA_FROM_DOCUMENTS)
		{
			string file = Path.Combine(Application.persistentDataPath, path + ".xml");
			if (File.Exists(file))
				text = File.ReadAllText(file);
		}
		if (text == null)
		{
			TextAsset asset = Resources.Load<TextAsset>(path);
			if (asset != null)
				text = asset.text;
		}
		if (string.IsNullOrEmpty(text))
		{
			Debug.LogWarning("DataManager: no data at " + path);
			return null;
		}

		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		try
		{
			doc.LoadXml(text);
		}
		catch (XmlException e)
		{
			Debug.LogWarning("DataManager: XML error in " + path + ": " + e.Message);
			return null;
		}
		return doc;
	}

	// ==============================================================
	// COINS
	// ==============================================================
	public int hardCoin
	{
		get { return _userData.GetInt(hardCoinKey, _basicSettings.startHardCoins); }
	}

	public int softCoin
	{
		get { return _userData.GetInt(softCoinKey, _basicSettings.startSoftCoins); }
	}

	public void SetHardCoin(int count, bool save)
	{
		_userData.SetInt(hardCoinKey, count);
		if (save)
			_userData.Save();
		EventManager.HardCoinCountChanged();
	}

	public void SetSoftCoin(int count, bool save)
	{
		_userData.SetInt(softCoinKey, count);
		if (save)
			_userData.Save();
		EventManager.SoftCoinCountChanged();
	}

	public bool userDidSpendMoney
	{
		get { return _userData.GetInt(didSpendMoneyKey, 0) != 0; }
		set
		{
			_userData.SetInt(didSpendMoneyKey, value ? 1 : 0);
			_userData.Save();
		}
	}

	// ==============================================================
	// IN-GAME ITEMS AND ENERGY
	// ==============================================================
	// Null for a key the settings do not list.
	public InGameItem GetInGameItem(string key)
	{
		InGameItem item;
		return key != null && inGameItems.TryGetValue(key, out item) ? item : null;
	}

	public InGameItem energyItem
	{
		get { return GetInGameItem(InGameItemKeys.GetEnergyKey()); }
	}

	public InGameItemTimer energyTimer
	{
		get { return _energyTimer; }
	}

	// Energy sent by friends, kept apart until the player runs out of energy.
	public int collectedEnergyCount
	{
		get { return _userData.GetInt(collectedEnergyKey, 0); }
	}

	// Sets the count (never below 0). The energy refill timer runs while energy is below its maximum:
	// a drop from full starts a full refill period.
	public void ChangeInGameItemCount(InGameItem item, int count, bool save)
	{
		if (item == null)
			return;

		int oldCount = item.count;
		item.count = Mathf.Max(0, count);
		_userData.SetInt(itemKeyPrefix + item.settings.key, item.count);
		if (save)
			_userData.Save();

		if (_energyTimer != null && item == _energyTimer.item)
			UpdateEnergyTimer(oldCount);

		EventManager.InGameItemChanged(item);
	}

	void UpdateEnergyTimer(int oldCount)
	{
		InGameItem item = _energyTimer.item;
		int maxAmount = item.settings.maxAmount;
		if (item.count < maxAmount && !_energyTimer.isRunning)
		{
			if (oldCount >= maxAmount)
				_energyTimer.SetEndTime(Utils.GetGMTInSeconds() + item.settings.refillTimeInSeconds);
			// Timer's start, which keeps the end time: after a refill it is the next period's end,
			// already in the past when the game was away longer, so those refills follow too.
			((Timer)_energyTimer).StartTimer();
		}
		else if (item.count >= maxAmount && _energyTimer.isRunning)
		{
			_energyTimer.StopTimer();
		}
	}

	// The items of the settings with the player's counts (the start count until one is stored; item
	// objects already handed out stay valid). Energy refills that fell due while the game was closed
	// are added, and its refill timer is made.
	void LoadPlayerItems()
	{
		foreach (InGameItemSettings settings in itemSettings)
		{
			int count = _userData.GetInt(itemKeyPrefix + settings.key, settings.startCount);
			InGameItem item = GetInGameItem(settings.key);
			if (item == null)
			{
				inGameItems[settings.key] = new InGameItem(settings, count);
			}
			else
			{
				item.settings = settings;
				item.count = count;
			}
		}

		if (_energyTimer != null && _energyTimer.isRunning)
			_energyTimer.StopTimer();
		_energyTimer = null;

		InGameItem energy = energyItem;
		if (energy == null || energy.settings.refillTimeInSeconds <= 0)
			return;

		long refillTime = energy.settings.refillTimeInSeconds;
		long endTime = _userData.GetLong(energyRefillEndKey, 0);
		long now = Utils.GetGMTInSeconds();
		if (endTime > 0)
		{
			while (energy.count < energy.settings.maxAmount && endTime <= now)
			{
				energy.count++;
				endTime += refillTime;
			}
			_userData.SetInt(itemKeyPrefix + energy.settings.key, energy.count);
		}

		_energyTimer = new InGameItemTimer(energy, endTime);
		if (energy.count < energy.settings.maxAmount)
		{
			_energyTimer.StartTimer();
			_userData.SetLong(energyRefillEndKey, _energyTimer.endTime);
		}
	}

	public int EnergyCountForStartLevel(string levelSetName, int level)
	{
		if (_userData.hasInfiniteEnergy || levelSetName == DailyChallenge.generalSetName)
			return 0;
		return _basicSettings.levelStartEnergyCost;
	}

	// When energy is short, the energy collected from friends is used first (up to the maximum).
	public bool HasEnoughEnergyForStartLevel(string levelSetName, int level)
	{
		int cost = EnergyCountForStartLevel(levelSetName, level);
		InGameItem energy = energyItem;
		if (cost == 0)
			return true;
		if (energy == null)
			return false;
		if (energy.count < cost)
			UseCollectedEnergy();
		return energy.count >= cost;
	}

	// Takes the energy a failed level costs.
	public void GetLevelFailEnergyFromUser(string levelSetName, int level)
	{
		int cost = EnergyCountForStartLevel(levelSetName, level);
		InGameItem energy = energyItem;
		if (cost > 0 && energy != null)
			ChangeInGameItemCount(energy, energy.count - cost, true);
	}

	void UseCollectedEnergy()
	{
		InGameItem energy = energyItem;
		int collected = collectedEnergyCount;
		int used = Mathf.Min(collected, Mathf.Max(0, energy.settings.maxAmount - energy.count));
		if (used <= 0)
			return;
		_userData.SetInt(collectedEnergyKey, collected - used);
		ChangeInGameItemCount(energy, energy.count + used, true);
	}

	// ==============================================================
	// LEVELS AND STARS
	// ==============================================================
	// The levels of a set in play order (level n is element n - 1); empty when the set has no file.
	public LevelData[] GetLevels(string levelSetName)
	{
		LevelData[] levels;
		if (levelSetName == null)
			return new LevelData[0];
		if (levelSets.TryGetValue(levelSetName, out levels))
			return levels;

		List<LevelData> list = new List<LevelData>();
		XmlDocument doc = LoadXml(levelsPath + levelSetName);
		if (doc != null)
		{
			foreach (XmlNode node in doc.SelectNodes("/data/levels/lvl"))
			{
				LevelData levelData = new LevelData(node.ChildNodes);
				if (!levelData.isDisabled)
					list.Add(levelData);
			}
		}
		levels = list.ToArray();
		levelSets[levelSetName] = levels;
		return levels;
	}

	public int GetTotalLevelCount(string levelSetName)
	{
		return GetLevels(levelSetName).Length;
	}

	int GetStoredStars(string levelSetName, LevelMode levelMode, int level)
	{
		return _userData.GetInt(starsKeyPrefix + Level.GetLevelId(levelSetName, levelMode, level), -1);
	}

	public bool IsLevelFinished(string levelSetName, LevelMode levelMode, int level)
	{
		return GetStoredStars(levelSetName, levelMode, level) >= 0;
	}

	// The best star count of a level, 0 when it is not finished.
	public int GetLevelStars(string levelSetName, LevelMode levelMode, int level)
	{
		return Mathf.Max(0, GetStoredStars(levelSetName, levelMode, level));
	}

	// The stars of all levels of the set in that mode.
	public int GetLevelStarCount(string levelSetName, LevelMode levelMode)
	{
		int total = 0;
		int count = GetTotalLevelCount(levelSetName);
		for (int level = 1; level <= count; level++)
			total += GetLevelStars(levelSetName, levelMode, level);
		return total;
	}

	// The larger of the set's star counts in the two modes.
	public int GetBiggestLevelStarCountInSet(string levelSetName)
	{
		return Mathf.Max(GetLevelStarCount(levelSetName, LevelMode.Casual), GetLevelStarCount(levelSetName, LevelMode.Ninja));
	}

	// The highest finished level number, 0 when none is.
	public int GetLastFinishedLevel(string levelSetName, LevelMode levelMode)
	{
		for (int level = GetTotalLevelCount(levelSetName); level > 0; level--)
		{
			if (IsLevelFinished(levelSetName, levelMode, level))
				return level;
		}
		return 0;
	}

	// The level the player is at (the one after the last finished, at most the last level), highest of both modes.
	public int HighestCurrentLevelInAllModes(string levelSetName)
	{
		int total = GetTotalLevelCount(levelSetName);
		int highest = 0;
		foreach (LevelMode levelMode in new[] { LevelMode.Casual, LevelMode.Ninja })
			highest = Mathf.Max(highest, Mathf.Min(GetLastFinishedLevel(levelSetName, levelMode) + 1, total));
		return highest;
	}

	// The first mode is always there; ninja mode of the main set comes with enough stars, of other
	// sets once it is unlocked.
	public bool IsLevelModeAvailable(string levelSetName, LevelMode levelMode)
	{
		if (levelMode == LevelMode.Casual)
			return true;
		if (levelSetName == Level.mainLevelSetName)
			return GetBiggestLevelStarCountInSet(levelSetName) >= _basicSettings.ninjaModeReqLevelStars;
		return _userData.IsLevelSetUnlocked(levelSetName, levelMode);
	}

	// Records a finished level: keeps its best star count, saves, and tells the screens; the first
	// finish of a level unlocks the next one. True when it did.
	public bool LevelCompleted(string levelSetName, LevelMode levelMode, int level, int starCount)
	{
		int oldStars = GetStoredStars(levelSetName, levelMode, level);
		if (starCount > oldStars)
			_userData.SetInt(starsKeyPrefix + Level.GetLevelId(levelSetName, levelMode, level), Mathf.Max(0, starCount));
		_userData.Save();

		EventManager.UserLevelStatusChanged(levelSetName, levelMode, _userData);
		EventManager.AnyOfUserLevelStatusChanged();
		bool unlocked = oldStars < 0 && level < GetTotalLevelCount(levelSetName);
		if (unlocked)
			EventManager.NewLevelUnlocked(levelSetName, levelMode, level + 1);
		return unlocked;
	}

	// ==============================================================
	// SPECIAL EVENTS
	// ==============================================================
	public List<SpecialEventData> specialEvents
	{
		get { return _specialEvents; }
	}

	// Null when there is no event of that name.
	public SpecialEventData GetSpecialEvent(string eventName)
	{
		return _specialEvents.Find(e => e.eventName == eventName);
	}

	void LoadSpecialEvents()
	{
		_specialEvents = new List<SpecialEventData>();
		foreach (SpecialEventUserData stored in _userData.GetSpecialEvents())
			_specialEvents.Add(new SpecialEventData(stored));
	}

	// ==============================================================
	// STARTER PACKS
	// ==============================================================
	public long starterPackStartTime
	{
		get { return _userData.GetLong(starterPackStartKey, 0); }
		set { _userData.SetLong(starterPackStartKey, value); _userData.Save(); }
	}

	// -1: no pack offered now.
	public int starterPackCurrentOfferId
	{
		get { return _userData.GetInt(starterPackOfferKey, -1); }
		set { _userData.SetInt(starterPackOfferKey, value); _userData.Save(); }
	}

	public bool starterPackPurchased
	{
		get { return _userData.GetInt(starterPackPurchasedKey, 0) != 0; }
		set { _userData.SetInt(starterPackPurchasedKey, value ? 1 : 0); _userData.Save(); }
	}

	public int starterPackPurchasedOfferId
	{
		get { return _userData.GetInt(starterPackPurchasedOfferKey, -1); }
		set { _userData.SetInt(starterPackPurchasedOfferKey, value); _userData.Save(); }
	}

	// ==============================================================
	// STATE
	// ==============================================================
	public string currentLevelSetName
	{
		get { return _userData.currentLevelSetName; }
		set { _userData.currentLevelSetName = value; }
	}

	public LevelMode currentLevelMode
	{
		get { return _userData.currentLevelMode; }
		set { _userData.currentLevelMode = value; }
	}

	public bool shouldPromptUpdateDialog
	{
		get { return _shouldPromptUpdateDialog; }
		set { _shouldPromptUpdateDialog = value; }
	}

	public long welcomeSocialPopupLastShowTime
	{
		get { return _userData.GetLong(welcomeSocialLastKey, 0); }
		set { _userData.SetLong(welcomeSocialLastKey, value); _userData.Save(); }
	}

	// Game starts so far, this one included.
	public int gameLaunchCount
	{
		get { return _userData.GetInt(launchCountKey, 0); }
	}

	public bool isMusicEnabled
	{
		get { return PlayerPrefs.GetInt(musicKey, 1) != 0; }
		set
		{
			if (value == isMusicEnabled)
				return;
			PlayerPrefs.SetInt(musicKey, value ? 1 : 0);
			PlayerPrefs.Save();
			EventManager.MusicStatusChanged(value);
		}
	}

	public bool isSoundEnabled
	{
		get { return PlayerPrefs.GetInt(soundKey, 1) != 0; }
		set
		{
			if (value == isSoundEnabled)
				return;
			PlayerPrefs.SetInt(soundKey, value ? 1 : 0);
			PlayerPrefs.Save();
			EventManager.SoundStatusChanged(value);
		}
	}

	// ==============================================================
	// EVENT HANDLERS
	// ==============================================================
	// Keeps the energy refill end in the player's data, so refills go on while the game is closed.
	void OnTimerStatusChanged(Timer timer, bool running)
	{
		if (timer == _energyTimer && running)
			_userData.SetLong(energyRefillEndKey, timer.endTime);
	}

	void OnEnergyReceivedFromFriend(int count)
	{
		if (count <= 0)
			return;
		_userData.SetInt(collectedEnergyKey, collectedEnergyCount + count);
		_userData.Save();
	}

	void OnIAPMade(string name, int count)
	{
		if (!userDidSpendMoney)
			userDidSpendMoney = true;
	}

	void OnAppUpdateRecommended()
	{
		_shouldPromptUpdateDialog = true;
	}

	void OnHandShakeCompleted(bool status)
	{
		if (status)
			_dailyChallengeManager.InitDailyChallenge();
	}
}
