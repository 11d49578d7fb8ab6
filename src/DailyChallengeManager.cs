/*
 * Runs a daily challenge of three parts, each a level drawn at random from the daily level set by
 * its part id, and keeps it in step with a server handshake. CreateNewDailyChallengeData picks
 * level ids and a reward XML and sends them to GSManager under the next id.
 * DailyLevelHandShakeResult then writes the reply into the user data, sets isReady and raises
 * DailyChallengeChanged. Update and GetStatus start a new challenge once the current one expires
 * or names a level missing from the set. Per-mode play state lives in two-slot arrays indexed by
 * the LevelMode value, and completing a challenge grants its reward and clears that state.
 */
#region Using Statements
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

#endregion

public class DailyChallengeManager
{
    /// <summary>
    /// Returned by GetStatus; the order of its checks decides which of these wins when several
    /// apply.
    /// </summary>
    public enum DCStatus
    {
        NotReady = 0,
        Active,
        Completed,
        Locked,
        WaitingForNewLevels,
        Error
    }

    /// <summary>
    /// Per-mode state of the part being played: SetCurrentPart sets Ready, the Current* methods set
    /// the outcomes, and ClearCurrentPartData resets it to NotSetted.
    /// </summary>
    public enum DCPartStatus
    {
        NotSetted = 0,
        Ready,
        Completed,
        Failed,
        UserLeft
    }

    #region Fields

    private DataManager dataManager;
    private UserDailyChallengeData _userDailyChallengeData;
    private DailyChallengeSettings _settings;
    /// <summary>
    /// False from the start of a new challenge until a valid handshake reply is stored; GetStatus
    /// reports NotReady meanwhile.
    /// </summary>
    private bool isReady;
    /// <summary>
    /// Set just before a new challenge request and cleared by any reply, even a null or rejected
    /// one; while true, Update does not send another request.
    /// </summary>
    private bool isWaitingForHandShake;

    /// <summary>
    /// Part ids run 0 to totalPart - 1 and are matched against each level's dcPartId.
    /// </summary>
    public const int totalPart = 3;

    /// <summary>
    /// One slot per mode, indexed by (int)LevelMode, so a mode value above 1 would be out of range;
    /// -1 means no part is selected.
    /// </summary>
    private int[] _currentPart = new int[] { -1, -1 };
    private DCPartStatus[] _currentPartStatus = new DCPartStatus[2];
    /// <summary>
    /// -1 means unset, and GetCurrentSwordCount then falls back to maxFailedCountInLevel.
    /// </summary>
    private int[] _currentSwordCount = new int[] { -1, -1 };

    // The level set the map showed when a part started; the map shows it again after the part.
    public string mapLevelSetName = Level.mainLevelSetName;

    #endregion

    #region Constructors

    /// <summary>
    /// Binds to the current user's challenge data and subscribes OnUserChanged so that a user
    /// switch rebinds it and starts a fresh challenge.
    /// </summary>
    public DailyChallengeManager(DataManager aDataManager)
    {
        this.dataManager = aDataManager;
        this._userDailyChallengeData = this.dataManager.userData.dailyChallengeData;

        EventManager.OnUserChanged += OnUserChanged;
    }

    #endregion

    #region Properties

    public DailyChallengeSettings settings
    {
        get { return this._settings; }
    }

    public int currentDCId
    {
        get { return this._userDailyChallengeData.currentDCId; }
    }

    public long currentDCExpireTimeInSeconds
    {
        get { return this._userDailyChallengeData.currentDCExpireTimeInSeconds; }
    }

    public long currentDCExpireTimeWithGapInSeconds
    {
        // Last moment a part may be started without one already selected; e.g. expiry 86400 and
        // gap 3600 give 82800. Reads _settings, so SetSettings must have run first.
        get { return this._userDailyChallengeData.currentDCExpireTimeInSeconds - this._settings.gapForNewLevelsInSeconds; }
    }

