/*
 * Decides when the coin starter pack and the timed starter pack are offered, and keeps one
 * StarterPackTimer for the current starter pack inside the shared MainTimer. The lazily created
 * singleton subscribes to user, offer-data, level-unlock and expiry events in its constructor. It
 * stays not ready until both the server handshake and Unibiller initialisation are done; whichever
 * finishes last triggers InitOffers, which builds the timer, caches both active flags and
 * announces readiness. Later events call UpdateStarterPack, which compares the cached flags with
 * freshly computed ones and raises a status event only when something flipped; first they start
 * the next starter pack when GetNewStarterPackId allows one. An ended timer or a purchase updates
 * the same way. Offer ids, start times and purchase state are stored in DataManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class OfferManager {
    /// <summary>
    /// Serves both as the lookup key for the timer in MainTimer and as the name returned for pack
    /// id 0 by GetStarterPackName.
    /// </summary>
    private const string starterPackTimerName = "StarterPack";
    private const string starterPackKey = "starterPack";
    private const string coinStarterPackKey = "coinStarterPack";

    public enum PackType { None, CoinStaterPack, StarterPack };

    DataManager dataManager;
    MainTimer mainTimer;

    /// <summary>
    /// Set to true once in InitOffers and never cleared; until then the active flags read false and
    /// GetNewStarterPackId returns -1.
    /// </summary>
    bool _isOfferManagerReady;
    StarterPackTimer _starterPackTimer;
    /// <summary>
    /// Last reported flag values, which UpdateStarterPack compares against the live getters to
    /// detect transitions.
    /// </summary>
    bool _isCoinStarterPackActive;
    bool _isStarterPackActive;

    #region Constructor

    private static OfferManager _instance = null;
    private static readonly object padlock = new object();

    public static OfferManager Instance {
        get {
            // The lock makes creation happen once even with concurrent first calls; the
            // constructor runs inside it.
            lock (padlock) {
                if (_instance == null) {
                    _instance = new OfferManager();
                }

                return _instance;
            }
        }
    }

    private OfferManager() {
        dataManager = DataManager.Instance;
        mainTimer = MainTimer.Instance;

        EventManager.OnStarterPackExpired += OnStarterPackOfferExpired;
        EventManager.OnUserChanged += OnUserChanged;
        EventManager.OnUserDataChanged += OnUserDataChanged;
        EventManager.OnOfferDataChanged += OnOfferDataChanged;
        EventManager.OnNewLevelUnlocked += OnNewLevelUnlocked;

        // If a dependency is not ready yet, subscribe to its ready callback; each callback retries
        // InitOffers, which only succeeds once both conditions hold.
        bool initialized = InitOffers();
        if (!initialized) {
            if (!dataManager.userData.handshakeComplete) {
                GSEventManager.OnHandShakeCompleted += OnHandShakeCompleted;
            }

            if (!Unibiller.Initialised) {
                Unibiller.onBillerReady += OnBillerReady;
            }
        }
    }

    #endregion

    public bool isOfferManagerReady {
        get {
            return _isOfferManagerReady;
        }
    }

    bool InitOffers() {
        // Repeated calls return early, so a second ready callback does not raise OfferManagerReady
        // again.
        if (_isOfferManagerReady) {
            return true;
        }

        if (dataManager.userData.handshakeComplete && Unibiller.Initialised) {
            // Must be set before the flags are read, because both active getters return false
            // while it is false.
            _isOfferManagerReady = true;

            InitStarterPack();

            _isCoinStarterPackActive = isCoinStarterPackActive;
            _isStarterPackActive = isStarterPackActive;

            EventManager.OfferManagerReady();

            return true;
        }

        return false;
    }

    #region CoinStarterPack

    public bool isCoinStarterPackActive {
        get {
            // Needs readiness, a highest main-level progress at or above minLevel, and the server
            // key; with minLevel 10 and highest level 9 this is false.
            return _isOfferManagerReady && dataManager.coinStarterPackSettings.minLevel <= dataManager.HighestCurrentLevelInAllModes(Level.mainLevelSetName) && dataManager.userData.IsOfferAvailable(coinStarterPackKey);
        }
    }

    public void CoinStarterPackPurchased() {
    }

    public float coinStarterPackDiscountPercent {
        get {
            return dataManager.coinStarterPackSettings.discountPercent;
        } 
    }

    #endregion

    #region StarterPack

    void InitStarterPack() {
        // Reuses a timer already registered under the shared name and only creates one when none
        // exists, ending at start time plus lifetime.
        if (HasCurrentStarterPack()) {
            _starterPackTimer = (StarterPackTimer)mainTimer.GetTimer(starterPackTimerName);
            if (_starterPackTimer == null) {
                _starterPackTimer = CreateStarterPackTimer(dataManager.starterPackStartTime + dataManager.starterPackSettings.lifetime, dataManager.starterPackCurrentOfferId);
                mainTimer.Add(_starterPackTimer);
            }
        }
    }

    bool HasCurrentStarterPack() {
        // A pack is current when the server key allows it, the id is not -1 (the value
        // StarterPackPurchased writes) and it has not expired; with start 1000 and lifetime 3600
        // it holds until GMT seconds reach 4600.
        return dataManager.userData.IsOfferAvailable(starterPackKey) && dataManager.starterPackCurrentOfferId != -1 && dataManager.starterPackStartTime + dataManager.starterPackSettings.lifetime > Ixtefen.Utils.GetGMTInSeconds();
    }

    StarterPackTimer CreateStarterPackTimer(long endTime, int starterPackId) {
        return new StarterPackTimer(starterPackTimerName, endTime, starterPackId);
    }

    void OnStarterPackOfferExpired(int starterPackId) {
        // Drops the ended timer, which lets GetNewStarterPackId propose the next pack, and tells
        // of the offer's end.
        mainTimer.Remove(_starterPackTimer);
        _starterPackTimer = null;
        UpdateStarterPack(false);
    }

    /// <summary>
    /// Returns the next pack id (current id plus one, so 0 when the current id is -1), or -1 when
    /// nothing new may be offered or a timer is still held.
    /// </summary>
    public int GetNewStarterPackId() {
        if (_isOfferManagerReady) {
            if (dataManager.userData.IsOfferAvailable(starterPackKey) && _starterPackTimer == null) {
                int newStarterPackId = dataManager.starterPackCurrentOfferId + 1;
                StarterPackSettings settings = dataManager.starterPackSettings;
                // The candidate must exist in offerLevels, the player must reach its level, and
                // the cooldown must have passed; with start 1000, lifetime 3600 and
                // minTimeBetweenOffers 7200, a new pack comes only after 11800.
                if (newStarterPackId < settings.offerLevels.Length && dataManager.HighestCurrentLevelInAllModes(Level.mainLevelSetName) >= settings.offerLevels[newStarterPackId] && dataManager.starterPackStartTime + settings.lifetime + settings.minTimeBetweenOffers < Ixtefen.Utils.GetGMTInSeconds()) {
                    return newStarterPackId;
                }
            }
        }

        return -1;
    }

    public int currentStarterPackId {
        get {
            // Clamped to 0..purchaseKeys.Length-1 and 0 for -1; with id 3 and two purchase keys
            // this gives 1.
            return _isOfferManagerReady && dataManager.starterPackCurrentOfferId > 0 ? Mathf.Min(dataManager.starterPackCurrentOfferId, StarterPack.purchaseKeys.Length - 1) : 0;
        }
    }

    public bool SetCurrentStarterPackId(int id) {
        // Setting the same id changes nothing and returns false; otherwise the current time
        // becomes the start time and the timer is rebuilt.
        if (dataManager.starterPackCurrentOfferId != id) {
            long time = Ixtefen.Utils.GetGMTInSeconds();

            dataManager.starterPackCurrentOfferId = id;
            dataManager.starterPackStartTime = time;

            // Removes the previous timer so only the new one counts down.
            if (_starterPackTimer != null) {
                mainTimer.Remove(_starterPackTimer);
            }

            _starterPackTimer = CreateStarterPackTimer(time + dataManager.starterPackSettings.lifetime, id);
            mainTimer.Add(_starterPackTimer);

            return true;
        }

        return false;
    }

    public float currentStarterPackDiscountPercent {
        get {
            int id = currentStarterPackId;
            float[] discountPercents = dataManager.starterPackSettings.discountPercents;
            // A missing entry gives 0, which StarterPackButton shows as a bare "%" tag.
            return discountPercents.Length > id ? discountPercents[id] : 0;
        }
    }

    public void StarterPackPurchased() {
        if (_starterPackTimer != null) {
            mainTimer.Remove(_starterPackTimer);
            _starterPackTimer = null;
        }

        // Only the first purchase is recorded; setting the current id to -1 makes
        // HasCurrentStarterPack false from then on.
        if (!dataManager.starterPackPurchased) {
            dataManager.starterPackPurchased = true;
            dataManager.starterPackPurchasedOfferId = dataManager.starterPackCurrentOfferId;
            dataManager.starterPackCurrentOfferId = -1;
        }

        UpdateStarterPack(false);
    }

    public string GetStarterPackName(int id) {
        // Every id other than 0 maps to the same second name.
        return id == 0 ? starterPackTimerName : "StarterPack2nd";
    }

    public string GetStarterPackName(string unibillId) {
        return unibillId == StarterPack.purchaseKeys[0] ? starterPackTimerName : "StarterPack2nd";
    }

    public bool isStarterPackActive {
        get {
            return _isOfferManagerReady && _starterPackTimer != null && !_starterPackTimer.isTimeUp && HasCurrentStarterPack();
        }
    }

    // The pack on offer: the running starter pack, else the coin starter pack, else none.
    public PackType activePackType {
        get {
            return isStarterPackActive ? PackType.StarterPack : isCoinStarterPackActive ? PackType.CoinStaterPack : PackType.None;
        }
    }

    public StarterPackTimer starterPackTimer {
        get {
            return _starterPackTimer;
        }
    }

    #endregion

    /// <summary>
    /// True comes from user and offer data events and rebuilds or drops the timer; false, from
    /// level unlocks, only re-checks the flags, since a new level can cross minLevel.
    /// </summary>
    void UpdateStarterPack(bool serverDataChanged) {
        if (!_isOfferManagerReady) {
            return;
        }

        bool changed = false;

        // A new pack starts once the player and the time allow it.
        int newStarterPackId = GetNewStarterPackId();
        if (newStarterPackId != -1) {
            SetCurrentStarterPackId(newStarterPackId);
        }

        if (serverDataChanged) {
            if (HasCurrentStarterPack()) {
                _starterPackTimer = CreateStarterPackTimer(dataManager.starterPackStartTime + dataManager.starterPackSettings.lifetime, dataManager.starterPackCurrentOfferId);
                mainTimer.Add(_starterPackTimer);
                changed = true;
            }
            else if (_starterPackTimer != null) {
                mainTimer.Remove(_starterPackTimer);
                _starterPackTimer = null;
                changed = true;
            }
        }

        if (_isCoinStarterPackActive != isCoinStarterPackActive) {
            _isCoinStarterPackActive = !_isCoinStarterPackActive;
            changed = true;
        }

        if (_isStarterPackActive != isStarterPackActive) {
            _isStarterPackActive = !_isStarterPackActive;
            changed = true;
        }

        // One notification covers any combination of changes.
        if (changed) {
            EventManager.StarterPackStatusChanged();
        }
    }

    #region Events

    void OnBillerReady(UnibillState state) {
        // A result with errors still counts as ready; other states leave the manager waiting.
        if (state == UnibillState.SUCCESS
            || state == UnibillState.SUCCESS_WITH_ERRORS) {
            InitOffers();
        }
    }

    void OnHandShakeCompleted(bool status) {
        // A failed handshake leaves the manager not ready.
        if (status) {
            InitOffers();
        }
    }

    void OnUserChanged(string playerId, UserData userData) {
        UpdateStarterPack(true);
    }

    void OnUserDataChanged(UserData userData) {
        UpdateStarterPack(true);
    }

    void OnOfferDataChanged() {
        UpdateStarterPack(true);
    }

    void OnNewLevelUnlocked(string levelSetName, LevelMode levelMode, int level) {
        UpdateStarterPack(false);
    }

    #endregion
}
