/*
 * Drives the level map screen. It picks which map is shown: the main level set in casual or ninja
 * mode, or a special-event map built from a prefab. It also lays out the corner buttons and runs a
 * chain of start-up popups. ShowMap(int, bool, ShowReason) is the entry point: it recomputes
 * unlock state, rebuilds the level mode buttons, turns input off, starts the welcome chain, lays
 * out the UI, may queue an offer popup, then shows the map and maybe an ad. Input comes back only
 * once the map reports ready through OnMapReady and no popup or tutorial holds it. Handlers
 * subscribed while the object is enabled keep buttons, offers, news and social state current.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using Ixtefen;
using miraTo;
using System.Collections.Generic;
using UnityEngine.UI;

public class MapMenu : MonoBehaviour
{
    [Header("Linked Objects")]
    public AssetManager assetManager;
    public Dashboard dashboard;
    public MenuController menuController;
    public Map mainMap;
    public Button btnSettings;
    public FriendInviteButton btnInvite;
    public MapSpecialOfferButton btnSpecialOffer;
    public StarterPackButton btnStarterPack;
    public DailyChallengeButton btnDailyChallenge;
    public Button btnDojo;
    public LevelModeButtonController levelModeButtonCtrl;
    public MapPlayerInfo playerInfo;

    [Header("Sprites")]
    public Sprite spriteCasualLevelButtonOn;
    public Sprite spriteCasualLevelButtonOff;
    public Sprite spriteNinjaLevelButtonOn;
    public Sprite spriteNinjaLevelButtonOff;

    [Header("Prefab")]
    public GameObject eventMapPrefab;

    private DataManager dataManager;
    private StoreOfferManager offerManager;
    private SocialManager socialManager;
    private DailyChallengeManager dcManager;
    private GSManager gsManager;

    /// <summary>
    /// Reset to false at the start of every public ShowMap and set by OnMapReady. It tells
    /// OnNewsDataUpdated whether a news popup can open now or must wait for the map.
    /// </summary>
    private bool isMapReady = false;
    /// <summary>
    /// The main map's InitMap runs once for the object's lifetime. Later visits only call SetMap or
    /// ChangeLevelMode on it.
    /// </summary>
    private bool isMainMapInited = false;
    /// <summary>
    /// At most one event map exists at a time. It is destroyed when a different event is selected,
    /// and only deactivated when the main map is shown.
    /// </summary>
    private EventMap eventMap;

    private TutorialMapNinjaMode ninjaModeTutorial;
    /// <summary>
    /// True while the ninja mode unlock popup or tutorial is pending. While it is set, OnMapReady
    /// leaves input off and the ninja button is added or kept locked.
    /// </summary>
    bool _isNinjaModeTutorialMode;
    public bool isTutorialModeEnabled { get { return _isNinjaModeTutorialMode; } }

    /// <summary>
    /// Set by the public ShowMap and consumed by the welcome chain. It is cleared once
    /// CheckUnlockedLevelSets has run, so the unlock animations play only once per visit.
    /// </summary>
    bool _isThereAnyLevelSetUnlocked;
    bool isInputEnabled = true;

    bool isPopupLayerVisible = false;

    /// <summary>
    /// Static, so it persists across map visits. Once set, the friend energy popup is not offered
    /// again until the app restarts.
    /// </summary>
    static bool welcomeSocialPopupCheckedAtThisSession = false;

    /// <summary>
    /// None means no pending news popup. WillOpen means news arrived before the map was ready and
    /// OnMapReady must open it. Fired means OnMapReady has started the delayed open.
    /// </summary>
    private enum PopupOpenStatus
    {
        None,
        WillOpen,
        Fired
    }

    PopupOpenStatus newsPopupOpenStatus = PopupOpenStatus.None;
    bool isAnyNewsShowed = false;
    /// <summary>
    /// True only when the public ShowMap disallowed start popups and no offer popup was queued.
    /// News that arrives later may then open on its own.
    /// </summary>
    bool canOpenNewsPopupInIdle = false;

    /// <summary>
    /// Mirrors the set and mode the visible map shows. The private ShowMap updates it only when the
    /// switch succeeds.
    /// </summary>
    string selectedLevelSetName;
    LevelMode selectedLevelMode;

    public enum ShowReason
    {
        PlayerStartsGame,
        PlayerCompleteLevel,
        PlayerFailedLevel,
        PlayerQuitLevel,
    }
    /// <summary>
    /// Kept from the last public ShowMap call. DoWelcomeThings reads it again each time a welcome
    /// popup closes.
    /// </summary>
    ShowReason mapShowReason;

    /// <summary>
    /// Filled by IsThereAnyLevelSetUnlocked. UpdateLevelModeButtons adds the listed events' buttons
    /// locked, so CheckUnlockedLevelSets can later play their unlock animation.
    /// </summary>
    List<string> _justUnlockedSpecialEvents;

    /// <summary>
    /// Caches the singleton managers that every later method uses. So this must run before any
    /// ShowMap call.
    /// </summary>
    void Awake()
    {
        dataManager = DataManager.Instance;
        offerManager = dataManager.storeOfferManager;
        dcManager = dataManager.dailyChallengeManager;
        socialManager = SocialManager.Instance;
        gsManager = GSManager.Instance;

        if (Config.LOAD_DATA_FROM_DOCUMENTS && !Application.isEditor) {
            dataManager.UpdateGameData();
        }

        // The map calls OnMapReady by name once it has finished setting itself up. That call is
        // what turns input back on.
        mainMap.SetMapReadyCallback(this.gameObject, "OnMapReady");

        // Starting hidden means the first ShowSpecialOfferButton sees an inactive button and plays
        // its slide-in from the left.
        btnSpecialOffer.gameObject.SetActive(false);

        dcManager.Update();
        InvokeRepeating("UpdateDailyChallenge", 1f, 1f);
    }

    // Once a second while the map is shown, so a daily challenge that expires meanwhile is replaced.
    void UpdateDailyChallenge()
    {
        dcManager.Update();
    }

    /// <summary>
    /// Full entry to the screen. levelToShow is passed on to the map's SetMap. The order matters:
    /// the unlock state and the tutorial flag must be known before the buttons are built, and the
    /// welcome chain's result decides whether the map may open its own popups.
    /// </summary>
    public void ShowMap(int levelToShow, bool allowPopupAtStart, ShowReason showReason)
    {

        isMapReady = false;

        var levelSetName = dataManager.currentLevelSetName;
        var levelMode = dataManager.currentLevelMode;
        // After a daily challenge part the map shows the set it showed before the part.
        if (levelSetName == DailyChallenge.generalSetName)
            levelSetName = dcManager.mapLevelSetName;
        // The tutorial is due only when ninja mode exists for the main set but the player has not
        // yet unlocked it, and the player is currently in casual mode.
        _isNinjaModeTutorialMode = (levelMode == LevelMode.Casual)
            && dataManager.IsLevelModeAvailable(Level.mainLevelSetName, LevelMode.Ninja)
            && !dataManager.userData.IsLevelSetUnlocked(Level.mainLevelSetName, LevelMode.Ninja);
        // Also marks the daily challenge button as about to unlock. It stores the new event names
        // that UpdateLevelModeButtons reads on the next line.
        _isThereAnyLevelSetUnlocked = IsThereAnyLevelSetUnlocked(out _justUnlockedSpecialEvents);
        this.mapShowReason = showReason;

        // Buttons animate in only on a fresh game start. After a level they appear in place.
        UpdateLevelModeButtons(levelSetName, levelMode, showReason == ShowReason.PlayerStartsGame);
        SetInputEnabled(false);

        bool showedWelcomePopup = DoWelcomeThings();

        if (showedWelcomePopup)
        {
            // A welcome popup is already on screen, so the map must not open a second popup of its
            // own at start.
            allowPopupAtStart = false;
        }

        dashboard.CheckCollectedEnergy(0.5f);
        ShowUI(showReason);

        var offerPopupVisible = false;
        var offerId = null as string;

        // Returns false while the popup layer is visible. So an offer never stacks on top of
        // another popup.
        if (ShouldShowOfferPopup(out offerId))
        {
            var popup = ShowSpecialOfferPopup(offerId, 1f);
            offerPopupVisible = popup != null;
        }

        // The map may open start popups only if the caller allowed them and no offer popup is
        // waiting. forceInit rebuilds the map even when the set name did not change.
        ShowMap(levelSetName, levelMode, levelToShow, !offerPopupVisible && allowPopupAtStart, true);

        // Idle news may open later only if nothing else was allowed to pop up at start.
        canOpenNewsPopupInIdle = !allowPopupAtStart && !offerPopupVisible;

        var adManager = AdManager.Instance;

        // Each show reason checks its own ad location. The ad manager decides whether an ad is
        // actually due there.
        if (showReason == ShowReason.PlayerStartsGame)
        {
            if (adManager.ShouldShowAdInLocation(AdManager.AdLocation.Map))
            {
                adManager.ShowAdInLocation(AdManager.AdLocation.Map);
            }
        }
        else if (showReason == ShowReason.PlayerCompleteLevel)
        {
            if (adManager.ShouldShowAdInLocation(AdManager.AdLocation.LevelComplete))
            {
                adManager.ShowAdInLocation(AdManager.AdLocation.LevelComplete);
            }
        }
        else if (showReason == ShowReason.PlayerQuitLevel || showReason == ShowReason.PlayerFailedLevel)
        {
            if (adManager.ShouldShowAdInLocation(AdManager.AdLocation.LevelQuit))
            {
                adManager.ShowAdInLocation(AdManager.AdLocation.LevelQuit);
            }
        }
    }

    /// <summary>
    /// Picks the active special offer only if the player has not yet seen this offer id with this
    /// number. offerId is null whenever the result is false.
    /// </summary>
    bool ShouldShowOfferPopup(out string offerId)
    {
        if (!isPopupLayerVisible)
        {
            var specialOfferData = offerManager.GetActiveSpecialOffer(true);

            if (specialOfferData != null && !offerManager.HasSpecialOfferSeen(specialOfferData.id, specialOfferData.number))
            {
                offerId = specialOfferData.id; return true;
            }
        }

        offerId = null;

        return false;
    }

    /// <summary>
    /// Shows at most one welcome popup per call and chains itself. Each popup's close callback
    /// calls this method again to look for the next item. Items are tried in this order: daily
    /// challenge result, update notes, news, friend energy, ninja unlock, then event or daily
    /// challenge unlocks. It returns false only when nothing at all was shown.
    /// </summary>
    bool DoWelcomeThings()
    {
        var popup = null as Popup;
        var dcPartStatus = dcManager.GetCurrentPartStatus(dataManager.currentLevelMode);

        // A daily challenge part that has just ended takes priority. It ends the chain without
        // trying the other items.
        if (dcPartStatus == DailyChallengeManager.DCPartStatus.Completed || dcPartStatus == DailyChallengeManager.DCPartStatus.Failed || dcPartStatus == DailyChallengeManager.DCPartStatus.UserLeft)
        {
            StartCoroutine(ShowDailyChallengePopup(0.5f));
            return true;
        }

        if (mapShowReason == ShowReason.PlayerStartsGame && dataManager.shouldPromptUpdateDialog)
        {
            popup = ShowUpdatePopup();
            // Cleared right away, so the chained re-entry moves on past the update notes.
            dataManager.shouldPromptUpdateDialog = false;
        }
        else if ((mapShowReason == ShowReason.PlayerStartsGame || mapShowReason == ShowReason.PlayerQuitLevel || mapShowReason == ShowReason.PlayerFailedLevel)
            && NewsManager.Instance.ShouldShowNews())
        {
            popup = ShowNewsPopup();
        }
        else if (mapShowReason == ShowReason.PlayerStartsGame && newsPopupOpenStatus == PopupOpenStatus.None && CanShowWelcomeSocialPopup())
        {
            popup = ShowSendEnergyToFriendPopup("Game");
            // Stored in seconds, so CanShowWelcomeSocialPopup can enforce the minimum gap between
            // prompts.
            dataManager.welcomeSocialPopupLastShowTime = Utils.GetGMTInSeconds();
        }
        else if (_isNinjaModeTutorialMode)
        {
            // The popup's close callback starts the ninja tutorial by name. The chain stops here,
            // so later welcome items wait for the next visit.
            StartCoroutine(ShowLevelModeUnlockedPopup(Level.mainLevelSetName, LevelMode.Ninja, 1f, "StartNinjaModeTutorial"));
            return true;
        }
        else if (_isThereAnyLevelSetUnlocked)
        {
            CheckUnlockedLevelSets();
            // Cleared so the chained re-entry does not run the unlock animations a second time.
            _isThereAnyLevelSetUnlocked = false;
            return true;
        }
        else
            return false;

        if (popup != null)
        {
            popup.SetCloseCallBack(this.gameObject, "DoWelcomeThings");
        }
        else
            DoWelcomeThings(); // check for next item if any

        return true;
    }

    /// <summary>
    /// Switches the visible map. A full rebuild runs when forced or when the set changed; otherwise
    /// only the mode of the current map changes. If the event map cannot be built, it falls back to
    /// the main set in casual mode and returns false. In that case the selection and stored current
    /// set are left unchanged.
    /// </summary>
    bool ShowMap(string levelSetName, LevelMode levelMode, int levelToShow, bool allowPopupAtStart, bool forceInit = false)
    {
        var withError = false;

        if (forceInit || selectedLevelSetName != levelSetName)
        {
            if (levelSetName != Level.mainLevelSetName)
            {
                // An event map left over from a different event is thrown away rather than reused.
                if (eventMap != null && eventMap.levelSetName != levelSetName) 
                {
                    Destroy(eventMap.gameObject);
                    eventMap = null;
                }

                if (eventMap == null)
                {
                    eventMap = CreateSpecialEventMap(levelSetName, levelMode);
                }
                else
                {
                    eventMap.gameObject.SetActive(true);
                }

                if (eventMap != null)
                {
                    mainMap.ClearCameraEffects(); // if not done clears effected, starter map is shown at first start

                    mainMap.gameObject.SetActive(false);

                    eventMap.SetMap(levelMode, levelToShow, allowPopupAtStart);
                }
                else
                {
                    // Fallback, so the main-map branch below still shows something.
                    levelSetName = Level.mainLevelSetName;
                    levelMode = LevelMode.Casual;
                    withError = true;
                }
            }

            // Also reached through the fallback above, so a failed event map still ends on the
            // main map.
            if (levelSetName == Level.mainLevelSetName)
            {
                if (eventMap != null) 
                {
                    eventMap.ClearCameraEffects();
                    eventMap.gameObject.SetActive(false);
                }

                mainMap.gameObject.SetActive(true);

                if (!isMainMapInited)
                {
                    mainMap.InitMap(levelSetName, levelMode, assetManager, this);
                    isMainMapInited = true;
                }

                mainMap.SetMap(levelMode, levelToShow, allowPopupAtStart);
            }
        }
        else
        {
            if (levelSetName == Level.mainLevelSetName)
            {
                // The set did not change, so the already-built map only swaps its mode.
                mainMap.ChangeLevelMode(levelMode);
            }
            else
            {
                // The event map can be missing here, for example after an earlier build failed, so
                // it is created on demand.
                if (eventMap == null)
                {
                    eventMap = CreateSpecialEventMap(levelSetName, levelMode);

                    if (eventMap == null)
                        withError = true;
                }
                else
                {
                    eventMap.ChangeLevelMode(levelMode);
                }
            }
        }

        if (!withError)
        {
            dataManager.currentLevelSetName = selectedLevelSetName = levelSetName;
            dataManager.currentLevelMode = selectedLevelMode = levelMode;

            // Records the set's total level count as seen. UpdateLevelModeButtons shows a new
            // badge whenever the seen count falls below the total.
            dataManager.userData.SetLastSeenLevelCount(levelSetName, levelMode, dataManager.GetTotalLevelCount(levelSetName));
        }

        // Runs even after a failure, showing stars for the fallback set and mode.
        playerInfo.SetCurrentStarCount(dataManager.GetLevelStarCount(levelSetName, levelMode));

        UpdateDailyChallengeButton();
        UpdateDojoButton();

        return !withError;
    }

    /// <summary>
    /// Returns null when the event has no data or its map's Init fails. A failed instance is
    /// destroyed, so no half-built map stays in the scene.
    /// </summary>
    EventMap CreateSpecialEventMap(string eventName, LevelMode levelMode)
    {
        var specialEventData = dataManager.GetSpecialEvent(eventName);

        if (specialEventData != null)
        {
            var map = Instantiate(eventMapPrefab).GetComponent<EventMap>();
            map.name = "Map " + specialEventData.eventName;
            map.transform.parent = transform;
            map.transform.position = Vector3.zero;

            // Registered before Init, so a map that becomes ready during Init can still report it.
            map.SetMapReadyCallback(this.gameObject, "OnMapReady");
            var success = map.Init(specialEventData, levelMode, assetManager, this, Camera.main.GetComponent<CC_GradientRamp>());

            if (success)
                return map;
            else
            {
                Destroy(map.gameObject);
            }
        }
        return null;
    }

    /// <summary>
    /// Called by whichever map finished loading. A news popup deferred while the map was loading
    /// opens now, half a second later, and keeps input off.
    /// </summary>
    void OnMapReady()
    {
        isMapReady = true;

        if (newsPopupOpenStatus == PopupOpenStatus.WillOpen)
        {
            newsPopupOpenStatus = PopupOpenStatus.Fired;
            StartCoroutine(ShowNewsPopup(0.5f));
        }
        else if(!_isNinjaModeTutorialMode && !isPopupLayerVisible)
        {
            SetInputEnabled(true);
        }
    }

    /// <summary>
    /// The session flag is set only once login and a non-empty friend list are confirmed. Without
    /// them the check is retried on later visits. Example: launches-until-prompt 3, launch count 5,
    /// last shown at 1000 s, now 90000 s, gap 86400 s. Then 89000 ≥ 86400 and the result is true.
    /// </summary>
    bool CanShowWelcomeSocialPopup()
    {
        if (welcomeSocialPopupCheckedAtThisSession || !gsManager.IsFacebookLoggedIn())
            return false;

        var profiles = socialManager.friendProfiles;

        if (profiles == null || profiles.Count == 0)
            return false;

        welcomeSocialPopupCheckedAtThisSession = true;

        var settings = dataManager.basicSettings;

        if (dataManager.gameLaunchCount >= settings.welcomeSocialPopupLaunchesUntilPrompt &&
            (Utils.GetGMTInSeconds() - dataManager.welcomeSocialPopupLastShowTime >= settings.welcomeSocialPopupSecondsBetweenPrompts))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Lays out the buttons in orthographic world units, relative to the screen edges and the
    /// device margins. On a game start the invite button and player info slide up from below the
    /// screen.
    /// </summary>
    void ShowUI(ShowReason reason)
    {
        bool onMenuStart = reason == ShowReason.PlayerStartsGame;

        var topMargin = 4.5f;
        var halfWidth = Device.orthoScreenWidth * 0.5f;
        var halfHeight = Device.orthoScreenHeight * 0.5f;
        var buttonRight = halfWidth - Config.uiContentMargin;

        var screenMargin = Device.screenMargin;
        var screenScale = Device.contentScale;

        // Scaling applies only on screens whose content scale is below 1. Larger screens keep the
        // authored size.
        if (screenScale < 1f)
        {
            btnInvite.SetScale(screenScale);
            btnSettings.SetScale(screenScale);

            btnSpecialOffer.transform.localScale = new Vector3(screenScale, screenScale, 1f);
            btnDailyChallenge.transform.localScale = new Vector3(screenScale, screenScale, 1f);
            btnDojo.SetScale(screenScale);
            playerInfo.transform.localScale = new Vector3(screenScale, screenScale, 1f);
        }

        var modeButtonsPosition = levelModeButtonCtrl.transform.position;
        modeButtonsPosition.x = halfWidth;
        modeButtonsPosition.y = topMargin - screenMargin.top;
        levelModeButtonCtrl.transform.position = modeButtonsPosition;

        // bottom buttons

        var topOfBottomButtons = -5.1f + screenMargin.bottom;

        var sizeOfSettings = btnSettings.size;

        var positionOfSettings = btnSettings.transform.position;
        // Right-aligns the settings button. Example: half width 3.2 and content margin 0.2 give
        // buttonRight 3.0; a width of 1.0 then puts its centre at 2.5.
        positionOfSettings.x = buttonRight - sizeOfSettings.x * 0.5f;
        positionOfSettings.y = topOfBottomButtons;
        btnSettings.transform.position = positionOfSettings;

        var sizeOfFriendInvite = btnInvite.size;

        var positionOfFriendInvite = positionOfSettings;
        // Places the invite button just left of settings, edge to edge. Continuing the example, an
        // invite width of 1.2 gives 2.5 − 0.5 − 0.6 = 1.4.
        positionOfFriendInvite.x -= sizeOfSettings.x * 0.5f + sizeOfFriendInvite.x * 0.5f;
        positionOfFriendInvite.y = topOfBottomButtons;
        btnInvite.transform.position = positionOfFriendInvite;

        if (onMenuStart)
        {
            var posInvite = positionOfFriendInvite;
            posInvite.y = -halfHeight - sizeOfFriendInvite.x * 0.5f;
            // HOTween.From starts at the given position below the screen and tweens back to the
            // position set above.
            HOTween.From(btnInvite.transform, 0.25f, new TweenParms().Delay(0.25f).Prop("position", posInvite).Ease(EaseType.EaseOutSine));
        }

        // trophy

        playerInfo.Init(this);

        // Horizontal offset of the player info from the left content edge, mirroring buttonRight.
        var space = 0.532f;
        var posOfTrophy = playerInfo.transform.position;
        posOfTrophy.x = -buttonRight + space;
        posOfTrophy.y = topOfBottomButtons;
        playerInfo.transform.position = posOfTrophy;

        if (onMenuStart)
        {
            var posTrophy = posOfTrophy;
            posTrophy.y = -halfHeight - space;
            HOTween.From(playerInfo.transform, 0.25f, new TweenParms().Delay(0.25f).Prop("position", posTrophy).Ease(EaseType.EaseOutSine));
        }

        // daily challenge

        UpdateDailyChallengeButton();

        // on left special offer

        UpdateSpecialOfferButtons();

        UpdateStarterPackButton();

        // update dojo

        UpdateDojoButton();

        // update social buttons

        UpdateSocialButtons();
    }

    /// <summary>
    /// Builds or refreshes the row of set and mode buttons. The casual button is always unlocked.
    /// The ninja button is locked while the tutorial is pending. Event buttons are synced with
    /// dataManager.specialEvents. It expects _justUnlockedSpecialEvents to have been filled by
    /// IsThereAnyLevelSetUnlocked.
    /// </summary>
    private void UpdateLevelModeButtons(string selectedLevelSetName, LevelMode selectedLevelMode, bool withAnimation = true)
    {
        // setup casual button

        var casualButton = levelModeButtonCtrl.GetButton(Level.mainLevelSetName, LevelMode.Casual);

        if (casualButton == null)
        {
            casualButton = levelModeButtonCtrl.AddButton(Level.mainLevelSetName, LevelMode.Casual, true, !withAnimation, spriteCasualLevelButtonOn, spriteCasualLevelButtonOff);
        }

        // The new badge is only updated on buttons that are not currently selected. The selected
        // set's seen count is refreshed by ShowMap anyway.
        if (selectedLevelSetName != Level.mainLevelSetName || selectedLevelMode != LevelMode.Casual)
        {
            var lastSeenLevelCount = dataManager.userData.LastSeenLevelCount(Level.mainLevelSetName, LevelMode.Casual);
            var totalLevelCount = dataManager.GetTotalLevelCount(Level.mainLevelSetName);
            casualButton.SetNewBadgeVisible(lastSeenLevelCount < totalLevelCount);
        }

        // setup ninja button

        var ninjaButton = levelModeButtonCtrl.GetButton(Level.mainLevelSetName, LevelMode.Ninja);
        // Forced false during the tutorial, so the tutorial itself can play the unlock.
        var isNinjaModeAvailable = !_isNinjaModeTutorialMode && dataManager.IsLevelModeAvailable(Level.mainLevelSetName, LevelMode.Ninja);

        if (ninjaButton == null)
        {
            ninjaButton = levelModeButtonCtrl.AddButton(Level.mainLevelSetName, LevelMode.Ninja, isNinjaModeAvailable, !withAnimation, spriteNinjaLevelButtonOn, spriteNinjaLevelButtonOff);
        }
        else
        {
            ninjaButton.Unlocked(isNinjaModeAvailable);
        }

        if (isNinjaModeAvailable)
        {
            if (selectedLevelSetName != Level.mainLevelSetName || selectedLevelMode != LevelMode.Ninja)
            {
                var lastSeenLevelCount = dataManager.userData.LastSeenLevelCount(Level.mainLevelSetName, LevelMode.Ninja);
                var totalLevelCount = dataManager.GetTotalLevelCount(Level.mainLevelSetName);
                ninjaButton.SetNewBadgeVisible(lastSeenLevelCount < totalLevelCount);
            }
        }
            

        // setup special event buttons

        var specialEvents = dataManager.specialEvents;

        // remove old ones

        var buttons = levelModeButtonCtrl.buttons;

        for (var i = 0; i < buttons.Count; i++) 
        {
            var button = buttons[i];
            var levelSetName = button.levelSetName;

            // Main set buttons are never removed here. An event button goes once its event is no
            // longer listed.
            if (levelSetName != Level.mainLevelSetName)
            {
                var specialEvent = specialEvents == null ? null : specialEvents.Find(x => x.eventName == levelSetName);

                if (specialEvent == null)
                    levelModeButtonCtrl.RemoveButton(levelSetName, LevelMode.Casual);
            }
        }

        // add new ones

        if (specialEvents != null)
        {
            foreach (var se in specialEvents)
            {
                if (se.isActive)
                {
                    var eventName = se.eventName;
                    var levelMode = LevelMode.Casual; // only casual mode is available for event now

                    var button = levelModeButtonCtrl.GetButton(eventName, levelMode);

                    if (button == null)
                    {
                        var bundle = se.assetBundle;

                        if (bundle != null)
                        {                            
                            // The tab sprites come from the event's asset bundle. Without
                            // "map_tab", or without "map_tab_off" for a locked tab, no button is
                            // added.
                            var buttonSprite = bundle.LoadAsset<Sprite>("map_tab");

                            if (buttonSprite != null)
                            {
                                // Just-unlocked events are still added locked, so
                                // CheckUnlockedLevelSets can animate the unlock.
                                if (!dataManager.userData.IsLevelSetUnlocked(eventName, levelMode) || _justUnlockedSpecialEvents.Contains(eventName))
                                {
                                    var buttonSpriteOff = bundle.LoadAsset<Sprite>("map_tab_off");

                                    if (buttonSpriteOff != null)
                                        button = levelModeButtonCtrl.AddButton(eventName, levelMode, false, !withAnimation, buttonSprite, buttonSpriteOff);
                                }
                                else
                                {
                                    button = levelModeButtonCtrl.AddButton(eventName, levelMode, true, !withAnimation, buttonSprite, buttonSprite);
                                }

                                if (button != null)
                                {
                                    button.SetEndTime(se.endTime);

                                    if (button.isUnlocked)
                                    {
                                        // The new badge shows on an unlocked event tab until the
                                        // player has played that set.
                                        button.SetNewBadgeVisible(!dataManager.userData.IsLevelSetPlayed(eventName, levelMode));
                                    }                                    
                                }
                            }
                        }
                    }
                    else
                    {
                        var unlocked = dataManager.userData.IsLevelSetUnlocked(eventName, levelMode);

                        // Toggles the button only when its state disagrees with the stored user
                        // data.
                        if (button.isUnlocked != unlocked)
                            button.Unlocked(!button.isUnlocked);
                    }
                }
            }
        }

        // select the button according to current data

        levelModeButtonCtrl.SetButtonSelected(selectedLevelSetName, selectedLevelMode, withAnimation, false);

        if (withAnimation)
            levelModeButtonCtrl.ShowButtons(true);
    }

    /// <summary>
    /// The invite button shows when the player is logged in to Facebook or a login is possible.
    /// </summary>
    void UpdateSocialButtons()
    {
        if (gsManager.IsFacebookLoggedIn() || gsManager.IsFacebookLoginPossible())
        {
            btnInvite.gameObject.SetActive(true);
        }
        else
        {
            btnInvite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Invoked by name as the close callback of the ninja unlock popup. It sets the flag again, so
    /// OnMapReady still keeps input off.
    /// </summary>
    void StartNinjaModeTutorial()
    {
        _isNinjaModeTutorialMode = true;
        StartCoroutine(StartNinjaModeTutorial(0f));
    }

    /// <summary>
    /// Locks the screen and hides the dashboard so the only way forward is the ninja button. That
    /// button is switched active and unlocked for the tutorial.
    /// </summary>
    IEnumerator StartNinjaModeTutorial(float delay)
    {
        yield return new WaitForSeconds(delay);

        SetInputEnabled(false);
        mainMap.SetInputEnabled(false);

        dashboard.SetActive(false);
        levelModeButtonCtrl.SetButtonActive(Level.mainLevelSetName, LevelMode.Ninja, true);
        levelModeButtonCtrl.UnlockButton(Level.mainLevelSetName, LevelMode.Ninja);

        StartCoroutine(StartNinjaModeTutorialAction(1f));
    }

    IEnumerator StartNinjaModeTutorialAction(float delay)
    {
        yield return new WaitForSeconds(delay);

        // The mode is stored as unlocked before the tutorial appears. OnLevelModeButtonUp checks
        // this flag, so the tap that ends the tutorial succeeds.
        dataManager.userData.LevelSetUnlocked(Level.mainLevelSetName, LevelMode.Ninja, true);

        ninjaModeTutorial = Instantiate(assetManager.GetGameObject("Tutorial Ninja Mode")).GetComponent<TutorialMapNinjaMode>();
        // The tutorial is placed at the ninja button's world position, using the main camera for
        // projection.
        ninjaModeTutorial.Init(levelModeButtonCtrl.GetButton(Level.mainLevelSetName, LevelMode.Ninja).transform.position, Camera.main);

        AnalyticsManager.LogEvent("Tutorial:NinjaMode:Start");
    }

    /// <summary>
    /// Called when the player switches to ninja mode. It does nothing if no tutorial object exists,
    /// for example when only the flag was set.
    /// </summary>
    void StopNinjaModeTutorial()
    {
        if (ninjaModeTutorial == null)
            return;

        _isNinjaModeTutorialMode = false;

        ninjaModeTutorial.Hide();
        ninjaModeTutorial = null;

        // Map input comes back only when the main set is still shown, because the tutorial
        // disabled only the main map.
        if (selectedLevelSetName == Level.mainLevelSetName)
        {
            mainMap.SetInputEnabled(true);
        }

        AnalyticsManager.LogEvent("Tutorial:NinjaMode:Complete");
    }

    /// <summary>
    /// Shows or hides the left offer button for the current active offer. The dojo button is
    /// repositioned afterwards, because its height depends on whether the offer button is visible.
    /// </summary>
    void UpdateSpecialOfferButtons()
    {
        // on left

        var specialOfferData = offerManager.GetActiveSpecialOffer(true);

        if (specialOfferData != null)
        {
            ShowSpecialOfferButton(specialOfferData);
        }
        else
        {
            HideSpecialOfferButton();
        }

        UpdateDojoButton();
    }

    /// <summary>
    /// Shows the button of the running starter pack, else of the coin starter pack, or hides it.
    /// </summary>
    void UpdateStarterPackButton()
    {
        var packType = OfferManager.Instance.activePackType;

        btnStarterPack.gameObject.SetActive(packType != OfferManager.PackType.None);
        if (packType != OfferManager.PackType.None)
        {
            btnStarterPack.Init(packType);
        }
    }

    void ShowSpecialOfferButton(SpecialOfferData specialOfferData)
    {
        // The position is computed only on the first show. Later calls just refresh the button's
        // data through Init.
        if (!btnSpecialOffer.gameObject.activeSelf)
        {
            var trans = btnSpecialOffer.transform;
            var bottomSize = btnDailyChallenge.GetSize();
            var buttonSize = btnSpecialOffer.GetSize();
            var position = Vector3.zero;
            position.x = -Device.orthoScreenWidth * 0.5f + Config.uiContentMargin + 0.1f + buttonSize.x * 0.5f + Device.screenMargin.left;

            if (btnDailyChallenge.gameObject.activeInHierarchy)
            {
                // Stacks the button under the daily challenge button with a 0.2 gap. Example:
                // challenge y 3.0, both heights 1.0, gives 3.0 − 0.5 − 0.5 − 0.2 = 1.8.
                position.y = btnDailyChallenge.transform.localPosition.y - buttonSize.y * 0.5f - bottomSize.y * 0.5f - 0.2f;
            }
            else
            {
                position.y = 3.28f + buttonSize.y * 0.5f - Device.screenMargin.top;
            }

            // The button starts just off the left edge and slides to its place over 0.2 s.
            trans.localPosition = new Vector3(-Device.orthoScreenWidth * 0.5f - buttonSize.y * 0.5f, position.y, position.z); // animate it from left
            HOTween.To(trans, 0.2f, new TweenParms().Prop("localPosition", new Vector3(position.x, position.y, position.z)));
            btnSpecialOffer.gameObject.SetActive(true);
        }

        btnSpecialOffer.Init(specialOfferData, this);
    }

    void HideSpecialOfferButton()
    {
        // Already hidden, so no second hide tween is started.
        if (!btnSpecialOffer.gameObject.activeSelf)
        {
            return;
        }

        var trans = btnSpecialOffer.transform;
        var position = trans.localPosition;
        position.y += 2.5f;

        // Moves the button up by 2.5 units with EaseInBack. It is only deactivated once the tween
        // completes.
        HOTween.To(trans, 0.35f, new TweenParms().Prop("localPosition", position).Ease(EaseType.EaseInBack).OnComplete(OnSpecialOfferButtonHideAnimDidFinish));
    }

    void OnSpecialOfferButtonHideAnimDidFinish()
    {
        btnSpecialOffer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Maps the daily challenge status for the selected mode to a popup. Both NotAvailable and
    /// Error show the generic error popup.
    /// </summary>
    void DailyChallengeButtonPressed()
    {
        var state = dcManager.GetStatus(selectedLevelMode);

        if (state == DailyChallengeManager.DCStatus.Active)
        {
            ShowDailyChallengePopup();
        }
        else if (state == DailyChallengeManager.DCStatus.Locked)
        {
            ShowLevelModeRequirementsPopup(DailyChallenge.generalSetName, selectedLevelMode);
        }
        else if (state == DailyChallengeManager.DCStatus.WaitingForNewLevels)
        {
            ShowLevelModeWaitPopup(DailyChallenge.generalSetName, selectedLevelMode, dcManager.currentDCExpireTimeInSeconds);
        }
        else if (state == DailyChallengeManager.DCStatus.NotReady)
        {
            ShowErrorPopup();
        }
        else if (state == DailyChallengeManager.DCStatus.Error)
        {
            ShowErrorPopup();
        }
    }

    /// <summary>
    /// The button hides on Error status. Otherwise it is anchored to the top-left corner, below the
    /// top margin.
    /// </summary>
    void UpdateDailyChallengeButton()
    {
        var status = btnDailyChallenge.UpdateButtonStatus(selectedLevelMode);
        var isActive = status != DailyChallengeManager.DCStatus.Error;

        btnDailyChallenge.gameObject.SetActive(isActive);

        if (isActive)
        {
            var size = (Vector3)btnDailyChallenge.GetSize();
            // The 0.19 nudge scales with the button, so it stays proportional on screens whose
            // buttons were shrunk.
            var adjust = 0.19f * btnDailyChallenge.transform.localScale.y;
            btnDailyChallenge.transform.position = new Vector3(-Device.orthoScreenWidth * 0.5f + Config.uiContentMargin + 0.1f + size.x * 0.5f + Device.screenMargin.left, 4.5f - size.y * 0.5f - Device.screenMargin.top + adjust, 0f);
        }
    }

    void OnDailyChallengeCompleted(int id, LevelMode levelMode)
    {
        UpdateDailyChallengeButton();
    }

    void OnDailyChallengeChanged()
    {
        UpdateDailyChallengeButton();
    }

    void OnDailyChallengeUserDataChanged()
    {
        UpdateDailyChallengeButton();
    }

    /// <summary>
    /// The dojo button shows only on the main set. It takes its x from the daily challenge button
    /// and sits 1.7 units below the offer button when that is visible, or below the challenge
    /// button otherwise.
    /// </summary>
    void UpdateDojoButton()
    {
        if (dataManager.currentLevelSetName == Level.mainLevelSetName)
        {
            ShowDojoButton();

            var position = btnDailyChallenge.transform.position;

            if (btnSpecialOffer.gameObject.activeSelf)
                position.y = btnSpecialOffer.transform.position.y - 1.7f;
            else
                position.y = btnDailyChallenge.transform.position.y - 1.7f;
            
            btnDojo.transform.position = position;
        }
        else
        {
            HideDojoButton();
        }
    }

    void DojoButtonPressed()
    {
        Application.OpenURL("market://details?id=com.duellogames.miraToDojo");
        UpdateDojoButton();
    }

    void ShowDojoButton()
    {
        btnDojo.gameObject.SetActive(true);
    }

    void HideDojoButton()
    {
        btnDojo.gameObject.SetActive(false);
    }

    /// <summary>
    /// The analytics event name is the same for every set and mode that calls this.
    /// </summary>
    void ShowLevelModeRequirementsPopup(string levelSetName, LevelMode levelMode)
    {
        var popup = PopupManager.CreateLevelModeRequirements(levelSetName, levelMode);
        popup.Show();

        AnalyticsManager.LogEvent("UI:Map:LevelMode:NinjaRequirementPopup");
    }

    /// <summary>
    /// Input is turned off before the delay, so nothing can be tapped while the popup is pending.
    /// </summary>
    IEnumerator ShowLevelModeUnlockedPopup(string levelSetName, LevelMode levelMode, float delay, string onCloseMethod = null)
    {
        SetInputEnabled(false);
        mainMap.SetInputEnabled(false);

        yield return new WaitForSeconds(delay);

        ShowLevelModeUnlockedPopup(levelSetName, levelMode, onCloseMethod);
    }

    /// <summary>
    /// onCloseMethod names a method on this object that runs when the popup closes. The ninja
    /// unlock uses it to start the tutorial; without one, the map's input comes back.
    /// </summary>
    void ShowLevelModeUnlockedPopup(string levelSetName, LevelMode levelMode, string onCloseMethod = null)
    {
        var popup = PopupManager.CreateLevelModeUnlocked(this, levelSetName, levelMode);

        popup.SetCloseCallBack(this.gameObject, string.IsNullOrEmpty(onCloseMethod) ? "OnMapPopupClosed" : onCloseMethod);

        popup.Show();
    }

    // The map's input, turned off before an unlock popup (when no tutorial follows it) or the
    // daily challenge popup that follows a part, comes back when the popup closes.
    void OnMapPopupClosed()
    {
        mainMap.SetInputEnabled(true);
    }

    void ShowLevelModeWaitPopup(string levelSetName, LevelMode levelMode, long expireTime)
    {
        var popup = PopupManager.CreateLevelModeWaitPopup(levelSetName, levelMode, expireTime);
        popup.Show();
    }

    /// <summary>
    /// Players without a Facebook login get the connect popup instead of messages. It is tagged
    /// with the source name "Messages".
    /// </summary>
    void ShowMessagesPopup()
    {
        var popup = null as Popup;

        if (gsManager.IsFacebookLoggedIn())
        {
            popup = PopupManager.CreateMessages();
        }
        else
        {
            popup = PopupManager.CreateFacebookConnect("Messages");
        }

        popup.Show();
    }

    /// <summary>
    /// Marks news as shown for this object's lifetime and clears any pending state. After that
    /// OnNewsDataUpdated ignores further news.
    /// </summary>
    Popup ShowNewsPopup()
    {
        isAnyNewsShowed = true;
        newsPopupOpenStatus = PopupOpenStatus.None;
        return NewsManager.Instance.ShowCurrentNews();
    }

    IEnumerator ShowNewsPopup(float delay)
    {
        SetInputEnabled(false);
        mainMap.SetInputEnabled(false);

        yield return new WaitForSeconds(delay);

        ShowNewsPopup();
    }

    void ShowSettingsPopup()
    {
        var popup = PopupManager.CreateSettings("Map");
        popup.Show();
    }

    /// <summary>
    /// Same login split as the messages popup, tagged "FriendInvite".
    /// </summary>
    void ShowFriendInvitePopup()
    {
        var popup = null as Popup;

        if (gsManager.IsFacebookLoggedIn())
        {
            popup = PopupManager.CreateFriendInvite();
        }
        else
        {
            popup = PopupManager.CreateFacebookConnect("FriendInvite");
        }

        popup.Show();
    }

    IEnumerator ShowDailyChallengePopup(float delay)
    {
        SetInputEnabled(false);
        mainMap.SetInputEnabled(false);

        yield return new WaitForSeconds(delay);
        ShowDailyChallengePopup();
    }

    void ShowDailyChallengePopup()
    {
        var popup = PopupManager.CreateDailyChallengePopup(selectedLevelMode);
        popup.SetCloseCallBack(this.gameObject, "OnMapPopupClosed");
        popup.Show();
    }

    Popup ShowSendEnergyToFriendPopup(string refererInfo)
    {
        var popup = PopupManager.CreateFriendList(FriendListContent.ActionType.SendEnergy, null, refererInfo);
        popup.Show();

        return popup;
    }

    Popup ShowUpdatePopup()
    {
        var popup = PopupManager.CreateUpdateFeaturesPopup();
        popup.Show();

        return popup;
    }

    /// <summary>
    /// A missing offer pack yields null and nothing is scheduled. ShowMap uses the null result to
    /// learn that no offer popup is coming.
    /// </summary>
    Popup ShowSpecialOfferPopup(string offerId, float delay)
    {
        var popup = CreateSpecialOfferPopup(offerId);

        if (popup != null)
            StartCoroutine(ShowPopupWithDelay(popup, delay));

        return popup;
    }

    Popup ShowSpecialOfferPopup(string offerId)
    {
        var popup = CreateSpecialOfferPopup(offerId);

        if (popup != null)
            popup.Show();

        return popup;
    }

    Popup CreateSpecialOfferPopup(string offerId)
    {
        var popup = null as Popup;
        var offerPack = offerManager.GetOfferPack(offerId);

        if (offerPack != null)
        {
            popup = PopupManager.CreateSpecialOfferPopup(offerPack);
        }

        return popup;
    }

    void ShowErrorPopup()
    {
        var popup = PopupManager.CreateError();
        popup.Show();
    }

    /// <summary>
    /// The wait ignores time scale, so the popup still appears if the game's time scale is changed
    /// or zero.
    /// </summary>
    IEnumerator ShowPopupWithDelay(Popup popup, float delay)
    {
        yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));

        popup.Show();
    }

    /// <summary>
    /// Covers the mode tabs, the corner buttons and player info, and records the state for the back
    /// button. Map input and the dojo button are not touched here.
    /// </summary>
    void SetInputEnabled(bool enabled)
    {
        isInputEnabled = enabled;

        levelModeButtonCtrl.SetAllButtonsActive(enabled);
        btnSettings.isActive = btnDailyChallenge.isActive = btnSpecialOffer.isActive = btnInvite.isActive = enabled;
        playerInfo.SetButtonActive(enabled);
    }

    /// <summary>
    /// Dispatches on buttonName. Names not listed are ignored.
    /// </summary>
    void On_ButtonUp(Button button)
    {
        var buttonName = button.buttonName;

        if (buttonName == "Home")
        {
            ShowHomeMenu();
        }
        else if (buttonName == "Settings")
        {
            ShowSettingsPopup();
        }
        else if (buttonName == "FriendInvite")
        {
            ShowFriendInvitePopup();
        }
        else if (buttonName == "DailyChallenge")
        {
            DailyChallengeButtonPressed();
        }
        else if (buttonName == "Dojo")
        {
            DojoButtonPressed();
        }
        else if (buttonName == "StarterPack")
        {
            PopupManager.CreateStarterPackPopup("Map").Show();
        }
        else if (buttonName == "CoinStarterPack")
        {
            PopupManager.CreateCoinStarterPackPopup().Show();
        }
    }

    public void OnStoreOfferButtonUp(string offerId)
    {
        ShowSpecialOfferPopup(offerId);
    }

    /// <summary>
    /// Re-tapping the selected tab does nothing. An unlocked set switches maps with levelToShow −1
    /// and no start popups. A locked set shows its requirements popup.
    /// </summary>
    public void OnLevelModeButtonUp(string levelSetName, LevelMode levelMode)
    {
        if (selectedLevelSetName == levelSetName && selectedLevelMode == levelMode)
            return;

        if (dataManager.userData.IsLevelSetUnlocked(levelSetName, levelMode))
        {
            var success = ShowMap(levelSetName, levelMode, -1, false);

            if (success)
            {
                // Switching to ninja during the tutorial is the step that completes it.
                if (_isNinjaModeTutorialMode && levelMode == LevelMode.Ninja)
                {
                    StopNinjaModeTutorial();
                }

                // The tab is highlighted only after the map switch succeeded, so a failed event
                // map leaves the old tab selected.
                levelModeButtonCtrl.SetButtonSelected(levelSetName, levelMode, true, true);

                AnalyticsManager.LogEvent("UI:Map:" + levelSetName + ":LevelMode:" + levelMode.ToString() );
            }
        }
        else
        {
            ShowLevelModeRequirementsPopup(levelSetName, levelMode);
        }
    }

    public void OnPlayerInfoButtonUp()
    {
        if (gsManager.IsFacebookLoggedIn() || gsManager.IsFacebookLoginPossible())
        {
            ShowMessagesPopup();
        }
    }

    void ShowHomeMenu()
    {
        menuController.ShowMainMenu();

        AnalyticsManager.LogEvent("UI:Map:Home");
    }

    /// <summary>
    /// Camera effects are cleared before the object hides. Hiding triggers OnDisable, which stops
    /// all event handling until the object is shown again.
    /// </summary>
    public void SetVisibility(bool visible)
    {
        if (!visible)
        {
            if (mainMap != null) 
                mainMap.ClearCameraEffects();

            if (eventMap != null)
                eventMap.ClearCameraEffects();
        }

        gameObject.SetActive(visible);
    }

    void OnPopupLayerVisible()
    {
        isPopupLayerVisible = true;
        SetInputEnabled(false);
    }

    /// <summary>
    /// Re-enables input unconditionally, then rechecks collected energy after half a second.
    /// </summary>
    void OnPopupLayerInvisible()
    {
        isPopupLayerVisible = false;
        SetInputEnabled(true);
        dashboard.CheckCollectedEnergy(0.5f);
    }

    /// <summary>
    /// A map action keeps the menu and the dashboard inactive until Map raises its finish event.
    /// </summary>
    void OnMapActionStart()
    {
        SetInputEnabled(false);
        dashboard.isActive = false; // remove store button
    }

    void OnMapActionDidFinish()
    {
        SetInputEnabled(true);
        dashboard.isActive = true;
    }

    /// <summary>
    /// The offer is marked expired in the manager first, so the refresh below no longer finds it
    /// active.
    /// </summary>
    public void OnSpecialOfferExpired(string offerId)
    {
        offerManager.SpecialOfferExpired(offerId, true);
        UpdateSpecialOfferButtons();
    }

    /// <summary>
    /// Also reopens the offer popup, with a half-second delay, for a new, unseen offer. While any
    /// popup is visible, only the buttons are refreshed.
    /// </summary>
    void OnStoreOffersChanged()
    {
        UpdateSpecialOfferButtons();

        var offerId = null as string;

        if (ShouldShowOfferPopup(out offerId))
        {
            ShowSpecialOfferPopup(offerId, 0.5f);
        }
    }

    /// <summary>
    /// Runs after the signed-in user changes. Unlocks are recomputed before the map switches to the
    /// new user's stored set and mode. Any pending unlocks then animate.
    /// </summary>
    void OnUserChanged(string playerId, UserData userData)
    {
        var isAnyLevelSetUnlocked = IsThereAnyLevelSetUnlocked(out _justUnlockedSpecialEvents);
        ShowMap(userData.currentLevelSetName, userData.currentLevelMode, -1, false);

        if (isAnyLevelSetUnlocked)
            CheckUnlockedLevelSets();
    }

    void OnAnyOfUserLevelStatusChanged()
    {
        UpdateLevelModeButtons(selectedLevelSetName, selectedLevelMode);

        UpdateDailyChallengeButton();
    }

    /// <summary>
    /// Only the star count for the currently shown set and mode is refreshed.
    /// </summary>
    void OnLevelStatusChanged(string levelSetName, LevelMode levelMode, UserData userData)
    {
        if (selectedLevelSetName == levelSetName && selectedLevelMode == levelMode)
        {
            playerInfo.SetCurrentStarCount(dataManager.GetLevelStarCount(levelSetName, levelMode));
        }
    }

    void OnSpecialEventAssetChanged(string eventName)
    {
        UpdateLevelModeButtons(selectedLevelSetName, selectedLevelMode);
    }

    void OnFacebookStatusChange(bool status)
    {
        UpdateSocialButtons();
    }

    /// <summary>
    /// News opens on its own only once per object, when no popup is up, when idle news was allowed
    /// by the last ShowMap, and when nothing is pending. Before the map is ready, the popup is
    /// deferred to OnMapReady.
    /// </summary>
    void OnNewsDataUpdated()
    {
        if (isAnyNewsShowed || isPopupLayerVisible || !canOpenNewsPopupInIdle || newsPopupOpenStatus != PopupOpenStatus.None)
            return;

        var newsManager = NewsManager.Instance;

        if (newsManager.ShouldShowNews())
        {
            if (isMapReady)
                ShowNewsPopup();
            else
                newsPopupOpenStatus = PopupOpenStatus.WillOpen;
        }
    }

    /// <summary>
    /// Animates at most one event unlock per call; the loop stops after the first locked button it
    /// finds. The unlock popup follows 1.5 s after the animation delay, 2.5 s by default. A daily
    /// challenge unlock is handled independently and may show its own popup at the same time.
    /// </summary>
    void CheckUnlockedLevelSets(float actionDelay = 1f)
    {
        var userData = dataManager.userData;
        var justUnlockedSpecialEvents = GetJustUnlockedSpecialEvents();

        foreach (var specialEventName in justUnlockedSpecialEvents)
        {
            var se = dataManager.GetSpecialEvent(specialEventName);

            if (se != null)
            {
                var button = levelModeButtonCtrl.GetButton(se.eventName, LevelMode.Casual);

                if (button != null && !button.isUnlocked)
                {
                    button.UnlockWithAnimation(actionDelay);

                    // Writes the shared event-set entry with false and the event's own entry with
                    // true, both for casual mode.
                    userData.LevelSetUnlocked(SpecialEvent.generalSetName, LevelMode.Casual, false);
                    userData.LevelSetUnlocked(se.eventName, LevelMode.Casual, true);

                    StartCoroutine(ShowLevelModeUnlockedPopup(se.eventName, LevelMode.Casual, actionDelay + 1.5f));

                    break;
                }
            }
        }

        if (dcManager.CanUnlockDailyChallenge())
        {
            btnDailyChallenge.UnlockWithAnimation(actionDelay);
            dcManager.UnlockDailyChallenge(); // updates that daily challenge is unlocked, so which mode etc.

            StartCoroutine(ShowLevelModeUnlockedPopup(DailyChallenge.generalSetName, LevelMode.Casual, actionDelay + 1.5f));
        }
    }

    /// <summary>
    /// An event counts as just unlocked when it is active, still locked, and needs no more stars
    /// than GetBiggestLevelStarCountInSet returns for the main set. Example: required 30 and a count
    /// of 32 includes it; a count of 28 does not.
    /// </summary>
    List<string> GetJustUnlockedSpecialEvents()
    {
        var userData = dataManager.userData;
        var biggestLevelStarCount = dataManager.GetBiggestLevelStarCountInSet(Level.mainLevelSetName);
        var justUnlockedSpecialEvents = new List<string>();

        foreach (var se in dataManager.specialEvents)
        {
            if (se.isActive && se.requiredLevelStars <= biggestLevelStarCount && !userData.IsLevelSetUnlocked(se.eventName, LevelMode.Casual))
            {
                justUnlockedSpecialEvents.Add(se.eventName);
            }
        }

        return justUnlockedSpecialEvents;
    }

    /// <summary>
    /// Has a side effect: when the daily challenge can be unlocked, its button is set to the
    /// about-to-unlock state before any animation plays.
    /// </summary>
    bool IsThereAnyLevelSetUnlocked(out List<string> justUnlockedSpecialEvents)
    {
        var isDailyChallengeUnlocked = dcManager.CanUnlockDailyChallenge();

        if (isDailyChallengeUnlocked)
            btnDailyChallenge.SetAsWillUnlock();

        justUnlockedSpecialEvents = GetJustUnlockedSpecialEvents();

        return (justUnlockedSpecialEvents.Count > 0 || isDailyChallengeUnlocked);
    }

    /// <summary>
    /// Blocked whenever input is off, so the back key cannot leave the map during popups, map
    /// actions or the start sequence.
    /// </summary>
    void OnPhysicalBackButtonPressed()
    {
        if (isInputEnabled) 
        {
            ShowHomeMenu();
        }
    }

    /// <summary>
    /// Handlers are attached only while the object is active. SetVisibility(false) therefore stops
    /// all event handling.
    /// </summary>
    void OnEnable()
    {
        SubscribeEvents();
    }

    void OnDisable()
    {
        UnsubscribeEvents();
    }

    /// <summary>
    /// Also detaches here. Removing a handler that is no longer attached has no effect, so running
    /// after OnDisable does no harm.
    /// </summary>
    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void SubscribeEvents()
    {
        EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
        EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
        EventManager.OnUserChanged += OnUserChanged;
        EventManager.OnAnyOfUserLevelStatusChanged += OnAnyOfUserLevelStatusChanged;
        EventManager.OnUserLevelStatusChanged += OnLevelStatusChanged;
        EventManager.OnSpecialEventAssetChanged += OnSpecialEventAssetChanged;
        EventManager.OnNewsDataUpdated += OnNewsDataUpdated;
        EventManager.OnSpecialOffersChanged += OnStoreOffersChanged;
        EventManager.OnStarterPackStatusChanged += UpdateStarterPackButton;
        EventManager.OnDailyChallengeCompleted += OnDailyChallengeCompleted;
        EventManager.OnDailyChallengeChanged += OnDailyChallengeChanged;
        EventManager.OnDailyChallengeUserDataChanged += OnDailyChallengeUserDataChanged;
        EventManager.OnPhysicalBackButtonPressed += OnPhysicalBackButtonPressed;

        Map.OnMapActionStart += OnMapActionStart;
        Map.OnMapActionDidFinish += OnMapActionDidFinish;

        GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged += OnFacebookStatusChange;
    }

    void UnsubscribeEvents()
    {
        EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
        EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
        EventManager.OnUserChanged -= OnUserChanged;
        EventManager.OnAnyOfUserLevelStatusChanged -= OnAnyOfUserLevelStatusChanged;
        EventManager.OnUserLevelStatusChanged -= OnLevelStatusChanged;
        EventManager.OnSpecialEventAssetChanged -= OnSpecialEventAssetChanged;
        EventManager.OnNewsDataUpdated -= OnNewsDataUpdated;
        EventManager.OnSpecialOffersChanged -= OnStoreOffersChanged;
        EventManager.OnStarterPackStatusChanged -= UpdateStarterPackButton;
        EventManager.OnDailyChallengeCompleted -= OnDailyChallengeCompleted;
        EventManager.OnDailyChallengeChanged -= OnDailyChallengeChanged;
        EventManager.OnDailyChallengeUserDataChanged -= OnDailyChallengeUserDataChanged;
        EventManager.OnPhysicalBackButtonPressed -= OnPhysicalBackButtonPressed;

        Map.OnMapActionStart -= OnMapActionStart;
        Map.OnMapActionDidFinish -= OnMapActionDidFinish;

        GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged -= OnFacebookStatusChange;
    }
}