    public int[] levelsInCurrentDC
    {
        get { return this._userDailyChallengeData.levelsInCurrentDC; }
    }

    public DailyChallengeReward currentDCReward
    {
        // Builds a new reward object from the stored XML on every read.
        get { return new DailyChallengeReward(this._userDailyChallengeData.rewardDataInXML); }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Does nothing until the user handshake is complete. Otherwise it starts a new challenge, or
    /// re-sends the stored one, and in both cases the reply goes through DailyLevelHandShakeResult,
    /// which alone sets isReady.
    /// </summary>
    public void InitDailyChallenge(bool forceToCreateNew = false)
    {
        if (!dataManager.userData.handshakeComplete)
        {
            return;
        }

        if (forceToCreateNew  || this.DoesNeedCreateNewDailyChallengeData())
        {
            this.CreateNewDailyChallengeData();
        }
        else
        {
            // Send dailyLevelHandShake even user failed
            GSManager.Instance.DailyLevelDataHandShake(_userDailyChallengeData.currentDCId.ToString(),
                Ixtefen.Utils.ConvertToString(_userDailyChallengeData.levelsInCurrentDC),
                _userDailyChallengeData.rewardDataInXML, GetNextExpireTimeForDailyChallenge(),
                result =>
                {
                    DailyLevelHandShakeResult(result);
                });
        }
    }

    // Use this for check necessary events (like check is expire or not)
    public void Update()
    {
        if (!dataManager.userData.handshakeComplete)
        {
            return;
        }

        //Check does current daily challenge data is expired
        if (!this.isWaitingForHandShake && this.DoesNeedCreateNewDailyChallengeData())
        {
            this.CreateNewDailyChallengeData();
        }
    }

    /// <summary>
    /// Checks run in a fixed order: missing settings, not ready, a part with no levels, the star
    /// lock, then expiry. The expiry check can start a new challenge as a side effect. Completed
    /// only holds before expiry. Active also holds inside the final gap if this mode already has a
    /// part selected, so a started run can still be finished. E.g. expiry 1000, gap 100, now 950:
    /// Active only with a part selected, otherwise WaitingForNewLevels.
    /// </summary>
    public DCStatus GetStatus(LevelMode levelMode)
    {
        if (this._settings == null)
        {
            return DCStatus.Error;
        }
        else if (!this.isReady)
        {
            return DCStatus.NotReady;
        }
        else if (!this.HasEnoughLevelData())
        {
            return DCStatus.Error;
        }
        else if (dataManager.GetBiggestLevelStarCountInSet(Level.mainLevelSetName) < this._settings.requiredLevelStars && !dataManager.userData.IsLevelSetUnlocked(DailyChallenge.generalSetName, LevelMode.Casual))
        {
            return DCStatus.Locked;
        }
        else if (this.DoesNeedCreateNewDailyChallengeData())
        {
            // True only means the request was sent; the reply arrives later, so the status stays
            // NotReady until then.
            bool hasCreated = this.CreateNewDailyChallengeData();
            if(hasCreated)
            {
                return DCStatus.NotReady;
            }
            else
            {
                return DCStatus.Error;
            }
        }
        else if (Ixtefen.Utils.GetGMTInSeconds() < this._userDailyChallengeData.currentDCExpireTimeInSeconds && this._userDailyChallengeData.IsDailyChallengeCompleted(this._userDailyChallengeData.currentDCId, levelMode))
        {
            return DCStatus.Completed;
        }
        else if (Ixtefen.Utils.GetGMTInSeconds() < this._userDailyChallengeData.currentDCExpireTimeInSeconds - this._settings.gapForNewLevelsInSeconds || GetCurrentPart(levelMode) > -1)
        {
            return DCStatus.Active;
        }
        else
        {
            return DCStatus.WaitingForNewLevels;
        }
    }

    public bool HasCurrentDailyChallengePlayed(LevelMode levelMode)
    {
        return this._userDailyChallengeData.HasCurrentDCPlayed(levelMode);
    }

    public int GetCurrentPart(LevelMode levelMode)
    {
        // Returns -1 when no part has been selected in this mode.
        return _currentPart[(int)levelMode];
    }

    public int GetCurrentSwordCount(LevelMode levelMode)
    {
        int swordCount = _currentSwordCount[(int)levelMode];
        return swordCount != -1 ? swordCount : dataManager.basicSettings.maxFailedCountInLevel;
    }

    public void SetCurrentSwordCount(int count, LevelMode levelMode)
    {
        _currentSwordCount[(int)levelMode] = count;
    }

    public DCPartStatus GetCurrentPartStatus(LevelMode levelMode)
    {
        return _currentPartStatus[(int)levelMode];
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Every one of the three parts needs at least one level in the daily set, otherwise no
    /// challenge can be built.
    /// </summary>
    private bool HasEnoughLevelData()
    {
        for (int i = 0; i < DailyChallengeManager.totalPart; ++i)
        {
            if (this.LevelCountInDailyChallenge(i) == 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A new challenge is needed once the time is strictly past expiry, when no levels are stored,
    /// or when any stored id is not found in the daily set.
    /// </summary>
    private bool DoesNeedCreateNewDailyChallengeData()
    {
        if (Ixtefen.Utils.GetGMTInSeconds() > this._userDailyChallengeData.currentDCExpireTimeInSeconds
            || this._userDailyChallengeData.levelsInCurrentDC == null
            || this._userDailyChallengeData.levelsInCurrentDC.Length == 0)
        {
            return true;
        }

        foreach (int id in this._userDailyChallengeData.levelsInCurrentDC)
        {
            if (this.GetLevelNumber(id) == -1)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the 1-based position of the id in the daily set, e.g. index 4 gives 5, or -1 when
    /// the id is absent. It reads DataManager.Instance rather than the dataManager field.
    /// </summary>
    public int GetLevelNumber(int dcLevelId)
    {
        LevelData[] levels = DataManager.Instance.GetLevels(DailyChallenge.generalSetName);
        for (int i = 0; i < levels.Length; i++)
        {
            if (levels[i].id == dcLevelId)
            {
                return i + 1;
            }
        }

        return -1;
    }

    /// <summary>
    /// Clears isReady and raises the event before picking levels, so listeners see NotReady. Each
    /// part gets a random id not yet marked as used; once every level of a part is used, that
    /// part's marks are cleared and the pick is retried. It returns false without any request if a
    /// part has no levels or no reward XML exists, which leaves isReady false. Nothing is stored
    /// locally here; the picks only travel in the handshake.
    /// </summary>
    private bool CreateNewDailyChallengeData()
    {
        this.isReady = false;

        EventManager.DailyChallengeChanged();

        int[] dcLevelIds = new int[DailyChallengeManager.totalPart];
        for (int i = 0; i < DailyChallengeManager.totalPart; ++i)
        {
            int id = this.GetRandomLevelId(i, this._userDailyChallengeData.GetMarkedLevelIds(i));
            if (id == -1)
            {
                this._userDailyChallengeData.UnmarkAllLevels(i, false);
                id = this.GetRandomLevelId(i, this._userDailyChallengeData.GetMarkedLevelIds(i));
                if (id == -1)
                {
                    Debug.LogWarning("Daily Challenge: Doesn't create levels");
                    return false;
                }
            }
            dcLevelIds[i] = id;
        }

        string rewardInXML = null;
        if (this._settings.rewardsInXML != null && this._settings.rewardsInXML.Length > 0)
        {
            rewardInXML = this._settings.rewardsInXML[UnityEngine.Random.Range(0, this._settings.rewardsInXML.Length)];
        }
        else
        {
            Debug.LogWarning("Daily Challenge: There is no reward XML");
            return false;
        }

        // Only the id in the server reply is stored, so the reply may differ from this proposed
        // one.
        int nextDcId = this._userDailyChallengeData.currentDCId + 1;
        this.isWaitingForHandShake = true;
        GSManager.Instance.DailyLevelDataHandShake(nextDcId.ToString(), Ixtefen.Utils.ConvertToString(dcLevelIds),
                        rewardInXML, GetNextExpireTimeForDailyChallenge(),
                        result =>
                        {
                            DailyLevelHandShakeResult(result);
                        });

        return true;
    }

    /// <summary>
    /// Clears the waiting flag first, so after a null or rejected reply Update can request again on
    /// its next call. A reply is rejected when the id is not an integer, the description or reward
    /// is empty, the expiry is not positive, or fewer than three level ids parse. On rejection,
    /// isReady keeps its value.
    /// </summary>
    private void DailyLevelHandShakeResult(DailyLevelData data)
    {
        this.isWaitingForHandShake = false;

        if (data != null)
        {
            int newDCId;
            if (!int.TryParse(data.dailyLevelId, out newDCId) 
                || string.IsNullOrEmpty(data.dailyLevelDescription)
                || data.expireDateTime <= 0
                || string.IsNullOrEmpty(data.rewardString))
            {
                Debug.LogWarning("Daily Challenge: Doesn't parse id");
                return;
            }

            int[] newLevelIds = Ixtefen.Utils.ConvertToIntArray(data.dailyLevelDescription);
            if (newLevelIds.Length < DailyChallengeManager.totalPart)
            {
                Debug.LogWarning("Daily Challenge: Doesn't parse levels");
                return;
            }

            // The played flags are reset only for a new id, so re-sending the same challenge keeps
            // the user's progress.
            bool isNewDailyChallenge = this._userDailyChallengeData.currentDCId != newDCId;

            this._userDailyChallengeData.SetCurrentDCId(newDCId, false);
            this._userDailyChallengeData.SetLevelsInCurrentDC(newLevelIds, false);
            this._userDailyChallengeData.SetDCExpireTimeInSeconds(data.expireDateTime, false);
            this._userDailyChallengeData.SetRewardDataInXML(data.rewardString, false);

            for (int i = 0; i < newLevelIds.Length; ++i)
            {
                // The index is used as the part number, so the level ids in the description must
                // be in part order.
                this._userDailyChallengeData.MarkLevelAsUsed(i, newLevelIds[i], false);
            }

            if (isNewDailyChallenge)
            {
                this._userDailyChallengeData.SetHasCurrentDCPlayed(LevelMode.Casual, false, false);
                this._userDailyChallengeData.SetHasCurrentDCPlayed(LevelMode.Ninja, false, false);
            }

            // The setters above all pass false and a single Save follows, so the whole reply is
            // written together.
            this._userDailyChallengeData.Save();

            this.isReady = true;
            EventManager.DailyChallengeChanged();
        }
    }

    public void SetSettings(XmlNodeList settings)
    {
        this._settings = new DailyChallengeSettings(settings);
    }

    /// <summary>
    /// Returns local midnight at the start of tomorrow: 24 hours are added to the local time and
    /// only the date is kept, e.g. 15:30 on one day gives 00:00 on the next.
    /// </summary>
    private long GetNextExpireTimeForDailyChallenge()
    {
        DateTime now = DateTime.Now.AddHours(24);
        return Ixtefen.Utils.GetTimeStampInSeconds(new DateTime(now.Year, now.Month, now.Day, 0, 0, 0));
    }

    /// <summary>
    /// Candidates are the part's levels minus the excluded ids, and a null list excludes nothing.
    /// The integer Random.Range has an exclusive upper bound, so every candidate can be chosen.
    /// Returns -1 when no candidate is left.
    /// </summary>
    private int GetRandomLevelId(int part, List<int> except)
    {
        List<LevelData> levels = this.FindLevelsForPart(part);

        if (levels == null || levels.Count == 0)
        {
            return -1;
        }

        List<int> levelIds = new List<int>(levels.Count);
        foreach (LevelData data in levels)
        {
            if (except == null || !except.Contains(data.id))
            {
                levelIds.Add(data.id);
            }
        }

        if (levelIds.Count > 0)
        {
            return levelIds[UnityEngine.Random.Range(0, levelIds.Count)];
        }

        return -1;
    }

    #endregion

    /// <summary>
    /// True only when Casual mode is Active and the daily set is not yet unlocked in Casual.
    /// </summary>
    public bool CanUnlockDailyChallenge()
    {
        return GetStatus(LevelMode.Casual) == DailyChallengeManager.DCStatus.Active && !dataManager.userData.IsLevelSetUnlocked(DailyChallenge.generalSetName, LevelMode.Casual);
    }

    /// <summary>
    /// Unlocks both modes; only the second call passes save, so one save covers both.
    /// </summary>
    public void UnlockDailyChallenge(bool save=true)
    {
        dataManager.userData.LevelSetUnlocked(DailyChallenge.generalSetName, LevelMode.Casual, false);
        dataManager.userData.LevelSetUnlocked(DailyChallenge.generalSetName, LevelMode.Ninja, save);
    }

    /// <summary>
    /// Rejects parts outside 0 to totalPart - 1 and leaves the state unchanged in that case.
    /// </summary>
    public bool SetCurrentPart(int part, LevelMode levelMode)
    {
        if (part >= DailyChallengeManager.totalPart || part < 0)
        {
            return false;
        }
        else
        {
            int mode = (int)levelMode;
            this._currentPart[mode] = part;
            this._currentPartStatus[mode] = DCPartStatus.Ready;
            return true;
        }
    }

    /// <summary>
    /// Sets the played flag only once per mode and challenge; the played flags are reset only by a
    /// handshake that brings a new id.
    /// </summary>
    public void CurrentPartStarted(LevelMode levelMode)
    {
        if (!this._userDailyChallengeData.HasCurrentDCPlayed(levelMode))
        {
            this._userDailyChallengeData.SetHasCurrentDCPlayed(levelMode, true, true);
        }

        // No need to send server
    }

    public void CurrentPartCompleted(LevelMode levelMode)
    {
        _currentPartStatus[(int)levelMode] = DCPartStatus.Completed;
    }

    public void CurrentPartFailed(LevelMode levelMode)
    {
        _currentPartStatus[(int)levelMode] = DCPartStatus.Failed;
    }

    public void UserLeftFromCurrentPart(LevelMode levelMode)
    {
        _currentPartStatus[(int)levelMode] = DCPartStatus.UserLeft;

        // Donot send any info about daily challange to server
    }

    /// <summary>
    /// Stores the maximum count rather than -1, which GetCurrentSwordCount reports the same way.
    /// </summary>
    public void ClearCurrentPartData(LevelMode levelMode)
    {
        int mode = (int)levelMode;
        _currentPart[mode] = -1;
        _currentPartStatus[mode] = DCPartStatus.NotSetted;
        _currentSwordCount[mode] = dataManager.basicSettings.maxFailedCountInLevel;
    }

    /// <summary>
    /// Pays the reward stored for the current challenge. Coins are added only when positive. An
    /// item is added only if its key is energy or a known booster, its count is positive and the
    /// item exists, and only energy is sent to analytics. The server then gets the raw coin counts
    /// under a per-mode id, the completion is recorded locally with that same id, the event is
    /// raised, and the mode's part data is cleared.
    /// </summary>
    public void DailyChallengeCompleted(LevelMode levelMode)
    {
        string analyticsItemName = "DailyChallenge";
        DailyChallengeReward dcReward = new DailyChallengeReward(this._userDailyChallengeData.rewardDataInXML);
        int hardCoin = dcReward.hardCoinCount;
        int softCoin = dcReward.softCoinCount;

        if(hardCoin > 0)
        {
            dataManager.SetHardCoin(dataManager.hardCoin + hardCoin, false);
            AnalyticsManager.GainResource(AnalyticsManager.ResourceCurrency.HardCoin, hardCoin,
                                                    AnalyticsManager.ResourceItemType.Gift, analyticsItemName);
        }

        if (softCoin > 0)
        {
            dataManager.SetSoftCoin(dataManager.softCoin + softCoin, false);
            AnalyticsManager.GainResource(AnalyticsManager.ResourceCurrency.SoftCoin, softCoin,
                                                    AnalyticsManager.ResourceItemType.Gift, analyticsItemName);
        }

        if (dcReward.vGoods != null)
        {
            foreach (var vGoodKeyValue in dcReward.vGoods)
            {
                string key = vGoodKeyValue.Key;
                int val = vGoodKeyValue.Value;

                if (isVGoodValid(key) && val > 0)
                {
                    InGameItem inGameItem = dataManager.GetInGameItem(key);

                    if (inGameItem != null)
                    {
                        dataManager.ChangeInGameItemCount(inGameItem, inGameItem.count + val, false);

                        if (key == InGameItemKeys.GetEnergyKey())
                        {
                            AnalyticsManager.GainResource(AnalyticsManager.ResourceCurrency.Energy, val,
                                                                                        AnalyticsManager.ResourceItemType.Gift, analyticsItemName);
                        }
                    }
                }
            }
        }

        string dailyChallengeIdInString =
            UserDailyChallengeData.GetDailyChallengeStringId(this._userDailyChallengeData.currentDCId, levelMode);

        GSManager.Instance.DailyLevelComplete(dailyChallengeIdInString, hardCoin, softCoin, dcReward.vGoods, null);

        this._userDailyChallengeData.DailyChallengeCompleted(dailyChallengeIdInString, true);

        EventManager.DailyChallengeCompleted(this._userDailyChallengeData.currentDCId, levelMode);

        ClearCurrentPartData(levelMode);
    }

    private bool isVGoodValid(string key)
    {
        return key == InGameItemKeys.GetEnergyKey() || Booster.GetType(key) != BoosterType.None;
    }

    /// <summary>
    /// Returns an empty list rather than null when the part has no levels.
    /// </summary>
    private List<LevelData> FindLevelsForPart(int part)
    {
        List<LevelData> levelsInPart = new List<LevelData>();

        LevelData[] levelsInDailySet = dataManager.GetLevels(DailyChallenge.generalSetName);

        foreach (LevelData data in levelsInDailySet)
        {
            if (data.dcPartId == part)
            {
                levelsInPart.Add(data);
            }
        }

        return levelsInPart;
    }

    /// <summary>
    /// Returns null when no level in the daily set has this id.
    /// </summary>
    private LevelData FindLevelData(int id)
    {
        LevelData[] levelData = dataManager.GetLevels(DailyChallenge.generalSetName);

        foreach (LevelData data in levelData)
        {
            if (data.id == id)
            {
                return data;
            }
        }

        return null;
    }

    /// <summary>
    /// Treats a missing daily set as zero levels, so HasEnoughLevelData then reports false.
    /// </summary>
    private int LevelCountInDailyChallenge(int levelPart)
    {
        int count = 0;

        var levelsInDailySet = dataManager.GetLevels(DailyChallenge.generalSetName);
        if (levelsInDailySet != null)
        {
            foreach (var data in levelsInDailySet)
            {
                if (data.dcPartId == levelPart)
                {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Rebinds to the new user's data and forces a new challenge; InitDailyChallenge still returns
    /// early if that user's handshake is not complete.
    /// </summary>
    private void OnUserChanged(string playerId, UserData userData)
    {
        this._userDailyChallengeData = this.dataManager.userData.dailyChallengeData;
        this.InitDailyChallenge(true);
    }
}
