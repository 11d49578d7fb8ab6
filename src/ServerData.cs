/*
 * Converts a GameSparks script-data payload into typed, mostly nullable fields. InitWithResponse
 * rejects a null or failed response and hands its ScriptData to InitWithData, which reads each
 * named section on its own; a field whose section is absent keeps its previous value, null on a
 * fresh instance. Some sections are wrapped in try/catch, so a malformed entry nulls or truncates
 * only that section, and valid still becomes true at the end. HCLForKey and
 * ProgressDictionaryForKey are lookups into the parsed dictionaries and return null until
 * InitWithData has filled them. The nested SpecialOffer, miraToEvent and TimedGift types hold one
 * parsed entry each.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Ixtefen;
using GameSparks.Core;
using UnityEngine;

public class ServerData
{
    /// <summary>
    /// Set false when InitWithResponse or InitWithData gets null or error input, and true when
    /// InitWithData reaches its end, even if some sections were discarded along the way.
    /// </summary>
    public bool valid;

    /// <summary>
    /// Null when GetBoolean yields no value for "testUser", so callers must treat null as unknown
    /// rather than false.
    /// </summary>
    public bool? isTestUser;

    public bool? disableAnalytics;
    public string playerId;

    public string displayName;

    public string userName;
    public string password;
    public string facebookId;

    /// <summary>
    /// Filled from the "hcl" section; entries whose value GetNumber cannot read as a number are
    /// left out.
    /// </summary>
    public Dictionary<string, long> hcls;

    /// <summary>
    /// Each value is the BaseData of one nested "level_progress" entry, keyed by the entry name,
    /// with "_id" excluded.
    /// </summary>
    public Dictionary<string, IDictionary<string, object>> levelProgress;

    /// <summary>
    /// This list and the two below hold only keys whose stored value is true. Each is null if its
    /// section was absent or if any value failed the bool cast.
    /// </summary>
    public List<string> roadBlocksUnlocked;

    public List<string> boostersUnlocked;

    public List<string> bonusesUnlocked;

    public long? hardCoins;

    public long? softCoins;

    /// <summary>
    /// Taken from segments["IAP"] through ExtendedGetBoolean, so both a boolean and the strings
    /// "true" and "false" are accepted.
    /// </summary>
    public bool? didSpendMoney;
    /// <summary>
    /// Counts go through double before Int32, so a stored 2.6 becomes 3 and 2.5 becomes 2, because
    /// Convert.ToInt32 rounds half to even.
    /// </summary>
    public Dictionary<string, int> vGoods;
    public Dictionary<string, string> segments;

    /// <summary>
    /// Only the presence of a key is recorded: any stored value, even false, becomes true here.
    /// </summary>
    public Dictionary<string, bool> gifts;

    /// <summary>
    /// Unlike gifts, the stored value matters: anything ExtendedGetBoolean cannot read becomes
    /// false.
    /// </summary>
    public Dictionary<string, bool> offers;

    public Dictionary<string, bool> completedDailyLevels;

    /// <summary>
    /// Only assigned when the "completedDailyLevels" section is present.
    /// </summary>
    public long? dailyLevelsProgressVersion;

    public Dictionary<string, SpecialOffer> specialOffers;

    public Dictionary<string, miraToEvent> specialEvents;

    public Dictionary<string, TimedGift> timedGifts;

    /// <summary>
    /// Returns null both when hcls was never parsed and when the key is missing, so a stored 0 is
    /// distinguishable from absence. A null key makes ContainsKey throw when hcls exists.
    /// </summary>
    public long? HCLForKey(string key)
    {
        if (hcls != null && hcls.ContainsKey(key))
        {
            return hcls[key];
        }

        return null;
    }

    public IDictionary<string, object> ProgressDictionaryForKey(string key)
    {
        if (levelProgress != null && levelProgress.ContainsKey(key))
        {
            return this.levelProgress[key];
        }

        return null;
    }

    /// <summary>
    /// Tries a real boolean first and then falls back to the exact lowercase strings "true" and
    /// "false". "True", "1" or any other value yields null.
    /// </summary>
    bool? ExtendedGetBoolean(GSData data, string key)
    {
        bool? result = data.GetBoolean(key);
        if (!result.HasValue)
        {
            string sValue = data.GetString(key);
            if (sValue != null)
            {
                if (sValue == "true")
                {
                    result = true;
                }
                else if (sValue == "false")
                {
                    result = false;
                }
            }
        }

        return result;
    }

    public void InitWithResponse(GSTypedResponse response)
    {
        // A response with errors marks the instance invalid without touching any previously parsed
        // fields.
        if (response == null || response.HasErrors)
        {
            this.valid = false;
            return;
        }

        GSData data = response.ScriptData;
        this.InitWithData(data);
    }

    public void InitWithData(GSData scriptData)
    {
        // Returning early leaves every field from an earlier call unchanged; only valid is
        // cleared.
        if (scriptData == null)
        {
            this.valid = false;
            return;
        }

        this.playerId = scriptData.GetString("playerId");
        this.facebookId = scriptData.GetString("facebookId");
        this.userName = scriptData.GetString("uname");
        this.password = scriptData.GetString("pwd");
        this.displayName = scriptData.GetString("displayName");

        this.isTestUser = scriptData.GetBoolean("testUser");
        this.disableAnalytics = scriptData.GetBoolean("disableAnalytics");

        GSData segmentsData = scriptData.GetGSData("segments");
        if (segmentsData != null)
        {
            // Read before the string copy below, so a string-typed "IAP" value also appears in
            // segments.
            this.didSpendMoney = this.ExtendedGetBoolean(segmentsData, "IAP");

            this.segments = new Dictionary<string, string>();

            IDictionary<string, object> data = segmentsData.BaseData;
            foreach (string key in data.Keys)
            {
                object value = data[key];
                // Non-string values such as numbers or booleans are silently dropped from
                // segments.
                if (value is string)
                {
                    this.segments[key] = (string)value;
                }
            }
        }

        GSData completedDailyLevelsData = scriptData.GetGSData("completedDailyLevels");
        if (completedDailyLevelsData != null)
        {
            this.completedDailyLevels = new Dictionary<string, bool>();

            IDictionary<string, object> data = completedDailyLevelsData.BaseData;

            // Add only for completed levels.
            foreach (string key in data.Keys)
            {
                this.completedDailyLevels[key] = true;
            }

            // Read only when the "completedDailyLevels" section exists; otherwise the version
            // keeps its old value.
            this.dailyLevelsProgressVersion = scriptData.GetNumber("dailyLevelsProgressVersion");
        }

        GSData giftsData = scriptData.GetGSData("gifts");
        if (giftsData != null)
        {
            this.gifts = new Dictionary<string, bool>();

            IDictionary<string, object> data = giftsData.BaseData;
            foreach (string key in data.Keys)
            {
                this.gifts[key] = true;
            }
        }

        GSData offersData = scriptData.GetGSData("offers");
        if (offersData != null)
        {
            this.offers = new Dictionary<string, bool>();
            foreach (string key in offersData.BaseData.Keys)
            {
                this.offers[key] = this.ExtendedGetBoolean(offersData, key) ?? false;
            }
        }

        GSData specialOffersData = scriptData.GetGSData("specialOffers");
        if (specialOffersData != null)
        {
            // Inside this loop, nested entries are fetched again through GetGSData so that each
            // one can be read with typed getters.
            Dictionary<string, object> data = specialOffersData.BaseData as Dictionary<string, object>;
            this.specialOffers = new Dictionary<string, SpecialOffer>(1);
            foreach (string key in data.Keys)
            {
                // The "_id" key is not an offer and is skipped here, as it is in the level
                // progress, special events and timed gifts sections.
                if (key.Equals("_id"))
                {
                    continue;
                }

                GSData value = specialOffersData.GetGSData(key);
                if (value != null)
                {
                    string name = value.GetString("name");
                    long? offerId = value.GetNumber("offerId");
                    long? duration = value.GetNumber("duration");
                    long? endTS = value.GetNumber("endTS");

                    // An entry missing its name, duration or offerId is dropped; endTS is optional
                    // and is passed through as null.
                    if (!string.IsNullOrEmpty(name) && duration.HasValue && offerId.HasValue)
                    {
                        this.specialOffers[key] = new SpecialOffer(name, (long)offerId, (long)duration, endTS);
                    }
                }
            }
        }

        GSData hclsData = scriptData.GetGSData("hcl");
        if (hclsData != null)
        {
            IDictionary<string, object> data = hclsData.BaseData;
            this.hcls = new Dictionary<string, long>(2);

            foreach (string key in data.Keys)
            {
                long? result = hclsData.GetNumber(key);
                if (result.HasValue)
                {
                    this.hcls[key] = result.Value;
                }
            }
        }

        try
        {
            GSData roadblocksData = scriptData.GetGSData("RoadBlocksUnlocked");
            if (roadblocksData != null)
            {
                this.roadBlocksUnlocked = new List<string>(1);

                IDictionary<string, object> data = roadblocksData.BaseData;
                foreach (string key in data.Keys)
                {
                    // The unboxing cast throws if a value is not a boxed bool. The catch then
                    // nulls the whole list, discarding keys that were already added.
                    if ((bool)data[key])
                    {
                        this.roadBlocksUnlocked.Add(key);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            this.roadBlocksUnlocked = null;
            Debug.LogException(ex);
        }

        try
        {
            GSData boosterData = scriptData.GetGSData("BoostersUnlocked");
            if (boosterData != null)
            {
                this.boostersUnlocked = new List<string>(1);

                IDictionary<string, object> data = boosterData.BaseData;
                foreach (string key in data.Keys)
                {
                    if ((bool)data[key])
                    {
                        this.boostersUnlocked.Add(key);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            this.boostersUnlocked = null;
            Debug.LogException(ex);
        }

        try
        {
            GSData bonusData = scriptData.GetGSData("BonusesUnlocked");
            if (bonusData != null)
            {
                this.bonusesUnlocked = new List<string>(1);

                IDictionary<string, object> data = bonusData.BaseData;
                foreach (string key in data.Keys)
                {
                    if ((bool)data[key])
                    {
                        this.bonusesUnlocked.Add(key);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            this.bonusesUnlocked = null;
            Debug.LogException(ex);
        }

        this.hardCoins = scriptData.GetNumber("hardCoins");
        this.softCoins = scriptData.GetNumber("softCoins");

        GSData vGoodsData = scriptData.GetGSData("VGoods");
        if (vGoodsData != null)
        {
            IDictionary<string, object> data = vGoodsData.BaseData;
            vGoods = new Dictionary<string, int>(data.Count);

            foreach (string key in data.Keys)
            {
                // Going through double lets integer, long and floating-point payload values
                // convert alike; a value that is not numeric throws here.
                double val = Convert.ToDouble(data[key]);
                int intVal = Convert.ToInt32(val);
                vGoods[key] = intVal;
            }
        }

        GSData progressData = scriptData.GetGSData("level_progress");
        if (progressData != null)
        {
            try
            {
                Dictionary<string, object> data = progressData.BaseData as Dictionary<string, object>;
                this.levelProgress = new Dictionary<string, IDictionary<string, object>>(3);
                foreach (string key in data.Keys)
                {
                    if (key.Equals("_id"))
                    {
                        continue;
                    }

                    GSData value = progressData.GetGSData(key);
                    if (value != null)
                    {
                        this.levelProgress[key] = value.BaseData;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);

                this.levelProgress = null;
            }
        }

        GSData specialEventsData = scriptData.GetGSData("specialEvents");
        if (specialEventsData != null)
        {
            this.specialEvents = new Dictionary<string, miraToEvent>(1);
            IDictionary<string, object> data = specialEventsData.BaseData;
            foreach (string key in data.Keys)
            {
                if (key.Equals("_id"))
                {
                    continue;
                }

                GSData value = specialEventsData.GetGSData(key);
                if (value != null)
                {
                    // The name comes from the dictionary key, so it is never null; the check below
                    // in practice gates only the other four fields.
                    string name = key;
                    int? version = value.GetInt("version");
                    string startDate = value.GetString("startDate");
                    string endDate = value.GetString("endDate");
                    bool? usesLocalTime = value.GetBoolean("usesLocalTime");

                    if (name != null && version.HasValue && startDate != null && endDate != null && usesLocalTime.HasValue)
                    {
                        DateTime startDT, endDT;
                        // Parsing requires the exact "yyyy-MM-dd HH:mm" format; any other layout
                        // fails, and the event is skipped without logging.
                        bool parsedStartDT = DateTime.TryParseExact(startDate, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture,
                            DateTimeStyles.None, out startDT);
                        bool parsedEndDT = DateTime.TryParseExact(endDate, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture,
                            DateTimeStyles.None, out endDT);

                        if (parsedStartDT && parsedEndDT)
                        {
                            // Local times are interpreted in the device's time zone. On a device
                            // at UTC+2, for example, 18:00 becomes 16:00 UTC, so the event window
                            // shifts with the player's zone.
                            if (usesLocalTime.Value)
                            {
                                startDT = DateTime.SpecifyKind(startDT, DateTimeKind.Local);
                                startDT = TimeZoneInfo.ConvertTimeToUtc(startDT);
                                endDT = DateTime.SpecifyKind(endDT, DateTimeKind.Local);
                                endDT = TimeZoneInfo.ConvertTimeToUtc(endDT);
                            }
                            else
                            {
                                startDT = DateTime.SpecifyKind(startDT, DateTimeKind.Utc);
                                endDT = DateTime.SpecifyKind(endDT, DateTimeKind.Utc);
                            }

                            // Missing minLevel or minStars defaults to 0, so the event has no
                            // gating on that criterion.
                            long? minLevel_ = value.GetNumber("minLevel");
                            long minLevel = 0L;
                            if (minLevel_.HasValue)
                            {
                                minLevel = minLevel_.Value;
                            }

                            long? minStars_ = value.GetNumber("minStars");
                            long minStars = 0L;
                            if (minStars_.HasValue)
                            {
                                minStars = minStars_.Value;
                            }

                            // The url field is not set here and stays null.
                            var sEvent = new miraToEvent()
                            {
                                name = name,
                                version = version.Value,
                                startTS = Utils.GetTimeStampInSeconds(startDT),
                                endTS = Utils.GetTimeStampInSeconds(endDT),
                                minLevel = minLevel,
                                minStars = minStars
                            };
                            specialEvents[key] = sEvent;
                        }
                    }
                }
            }
        }

        GSData timedGiftsData = scriptData.GetGSData("timedGifts");
        if (timedGiftsData != null)
        {
            try
            {
                this.timedGifts = new Dictionary<string, TimedGift>(1);
                IDictionary<string, object> data = timedGiftsData.BaseData;
                foreach (string key in data.Keys)
                {
                    if (key.Equals("_id"))
                    {
                        continue;
                    }

                    GSData value = timedGiftsData.GetGSData(key);
                    if (value != null)
                    {
                        TimedGift gift = new TimedGift();
                        gift.name = key;
                        gift.status = value.GetString("status");
                        // A missing endTS is stored as -1, and callers must check for that
                        // sentinel before comparing timestamps.
                        long? endTSo = value.GetLong("endTS");
                        if (endTSo != null)
                        {
                            gift.endTS = (long)endTSo;
                        }
                        else
                        {
                            // Meaning - there is no limit
                            gift.endTS = -1;
                        }

                        timedGifts[key] = gift;
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike levelProgress, timedGifts is not reset on failure, so it keeps any gifts
                // parsed before the exception.
                Debug.LogException(ex);
            }
        }

        // Reached even when individual sections were dropped or failed, so valid means only that
        // the payload existed.
        this.valid = true;
    }

    /// <summary>
    /// A value type, so entries copied out of specialOffers are independent copies. endTS stays
    /// null when the server sends none.
    /// </summary>
    public struct SpecialOffer
    {
        public string name;
        public long offerId;
        public long duration;
        public long? endTS;

        public SpecialOffer(string aName, long anOfferId, long aDuration, long? anEndTS)
        {
            this.name = aName;
            this.offerId = anOfferId;
            this.duration = aDuration;
            this.endTS = anEndTS;
        }
    }

    /// <summary>
    /// startTS and endTS hold Utils.GetTimeStampInSeconds of the UTC start and end; the parser
    /// always sets both.
    /// </summary>
    public class miraToEvent
    {
        public string name;

        public long? startTS;
        public long? endTS;
        public int version;

        public string url;

        public long minLevel;
        public long minStars;
    }

    /// <summary>
    /// endTS of -1 is the no-limit sentinel set by the parser, and status is stored as the raw
    /// server string.
    /// </summary>
    public struct TimedGift
    {
        public string name;
        public string status;
        public long endTS;
    }
}
