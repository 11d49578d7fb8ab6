/*
 * Awake keeps the first instance as the static Instance, hooks the billing events and starts a
 * device sign-in. If that sign-in fails, Update retries it 30 seconds of real time later whenever
 * no request is pending. Purchases, the Facebook sign-in and billing wait for that sign-in to
 * succeed. Each server request sends its answer through Received, so session data is read from
 * every answer. Level reports can bring back LevelStartParameters, which OnLevelAnswer parses for
 * the caller. Hard-coin purchases and store purchases change the local wallet and goods only after
 * the server answers without errors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

// The game's link to its server. At start-up it signs the player in with this device's id; it sends
// the level and session reports, the daily challenge handshake and completion, purchases paid with
// hard coins and store receipts as server events, hands every answer to SessionDataManager, and
// raises the GSEventManager events for what it learns.
public class GSManager : MonoBehaviour
{
	// The outcome of a purchase paid with hard coins.
	public class HTResult
	{
		/// <summary>
		/// hardCoins stays −1 unless the purchase succeeds; it then holds the wallet after the cost
		/// was taken.
		/// </summary>
		public bool success;
		public int hardCoins = -1;
		public string error;
	}

	// Where a special event's assets are loaded from.
	public class GSAssetURL
	{
		public string url;
		public int version;
	}

	// The server's settings for the next play of a level: its difficulty and the per-stage multipliers.
	public class LevelStartParameters
	{
		/// <summary>
		/// Fields the server leaves out keep multipliers of 1 and a cap of 0.
		/// </summary>
		public class BonusModifier
		{
			public float thresholdMultiplier = 1f;
			public float weightMultiplier = 1f;
			public long cap;
		}

		public class PhysicsModifier
		{
			/// <summary>
			/// Both default to 1 when the server's entry omits them.
			/// </summary>
			public float haMult = 1f;
			public float sMult = 1f;
		}

		public string levelMode;
		public int levelNumber;
		public int difficulty;
		public bool keepUsingIfNoConnection;
		public string offerKey;
		public string offerPlace;
		public bool showOffer;
		public string powerUpToRemind;
		public long damageToRemindPowerUp;
		/// <summary>
		/// These three lists stay null when the server sends no such key, so readers must check
		/// them before indexing.
		/// </summary>
		public List<float> spem;
		public List<Dictionary<string, BonusModifier>> sbm;
		public List<PhysicsModifier> spm;

		public static LevelStartParameters FromData(GSData data)
		{
			// A missing object gives null, and OnLevelAnswer then calls no callback.
			if (data == null)
				return null;

			var p = new LevelStartParameters();
			p.levelMode = data.GetString("levelMode");
			// Missing numbers and flags become 0 or false; missing strings stay null.
			p.levelNumber = data.GetInt("levelNumber") ?? 0;
			p.difficulty = data.GetInt("difficulty") ?? 0;
			p.keepUsingIfNoConnection = data.GetBoolean("keepUsingIfNoConnection") ?? false;
			p.offerKey = data.GetString("offerKey");
			p.offerPlace = data.GetString("offerPlace");
			p.showOffer = data.GetBoolean("showOffer") ?? false;
			p.powerUpToRemind = data.GetString("powerUpToRemind");
			p.damageToRemindPowerUp = data.GetLong("damageToRemindPowerUp") ?? 0;

			// Entries that GSData.IsNumber rejects are dropped, which shifts later entries to
			// lower indices: [1, "x", 2] becomes [1, 2].
			List<object> spem = data.GetObjectList("spem");
			if (spem != null)
				p.spem = spem.FindAll(GSData.IsNumber).ConvertAll(o => Convert.ToSingle(o));

			List<GSData> sbm = data.GetGSDataList("sbm");
			if (sbm != null) {
				p.sbm = new List<Dictionary<string, BonusModifier>>(sbm.Count);
				foreach (GSData stage in sbm) {
					var bonuses = new Dictionary<string, BonusModifier>();
					// Each key of a stage object names a bonus. Keys whose value is not an object
					// are skipped.
					foreach (string key in stage.BaseData.Keys) {
						GSData b = stage.GetGSData(key);
						if (b != null)
							bonuses[key] = new BonusModifier { thresholdMultiplier = b.GetFloat("thresholdMultiplier") ?? 1f, weightMultiplier = b.GetFloat("weightMultiplier") ?? 1f, cap = b.GetLong("cap") ?? 0 };
					}
					p.sbm.Add(bonuses);
				}
			}

			List<GSData> spm = data.GetGSDataList("spm");
			if (spm != null)
				p.spm = spm.ConvertAll(s => new PhysicsModifier { haMult = s.GetFloat("haMult") ?? 1f, sMult = s.GetFloat("sMult") ?? 1f });

			return p;
		}
	}

	/// <summary>
	/// The PlayerPrefs key under which GetDeviceId stores the id.
	/// </summary>
	const string deviceIdKey = "GS_DeviceId";
	/// <summary>
	/// The delay after a failed sign-in before Update tries again.
	/// </summary>
	const float authRetrySeconds = 30f;

	static GSManager _instance;
	public static GSManager Instance
	{
		get { return _instance; }
	}

	public bool showDebugLogs = true;

	ServerData _serverData;
	bool _isAuthenticated;
	bool authPending;
	/// <summary>
	/// This starts at 0, but Awake's sign-in sets authPending, so Update does not send a second
	/// request at start.
	/// </summary>
	float nextAuthTime;

	// The profile the server sent at sign-in (null before).
	public ServerData serverData
	{
		get { return _serverData; }
	}

	// This device's id, made once and kept in PlayerPrefs; the server knows the player by it.
	public static string GetDeviceId()
	{
		string id = PlayerPrefs.GetString(deviceIdKey, "");
		if (string.IsNullOrEmpty(id)) {
			// The "N" format gives 32 hex digits without hyphens. The id is saved at once, so the
			// server sees the same player after a restart.
			id = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString(deviceIdKey, id);
			PlayerPrefs.Save();
		}
		return id;
	}

	void Awake()
	{
		// A second GSManager destroys its own object and keeps the first as Instance.
		if (_instance != null && _instance != this) {
			Destroy(gameObject);
			return;
		}
		_instance = this;
		Unibiller.onPurchaseComplete += OnBillingPurchaseComplete;
		Unibiller.onPurchaseCancelled += OnBillingPurchaseCancelled;
		// The starter pack offers follow the sign-in from the start on.
		OfferManager offerManager = OfferManager.Instance;
		Authenticate();
	}

	void OnDestroy()
	{
		// A duplicate destroyed in Awake never became the instance, so it must not clear Instance
		// or unhook the first one's handlers.
		if (_instance != this)
			return;
		_instance = null;
		Unibiller.onPurchaseComplete -= OnBillingPurchaseComplete;
		Unibiller.onPurchaseCancelled -= OnBillingPurchaseCancelled;
	}

	void Update()
	{
		// realtimeSinceStartup is not scaled by Time.timeScale, so retries go on while the game is
		// paused.
		if (!_isAuthenticated && !authPending && Time.realtimeSinceStartup >= nextAuthTime)
			Authenticate();
	}

	#region Authentication

	void Authenticate()
	{
		// This is set before sending so Update waits for the answer instead of sending again.
		authPending = true;
		new DeviceAuthenticationRequest().SetDeviceId(GetDeviceId()).SetDeviceOS("Android").Send(OnAuthenticated);
	}

	void OnAuthenticated(AuthenticationResponse response)
	{
		authPending = false;
		Received(response);
		// A failed sign-in schedules the next try and tells listeners the server, sign-in and
		// handshake are all unavailable.
		if (response.HasErrors) {
			nextAuthTime = Time.realtimeSinceStartup + authRetrySeconds;
			GSEventManager.GSAvailableChanged(false);
			GSEventManager.GSAuthChange(false);
			GSEventManager.HandShakeCompleted(false);
			return;
		}

		// This is set before the events below, so handlers that call IsFacebookLoginPossible or
		// CanMakeIAP already get true.
		_isAuthenticated = true;
		_serverData = new ServerData();
		_serverData.InitWithResponse(response);

		DataManager dataManager = DataManager.Instance;
		UserData userData = dataManager.userData;
		userData.ChangePlayerId(response.UserId);
		// Daily levels the server reports as completed are marked locally, and the data is saved
		// once after the loop.
		if (_serverData.valid && _serverData.completedDailyLevels != null) {
			foreach (string id in _serverData.completedDailyLevels.Keys)
				userData.dailyChallengeData.DailyChallengeCompleted(id, false);
			userData.dailyChallengeData.Save();
		}
		userData.handshakeComplete = true;
		userData.SetOffers(_serverData.offers);
		StartSpecialOffers(userData);

		// The server keeps the wallet the game reports.
		SendUserInfo(new GSRequestData().AddString("report", "Wallet").AddNumber("hardCoins", dataManager.hardCoin).AddNumber("softCoins", dataManager.softCoin));

		GSEventManager.GSAvailableChanged(true);
		GSEventManager.GSAuthChange(true);
		GSEventManager.HandShakeCompleted(true);
		GSEventManager.FacebookLoginPossibleChanged(true);
		if (IsFacebookLoggedIn())
			ConnectFacebook();
		EventManager.OfferDataChanged();
	}

	// A special offer run of the operator's that the player has not had yet starts now, and the server hears of it.
	void StartSpecialOffers(UserData userData)
	{
		if (_serverData.specialOffers == null)
			return;
		foreach (ServerData.SpecialOffer offer in _serverData.specialOffers.Values) {
			SpecialOfferData status = userData.GetSpecialOfferStatus(offer.name);
			// An offer is skipped when the stored run number is as high as the server's. For a
			// stored 3 and a server offerId of 4, a new run starts and replaces the old status.
			if (status != null && status.number >= offer.offerId)
				continue;
			status = new SpecialOfferData { id = offer.name, number = (int)offer.offerId, status = SpecialOfferData.SpecialOfferStatus.Running };
			// The server's end time wins. Without it, the run ends its duration after the current
			// time, e.g. a duration of 86400 ends it a day from now.
			status.endTime = offer.endTS ?? Ixtefen.Utils.GetGMTInSeconds() + offer.duration;
			userData.SetSpecialOfferStatus(status, true);
			new LogEventRequest_SpecialOfferStarted().Set_Name(offer.name).Set_EndTS(status.endTime).Send(Received);
		}
	}

	public void SpecialOfferEnd(string name, string result)
	{
		new LogEventRequest_SpecialOfferEnd().Set_Name(name).Set_Result(result).Send(Received);
	}

	#endregion

	#region Facebook

	public bool IsFacebookLoggedIn()
	{
		return Facebook.Unity.AccessToken.CurrentAccessToken != null;
	}

	// A sign-in is possible once the server knows the player.
	public bool IsFacebookLoginPossible()
	{
		return _isAuthenticated;
	}

	// Signs in with Facebook; onDone gets whether the player is signed in.
	public void FacebookLogin(Action<bool> onDone)
	{
		Facebook.Unity.FB.LogInWithReadPermissions(new[] {"public_profile", "user_friends"}, result => {
			// A result without an access token, for a cancelled or failed sign-in, gives onDone
			// false and skips the server link.
			bool signedIn = result.AccessToken != null;
			if (signedIn)
				ConnectFacebook();
			if (onDone != null)
				onDone(signedIn);
		});
	}

	public void FacebookLogout()
	{
		Facebook.Unity.FB.LogOut();
		// The stored id and the social data are cleared before the event, so listeners already see
		// a signed-out player.
		DataManager.Instance.userData.facebookId = null;
		DataManager.Instance.userData.Save();
		new LogEventRequest().SetEventKey("FacebookDisconnect").Send(Received);
		SocialManager.Instance.SetSocialData(null);
		GSEventManager.FacebookAuthChange(false);
	}

	// The player's Facebook id and name go to the server, which answers the friends and messages it holds for them.
	void ConnectFacebook()
	{
		Facebook.Unity.FB.API("me", Facebook.Unity.HttpMethod.GET, me => {
			// Without a result dictionary nothing is stored and no event is raised.
			if (me.ResultDictionary == null)
				return;
			// The id and name are cast to strings straight from the result dictionary.
			var info = new SocialManager.BasicFBData { facebookId = (string)me.ResultDictionary["id"], name = (string)me.ResultDictionary["name"] };
			DataManager.Instance.userData.facebookId = info.facebookId;
			DataManager.Instance.userData.Save();
			// The events go out before the server's answer. The friends and messages arrive later
			// through SetSocialData, and only if that request succeeds.
			GSEventManager.BasicFBInfoUpdated(info);
			GSEventManager.FacebookAuthChange(true);
			new LogEventRequest().SetEventKey("FacebookConnect").SetEventAttribute("FacebookId", info.facebookId).SetEventAttribute("DisplayName", info.name)
				.Send(response => {
					Received(response);
					if (!response.HasErrors)
						SocialManager.Instance.SetSocialData(response.ScriptData);
				});
		});
	}

	// Sends a message (an ISMessages.MessageType, or "Invite") to friends by their Facebook ids.
	public void SendFriendMessage(string type, List<string> facebookIds, Action<bool> onDone)
	{
		new LogEventRequest().SetEventKey("SendFriendMessage").SetEventAttribute("Type", type)
			.SetEventAttribute("To", string.Join(",", facebookIds.ToArray()))
			.Send(response => {
				Received(response);
				if (response.HasErrors)
					GSEventManager.MessageSendFail();
				else
					GSEventManager.MessageSendSuccess();
				if (onDone != null)
					onDone(!response.HasErrors);
			});
	}

	// The server takes the message out of the player's inbox; a reply type sends that message back to its sender.
	public void ProcessMessage(ISMessages.Message message, string replyType, Action<bool> onDone)
	{
		LogEventRequest request = new LogEventRequest().SetEventKey("ProcessMessage").SetEventAttribute("MessageId", message.messageId);
		// Without a reply type the server only removes the message.
		if (replyType != null)
			request.SetEventAttribute("Reply", replyType);
		request.Send(response => {
			Received(response);
			// onDone is called without a null check, so callers must always pass one.
			onDone(!response.HasErrors);
		});
	}

	#endregion

	#region Session and level reports

	public void ReportCompletedSessionData(string sessionId, Dictionary<string, object> sessionStats)
	{
		// A level of −1 keeps the level out of the report; see SendReport.
		SendReport("SessionCompleted", null, -1, null, sessionId, sessionStats);
	}

	public void ReportLevelStart(string mode, int level, Dictionary<string, object> levelStats)
	{
		SendReport("LevelStart", mode, level, levelStats, null, null);
		new LogEventRequest_LevelStarted().Set_Mode(mode).Set_LevelNumber(level).Send(Received);
	}

	// The answer holds the parameters for the next level of the set.
	public void ReportLevelComplete(string mode, int level, Dictionary<string, object> levelStats, Action<LevelStartParameters> onParameters)
	{
		SendReport("LevelComplete", mode, level, levelStats, null, null);
		NewScoreKeeper scores = NewScoreKeeper.current;
		// FailsBeforeWin comes from the "totalFail" stat through Stat. Stars and score are 0 when
		// no score keeper is current.
		new LogEventRequest_LevelComplete().Set_Mode(mode).Set_LevelNumber(level).Set_FailsBeforeWin(Stat(levelStats, "totalFail"))
			.Set_Stars(scores != null ? scores.numStars : 0).Set_Score(scores != null ? scores.score.totalScore : 0)
			.Send(response => {
				OnLevelAnswer(response, onParameters);
				if (response.HasErrors)
					GSEventManager.LeaderboardUpdateFailed("LevelProgress", level);
				else
					GSEventManager.LeaderboardUpdated("LevelProgress", level);
			});
	}

	public void ReportCurrentStateAndGetAdjustments(string mode, int level, Dictionary<string, object> levelStats, string sessionId, Dictionary<string, object> sessionStats, Action<LevelStartParameters> onParameters)
	{
		SendReport("CurrentState", mode, level, levelStats, sessionId, sessionStats);
		// Both requests go out without waiting on each other, and only the second can bring back
		// parameters.
		SendLastLevelStatus(mode, level, levelStats, onParameters);
	}

	// mode is null and level -1 when no level is being played.
	public void ReportAppMightQuit(string mode, int level, Dictionary<string, object> levelStats, string sessionId, Dictionary<string, object> sessionStats, Action<LevelStartParameters> onParameters, bool onApplicationQuit)
	{
		// The report says whether the app is quitting or pausing. The level status follows only
		// when a level is being played.
		SendReport(onApplicationQuit ? "AppQuit" : "AppPause", mode, level, levelStats, sessionId, sessionStats);
		if (mode != null)
			SendLastLevelStatus(mode, level, levelStats, onParameters);
	}

	void SendLastLevelStatus(string mode, int level, Dictionary<string, object> levelStats, Action<LevelStartParameters> onParameters)
	{
		new LogEventRequest_UpdateLastLevelStatus().Set_Mode(mode).Set_LevelNumber(level).Set_NumFails(Stat(levelStats, "totalFail"))
			.Send(response => OnLevelAnswer(response, onParameters));
	}

	void SendReport(string report, string mode, int level, Dictionary<string, object> levelStats, string sessionId, Dictionary<string, object> sessionStats)
	{
		GSRequestData info = new GSRequestData().AddString("report", report).AddString("mode", mode).AddString("sessionId", sessionId);
		// The level is added only when it is positive, so −1 and 0 leave it out.
		if (level > 0)
			info.AddNumber("level", level);
		if (levelStats != null)
			info.AddObject("levelStats", new GSRequestData(levelStats));
		if (sessionStats != null)
			info.AddObject("sessionStats", new GSRequestData(sessionStats));
		SendUserInfo(info);
	}

	void SendUserInfo(GSRequestData info)
	{
		// Session, level and wallet reports all go through this one server event, told apart by
		// their "report" field.
		new LogEventRequest_UpdateMiscData().Set_UserInfo(info).Send(Received);
	}

	void OnLevelAnswer(LogEventResponse response, Action<LevelStartParameters> onParameters)
	{
		Received(response);
		// Parameters are looked for only in an error-free answer with script data, and only when a
		// callback was given; otherwise the callback is never called.
		if (response.HasErrors || onParameters == null || response.ScriptData == null)
			return;
		LevelStartParameters parameters = LevelStartParameters.FromData(response.ScriptData.GetGSData("levelStartParameters"));
		if (parameters != null)
			onParameters(parameters);
	}

	static long Stat(Dictionary<string, object> stats, string key)
	{
		object value;
		// A missing key, null stats or a value that GSData.IsNumber rejects gives 0; otherwise the
		// number is converted, e.g. an int 3 gives 3.
		return stats != null && stats.TryGetValue(key, out value) && GSData.IsNumber(value) ? Convert.ToInt64(value) : 0;
	}

	#endregion

	#region Daily challenge

	// The server keeps the proposed challenge, or answers the one it holds; the callback gets null when it fails.
	public void DailyLevelDataHandShake(string dailyLevelId, string levelIds, string rewardXml, long expireTimeInSeconds, Action<DailyLevelData> onResult)
	{
		new LogEventRequest_DailyLevelHandShake().Set_DailyLevelId(dailyLevelId).Set_DailyLevelDescription(levelIds)
			.Set_DailyLevelReward(rewardXml).Set_ExpireTimeStampUTC(expireTimeInSeconds)
			.Send(response => {
				Received(response);
				if (onResult != null)
					onResult(DailyLevelData.FromResponse(response));
			});
	}

	public void DailyLevelComplete(string dailyLevelId, int hardCoin, int softCoin, Dictionary<string, int> vGoods, Action<bool> onDone = null)
	{
		new LogEventRequest_DailyLevelCompleted().Set_DailyLevelId(dailyLevelId).Set_HGain(hardCoin).Set_SGain(softCoin)
			.Set_VGoods(vGoods != null ? new GSRequestData(vGoods) : null)
			.Send(response => {
				Received(response);
				if (onDone != null)
					onDone(!response.HasErrors);
			});
	}

	#endregion

	#region Rewards

	public void ProcessGift(string source, string rewardId, int hardCoin, int softCoin, Dictionary<string, int> vGoods)
	{
		// The gift code prefix is rewardId, or the source when rewardId is null or empty. The
		// source is also sent among the other actions.
		new LogEventRequest_ProcessGift().Set_GiftCodePrefix(string.IsNullOrEmpty(rewardId) ? source : rewardId)
			.Set_HGain(hardCoin).Set_SGain(softCoin).Set_Goods(vGoods != null ? new GSRequestData(vGoods) : null)
			.Set_OtherActions(new GSRequestData().AddString("source", source))
			.Send(Received);
	}

	#endregion

	#region Purchases with hard coins

	// Each returns false when the request was not sent (not signed in, or not enough hard coins).
	public bool BuySaveMeWithHardCoins(int cost, Action<HTResult> onSuccess, Action<HTResult> onFail)
	{
		// The check is made here before sending; the server's answer then decides success or
		// failure.
		if (!CanPayHardCoins(cost))
			return false;
		new LogEventRequest().SetEventKey("BuySaveMeH").SetEventAttribute("HCost", cost).Send(r => OnHardCoinPurchase(r, cost, 0, onSuccess, onFail));
		return true;
	}

	public bool BuyExtraSlashWithHardCoins(int cost, Action<HTResult> onSuccess, Action<HTResult> onFail)
	{
		if (!CanPayHardCoins(cost))
			return false;
		new LogEventRequest().SetEventKey("BuyExtraSlashH").SetEventAttribute("HCost", cost).Send(r => OnHardCoinPurchase(r, cost, 0, onSuccess, onFail));
		return true;
	}

	public bool BuySaveMeSwordWithHardCoins(int cost, Action<HTResult> onSuccess, Action<HTResult> onFail)
	{
		if (!CanPayHardCoins(cost))
			return false;
		new LogEventRequest_BuySaveMeSwordH().Set_HCost(cost).Send(r => OnHardCoinPurchase(r, cost, 0, onSuccess, onFail));
		return true;
	}

	public bool BuySoftCoinsWithHardCoins(int cost, int amount, string id, Action<HTResult> onSuccess, Action<HTResult> onFail)
	{
		if (!CanPayHardCoins(cost))
			return false;
		new LogEventRequest().SetEventKey("BuySoftCoinsH").SetEventAttribute("HCost", cost).SetEventAttribute("SGain", amount).SetEventAttribute("PackId", id)
			.Send(r => OnHardCoinPurchase(r, cost, amount, onSuccess, onFail));
		return true;
	}

	bool CanPayHardCoins(int cost)
	{
		// A negative cost, or a cost above the wallet, is refused: a cost of 50 with 40 hard coins
		// returns false and nothing is sent.
		return _isAuthenticated && cost >= 0 && cost <= DataManager.Instance.hardCoin;
	}

	void OnHardCoinPurchase(LogEventResponse response, int cost, int softCoins, Action<HTResult> onSuccess, Action<HTResult> onFail)
	{
		Received(response);
		var result = new HTResult();
		if (response.HasErrors) {
			result.error = ErrorText(response);
			if (onFail != null)
				onFail(result);
			return;
		}

		DataManager dataManager = DataManager.Instance;
		// Only BuySoftCoinsWithHardCoins passes soft coins; the others pass 0 and credit none.
		if (softCoins > 0)
			dataManager.SetSoftCoin(dataManager.softCoin + softCoins, false);
		// The cost is taken from the local wallet and clamped at 0: 30 coins minus a cost of 50
		// leaves 0.
		dataManager.SetHardCoin(Math.Max(0, dataManager.hardCoin - cost), true);
		result.success = true;
		result.hardCoins = dataManager.hardCoin;
		if (onSuccess != null)
			onSuccess(result);
	}

	#endregion

	#region In-app purchases

	public bool CanMakeIAP()
	{
		return _isAuthenticated && Unibiller.Initialised;
	}

	// Billing answers through OnBillingPurchaseComplete or OnBillingPurchaseCancelled.
	public void MakeIAP(string productId)
	{
		if (CanMakeIAP())
			Unibiller.initiatePurchase(productId);
	}

	// The server checks the receipt before the purchase counts; then the pack's goods are added: a hard coin pack's
	// coins, a coin starter pack's coins, a starter pack's or a special offer pack's coins and boosters, a special offer pack's infinite energy.
	void OnBillingPurchaseComplete(PurchasableItem item, string receipt)
	{
		var purchase = new DLPurchase(item.Id, receipt);
		GSEventManager.IAPReceiptReceived(purchase);

		DataManager dataManager = DataManager.Instance;
		// A plain hard coin pack's amount is the default; the branches below replace it for the
		// other pack kinds.
		HardCoinPurchaseSettings pack = dataManager.hardCoinSettings != null ? HardCoinPurchaseSettings.GetCoinSettings(dataManager.hardCoinSettings, item.Id) : null;
		int hardCoins = pack != null ? pack.amount : 0;
		int softCoins = 0;
		bool infiniteEnergy = false;
		var boosters = new List<KeyValuePair<BoosterType, int>>();
		// This is −1 when the product is not one of the starter pack's keys.
		int starterPackId = Array.IndexOf(StarterPack.purchaseKeys, item.Id);
		StoreOfferPack offerPack = dataManager.storeOfferManager.GetOfferPackForProduct(item.Id);
		// The checks run in order: coin starter pack, then starter pack, then store offer pack.
		// The first match sets the goods, so a product that matches two kinds gets only the first
		// kind's goods.
		if (item.Id == CoinStarterPack.purchaseKey) {
			hardCoins = dataManager.coinStarterPackSettings.hardCoinCount;
			softCoins = dataManager.coinStarterPackSettings.softCoinCount;
		} else if (starterPackId >= 0) {
			StarterPackSettings settings = dataManager.starterPackSettings;
			hardCoins = settings.hardCoinCount;
			// Booster types and counts are paired by index, so boosterCounts needs at least as
			// many entries as boosters.
			for (int i = 0; settings.boosters != null && i < settings.boosters.Length; i++)
				boosters.Add(new KeyValuePair<BoosterType, int>(settings.boosters[i], settings.boosterCounts[i]));
		} else if (offerPack != null) {
			hardCoins = offerPack.hardCoinCount;
			// The pack's infinite-energy good counts only when its count is above 0.
			infiniteEnergy = offerPack.GetVGood(StoreOfferPack.VGoodType.INFINITE_ENERGY).count > 0;
			foreach (StoreOfferPack.BoosterItem booster in offerPack.boosters)
				boosters.Add(new KeyValuePair<BoosterType, int>(booster.type, booster.count));
		}
		// The gains travel with the receipt, so the server sees what the client will credit once
		// the receipt passes.
		new LogEventRequest().SetEventKey("IAPReceipt").SetEventAttribute("ProductId", item.Id).SetEventAttribute("Receipt", receipt).SetEventAttribute("HGain", hardCoins).SetEventAttribute("SGain", softCoins)
			.Send(response => {
				Received(response);
				// A rejected receipt credits nothing; only the failure event is raised.
				if (response.HasErrors) {
					GSEventManager.IAPValidationFail(purchase);
					return;
				}
				if (softCoins > 0)
					dataManager.SetSoftCoin(dataManager.softCoin + softCoins, true);
				foreach (KeyValuePair<BoosterType, int> booster in boosters) {
					InGameItem inGameItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(booster.Key));
					if (inGameItem != null)
						dataManager.ChangeInGameItemCount(inGameItem, inGameItem.count + booster.Value, true);
				}
				if (infiniteEnergy) {
					dataManager.userData.hasInfiniteEnergy = true;
					dataManager.userData.Save();
					EventManager.VGoodsChanged(new[] { Energy.INFINITE_ENERGY_KEY });
				}
				if (hardCoins > 0)
					dataManager.SetHardCoin(dataManager.hardCoin + hardCoins, true);
				// The starter pack counts as bought only after the receipt passes.
				if (starterPackId >= 0)
					OfferManager.Instance.StarterPackPurchased();
				EventManager.IAPMade(item.Id, 1);
				GSEventManager.IAPValidationSuccess(purchase);
			});
	}

	// A cancelled purchase has an empty receipt: it is received and then fails, so the screen that asked hears it.
	void OnBillingPurchaseCancelled(PurchasableItem item)
	{
		// A null item gives a null product id. The empty receipt marks the purchase as not paid.
		var purchase = new DLPurchase(item != null ? item.Id : null, string.Empty);
		GSEventManager.IAPReceiptReceived(purchase);
		GSEventManager.IAPValidationFail(purchase);
	}

	#endregion

	// Every answer: its session data (news, ads, store badges) goes to SessionDataManager; errors are logged.
	void Received(GSTypedResponse response)
	{
		// Session data is read before the error check, so even an answer with errors is passed to
		// SessionDataManager.
		SessionDataManager.Instance.CheckResponseForSessionData(response);
		if (response.HasErrors && showDebugLogs)
			Debug.Log("[GSManager] Request failed: " + ErrorText(response));
	}

	static string ErrorText(GSTypedResponse response)
	{
		GSData errors = response.Errors;
		// With no errors object the text is empty.
		if (errors == null)
			return string.Empty;
		var parts = new List<string>();
		foreach (var kv in errors.BaseData)
			parts.Add(kv.Key + ": " + kv.Value);
		return string.Join(", ", parts.ToArray());
	}
}
