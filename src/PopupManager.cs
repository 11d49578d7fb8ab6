/*
 * Makes the game's popups. Each kind of popup is a prefab built once, the way its prefab file
 * would hold it: the popup frame (background, window, title, close button) and the content
 * component with its linked children, sprites and prefabs. A Create method instantiates the
 * prefab, sets the content up with the caller's data and returns the popup hidden, for the
 * caller to Show or to chain with SetNextPopup. A popup whose content the game does not have
 * opens with its title alone. Art is a blank placeholder named after what it shows.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Every public method here ends in Create&lt;T&gt; or CreateTitled, directly or through
/// CreateInfo, so each popup it returns has already passed through HideUntilShown and stays hidden
/// until the caller calls Show.
/// </summary>
public static class PopupManager {

	/// <summary>
	/// Built prefabs, keyed by name. Popup prefabs and the smaller prefabs they hold (icons, list
	/// rows, parts) share this one dictionary, so every name handed to Prefab must be unique across
	/// both kinds, or one builder's result would be returned for the other.
	/// </summary>
	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	/// <summary>
	/// Collider size, in units, shared by the standard buttons and the Facebook button. For scale,
	/// the window frame is 5.4 units wide.
	/// </summary>
	static readonly Vector2 buttonSize = new Vector2(2.2f, 0.7f);

	#region General
	/// <summary>
	/// No content builder is passed, so popup.content stays null. The close button and the back key
	/// are then handled by Popup itself, which closes and destroys the popup.
	/// </summary>
	public static Popup CreateError() {
		return CreateTitled("Error Popup", "ERROR/TITLE");
	}

	/// <summary>
	/// With a null init, the content is left empty; the caller fills it, for instance with AddItem
	/// as CreateInfo does.
	/// </summary>
	public static Popup CreateItemBuyInfoPopup() {
		return Create<ItemBuyInfoPopupContent>("Item Buy Info Popup", PopupType.Standard, BuildItemBuyInfo, null);
	}

	/// <summary>
	/// Init runs inside Create, after the prefab is instantiated and before the popup is hidden.
	/// </summary>
	public static Popup CreateSettings(string source) {
		return Create<SettingsContent>("Settings Popup", PopupType.Standard, BuildSettings, content => content.Init());
	}

	public static Popup CreateUpdateFeaturesPopup() {
		return CreateTitled("Update Features Popup", "UPDATE/TITLE");
	}
	#endregion

	#region Store and offers
	/// <summary>
	/// The store opens on its coins tab; the next popup, if any, shows when it closes.
	/// </summary>
	public static Popup CreateStorePopup(string from, string tab, Popup nextPopup = null) {
		// AddCoinSprites runs before Init, so the content's sprite list already holds a sprite for
		// each coin pack in the settings when Init runs. NameCoinItems runs last, so it renames
		// the rows that exist under the content once Init has returned.
		Popup popup = Create<StoreContent>("Store Popup", PopupType.FullScreen, BuildStore, content => {
			AddCoinSprites(content.coinSprites);
			content.Init(from, tab);
			NameCoinItems(content);
		});
		// SetNextPopup with one argument animates the next popup. When this store has closed,
		// FinishClose shows that popup as modal.
		if (nextPopup != null) {
			popup.SetNextPopup(nextPopup);
		}
		return popup;
	}

	public static Popup CreateHardCoinBuyPopup(string referer, int neededCoin) {
		// Same setup as the store, but built by BuildCoinStore alone, so this popup has no soft
		// coin section.
		return Create<HardCoinBuyPopupContent>("Hard Coin Buy Popup", PopupType.FullScreen, BuildCoinStore<HardCoinBuyPopupContent>, content => {
			AddCoinSprites(content.coinSprites);
			content.Init(referer, neededCoin);
			NameCoinItems(content);
		});
	}

	public static Popup CreateStarterPackPopup(string referer) {
		return Create<StarterPackContent>("Starter Pack Popup", PopupType.Standard, BuildStarterPack, content => content.Init(referer));
	}

	public static Popup CreateCoinStarterPackPopup() {
		return Create<CoinStarterPackContent>("Coin Starter Pack Popup", PopupType.Standard, BuildCoinStarterPack, content => content.Init());
	}

	public static Popup CreateEnergyBuyBigPopup(string from) {
		// The badge shows the player's current energy count. The description is the next-energy
		// line, then the price of one energy on its own line.
		InGameItem energy = DataManager.Instance.energyItem;
		return CreateInfo("Energy Buy Popup", Term("ENERGY/TITLE"), "Energy Item Icon", new IconBadgeSettings(IconBadgeType.ItemCount, energy.count), NextEnergyText() + "\n" + Price(energy.settings.cost));
	}

	public static Popup CreateOutOfEnergyPopup(int cost, string from) {
		// The energy cost is put into the needed-energy text, and the time to the next energy
		// follows on a new line.
		string text = string.Format(Term("ENERGY/X_ENERGY_NEEDED"), cost) + "\n" + NextEnergyText();
		return CreateInfo("Out Of Energy Popup", Term("ENERGY/OUT_OF_ENERGY"), "Energy Item Icon", new IconBadgeSettings(IconBadgeType.ItemCount, DataManager.Instance.energyItem.count), text);
	}

	/// <summary>
	/// The time to the next energy while the energy is below its maximum.
	/// </summary>
	static string NextEnergyText() {
		// Returns the full-energy text when the count has reached the maximum (or gone past it) or
		// when there is no timer. Otherwise the timer's hours are folded into minutes, so 1 h 5
		// min 9 s reads "65:09".
		DataManager dataManager = DataManager.Instance;
		InGameItem energy = dataManager.energyItem;
		if (energy.count >= energy.settings.maxAmount || dataManager.energyTimer == null) {
			return Term("ENERGY/FULL");
		}
		int hours, minutes, seconds;
		dataManager.energyTimer.GetTime(out hours, out minutes, out seconds);
		// D2 pads each part to two digits, so 0 min 7 s becomes "00:07". Minutes above 99 are
		// written in full, with no cut.
		return string.Format(Term("ENERGY/NEXT_IN_X"), string.Format("{0:D2}:{1:D2}", hours * 60 + minutes, seconds));
	}

	public static Popup CreateSpecialOfferPopup(StoreOfferPack offerPack) {
		return Create<SpecialOfferContent>("Special Offer Popup", PopupType.FullScreen, BuildSpecialOffer, content => content.Init(offerPack));
	}

	/// <summary>
	/// The booster, the player's count of it and its price in the settings (the special price
	/// when it is offered before a level); the game holds no purchase of boosters.
	/// </summary>
	public static Popup CreateBoosterBuyPopup(BoosterType type, bool isPreBooster, bool useSpecialOffer) {
		InGameItem item = DataManager.Instance.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
		// The special cost is used only when all three hold: the popup is shown before a level,
		// the special offer is requested and the settings give a special cost. In every other case
		// the regular cost is used.
		InGameItemCost cost = isPreBooster && useSpecialOffer && item.settings.specialCost != null ? item.settings.specialCost : item.settings.cost;
		// The sprite is named after the booster type plus " Booster", the same names the special
		// offer, pre-booster and daily challenge builders give their booster sprites.
		return CreateInfo("Booster Buy Popup", Booster.GetLocalizedName(type, false), type + " Booster", new IconBadgeSettings(IconBadgeType.ItemCount, item.count), Price(cost));
	}

	static string Price(InGameItemCost cost) {
		// The inner term is picked by coin type: hard coins take the gold coin text, any other
		// type takes the other text. The amount is put into that text, and the result is then put
		// into the price text.
		return string.Format(Term("STORE/PRICE_X"), string.Format(Term(cost.coinType == CoinType.Hard ? "STORE/X_GOLD_COIN" : "STORE/X_YING_YANGS"), cost.cost));
	}
	#endregion

	#region Level flow
	public static Popup CreateLevelCompletePopup(GameController controller, NewScoreKeeper scoreKeeper) {
		return Create<LevelCompletePopupContent>("Level Complete Popup", PopupType.Standard, BuildLevelComplete, content => content.Init(controller, scoreKeeper));
	}

	public static Popup CreateLevelFailedPopup(GameController controller) {
		return Create<LevelFailedContent>("Level Failed Popup", PopupType.Standard, BuildLevelFailed, content => content.Init(controller));
	}

	public static Popup CreatePreBoosterPopup(GameController controller) {
		// Create has already called HideUntilShown, so the popup's children are switched off by
		// now. The true argument is what lets GetComponentsInChildren still find the buttons that
		// Init made.
		Popup popup = Create<PreboosterContent>("Pre Booster Popup", PopupType.Standard, BuildPreBooster, content => content.Init(controller));
		foreach (PreBoosterButton button in popup.GetComponentsInChildren<PreBoosterButton>(true)) {
			// Each slot is renamed after its booster, so "Slow Booster" for a booster type named
			// Slow.
			button.name = button.boosterType + " Booster";
		}
		return popup;
	}

	public static Popup CreatePausePopup(int level, GameController controller) {
		return Create<PausePopupContent>("Pause Popup", PopupType.Standard, BuildPause, content => content.Init(level, controller));
	}

	/// <summary>
	/// The save-me offer, or the extra-slash offer for that item key.
	/// </summary>
	public static Popup CreateSaveMePopup(GameController controller, string itemKey) {
		return Create<SaveMeBuyContent>("Save Me Popup", PopupType.Standard, BuildSaveMe, content => content.Init(controller, itemKey));
	}

	/// <summary>
	/// The reward box: slashed open, it shows the reward and its Collect button credits it.
	/// </summary>
	public static Popup CreateLevelRewardPopup(RewardData reward, string source) {
		return Create<LevelRewardContent>("Level Reward Popup", PopupType.Standard, BuildLevelReward, content => content.Init(reward));
	}

	public static Popup CreateExtraSwordBuyPopup(GameController controller) {
		return Create<ExtraSwordBuyContent>("Extra Sword Buy Popup", PopupType.Standard, BuildExtraSwordBuy, content => content.Init(controller));
	}
	#endregion

	#region Map and social
	public static Popup CreateLevelModeRequirements(string levelSetName, LevelMode levelMode) {
		return Create<LevelModeReqContent>("Level Mode Requirements Popup", PopupType.Standard, BuildLevelModeReq, content => content.Init(levelSetName, levelMode));
	}

	public static Popup CreateLevelModeUnlocked(MapMenu mapMenu, string levelSetName, LevelMode levelMode) {
		// Picks the mode's display name: the daily challenge title for the daily challenge set,
		// the ninja mode term for ninja levels, and otherwise the set name itself. The same string
		// is used as the icon's sprite name and inside the unlocked text.
		string mode = levelSetName == DailyChallenge.generalSetName ? Term("LEVEL_MODE/DAILY_CHALLENGE/TITLE") : levelMode == LevelMode.Ninja ? Term("LEVEL_MODE/NINJA_MODE") : levelSetName;
		return CreateInfo("Level Mode Unlocked Popup", Term("LEVEL_MODE/UNLOCKED_TITLE"), mode, new IconBadgeSettings(IconBadgeType.Ok), string.Format(Term("LEVEL_MODE/X_UNLOCKED"), mode));
	}

	public static Popup CreateLevelModeWaitPopup(string levelSetName, LevelMode levelMode, long expireTime) {
		return Create<LevelModeWaitContent>("Level Mode Wait Popup", PopupType.Standard, BuildLevelModeWait, content => content.Init(levelSetName, levelMode, expireTime));
	}

	public static Popup CreateDailyChallengePopup(LevelMode levelMode) {
		return Create<DailyChallengeContent>("Daily Challenge Popup", PopupType.Standard, BuildDailyChallenge, content => content.Init(levelMode));
	}

	public static Popup CreateMessages() {
		// Setting the popup title is the only setup this content gets from here.
		return Create<MessagesContent>("Messages Popup", PopupType.Standard, BuildMessages, content => content.popup.SetTitleText(LocalizationManager.GetTermTranslation("MESSAGES/TITLE")));
	}

	public static Popup CreateFacebookConnect(string source) {
		return Create<FacebookConnectContent>("Facebook Connect Popup", PopupType.Standard, BuildFacebookConnect, content => content.Init(source));
	}

	public static Popup CreateFriendInvite() {
		// The friend list in invite mode, with no friends selected beforehand and a fixed referer
		// string.
		return Create<FriendListContent>("Friend Invite Popup", PopupType.Standard, BuildFriendList, content => content.Init(FriendListContent.ActionType.Invite, null, "FriendInvite"));
	}

	public static Popup CreateFriendList(FriendListContent.ActionType actionType, string[] selectedFacebookIds, string refererInfo) {
		return Create<FriendListContent>("Friend List Popup", PopupType.Standard, BuildFriendList, content => content.Init(actionType, selectedFacebookIds, refererInfo));
	}

	public static Popup CreateNewsPopup(SessionDataManager.NewsItem newsItem) {
		return Create<NewsContent>("News Popup", PopupType.Standard, BuildNews, content => content.Init(newsItem));
	}
	#endregion

	#region Making popups
	/// <summary>
	/// A popup with its title alone; a null term leaves the title empty.
	/// </summary>
	static Popup CreateTitled(string name, string titleTerm) {
		// Without a builder the popup has no content. Unlike Create, there is no try/finally here,
		// because nothing between creation and hiding runs caller code.
		Popup popup = Instantiate(name, PopupType.Standard, null);
		if (titleTerm != null) {
			// The title is translated when the popup is created, so a later change of language
			// does not reach a popup that already exists.
			popup.SetTitleText(LocalizationManager.GetTermTranslation(titleTerm));
		}
		popup.HideUntilShown();
		return popup;
	}

	/// <summary>
	/// A popup that shows one item: its title, icon with badge and description, and an Ok button.
	/// </summary>
	static Popup CreateInfo(string name, string title, string spriteName, IconBadgeSettings badge, string description) {
		// Each CreateInfo name gets its own cached prefab, even though all of them use the same
		// builder. The energy, out-of-energy, booster and mode-unlocked popups are therefore
		// separate prefabs with one layout.
		return Create<ItemBuyInfoPopupContent>(name, PopupType.Standard, BuildItemBuyInfo, content => content.AddItem(title, NewSprite(spriteName), badge, true, description));
	}

	static string Term(string term) {
		return LocalizationManager.GetTermTranslation(term);
	}

	/// <summary>
	/// The content is cast to T, so the build function must add a T or a subclass of it, or the
	/// cast throws. The finally block hides the popup even when init throws. The exception still
	/// leaves Create, and the instance remains in the scene, hidden.
	/// </summary>
	static Popup Create<T>(string name, PopupType type, Func<GameObject, Transform, PopupContent> build, Action<T> init) where T : PopupContent {
		Popup popup = Instantiate(name, type, build);
		try {
			if (init != null) {
				init((T)popup.content);
			}
		} finally {
			popup.HideUntilShown();
		}
		return popup;
	}

	static Popup Instantiate(string name, PopupType type, Func<GameObject, Transform, PopupContent> build) {
		// The lambda runs only when no prefab is cached under this name. A type or builder passed
		// later for a name that is already built is ignored, and the cached prefab's type is kept.
		GameObject go = Object.Instantiate(Prefab(name, root => BuildPopup(root, type, build)));
		// Unity adds "(Clone)" to an instantiated object's name, so the name is set back to the
		// plain popup name.
		go.name = name;
		return go.GetComponent<Popup>();
	}

	/// <summary>
	/// The frame: a full-screen background that takes the touches behind the popup, and a window
	/// of about 5.4 by 7 units holding the title, the close button at its top right and the
	/// content's children. The content component sits on the root with the Popup.
	/// </summary>
	static void BuildPopup(GameObject root, PopupType type, Func<GameObject, Transform, PopupContent> build) {
		// The Popup is added first, so content builders can reach it with GetComponent<Popup>
		// (special offer, helper, store and pre-booster all do) and can hide its title or close
		// button.
		Popup popup = root.AddComponent<Popup>();
		popup.type = type;

		popup.background = AddSprite(root.transform, "Background", Vector3.zero, "Popup Background");
		// A black background at 70% opacity. Popup.Place later scales it to 1.2 times the view.
		popup.background.color = new Color(0f, 0f, 0f, 0.7f);
		// The collider scales with the background's transform, so after Place it covers the view
		// and takes the touches behind the popup.
		popup.background.gameObject.AddComponent<BoxCollider2D>();

		popup.window = AddObject(root.transform, "Window", Vector3.zero).transform;
		// The popup faces the camera with the camera's rotation, so a more negative local z is
		// nearer the camera. The frame at -0.05 lies in front of the background, most content at
		// -0.1, and the title and close button at -0.2 in front of both.
		AddSprite(popup.window, "Frame", new Vector3(0f, 0f, -0.05f), "Popup Frame").transform.localScale = new Vector3(5.4f, 7f, 1f);
		popup.titleLabel = AddLabel(popup.window, "Title", new Vector3(0f, 3.1f, -0.2f));
		// The close button reports to the popup's root and has no label. Its centre, 2.35 across
		// and 3.1 up, sits inside the top-right corner of the 5.4 by 7 frame, whose edges are at
		// ±2.7 and ±3.5.
		popup.closeButton = AddButton(popup.window, "Close", root, new Vector3(2.35f, 3.1f, -0.2f), new Vector2(0.6f, 0.6f), false);
		popup.closeButton.useSpecificMethod = true;
		// The up message goes to Popup.OnCloseButtonUp. That method ignores presses unless the
		// popup is fully shown, then passes the press to the content, or closes the popup when
		// there is no content.
		popup.closeButton.upMethodName = "OnCloseButtonUp";

		if (build != null) {
			// The builder receives the root for components and button receivers, and the window as
			// the parent of visible parts.
			PopupContent content = build(root, popup.window);
			// The link is made in both directions, because PopupContent's default close and back
			// handlers call popup.Close and read popup.closeButtonVisible.
			content.popup = popup;
			popup.content = content;
		}
	}

	static GameObject Prefab(string name, Action<GameObject> build) {
		GameObject prefab;
		// A prefab that was destroyed compares equal to null in Unity, so it is built again and
		// its entry replaced.
		if (!prefabs.TryGetValue(name, out prefab) || prefab == null) {
			prefab = Engine.CreatePrefab(name);
			// Builders may call Prefab themselves for nested prefabs under other names. The entry
			// is stored only after build returns, so a build that throws leaves nothing cached,
			// and the next call builds again.
			build(prefab);
			prefabs[name] = prefab;
		}
		return prefab;
	}
	#endregion

	#region Contents
	static PopupContent BuildItemBuyInfo(GameObject root, Transform window) {
		ItemBuyInfoPopupContent content = root.AddComponent<ItemBuyInfoPopupContent>();
		content.icon = AddItemIcon(window, new Vector3(0f, 1f, -0.1f));
		content.descLabel = AddLabel(window, "Description", new Vector3(0f, -0.9f, -0.1f));
		// Continue reports to the root, where the content component sits, at the same bottom spot
		// (y -2.6) used by most single-button popups.
		content.continueButton = AddButton(window, "Continue", root, new Vector3(0f, -2.6f, -0.1f), buttonSize, true);
		return content;
	}

	/// <summary>
	/// Generic, so the store can add its own subclass and still get the same coin list parts.
	/// </summary>
	static PopupContent BuildCoinStore<T>(GameObject root, Transform window) where T : HardCoinBuyPopupContent {
		T content = root.AddComponent<T>();
		// The row prefab is shared through the cache. Every coin store, and the store's soft coin
		// section, instantiates rows from this one object.
		content.listItemPrefab = CoinBuyItemPrefab();
		content.purchasedCoinSprite = NewSprite("Hard Coin Purchased");
		// Remove Ads sits at y -3.1, just inside the frame's bottom edge at -3.5.
		content.removeAds = AddObject(window, "Remove Ads", new Vector3(0f, -3.1f, -0.1f));
		content.removeAdsLabel = AddLabel(content.removeAds.transform, "Label", Vector3.zero);
		// The strip sits at y -4.3, which places it below the frame's bottom edge at -3.5.
		content.starterPackPopup = StarterPackStrip(window);
		return content;
	}

	/// <summary>
	/// The coin store with the soft coin packs under the hard coin packs, listed by a content of
	/// their own that shares the popup.
	/// </summary>
	static PopupContent BuildStore(GameObject root, Transform window) {
		// This cast cannot fail, since BuildCoinStore added a StoreContent.
		StoreContent content = (StoreContent)BuildCoinStore<StoreContent>(root, window);
		// The soft coin section is a child of the root, not of the window, at y -3.6, just under
		// the frame. Popup calls its screen and button hooks only on popup.content, which is the
		// StoreContent, not on this second content.
		content.softCoinContent = AddObject(root.transform, "Soft Coins", new Vector3(0f, -3.6f, 0f)).AddComponent<SoftCoinBuyPopupContent>();
		// BuildPopup links only the content that the builder returns, so this second content's
		// popup field is set here.
		content.softCoinContent.popup = root.GetComponent<Popup>();
		// Soft coin rows come from the same row prefab as the hard coin rows.
		content.softCoinContent.listItemPrefab = content.listItemPrefab;
		content.softCoinContent.purchasedCoinSprite = NewSprite("Soft Coin Purchased");
		return content;
	}

	/// <summary>
	/// The starter pack strip below the coin store's window.
	/// </summary>
	static StarterPackBottomPopup StarterPackStrip(Transform window) {
		GameObject go = AddObject(window, "Starter Pack Strip", new Vector3(0f, -4.3f, -0.1f));
		StarterPackBottomPopup strip = go.AddComponent<StarterPackBottomPopup>();
		// The image renderer starts without a sprite. The three sprites below are handed to the
		// strip.
		strip.imageRenderer = AddSprite(go.transform, "Image", new Vector3(-1.8f, 0f, -0.05f), null);
		strip.labelDesc = AddLabel(go.transform, "Description", new Vector3(0f, 0.2f, -0.05f));
		strip.labelTimer = AddLabel(go.transform, "Timer", new Vector3(0f, -0.3f, -0.05f));
		strip.priceTag = AddObject(go.transform, "Price Tag", new Vector3(1f, 0.4f, -0.1f)).transform;
		strip.priceTagLabel = AddLabel(strip.priceTag, "Label", Vector3.zero);
		// The purchase button reports to the strip's own object, not to the popup root, so the
		// StarterPackBottomPopup receives its messages.
		strip.purchaseButton = AddButton(go.transform, "Purchase", go, new Vector3(1.8f, 0f, -0.05f), new Vector2(1.4f, 0.6f), true);
		strip.coinStarterPackSprite = NewSprite("Coin Starter Pack");
		strip.starterPackSprite = NewSprite("Starter Pack");
		strip.starterPackPurchaseSprite = NewSprite("Starter Pack Purchased");
		return strip;
	}

	static PopupContent BuildStarterPack(GameObject root, Transform window) {
		StarterPackContent content = root.AddComponent<StarterPackContent>();
		// Labels run down the window: goods at 2.3, description at 1, timer at -0.6, then the
		// price tag at -1.5 and the button at -2.6.
		content.titleLabel = AddLabel(window, "Goods", new Vector3(0f, 2.3f, -0.1f));
		content.descLabel = AddLabel(window, "Description", new Vector3(0f, 1f, -0.1f));
		content.timerLabel = AddLabel(window, "Timer", new Vector3(0f, -0.6f, -0.1f));
		content.priceTag = AddPriceTag(window, new Vector3(0f, -1.5f, -0.1f));
		content.purchaseButton = AddButton(window, "Purchase", root, new Vector3(0f, -2.6f, -0.1f), buttonSize, true);
		// The discount badge sits near the top-right corner, in front of the content at z -0.2.
		content.discountBadge = AddTextBadge(window, "Discount Badge", new Vector3(2f, 2.6f, -0.2f));
		content.starterPackSprite = NewSprite("Starter Pack Purchased");
		return content;
	}

	static PopupContent BuildCoinStarterPack(GameObject root, Transform window) {
		CoinStarterPackContent content = root.AddComponent<CoinStarterPackContent>();
		// Same layout as the starter pack, without a timer label.
		content.titleLabel = AddLabel(window, "Goods", new Vector3(0f, 2.3f, -0.1f));
		content.descLabel = AddLabel(window, "Description", new Vector3(0f, 1f, -0.1f));
		content.priceTag = AddPriceTag(window, new Vector3(0f, -1.5f, -0.1f));
		content.purchaseButton = AddButton(window, "Purchase", root, new Vector3(0f, -2.6f, -0.1f), buttonSize, true);
		content.discountBadge = AddTextBadge(window, "Discount Badge", new Vector3(2f, 2.6f, -0.2f));
		content.starterPackSprite = NewSprite("Coin Starter Pack Purchased");
		return content;
	}

	/// <summary>
	/// The offer has its own title label, so the popup's title is hidden.
	/// </summary>
	static PopupContent BuildSpecialOffer(GameObject root, Transform window) {
		SpecialOfferContent content = root.AddComponent<SpecialOfferContent>();
		// This change is saved in the prefab. Show switches back on only the popup's direct
		// children that it switched off, and the title lies under Window, so its own inactive flag
		// survives every Show and Close.
		root.GetComponent<Popup>().titleLabel.gameObject.SetActive(false);

		// The offer title takes the popup title's place at y 3.1.
		content.titleLabel = AddLabel(window, "Offer Title", new Vector3(0f, 3.1f, -0.1f));
		content.discountBadge = AddTextBadge(window, "Discount Badge", new Vector3(2f, 2.6f, -0.2f));
		// The discount badge, the tag and the timer all start switched off in the prefab.
		content.discountBadge.gameObject.SetActive(false);
		content.tagContainer = AddSprite(window, "Tag", new Vector3(-2f, 2.6f, -0.2f), "Offer Tag").gameObject;
		content.tagContainer.SetActive(false);
		content.tagLabel = AddLabel(content.tagContainer.transform, "Label", new Vector3(0f, 0f, -0.05f));
		content.sloganLabel = AddLabel(window, "Slogan", new Vector3(0f, 2.4f, -0.1f));
		content.bigIconContainer = AddObject(window, "Big Icons", new Vector3(0f, 1.2f, -0.1f)).transform;
		content.descLabel = AddLabel(window, "Description", new Vector3(0f, 0.1f, -0.1f));
		content.smlIconContainer = AddObject(window, "Small Icons", new Vector3(0f, -0.9f, -0.1f)).transform;
		content.oldPriceContainer = AddObject(window, "Old Price", new Vector3(0f, -1.9f, -0.1f)).transform;
		content.oldPriceLabel = AddLabel(content.oldPriceContainer, "Label", Vector3.zero);
		content.timerLabel = AddLabel(window, "Timer", new Vector3(0f, -3.3f, -0.1f));
		content.timerLabel.gameObject.SetActive(false);
		// The purchase button sits higher than in other popups, at -2.4, leaving room for Skip at
		// -3.3. The timer label, which starts off, shares that height.
		content.purchaseButton = AddButton(window, "Purchase", root, new Vector3(0f, -2.4f, -0.1f), buttonSize, true);
		content.skipButton = AddButton(window, "Skip", root, new Vector3(0f, -3.3f, -0.1f), buttonSize, true);

		content.infiniteEnergySprite = NewSprite("Infinite Energy");
		content.coinsSprite = NewSprite("Coins");
		content.powerupsSprite = NewSprite("Power Ups");
		content.noAdsSprite = NewSprite("No Ads");
		content.purchaseSprite = NewSprite("Offer Purchased");
		// One sprite for each value of BoosterType, named after the type plus " Booster", in enum
		// order.
		foreach (BoosterType type in Enum.GetValues(typeof(BoosterType))) {
			content.boosterSprites.Add(new BoosterSpriteItem(type, NewSprite(type + " Booster")));
		}
		content.oldPriceLineMat = new Material();
		content.oldPriceLineMat.name = "Old Price Line";

		// The icon and plus prefabs are cached under their own names and shared by every special
		// offer popup.
		content.iconPrefab = Prefab("Store Offer Icon", prefab => {
			StoreOfferIcon icon = prefab.AddComponent<StoreOfferIcon>();
			icon.iconRenderer = AddSprite(prefab.transform, "Image", Vector3.zero, null);
			icon.label = AddLabel(prefab.transform, "Count", new Vector3(0f, -0.5f, -0.05f));
		});
		content.iconPlusPrefab = Prefab("Store Offer Plus", prefab => {
			// The plus sign is a bare TextMeshPro, with none of the label setup that AddLabel
			// applies.
			prefab.AddComponent<TextMeshPro>().text = "+";
		});
		return content;
	}

	static PopupContent BuildLevelComplete(GameObject root, Transform window) {
		LevelCompletePopupContent content = root.AddComponent<LevelCompletePopupContent>();
		// Each of the four arrays has three entries, one per star, filled by the loop below.
		content.soundStars = new AudioClip[3];
		content.stars = new GameObject[3];
		content.starBgs = new GameObject[3];
		content.starParticles = new ParticleSystem[3];
		for (int i = 0; i < 3; i++) {
			// The stars sit 1.3 apart, with the middle one raised by 0.2: i 0 gives (-1.3, 2.2), i
			// 1 gives (0, 2.4), i 2 gives (1.3, 2.2).
			Vector3 position = new Vector3((i - 1) * 1.3f, 2.2f + (i == 1 ? 0.2f : 0f), -0.1f);
			content.starBgs[i] = AddSprite(window, "Star Bg " + (i + 1), position, "Star Bg").gameObject;
			// Each star sits 0.1 nearer the camera than its background, at the same spot.
			content.stars[i] = AddSprite(window, "Star " + (i + 1), position + new Vector3(0f, 0f, -0.1f), "Star").gameObject;
			content.starParticles[i] = AddObject(window, "Star Particle " + (i + 1), position).AddComponent<ParticleSystem>();
			// The sound clips are named "Star 1" to "Star 3", in the same order as the stars.
			content.soundStars[i] = NewClip("Star " + (i + 1));
		}
		// The picture renderer starts empty. It sits between the stars and the score labels.
		content.masterSpriteRenderer = AddSprite(window, "Master", new Vector3(0f, 0.6f, -0.1f), null);
		content.scoreTitleLabel = AddLabel(window, "Score Title", new Vector3(0f, -0.5f, -0.1f));
		content.scoreLabel = AddLabel(window, "Score", new Vector3(0f, -1f, -0.1f));
		content.rewardTitleLabel = AddLabel(window, "Reward Title", new Vector3(0f, -1.5f, -0.1f));
		content.coinRewardLabel = AddLabel(window, "Coin Reward", new Vector3(0f, -2f, -0.1f));
		content.coinRewardIcon = AddSprite(window, "Coin Reward Icon", new Vector3(0.5f, -2f, -0.1f), "Soft Coin Icon").transform;
		// The clone takes the icon's spot, 0.05 nearer the camera, and starts switched off.
		SpriteRenderer iconClone = AddSprite(window, "Coin Reward Icon Clone", new Vector3(0.5f, -2f, -0.15f), "Soft Coin Icon");
		iconClone.gameObject.SetActive(false);
		content.coinRewardIconClone = iconClone.transform;
		content.btnRestart = AddButton(window, "Restart", root, new Vector3(-1.25f, -2.9f, -0.1f), buttonSize, true);
		// The label is translated once, when the prefab is first built. Every later popup comes
		// from the cached prefab and keeps the text of the language active at that first build.
		content.btnRestart.text = LocalizationManager.GetTermTranslation("BUTTON/RESTART");
		content.btnNext = AddButton(window, "Next", root, new Vector3(1.25f, -2.9f, -0.1f), buttonSize, true);
		// The Next button gets a glow that starts switched off.
		content.btnNext.glow = AddGlow(content.btnNext.transform);
		return content;
	}

	static PopupContent BuildLevelFailed(GameObject root, Transform window) {
		LevelFailedContent content = root.AddComponent<LevelFailedContent>();
		// The image starts without a sprite. The master and ninja sprites are handed to the
		// content.
		content.imageRenderer = AddSprite(window, "Image", new Vector3(0f, 0.7f, -0.1f), null);
		content.masterSprite = NewSprite("Master Failed");
		content.ninjaSprite = NewSprite("Ninja Failed");
		content.buttonRestart = AddButton(window, "Restart", root, new Vector3(0f, -1.7f, -0.1f), buttonSize, true);
		content.buttonRestart.glow = AddGlow(content.buttonRestart.transform);
		content.buttonCancel = AddButton(window, "Cancel", root, new Vector3(0f, -2.7f, -0.1f), buttonSize, true);
		// The Cancel text is translated once, at prefab build, like Restart in the level complete
		// popup.
		content.buttonCancel.text = LocalizationManager.GetTermTranslation("BUTTON/CANCEL");
		content.brokenHeartPrefab = Prefab("Broken Heart", prefab => {
			BrokenHeartAnimation anim = prefab.AddComponent<BrokenHeartAnimation>();
			// The whole heart sits on the prefab's root. The two halves are children, 0.15 to
			// either side.
			anim.heart = prefab.AddComponent<SpriteRenderer>();
			anim.heart.sprite = NewSprite("Heart");
			anim.leftHalf = AddSprite(prefab.transform, "Left Half", new Vector3(-0.15f, 0f, 0f), "Heart Left Half");
			anim.rightHalf = AddSprite(prefab.transform, "Right Half", new Vector3(0.15f, 0f, 0f), "Heart Right Half");
		});
		return content;
	}

	static PopupContent BuildExtraSwordBuy(GameObject root, Transform window) {
		// The helper layout is built first. The description then goes at y 2.1, under the helper
		// title at 2.6.
		ExtraSwordBuyContent content = BuildGameHelper<ExtraSwordBuyContent>(root, window);
		content.labelDesc = AddLabel(window, "Description", new Vector3(0f, 2.1f, -0.1f));
		content.blacksmith = AddSprite(window, "Blacksmith", new Vector3(0f, 0.4f, -0.1f), "Blacksmith").transform;
		// The parts prefab comes from the cache, so it is the same object the daily challenge
		// popup uses.
		content.dailyChallengePartsPrefab = DailyChallengePartsPrefab();
		return content;
	}

	static PopupContent BuildSaveMe(GameObject root, Transform window) {
		// The save-me popup is the bare helper layout, with no parts of its own.
		return BuildGameHelper<SaveMeBuyContent>(root, window);
	}

	/// <summary>
	/// The helper has its own title label, and it is left by its skip button or the back key
	/// only, so the popup's title and close button are hidden.
	/// </summary>
	static T BuildGameHelper<T>(GameObject root, Transform window) where T : GameHelperContent {
		T content = root.AddComponent<T>();
		Popup popup = root.GetComponent<Popup>();
		// Like the special offer title, these flags are saved in the prefab and live on children
		// of Window, so showing and hiding the popup never switches them back on.
		popup.titleLabel.gameObject.SetActive(false);
		// With the close button hidden, PopupContent's default back handler does nothing, since it
		// acts only while the close button is visible.
		popup.closeButton.gameObject.SetActive(false);
		content.titleLabel = AddLabel(window, "Helper Title", new Vector3(0f, 2.6f, -0.1f));

		GameObject showcase = AddObject(window, "Target Percent", new Vector3(0f, -0.9f, -0.1f));
		content.percentShowcase = showcase.AddComponent<TargetPercentShowcase>();
		content.percentShowcase.bar = AddSprite(showcase.transform, "Bar", Vector3.zero, "Percent Bar").transform;
		// The target mark sits 0.05 in front of the bar, and the label 0.4 above it.
		content.percentShowcase.targetMark = AddSprite(showcase.transform, "Target", new Vector3(0f, 0f, -0.05f), "Percent Target").transform;
		content.percentShowcase.label = AddLabel(showcase.transform, "Label", new Vector3(0f, 0.4f, -0.05f));

		// The purchase button is a PurchaseButton reporting to the root, at y -1.9. Skip sits at
		// -2.9 and its hint at -3.3.
		content.purchaseButton = AddPurchaseButton(window, "Purchase", root, new Vector3(0f, -1.9f, -0.1f));
		content.skipButton = AddButton(window, "Skip", root, new Vector3(0f, -2.9f, -0.1f), buttonSize, true);
		content.skipLabel = AddLabel(window, "Skip Hint", new Vector3(0f, -3.3f, -0.1f));
		content.countDownContainer = AddObject(window, "Count Down", new Vector3(0f, -1.6f, -0.1f)).transform;
		content.countDownLabel1 = AddLabel(content.countDownContainer, "Count", Vector3.zero);
		// The pulse label sits at the count's spot, 0.05 nearer the camera.
		content.countDownLabel2 = AddLabel(content.countDownContainer, "Count Pulse", new Vector3(0f, 0f, -0.05f));
		content.beepSound = NewClip("Count Down Beep");
		return content;
	}

	static PopupContent BuildSettings(GameObject root, Transform window) {
		SettingsContent content = root.AddComponent<SettingsContent>();
		// The two switches sit side by side at x ±0.8, and the Facebook button at the window's
		// bottom.
		content.btnSound = AddSwitch(window, "Sound", root, new Vector3(-0.8f, 0.5f, -0.1f));
		content.btnMusic = AddSwitch(window, "Music", root, new Vector3(0.8f, 0.5f, -0.1f));
		content.btnFacebook = AddFacebookButton(window, root);
		return content;
	}

	static PopupContent BuildPause(GameObject root, Transform window) {
		PausePopupContent content = root.AddComponent<PausePopupContent>();
		// A single column: switches at y 1.8, then Resume, Restart and End Game one unit apart, at
		// 0.4, -0.6 and -1.6.
		content.btnSound = AddSwitch(window, "Sound", root, new Vector3(-0.8f, 1.8f, -0.1f));
		content.btnMusic = AddSwitch(window, "Music", root, new Vector3(0.8f, 1.8f, -0.1f));
		content.btnResume = AddButton(window, "Resume", root, new Vector3(0f, 0.4f, -0.1f), buttonSize, true);
		content.btnRestart = AddButton(window, "Restart", root, new Vector3(0f, -0.6f, -0.1f), buttonSize, true);
		// Translated once, at prefab build, like the other fixed button texts.
		content.btnRestart.text = LocalizationManager.GetTermTranslation("BUTTON/RESTART");
		content.btnEndGame = AddButton(window, "End Game", root, new Vector3(0f, -1.6f, -0.1f), buttonSize, true);
		return content;
	}

	/// <summary>
	/// Three booster slots; a slot shows its booster, the player's count on its badge (a coin
	/// mark when none is left and it sells for soft coins) and a mark while it is chosen.
	/// </summary>
	static PopupContent BuildPreBooster(GameObject root, Transform window) {
		PreboosterContent content = root.AddComponent<PreboosterContent>();
		// The content writes into the popup's own title label instead of having one of its own.
		content.labelTitle = root.GetComponent<Popup>().titleLabel;
		content.boosterContainer = AddObject(window, "Boosters", new Vector3(0f, 1f, -0.1f)).transform;
		// The Play button reports to the root, at the usual bottom spot.
		content.btnOk = AddButton(window, "Play", root, new Vector3(0f, -2.6f, -0.1f), buttonSize, true);
		content.boosterBtnPrefab = Prefab("Pre Booster Button", prefab => {
			prefab.AddComponent<SpriteRenderer>().sprite = NewSprite("Booster Slot");
			// Each slot's collider is a 0.9 unit square, so a tap on the slot's sprite area hits
			// the slot.
			prefab.AddComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.9f);
			PreBoosterButton button = prefab.AddComponent<PreBoosterButton>();
			button.icon = AddSprite(prefab.transform, "Icon", new Vector3(0f, 0f, -0.05f), null);
			foreach (BoosterType type in Enum.GetValues(typeof(BoosterType))) {
				// Each slot holds every booster's sprite, in enum order.
				button.sprites.Add(new BoosterSpriteItem(type, NewSprite(type + " Booster")));
			}
			// The badge sits at the slot's bottom-right corner. The count label and the soft coin
			// icon share its centre.
			GameObject badge = AddObject(prefab.transform, "Badge", new Vector3(0.35f, -0.35f, -0.1f));
			button.badge = badge.AddComponent<BoosterButtonBadge>();
			button.badge.label = AddLabel(badge.transform, "Count", Vector3.zero);
			button.badge.softCoinIcon = AddSprite(badge.transform, "Soft Coin", Vector3.zero, "Soft Coin Icon").gameObject;
			// The selected mark sits above the slot and starts switched off.
			button.selectedMark = AddSprite(prefab.transform, "Selected", new Vector3(0f, 0.4f, -0.1f), "Check").gameObject;
			button.selectedMark.SetActive(false);
		});
		return content;
	}

	/// <summary>
	/// The box sits at the popup's centre, where the content's box outline is; its animator sends
	/// the open clip's events.
	/// </summary>
	static PopupContent BuildLevelReward(GameObject root, Transform window) {
		root.AddComponent<AudioSource>();
		// The Animator sits on the popup root, beside the AudioSource and the content.
		root.AddComponent<Animator>().AddClipEvents("Open", "OnPlayBoxOpenSound", "OnRewardWillVisible", "OnBoxOpenAnimationDidFinish");
		LevelRewardContent content = root.AddComponent<LevelRewardContent>();
		content.glow = AddSprite(window, "Glow", new Vector3(0f, 0f, -0.05f), "Box Glow").transform;
		content.boxContainer = AddObject(window, "Box", new Vector3(0f, 0f, -0.1f)).transform;
		// The box icon is a child of its container at the container's origin.
		content.boxIcon = AddSprite(content.boxContainer, "Box Icon", Vector3.zero, "Reward Box").gameObject;
		// The reward icon is 0.3 above centre and nearer the camera than the box.
		content.rewardIcon = AddItemIcon(window, new Vector3(0f, 0.3f, -0.2f));
		content.descLabel = AddLabel(window, "Description", new Vector3(0f, -1.5f, -0.1f));
		content.buttonCollect = AddButton(window, "Collect", root, new Vector3(0f, -2.6f, -0.1f), buttonSize, true);
		// Collect and Open share the spot at y -2.6.
		content.buttonOpenBox = AddButton(window, "Open", root, new Vector3(0f, -2.6f, -0.1f), buttonSize, true);
		content.boxWhiteSprite = NewSprite("Reward Box White");
		content.soundBoxAppear = NewClip("Box Appear");
		content.soundBoxOpening = NewClip("Box Opening");
		// The slash ray, particle and tutorial prefabs are cached under their own names and shared
		// by every reward popup.
		content.slashPrefab = Prefab("Reward Slash Ray", prefab => {
			prefab.AddComponent<SpriteRenderer>().sprite = NewSprite("Slash Ray");
			prefab.AddComponent<RewardSlashRay>();
		});
		content.boxOpenParticlePrefab = Prefab("Box Open Particle", prefab => prefab.AddComponent<ParticleSystem>());
		content.tutorialPrefab = Prefab("Level Reward Tutorial", prefab => {
			prefab.AddComponent<LevelRewardTutorial>().hand = AddSprite(prefab.transform, "Hand", Vector3.zero, "Hand").transform;
		});
		return content;
	}

	static PopupContent BuildLevelModeReq(GameObject root, Transform window) {
		LevelModeReqContent content = root.AddComponent<LevelModeReqContent>();
		// The image sits at the left and the text at the right, at the same height. The wait popup
		// uses the same positions.
		content.imageRenderer = AddSprite(window, "Image", new Vector3(-1.288f, 0.05f, -0.1f), null);
		content.textLabel = AddLabel(window, "Text", new Vector3(1.16f, 0.3f, -0.1f));
		content.buttonOk = AddButton(window, "Ok", root, new Vector3(0f, -2.6f, -0.1f), buttonSize, true);
		content.spriteNinjaMode = NewSprite("Ninja Mode");
		content.spriteSpecialEvent = NewSprite("Special Event");
		// Both mode popups share the one cached daily challenge image prefab.
		content.prefabDailyChallengeImage = DailyChallengeImagePrefab();
		return content;
	}

	static PopupContent BuildLevelModeWait(GameObject root, Transform window) {
		LevelModeWaitContent content = root.AddComponent<LevelModeWaitContent>();
		content.imageRenderer = AddSprite(window, "Image", new Vector3(-1.288f, 0.05f, -0.1f), null);
		// The wait popup splits the text into a title at y 0.8 and a description at 0 beside the
		// image.
		content.labelTitle = AddLabel(window, "Text Title", new Vector3(1.16f, 0.8f, -0.1f));
		content.labelDesc = AddLabel(window, "Text", new Vector3(1.16f, 0f, -0.1f));
		content.buttonOk = AddButton(window, "Ok", root, new Vector3(0f, -2.6f, -0.1f), buttonSize, true);
		content.spriteNinjaMode = NewSprite("Ninja Mode");
		content.spriteSpecialEvent = NewSprite("Special Event");
		content.prefabDailyChallengeImage = DailyChallengeImagePrefab();
		return content;
	}

	/// <summary>
	/// The part strip at the top, the reward icons below it and the play button at the bottom;
	/// an item's icon is looked up by the item's key.
	/// </summary>
	static PopupContent BuildDailyChallenge(GameObject root, Transform window) {
		DailyChallengeContent content = root.AddComponent<DailyChallengeContent>();
		// The parts strip sits at y 1.6 and the rewards at -0.4.
		content.partsContainer = AddObject(window, "Parts", new Vector3(0f, 1.6f, -0.1f)).transform;
		content.rewardContainer = AddObject(window, "Rewards", new Vector3(0f, -0.4f, -0.1f)).transform;
		content.buttonPlay = AddButton(window, "Play", root, new Vector3(0f, -2.6f, -0.1f), buttonSize, true);
		content.spriteHardCoin = NewSprite("Hard Coin");
		content.spriteSoftCoin = NewSprite("Soft Coin");
		// The energy's key comes first in the list, then one key per booster type.
		content.itemSprites.Add(new SpriteListItem(InGameItemKeys.GetEnergyKey(), NewSprite("Energy")));
		foreach (BoosterType type in Enum.GetValues(typeof(BoosterType))) {
			content.itemSprites.Add(new SpriteListItem(InGameItemKeys.GetBoosterKey(type), NewSprite(type + " Booster")));
		}
		content.soundReward = NewClip("Reward Collect");
		content.partsPrefab = DailyChallengePartsPrefab();
		content.rewardIconPrefab = Prefab("Daily Challenge Reward Icon", prefab => {
			DailyChallengeRewardIcon icon = prefab.AddComponent<DailyChallengeRewardIcon>();
			// The glow sits 0.05 behind the icon and starts off. The image glow at -0.02 is
			// slightly in front and also starts off.
			icon.glow = AddSprite(prefab.transform, "Glow", new Vector3(0f, 0f, 0.05f), "Reward Glow").gameObject;
			icon.glow.SetActive(false);
			icon.iconRenderer = AddSprite(prefab.transform, "Image", Vector3.zero, null);
			icon.iconGlowRenderer = AddSprite(prefab.transform, "Image Glow", new Vector3(0f, 0f, -0.02f), null);
			icon.iconGlowRenderer.gameObject.SetActive(false);
			// The collected check sits at the icon's bottom-right corner and starts hidden.
			icon.checkedIcon = AddSprite(prefab.transform, "Collected", new Vector3(0.3f, -0.3f, -0.05f), "Check").transform;
			icon.checkedIcon.gameObject.SetActive(false);
			icon.label = AddLabel(prefab.transform, "Count", new Vector3(0f, -0.55f, -0.05f));
			// The particle is a child object with its own ParticleSystem and starts off.
			icon.particle = AddObject(prefab.transform, "Particle", Vector3.zero);
			icon.particle.AddComponent<ParticleSystem>();
			icon.particle.SetActive(false);
		});
		return content;
	}

	/// <summary>
	/// A vertical list's scroller; it sits at the origin of its mask holder, as ScrollerItem expects.
	/// </summary>
	static Scroller AddScroller(Transform window, float maskHeight) {
		// The mask holder is centred 0.6 above the window's middle. Its width of 5 fits inside the
		// 5.4-wide frame.
		Transform mask = AddObject(window, "Mask", new Vector3(0f, 0.6f, -0.1f)).transform;
		Scroller scroller = AddObject(mask, "Scroller", Vector3.zero).AddComponent<Scroller>();
		scroller.maskSize = new Vector2(5f, maskHeight);
		scroller.isVertical = true;
		return scroller;
	}

	static PopupContent BuildMessages(GameObject root, Transform window) {
		MessagesContent content = root.AddComponent<MessagesContent>();
		// The message list's mask is 4.8 tall, 0.4 taller than the friend list's.
		content.scroller = AddScroller(window, 4.8f);
		// The empty text shares the list's spot at y 0.6.
		content.emptyLabel = AddLabel(window, "Empty", new Vector3(0f, 0.6f, -0.1f));
		content.itemPrefab = Prefab("Messages Item", prefab => {
			MessagesContentItem item = prefab.AddComponent<MessagesContentItem>();
			item.labelTitle = AddLabel(prefab.transform, "Title", new Vector3(-0.3f, 0.15f, -0.05f));
			// The description uses the legacy TextMesh, not TextMeshPro like the other labels.
			item.labelDesc = AddObject(prefab.transform, "Description", new Vector3(-0.3f, -0.2f, -0.05f)).AddComponent<TextMesh>();
			GameObject avatar = AddObject(prefab.transform, "Avatar", new Vector3(-2f, 0f, -0.05f));
			item.playerAvatar = avatar.AddComponent<PlayerAvatar>();
			// The renderer is set here at build time. PlayerAvatar.Awake would find the same one
			// through GetComponent, since both sit on the Avatar object.
			item.playerAvatar.picRenderer = avatar.AddComponent<SpriteRenderer>();
			// The Accept button reports to the row's root. The progress loader and the done check
			// share its spot at x 1.7.
			item.button = AddButton(prefab.transform, "Accept", prefab, new Vector3(1.7f, 0f, -0.05f), new Vector2(1.4f, 0.6f), true);
			item.progressIndicator = AddSprite(prefab.transform, "Progress", new Vector3(1.7f, 0f, -0.05f), "Loader").gameObject;
			item.progressCompleteIcon = AddSprite(prefab.transform, "Done", new Vector3(1.7f, 0f, -0.05f), "Check").gameObject;
		});
		return content;
	}

	/// <summary>
	/// The rows scroll as the messages' do, in a mask that ends above Ok, so no row that shows reaches it.
	/// </summary>
	static PopupContent BuildFriendList(GameObject root, Transform window) {
		FriendListContent content = root.AddComponent<FriendListContent>();
		content.descLabel = AddLabel(window, "Description", new Vector3(0f, 0.5f, -0.1f));
		content.actionButton = AddButton(window, "Ok", root, new Vector3(0f, -2.6f, -0.1f), buttonSize, true);
		content.scroller = AddScroller(window, 4.4f);
		content.itemPrefab = Prefab("Friend List Item", prefab => {
			// The row's button spans 4.4 units and has no receiver. The check sprite is a plain
			// renderer at the row's right end.
			prefab.AddComponent<FriendListItem>().button = AddButton(prefab.transform, "Friend", null, Vector3.zero, new Vector2(4.4f, 0.6f), true);
			AddSprite(prefab.transform, "Check", new Vector3(1.9f, 0f, -0.1f), "Check");
		});
		return content;
	}

	static PopupContent BuildFacebookConnect(GameObject root, Transform window) {
		FacebookConnectContent content = root.AddComponent<FacebookConnectContent>();
		content.descLabel = AddLabel(window, "Description", new Vector3(0f, 0.5f, -0.1f));
		content.facebookButton = AddFacebookButton(window, root);
		return content;
	}

	// The connect/disconnect button of the connect and settings popups, below their content.
	static FacebookButton AddFacebookButton(Transform window, GameObject root) {
		// The Facebook button takes the bottom button spot and has the standard button collider
		// size.
		GameObject go = AddObject(window, "Facebook", new Vector3(0f, -2.6f, -0.1f));
		go.AddComponent<BoxCollider2D>().size = buttonSize;
		FacebookButton button = go.AddComponent<FacebookButton>();
		button.buttonName = "Facebook";
		button.useBroadcast = true;
		button.receiverGameObject = root;
		// The background carries the Facebook button's own sprite. The glow starts off, and the
		// gift icon sits right of centre.
		button.bg = AddSprite(go.transform, "Bg", Vector3.zero, "Button Facebook");
		button.glow = AddGlow(go.transform);
		button.label = AddLabel(go.transform, "Label", new Vector3(0f, 0f, -0.05f));
		button.giftIcon = AddSprite(go.transform, "Gift", new Vector3(0.8f, 0f, -0.05f), "Gift").gameObject;
		return button;
	}

	/// <summary>
	/// The picture has no sprite until one is loaded from the news cache.
	/// </summary>
	static PopupContent BuildNews(GameObject root, Transform window) {
		NewsContent content = root.AddComponent<NewsContent>();
		// The picture renderer is a bare SpriteRenderer 1.5 above centre, with no sprite set.
		content.spriteRenderer = AddObject(window, "Image", new Vector3(0f, 1.5f, -0.1f)).AddComponent<SpriteRenderer>();
		content.label = AddLabel(window, "Text", new Vector3(0f, 0f, -0.1f));
		content.button = AddButton(window, "Action", root, new Vector3(0f, -2.6f, -0.1f), buttonSize, true);
		content.purchaseIconSprite = NewSprite("News Purchase");
		return content;
	}
	#endregion

	#region Parts
	static ItemBuyPopupIcon AddItemIcon(Transform parent, Vector3 position) {
		GameObject go = AddObject(parent, "Icon", position);
		ItemBuyPopupIcon icon = go.AddComponent<ItemBuyPopupIcon>();
		// The image starts empty. The badge sits at the icon's bottom-right corner, and the coin
		// count label shares its spot.
		icon.iconSpriteRenderer = AddSprite(go.transform, "Image", Vector3.zero, null);
		icon.badge = AddSprite(go.transform, "Badge", new Vector3(0.5f, -0.5f, -0.05f), "Badge").gameObject;
		icon.badgeLabel = AddLabel(icon.badge.transform, "Label", new Vector3(0f, 0f, -0.05f));
		icon.coinCountLabel = AddLabel(go.transform, "Coin Count", new Vector3(0.5f, -0.5f, -0.05f));
		// The three badge sprites are handed to the icon. None of them is set on the badge's
		// renderer here.
		icon.numberBadgeSprite = NewSprite("Badge Number");
		icon.okBadgeSprite = NewSprite("Badge Ok");
		icon.failedBadgeSprite = NewSprite("Badge Failed");
		return icon;
	}

	static GameObject CoinBuyItemPrefab() {
		return Prefab("Coin Buy Item", prefab => {
			CoinBuyPopupItem item = prefab.AddComponent<CoinBuyPopupItem>();
			// The icon sits at the left, the count label beside it and the buy buttons at the
			// right, all at x 1.3.
			item.icon = AddSprite(prefab.transform, "Icon", new Vector3(-1.7f, 0f, -0.05f), null);
			item.countLabel = AddLabel(prefab.transform, "Count", new Vector3(-0.6f, 0f, -0.05f));
			// Both buy buttons share x 1.3, have no receiver and start off. NameCoinItems later
			// renames both after the row's coin key.
			item.standardButton = AddButton(prefab.transform, "Buy", null, new Vector3(1.3f, 0f, -0.05f), new Vector2(1.8f, 0.7f), true);
			item.standardButton.gameObject.SetActive(false);
			item.purchaseButton = AddPurchaseButton(prefab.transform, "Buy With Coins", null, new Vector3(1.3f, 0f, -0.05f));
			item.purchaseButton.gameObject.SetActive(false);
			// The info and discount badges start off.
			item.infoBadge = AddTextBadge(prefab.transform, "Info Badge", new Vector3(-2.2f, 0.35f, -0.1f));
			item.infoBadge.gameObject.SetActive(false);
			item.discountBadge = AddTextBadge(prefab.transform, "Discount Badge", new Vector3(0.3f, 0.35f, -0.1f));
			item.discountBadge.gameObject.SetActive(false);
		});
	}

	static GameObject DailyChallengeImagePrefab() {
		return Prefab("Daily Challenge Image", prefab => {
			DailyChallengeImage image = prefab.AddComponent<DailyChallengeImage>();
			// The renderer sits on the prefab's root and starts empty. The casual and ninja
			// sprites are handed to the image component.
			image.imageRenderer = prefab.AddComponent<SpriteRenderer>();
			image.spriteCasual = NewSprite("Daily Challenge Master");
			image.spriteNinja = NewSprite("Daily Challenge Ninja");
		});
	}

	/// <summary>
	/// Three numbered part indicators joined by two animated lines.
	/// </summary>
	static GameObject DailyChallengePartsPrefab() {
		return Prefab("Daily Challenge Parts", prefab => {
			DailyChallengeParts parts = prefab.AddComponent<DailyChallengeParts>();
			// A nested cached prefab, built the first time the parts prefab is built. All three
			// indicators share this one object.
			GameObject currentAnim = Prefab("Daily Challenge Indicator Anim", anim => {
				anim.AddComponent<SpriteRenderer>().sprite = NewSprite("Indicator Pulse");
				anim.AddComponent<DailyChallengeIndicatorAnim>();
			});

			parts.indicators = new DailyChallengePartIndicator[3];
			for (int i = 0; i < 3; i++) {
				// Parts sit 1.2 apart: i 0 at -1.2, i 1 at 0, i 2 at 1.2.
				GameObject go = AddObject(prefab.transform, "Part " + (i + 1), new Vector3((i - 1) * 1.2f, 0f, 0f));
				DailyChallengePartIndicator indicator = go.AddComponent<DailyChallengePartIndicator>();
				indicator.spriteRenderer = go.AddComponent<SpriteRenderer>();
				indicator.labelText = AddLabel(go.transform, "Number", new Vector3(0f, 0f, -0.05f));
				// The glow sits 0.05 behind the part and starts off.
				indicator.glow = AddSprite(go.transform, "Glow", new Vector3(0f, 0f, 0.05f), "Indicator Glow").transform;
				indicator.glow.gameObject.SetActive(false);
				indicator.spriteWhite = NewSprite("Indicator");
				indicator.spriteCompleted = NewSprite("Indicator Completed");
				indicator.spriteFailed = NewSprite("Indicator Failed");
				indicator.soundComplete = NewClip("Part Complete");
				indicator.soundFail = NewClip("Part Fail");
				indicator.soundUnlock = NewClip("Part Unlock");
				indicator.currentAnimPrefab = currentAnim;
				parts.indicators[i] = indicator;
			}

			parts.linkRenderers = new SpriteRenderer[2];
			parts.linkAnimators = new Animator[2];
			for (int i = 0; i < 2; i++) {
				// Links sit midway between neighbouring parts and behind them: i 0 at -0.6, i 1 at
				// 0.6.
				parts.linkRenderers[i] = AddSprite(prefab.transform, "Link " + (i + 1), new Vector3((i - 0.5f) * 1.2f, 0f, 0.05f), "Link");
				parts.linkAnimators[i] = parts.linkRenderers[i].gameObject.AddComponent<Animator>();
			}
			parts.line1CurrentSprite = NewSprite("Link 1 Current");
			parts.line1CompleteSprite = NewSprite("Link 1 Complete");
			parts.line2CurrentSprite = NewSprite("Link 2 Current");
			parts.line2CompleteSprite = NewSprite("Link 2 Complete");
		});
	}

	static StandardButton AddButton(Transform parent, string buttonName, GameObject receiver, Vector3 position, Vector2 size, bool withLabel) {
		GameObject go = AddObject(parent, buttonName, position);
		// Every standard button gets its own new "Button" sprite.
		go.AddComponent<SpriteRenderer>().sprite = NewSprite("Button");
		go.AddComponent<BoxCollider2D>().size = size;
		StandardButton button = go.AddComponent<StandardButton>();
		// The button name is also the object's name, as AddObject received it.
		button.buttonName = buttonName;
		button.useBroadcast = true;
		// A null receiver leaves the receiver unset, as the list rows' buttons have it.
		button.receiverGameObject = receiver;
		// The label is optional, so the close button has none.
		if (withLabel) {
			button.label = AddLabel(go.transform, "Label", new Vector3(0f, 0f, -0.05f));
		}
		return button;
	}

	/// <summary>
	/// The real price above the new one, which takes the middle when there is no real price.
	/// </summary>
	static RealAndNewPriceTag AddPriceTag(Transform parent, Vector3 position) {
		RealAndNewPriceTag tag = AddObject(parent, "Price Tag", position).AddComponent<RealAndNewPriceTag>();
		// The real price sits 0.3 above the tag's centre and the new price 0.3 below it.
		tag.realPriceLabel = AddLabel(tag.transform, "Real Price", new Vector3(0f, 0.3f, 0f));
		tag.newPriceLabel = AddLabel(tag.transform, "New Price", new Vector3(0f, -0.3f, 0f));
		tag.priceOverLineMaterial = new Material();
		return tag;
	}

	/// <summary>
	/// A round on/off button; its off label shows while it is off.
	/// </summary>
	static CircleButton AddSwitch(Transform parent, string buttonName, GameObject receiver, Vector3 position) {
		GameObject go = AddObject(parent, buttonName, position);
		go.AddComponent<SpriteRenderer>().sprite = NewSprite("Circle Button");
		go.AddComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.9f);
		CircleButton button = go.AddComponent<CircleButton>();
		button.buttonName = buttonName;
		button.useBroadcast = true;
		button.receiverGameObject = receiver;
		button.bg = go;
		// The icon's sprite is named after the switch, for example "Sound Icon".
		button.iconRenderer = AddSprite(go.transform, "Icon", new Vector3(0f, 0f, -0.05f), buttonName + " Icon");
		button.offLabel = AddLabel(go.transform, "Off", new Vector3(0f, -0.6f, -0.05f)).gameObject;
		// The Off text is fixed at prefab build time, in the language active then. The label
		// starts hidden.
		button.offLabel.GetComponent<TextMeshPro>().text = LocalizationManager.GetTermTranslation("SETTINGS/OFF");
		button.offLabel.SetActive(false);
		button.type = CircleButton.CircleButtonType.Switch;
		return button;
	}

	static SpriteRenderer AddGlow(Transform button) {
		// The glow sits 0.05 behind its button, so it shows around the button's edges, and starts
		// off.
		SpriteRenderer glow = AddSprite(button, "Glow", new Vector3(0f, 0f, 0.05f), "Button Glow");
		glow.gameObject.SetActive(false);
		return glow;
	}

	/// <summary>
	/// A price button with its coin icon, price and text labels, and background, shadow and glow
	/// sprites; its layout reads the background's sprite.
	/// </summary>
	static PurchaseButton AddPurchaseButton(Transform parent, string buttonName, GameObject receiver, Vector3 position) {
		GameObject go = AddObject(parent, buttonName, position);
		// The collider is a fixed 2.3 by 0.67, whatever the background sprite's size.
		go.AddComponent<BoxCollider2D>().size = new Vector2(2.3f, 0.67f);
		PurchaseButton button = go.AddComponent<PurchaseButton>();
		button.buttonName = buttonName;
		button.useBroadcast = true;
		button.receiverGameObject = receiver;
		button.bg = AddSprite(go.transform, "Bg", Vector3.zero, "ButtonGreenBig");
		// The shadow sits 0.05 below and 0.05 behind the background.
		button.shadow = AddSprite(go.transform, "Shadow", new Vector3(0f, -0.05f, 0.05f), "ButtonShadowBig");
		button.glow = AddGlow(go.transform);
		// The coin icon sits right of centre and the text label left of it. The text label starts
		// off.
		button.coinIcon = AddSprite(go.transform, "Coin", new Vector3(0.6f, 0f, -0.1f), "Hard Coin Icon");
		button.priceLabel = AddLabel(go.transform, "Price", new Vector3(0f, -0.036f, -0.1f));
		button.textLabel = AddLabel(go.transform, "Text", new Vector3(-0.4f, 0f, -0.1f));
		button.textLabel.gameObject.SetActive(false);
		return button;
	}

	static TextBadge AddTextBadge(Transform parent, string name, Vector3 position) {
		GameObject go = AddObject(parent, name, position);
		TextBadge badge = go.AddComponent<TextBadge>();
		badge.badgeRenderer = go.AddComponent<SpriteRenderer>();
		// The badge's own renderer sits on the badge's root, with its label 0.05 in front.
		badge.badgeRenderer.sprite = NewSprite("Badge");
		badge.label = AddLabel(go.transform, "Label", new Vector3(0f, 0f, -0.05f));
		return badge;
	}

	static GameObject AddObject(Transform parent, string name, Vector3 position) {
		GameObject go = new GameObject(name);
		// With false, the object keeps its local values instead of its world ones, so the position
		// given is local to the parent and the scale stays one.
		go.transform.SetParent(parent, false);
		go.transform.localPosition = position;
		return go;
	}

	/// <summary>
	/// A null sprite name leaves the renderer empty, for the content to fill later.
	/// </summary>
	static SpriteRenderer AddSprite(Transform parent, string name, Vector3 position, string spriteName) {
		SpriteRenderer r = AddObject(parent, name, position).AddComponent<SpriteRenderer>();
		if (spriteName != null) {
			r.sprite = NewSprite(spriteName);
		}
		return r;
	}

	static TextMeshPro AddLabel(Transform parent, string name, Vector3 position) {
		TextMeshPro label = AddObject(parent, name, position).AddComponent<TextMeshPro>();
		// Every label made here starts at font size 4.
		label.fontSize = 4f;
		return label;
	}

	static Sprite NewSprite(string name) {
		// Each call makes a new Sprite, so two calls with the same name give two separate objects.
		Sprite sprite = new Sprite();
		sprite.name = name;
		return sprite;
	}

	static AudioClip NewClip(string name) {
		// Each call makes a new clip, named as given.
		AudioClip clip = new AudioClip();
		clip.name = name;
		return clip;
	}

	/// <summary>
	/// Each row and its button are named after the row's pack, as the button name is.
	/// </summary>
	static void NameCoinItems(HardCoinBuyPopupContent content) {
		// The true argument also finds rows that are switched off. Both buttons are renamed,
		// whichever one the row shows.
		foreach (CoinBuyPopupItem item in content.GetComponentsInChildren<CoinBuyPopupItem>(true)) {
			item.name = item.coinKey;
			item.standardButton.name = item.coinKey;
			item.purchaseButton.name = item.coinKey;
		}
	}

	/// <summary>
	/// The coin store's icons, one for each sprite name of the coin packs in the settings.
	/// </summary>
	static void AddCoinSprites(List<SpriteListItem> coinSprites) {
		DataManager dataManager = DataManager.Instance;
		// Returns with the list unchanged when there is no DataManager or no hard coin settings.
		if (dataManager == null || dataManager.hardCoinSettings == null) {
			return;
		}
		foreach (HardCoinPurchaseSettings setting in dataManager.hardCoinSettings) {
			// A name already in the list is skipped, so two packs with the same sprite name share
			// one sprite, and a second call adds nothing new.
			if (SpriteListItem.GetSprite(coinSprites, setting.spriteName) == null) {
				coinSprites.Add(new SpriteListItem(setting.spriteName, NewSprite(setting.spriteName)));
			}
		}
	}
	#endregion
}
