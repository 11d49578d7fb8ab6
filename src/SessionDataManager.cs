/*
 * Keeps per-session data that the server sends in the "SessionData" block of GameSparks response
 * script data: news items, ad placement rules and store badges. CheckResponseForSessionData hands
 * that block to UpdateSessionData, whose loaders clear and rebuild the news list, the ad-location
 * dictionary and the badge lists, then raise GSEventManager change events. Ad gating is stateful:
 * ShouldShowAdInLocation counts each query as an attempt per location, and callers must report
 * every ad actually shown through DidShowAdInLocation so counters and the shared last-shown
 * timestamp reset. The static minSecondsBetweenAds is the fallback interval for every location
 * that sets none of its own.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;

public class SessionDataManager
{
    #region NewsItem stuff
    public enum NewsItemAction
    {
        Dismiss,
        Link,
        Buy,
    }

    public class NewsItem
    {
        public int newsId = -1;
        public string title;
        public string text;
        public string buttonText;
        public string imageId;
        public string imageURL;
        public NewsItemAction actionType;
        public string actionLinkURL;
        public string actionIAP;

        public NewsItem() { }

        /// <summary>
        /// Returns null when "newsId" is missing, and LoadNewsItems drops such items; any other
        /// missing key simply leaves its field null.
        /// </summary>
        public NewsItem InitWithData(GSData data)
        {
            int? id = data.GetInt("newsId");
            if (!id.HasValue)
            {
                return null;
            }

            newsId = id.Value;
            title = data.GetString("title");
            text = data.GetString("text");
            buttonText = data.GetString("buttonText");
            imageId = data.GetString("imageId");
            imageURL = data.GetString("imageURL");

            // Only the exact strings "Link" and "Buy" are recognised; anything else, including a
            // missing value, becomes Dismiss.
            string actionTypeString = data.GetString("actionType");
            if (actionTypeString == "Link")
            {
                actionType = NewsItemAction.Link;
            }
            else if (actionTypeString == "Buy")
            {
                actionType = NewsItemAction.Buy;
            }
            else
            {
                actionType = NewsItemAction.Dismiss;
            }

            actionLinkURL = data.GetString("actionLinkURL");
            // The Android-specific key is read only when the generic "actionLinkURL" is absent.
            if (actionLinkURL == null)
            {
                actionLinkURL = data.GetString("actionLinkURL_Android");
            }
            actionIAP = data.GetString("actionIAP");

            return this;
        }
    }
    #endregion

    #region AdLocaiton stuff
    // metadata for controlling ads
    private class AdLocation
    {
        /// <summary>
        /// Both are attempt counts compared against AdLocationTracker.currentAttempt; a frequency
        /// of zero or less disables the location.
        /// </summary>
        public int frequency = 0;
        public int firstShow = 0;

        /// <summary>
        /// A value of zero or less means unset, so the getters below fall back to broader defaults.
        /// </summary>
        private long _minSeconds = -1;
        private long _minSecondsFromStart = -1;

        public AdLocation() { }

        public long minSeconds
        {
            // Reads the outer class's static default, e.g. with no "minSeconds" in the data and
            // the default of 180, this returns 180, and a later server change to that default
            // affects this location too.
            get { return _minSeconds > 0 ? _minSeconds : minSecondsBetweenAds; }
        }

        public long minSecondsFromStart
        {
            // Falls back in a chain: minSecondsFromStart, then minSeconds, then the global
            // minSecondsBetweenAds.
            get { return _minSecondsFromStart > 0 ? _minSecondsFromStart : minSeconds; }
        }

        /// <summary>
        /// Returns null for null data or when "frequency" or "firstShow" is missing; the optional
        /// interval keys keep -1 when absent.
        /// </summary>
        public AdLocation LoadGSData(GSData data)
        {
            if (data == null)
            {
                return null;
            }

            long? frequency = data.GetNumber("frequency");
            long? firstShow = data.GetNumber("firstShow");
            if (frequency.HasValue)
            {
                this.frequency = (int)frequency.Value;
            }
            else { return null; }

            if (firstShow.HasValue)
            {
                this.firstShow = (int)firstShow.Value;
            }
            else { return null; }

            long? minSeconds = data.GetNumber("minSeconds");
            if (minSeconds.HasValue)
            {
                _minSeconds = minSeconds.Value;
            }

            long? minSecondsFromStart = data.GetNumber("minSecondsFromStart");
            if (minSecondsFromStart.HasValue)
            {
                _minSecondsFromStart = minSecondsFromStart.Value;
            }

            return this;
        }
    }
    #endregion

    /// <summary>
    /// Per-location counters for the current session, created lazily by TrackerForAdLocation and
    /// never cleared when ad locations are reloaded.
    /// </summary>
    private class AdLocationTracker
    {
        public int numShown = 0;
        public int currentAttempt = 0;
        public bool didCallInitialCache = false; 

        public AdLocationTracker() { }
    }

    #region StoreBadge stuff
    public class StoreBadge
    {
        public string uniformId;
        public string text;
        public float? scale;
        public Color bgColor = new Color(1f, 1f, 1f);
        public Color labelColor = new Color(1f, 1f, 1f);

        /// <summary>
        /// badgeData must not be null because its getters are called directly; scale stays null
        /// when the key is absent.
        /// </summary>
        public StoreBadge(GSData badgeData)
        {
            uniformId = badgeData.GetString("uniformId");
            text = badgeData.GetString("text");
            scale = badgeData.GetFloat("scale");

            GSData bgData = badgeData.GetGSData("bg");
            bgColor = ParseColor(bgData);

            GSData labelColorData = badgeData.GetGSData("label");
            labelColor = ParseColor(labelColorData);
        }

        /// <summary>
        /// A missing or out-of-range channel gives 1f; e.g. 128 becomes 128 / 255 ≈ 0.502.
        /// </summary>
        private float ConvertToColorFloat(int? c)
        {
            if (!c.HasValue)
            {
                return 1f;
            }

            float ret = (float)c.Value;
            if (ret < 0f || ret > 255f)
            {
                return 1f;
            }
            ret /= 255f;
            return ret;
        }
        /// <summary>
        /// A missing "bg" or "label" object yields white, and a missing single channel becomes full
        /// intensity.
        /// </summary>
        private Color ParseColor(GSData colorData)
        {
            if (colorData == null)
            {
                return Color.white;
            }
            int? r = colorData.GetInt("r");
            int? g = colorData.GetInt("g");
            int? b = colorData.GetInt("b");

            return new Color(ConvertToColorFloat(r), ConvertToColorFloat(g), ConvertToColorFloat(b));

        }
    }
    #endregion

    private static SessionDataManager _instance;

	/// <summary>
	/// Static, so it is shared process-wide and replaced whenever session data carries
	/// "minSecondsBetweenAds".
	/// </summary>
	private static long minSecondsBetweenAds = 180L;

    // list of the newsItems the user saw during this session
    public List<NewsItem> newsItems = new List<NewsItem>(1);

    /// <summary>
    /// -1 disables the level gate in ShouldShowAdInLocation.
    /// </summary>
    private int minLevelForAds = -1;
    private bool adsDisabledForThisSession = false;
    /// <summary>
    /// Starts at creation time, so the first ad must wait minSecondsFromStart from session start;
    /// it is global across all locations.
    /// </summary>
    private long lastShownAdSeconds = Ixtefen.Utils.GetGMTInSeconds();
    private Dictionary<string, AdLocation> adLocations = new Dictionary<string, AdLocation>();
    private Dictionary<string, AdLocationTracker> adLocationTrackers = new Dictionary<string, AdLocationTracker>();

    public List<StoreBadge> discountBadges = new List<StoreBadge>(0);
    public List<StoreBadge> infoBadges = new List<StoreBadge>(0);

    public SessionDataManager() { }

    /// <summary>
    /// Every query registers the location, even one with no configured metadata.
    /// </summary>
    private AdLocationTracker TrackerForAdLocation(string adLocation)
    {
        if (!adLocationTrackers.ContainsKey(adLocation))
        {
            adLocationTrackers[adLocation] = new AdLocationTracker();
        }
        return adLocationTrackers[adLocation];
    }

    /// <summary>
    /// The attempt is counted before any check, so calls rejected by the level, time or disable
    /// rules still advance the counter; unknown or invalid locations always return false.
    /// </summary>
    public bool ShouldShowAdInLocation(string adLocation)
    {
        // increment the number of attempts
        AdLocationTracker tracker = TrackerForAdLocation(adLocation);
        tracker.currentAttempt++;

        // check if we have reached the right level to start showing ads
        if (minLevelForAds != -1)
        {
			int lastLevel = DataManager.Instance.GetLastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual);
            if (lastLevel < minLevelForAds)
            {
                return false;
            }
        }

        // check if we should show
        if (adLocations.ContainsKey(adLocation))
        {
            AdLocation metaData = adLocations[adLocation];
            if (metaData != null && tracker != null)
            {
                long nowSeconds = Ixtefen.Utils.GetGMTInSeconds();

                // While no location has shown an ad yet, the longer start interval applies;
                // afterwards minSeconds. E.g. minSeconds 180, last ad at 1000, now 1150: 150 <
                // 180, so false.
                bool minSecondsAchieved = (nowSeconds - lastShownAdSeconds) >= (adLocationTrackers.Values.All(t => t.numShown == 0) ? metaData.minSecondsFromStart : metaData.minSeconds);

				if (adsDisabledForThisSession || !minSecondsAchieved)
                {
                    return false;
                }

                if (metaData.frequency <= 0)
                {
                    return false;
                }

                // first show special case
                if (tracker.numShown == 0)
                {
                    if (tracker.currentAttempt >= metaData.firstShow)
                    {
                        return true;
                    }
                }
                else
                {
                    // we have to check the frequency
                    if (tracker.currentAttempt >= metaData.frequency)
                    {
                        return true;
                    }
                        
                }


            }
        }

        return false;
    }

    /// <summary>
    /// Resets only this location's attempts but updates the shared timestamp, which delays ads in
    /// every location.
    /// </summary>
    public void DidShowAdInLocation(string adLocation)
    {
        AdLocationTracker tracker = TrackerForAdLocation(adLocation);
        tracker.currentAttempt = 0;
        tracker.numShown++;
        lastShownAdSeconds = Ixtefen.Utils.GetGMTInSeconds();
    }

    /// <summary>
    /// True only for a configured location with positive frequency whose initial cache has not been
    /// marked; it also creates a tracker as a side effect.
    /// </summary>
    public bool ShouldCallInitialCacheForAdLocation(string adLocation)
    {
        AdLocationTracker tracker = TrackerForAdLocation(adLocation);
        if (adLocations.ContainsKey(adLocation))
        {
            AdLocation metaData = adLocations[adLocation];
            return metaData != null && !tracker.didCallInitialCache && metaData.frequency > 0;
        }
        return false;
    }

    /// <summary>
    /// The flag is set once and nothing in this class clears it.
    /// </summary>
    public void DidCallInitialCacheForAdLocation(string adLocation)
    {
        AdLocationTracker tracker = TrackerForAdLocation(adLocation);
        tracker.didCallInitialCache = true;
    }

    /// <summary>
    /// The instance is created and initialised on first access.
    /// </summary>
    public static SessionDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SessionDataManager();
                _instance.Init();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Refreshes the timestamp so the start interval counts from when Init runs.
    /// </summary>
    private void Init()
    {
        lastShownAdSeconds = Ixtefen.Utils.GetGMTInSeconds();
    }
		
    /// <summary>
    /// Does nothing when the response lacks script data or a "SessionData" object.
    /// </summary>
    public void CheckResponseForSessionData(GSTypedResponse response)
    {
        if (response.ScriptData != null)
        {
            GSData sessionDataScriptData = response.ScriptData.GetGSData("SessionData");
            if (sessionDataScriptData != null)
            {
                UpdateSessionData(sessionDataScriptData);
            }
        }
    }

    #region Private methods
    /// <summary>
    /// Each section replaces state only when its key is present; absent keys keep earlier values.
    /// AdsChanged fires only when "adLocations" arrives, not for the flags alone, and after those
    /// flags are applied so listeners read updated values.
    /// </summary>
    private void UpdateSessionData(GSData sessionData)
    {
        if (sessionData != null)
        {
            // Set NewsItems
            List<GSData> newsItems = sessionData.GetGSDataList("news");
            if (newsItems != null)
            {
                LoadNewsItems(newsItems);
                GSEventManager.NewsItemsChanged();
            }


            bool didChangeAds = false;
            GSData adLocations = sessionData.GetGSData("adLocations");
            if (adLocations != null)
            {
                LoadAdLocations(adLocations);
                didChangeAds = true;
            }

            bool? adsDisabled = sessionData.GetBoolean("adsDisabled");
            if (adsDisabled != null && adsDisabled.HasValue)
            {
                adsDisabledForThisSession = adsDisabled.Value;
            }

            long? minSeconds = sessionData.GetLong("minSecondsBetweenAds");
            if (minSeconds != null && minSeconds.HasValue)
            {
                minSecondsBetweenAds = minSeconds.Value;
            }

            long? minLevelForAds = sessionData.GetNumber("minLevelForAds");
            if (minLevelForAds != null && minLevelForAds.HasValue)
            {
                this.minLevelForAds = (int)minLevelForAds.Value;
            }

            if (didChangeAds)
            {
                GSEventManager.AdsChanged();
            }

            // Store Badges
            GSData storeBadges = sessionData.GetGSData("storeBadges");
            if (storeBadges != null)
            {
                LoadStoreBadges(storeBadges);
                GSEventManager.StoreBadgesChanged();
            }
        }

    }

    /// <summary>
    /// Both lists are cleared first, so a missing sub-list leaves that list empty rather than
    /// keeping old badges.
    /// </summary>
    private void LoadStoreBadges(GSData storeBadgesData)
    {
        if (storeBadgesData == null)
        {
            return;
        }


        discountBadges.Clear();
        infoBadges.Clear();

        List<GSData> discountBadgesDatas = storeBadgesData.GetGSDataList("discountBadges");
        if (discountBadgesDatas != null)
        {
            foreach (GSData item in discountBadgesDatas)
            {
                discountBadges.Add(new StoreBadge(item));
            }
        }
        List<GSData> infoBadgesDatas = storeBadgesData.GetGSDataList("infoBadges");
        if (infoBadgesDatas != null)
        {
            foreach (GSData item in infoBadgesDatas)
            {
                infoBadges.Add(new StoreBadge(item));
            }
        }
    }

    private void LoadAdLocations(GSData adLocationDatas)
    {
        if (adLocationDatas == null)
        {
            return;
        }

        // Replaces all locations; entries with invalid data are stored as null, which
        // ShouldShowAdInLocation and ShouldCallInitialCacheForAdLocation treat as not showable.
        adLocations.Clear();
        foreach (string key in adLocationDatas.BaseData.Keys)
        {
            AdLocation loc = new AdLocation().LoadGSData(adLocationDatas.GetGSData(key));
            adLocations[key] = loc;
        }
    }

    // NewsItem Datas is a List of GSData (received by the response)
    private void LoadNewsItems(List<GSData> newsDatas)
    {
        if (newsDatas == null)
        {
            return;
        }

        // The previous items are discarded; entries without a "newsId" are skipped.
        newsItems.Clear();
        int numNewsItems = newsDatas.Count;
        for (int i = 0; i < numNewsItems; i++)
        {
            NewsItem item = new NewsItem().InitWithData(newsDatas[i]);
            if (item != null)
            {
                newsItems.Add(item);
            }
        }
    }
    #endregion
}
