/*
 * Records play statistics per session and per level. It reacts to EventManager events, writes
 * counts and times into the session and level records in DataManager's user data, and saves them.
 * Selected snapshots go to GSManager, whose replies bring difficulty adjustments that
 * GetLevelAdjustments hands back out. A single instance persists across scenes and, on waking,
 * resumes the last stored session or opens a new one once the last activity is older than the
 * configured timeout. Two whole-second clocks built on Time.realtimeSinceStartup run side by side:
 * session length, and the current level's play time, which counts only while a level is flagged as
 * playing.
 */
using System.Collections.Generic;

using UnityEngine;

public class SessionManager : MonoBehaviour {
  [Header("Settings")]
  public bool showDebugLogs = true;
  
  //++++ Data Handlers ++++
  DataManager dataManager;

  //++++ Variables ++++
  long levelPlayTimeLastValue;
  /// <summary>
  /// Whole-second realtimeSinceStartup value at which the level clock was last advanced;
  /// GetLevelPlayTime adds the time since then to levelPlayTimeLastValue.
  /// </summary>
  long levelPlayTimeTrackTime;
  /// <summary>
  /// Part of the current play time already added to the level's totalPlayTime, so
  /// UpdateLevelTotalPlayTime adds only the rest; ResetLevelPlayTime zeroes it.
  /// </summary>
  long levelPlayTimeAddedValue;
  /// <summary>
  /// Running session length in seconds, restored from the stored session when that session
  /// continues.
  /// </summary>
  long sessionLengthLastValue;
  long sessionLengthTrackTime;
  /// <summary>
  /// Gates the level clock and the per-level parts of the purchase and use handlers; set when a
  /// level starts and cleared on quit.
  /// </summary>
  bool isLevelPlayingNow;
  /// <summary>
  /// Whether the current level was already finished when this play began; it turns true on
  /// completion, so later events in the same play send no more reports.
  /// </summary>
  bool isCurrentLevelFinishedBefore;
  string currentLevelSetName;
  LevelMode currentLevelMode;
  int currentLevel;
  /// <summary>
  /// False from a complete, fail, quit or first-time-play report until GSManager's reply arrives;
  /// GetLevelAdjustments uses it to hold back stored difficulty that may be stale.
  /// </summary>
  bool isAdjustmentsFresh;
  /// <summary>
  /// Power-up reminder values from the most recent reply; null and 0 until one arrives.
  /// </summary>
  string _powerUpToRemind;
  long _damageToRemindPowerUp;

  /// <summary>
  /// Set by the first instance to wake; Instance returns null before that.
  /// </summary>
  private static SessionManager _instance;
  public static SessionManager Instance { get { return _instance; } }
  /// <summary>
  /// The first instance keeps itself across scene loads and initializes, while any later copy
  /// destroys its own game object, so only one set of handlers records statistics.
  /// </summary>
  private void Awake() {
    if (_instance == null) {
      _instance = this;
      DontDestroyOnLoad(transform.gameObject);
      Init();
    } else {
      Destroy(gameObject);
    }
  }

  //++++ Main Initialization Func ++++
  void Init() {
    // DataManager.Instance must already exist here, because StartSession reads its user data right
    // away.
    dataManager = DataManager.Instance;
    StartSession();
  }

  //++++ Session Handling ++++
  void StartSession() {
    UserSessionData sessions = dataManager.userData.sessionData;
    UserSessionStatsData lastSession = sessions.GetLastSession();
    // With no stored session a fresh one is created and saved at once, and the session clock
    // starts from zero.
    if (lastSession == null) {
      lastSession = CreateNewSessionData(true);
      ResetSessionLength();
      if (showDebugLogs) { Debug.Log("[SessionData] - New Session | Id: " + lastSession.id); }
    } else {
      // A level still marked Started means the app stopped mid-level, so it is counted as a quit;
      // the returned flag makes the session data be saved below.
      bool saveSessionData = CheckAbandonLevel(lastSession, false);
      // Timeout example: last active at 1000 s with a 1800 s timeout; once the GMT time passes
      // 2800, the old session is reported as completed and a new one begins, otherwise the old one
      // continues.
      if (lastSession.lastActiveTime + dataManager.basicSettings.sessionTimeOutTimeInSeconds < Ixtefen.Utils.GetGMTInSeconds()) {
        // Created without its own save; the single sessions.Save at the end writes it.
        UserSessionStatsData newSessionData = CreateNewSessionData(false);
        ResetSessionLength();
        saveSessionData = true;

        //Report that session is completed and reset session length value
        GSManager.Instance.ReportCompletedSessionData(lastSession.id, lastSession.GetAllDataAsDictionary());

        if (showDebugLogs) { Debug.Log("[SessionData] - New Session | Id: " + newSessionData.id); }
      } else {
        // A continued session keeps counting from its stored length.
        sessionLengthLastValue = lastSession.sessionLength;
        if (showDebugLogs) { Debug.Log("[SessionData] - Continue Session | Id: " + lastSession.id); }
      }

      if(saveSessionData) {
        sessions.Save();
      }      
    }
  }
  /// <summary>
  /// Removes the oldest stored sessions before adding one so the total stays within
  /// maxSessionCountToKeep; a value of zero or less means no limit.
  /// </summary>
  UserSessionStatsData CreateNewSessionData(bool save) {
    UserSessionData sessions = dataManager.userData.sessionData;

    //Clear most old session if maxSessions value exceeds
    int maxSessionCountToKeep = dataManager.basicSettings.maxSessionCountToKeep;
    if (maxSessionCountToKeep > 0) {
      // Counts the session about to be added: with a limit of 10 and 10 stored, sessionCount is
      // 11, so one session is removed from index 0.
      int sessionCount = sessions.GetTotalSessionCount() + 1;
      if (sessionCount > maxSessionCountToKeep) {
        sessions.RemoveSessions(0, sessionCount - maxSessionCountToKeep);
      }
    }

    return sessions.CreateNewSession(save);
  }
  /// <summary>
  /// Returns true only when it changed something, so the caller knows a save is needed. It acts
  /// only if the last level status is Started and Level.GetLevel can resolve the stored id into
  /// set, mode and level number.
  /// </summary>
  bool CheckAbandonLevel(UserSessionStatsData sessionStatsData, bool save = true) {
    string levelSetName;
    LevelMode levelMode;
    int level;
    if(sessionStatsData.lastPlayedLevelStatus == UserSessionStatsData.LevelStatus.Started && Level.GetLevel(sessionStatsData.lastPlayedLevelId, out levelSetName, out levelMode, out level)) {
      UserLevelData levelSessions = dataManager.userData.levelData;
      UserLevelStatsData levelstats = levelSessions.GetLevelStats(levelSetName, levelMode, level);
      levelSessions.SetLevelQuitCount(levelSetName, levelMode, level, levelstats.quitCount + 1, false);
      if (save) { levelSessions.Save(); }

      UserSessionData sessions = dataManager.userData.sessionData;
      // Moving the status away from Started keeps the same abandoned play from being counted again
      // on a later start.
      sessions.SetLastPlayedLevelStatus(sessionStatsData.id, sessionStatsData.lastPlayedLevelId, UserSessionStatsData.LevelStatus.Quited, false);
      if (save) { sessions.Save(); }

      if (showDebugLogs) { Debug.Log("[SessionData] - Level Quit Dedected | LevelSetName: " + levelSetName + " - LevelMode: " + levelMode + " - Level: " + level + " - Quit Count: " + levelstats.quitCount); }
      return true;
    }

    return false;
  }

  /// <summary>
  /// Restarts the session clock at zero from the current real time.
  /// </summary>
  void ResetSessionLength() {
    sessionLengthLastValue = 0;
    sessionLengthTrackTime = (long)Time.realtimeSinceStartup;
  }
  /// <summary>
  /// Adds the whole seconds elapsed since the last mark and moves the mark forward, so repeated
  /// calls never count an interval twice; for example, a mark of 100 and a current time of 130.7
  /// add 30 and set the mark to 130.
  /// </summary>
  long GetSessionLengthInSeconds() {
    long time = (long)Time.realtimeSinceStartup;
    sessionLengthLastValue += (time - sessionLengthTrackTime);
    sessionLengthTrackTime = time;
    return sessionLengthLastValue;
  }
  /// <summary>
  /// Writes the running length into the latest stored session and saves; pause and quit both use
  /// this.
  /// </summary>
  void SaveSessionLength() {
    UserSessionData sessions = dataManager.userData.sessionData;
    UserSessionStatsData sessionStats = sessions.GetLastSession();
    sessions.SetSessionLength(sessionStats.id, GetSessionLengthInSeconds(), false);
    sessions.Save();
  }

  //+++++++++ Events Region +++++++++++
  void OnLevelWillStart(string levelSetName, LevelMode levelMode, int level) {
    // A fresh start records the play and also asks GSManager for adjustments.
    DoLevelStartStuffs(levelSetName, levelMode, level, true);
  }

  void OnLevelRestarted(string levelSetName, LevelMode levelMode, int level) {
    // A restart records the play in the same way but sends no adjustment request.
    DoLevelStartStuffs(levelSetName, levelMode, level, false);
  }

  void OnLevelStarted(string levelSetName, LevelMode levelMode, int level) {
    // Zeroes the level clock, so level times measured later count from this point.
    ResetLevelPlayTime();
  }

  /// <summary>
  /// Marks the level as current and playing and adds one play to its stats. It also stores the
  /// level as Started in the session, so an unexpected shutdown is counted as a quit on the next
  /// launch.
  /// </summary>
  void DoLevelStartStuffs(string levelSetName, LevelMode levelMode, int level, bool triggeredOnLevelStart) {
    isLevelPlayingNow = true;
    currentLevelSetName = levelSetName;
    currentLevelMode = levelMode;
    currentLevel = level;
    // Read before any completion in this play, so it reflects finishes from earlier plays only.
    isCurrentLevelFinishedBefore = DataManager.Instance.IsLevelFinished(levelSetName, levelMode, level);

    //Level Data
    UserLevelData levels = dataManager.userData.levelData;
    UserLevelStatsData levelstats = levels.GetLevelStats(levelSetName, levelMode, level);
    levels.SetLevelPlayCount(levelSetName, levelMode, level, levelstats.playCount + 1, false);
    levels.Save();


    //Session Data
    UserSessionData sessions = dataManager.userData.sessionData;
    UserSessionStatsData sessionStats = sessions.GetLastSession();
    sessions.SetLastPlayedLevelStatus(sessionStats.id, Level.GetLevelId(levelSetName, levelMode, level), UserSessionStatsData.LevelStatus.Started, false);
    sessions.SetSessionLength(sessionStats.id, GetSessionLengthInSeconds(), false);
    sessions.Save();

    //Send Statistics to GS
    if (levelSetName == Level.mainLevelSetName && !isCurrentLevelFinishedBefore) {
      // The label passed to GetAllDataAsDictionary names the event this snapshot belongs to.
      Dictionary<string, object> levelStatistics = levelstats.GetAllDataAsDictionary(triggeredOnLevelStart ? "LevelStart" : "LevelRestart");
      GSManager.Instance.ReportLevelStart(levelMode.ToString(), level, levelStatistics);

      if (triggeredOnLevelStart) {
        //Send Reports and Get Adjusments
        SendStatisticsAndGetAdjustments(levelSetName, levelMode, level, levelStatistics, sessionStats.id, sessionStats.GetAllDataAsDictionary());
      }
    }

    if (showDebugLogs) { Debug.Log("[UserLevelData] - Level Started | Start Count: " + levelstats.playCount); }
  }

  void OnLevelCompleted(string levelSetName, LevelMode levelMode, int level) {
    // Read first so the minimum and first completion times use the full time of this play.
    long levelPlayTime = GetLevelPlayTime();

    UserLevelData levels = dataManager.userData.levelData;
    UserLevelStatsData levelstats = levels.GetLevelStats(levelSetName, levelMode, level);
    UpdateLevelTotalPlayTime(levelSetName, levelMode, level, false);
    // A minCompleteTime of 0 or less means none is recorded yet, so the first completion always
    // sets it; after that only a faster time replaces it, so 90 replaces 120 but 150 does not.
    if (levelstats.minCompleteTime <= 0 || levelstats.minCompleteTime > levelPlayTime) {
      levels.SetLevelMinCompleteTime(levelSetName, levelMode, level, levelPlayTime, false);
    }
    if(levelstats.firstCompleteTime <= 0) {
      levels.SetFirstCompleteTime(levelSetName, levelMode, level, levelPlayTime, false);
    }
    levels.SetLevelCompleteCount(levelSetName, levelMode, level, levelstats.completeCount + 1, false);

    // The before-finish figures are captured only on the level's first completion.
    if (!isCurrentLevelFinishedBefore) {
      levels.SetLevelFailCountBeforeFinishLevel(levelSetName, levelMode, level, levelstats.totalFailCount, false);
      levels.SetLevelDamageCountBeforeFinishLevel(levelSetName, levelMode, level, levelstats.totalDamageCount, false);
      levels.SetLevelTotalPlayTimeBeforeFinish(levelSetName, levelMode, level, levelstats.totalPlayTime, false);
    }

    levels.Save();

    //Session Data
    UserSessionData sessions = dataManager.userData.sessionData;
    UserSessionStatsData sessionStats = sessions.GetLastSession();
    sessions.AddToSessionCompletedLevels(sessionStats.id, Level.GetLevelId(levelSetName, levelMode, level), false);
    sessions.SetSessionTotalPlayTime(sessionStats.id, sessionStats.totalPlayTime + levelPlayTime, false);
    sessions.SetLastPlayedLevelStatus(sessionStats.id, Level.GetLevelId(levelSetName, levelMode, level), UserSessionStatsData.LevelStatus.Completed, false);
    sessions.SetSessionLength(sessionStats.id, GetSessionLengthInSeconds(), false);
    sessions.Save();


    //Send Statistics to GS
    if (levelSetName == Level.mainLevelSetName && !isCurrentLevelFinishedBefore) {
      // Stays false until OnReceivedLevelStartParameters runs from the report's callback.
      isAdjustmentsFresh = false;
      GSManager.Instance.ReportLevelComplete(levelMode.ToString(), level, levelstats.GetAllDataAsDictionary("LevelComplete"), delegate (GSManager.LevelStartParameters parameters) { OnReceivedLevelStartParameters(levelSetName, levelMode, level, parameters); });
    }

    // Later events in this same play count as after finishing and stop sending reports.
    isCurrentLevelFinishedBefore = true;
    if (showDebugLogs) {
      Debug.Log("[UserLevelData] - Level Completed | Complete Count: " + levelstats.completeCount + " - Complete Time(Now): " + levelPlayTime + " - Complete Time(Min): " + levelstats.minCompleteTime + " - Complete Time (First): " + levelstats.firstCompleteTime + " - Total Play Time: " + levelstats.totalPlayTime + " - Fail B.Finish: " + levelstats.failCountBeforeFinishLevel + " - Damage B.Finish: " + levelstats.damageCountBeforeFinishLevel + " - Play Time B.Finish: " + levelstats.totalPlayTimeBeforeFinishLevel);
      Debug.Log("[SessionData] - Level Completed | Complete Count: " + sessionStats.completedLevels.Count + " - Total Play time: " + sessionStats.totalPlayTime + " - Session Length: " + GetSessionLengthInSeconds());
    }
  }

  /// <summary>
  /// Counts the fail in the level and session stats, adds this play's time to both, and sends a
  /// snapshot with an adjustment request.
  /// </summary>
  void OnLevelFailed(string levelSetName, LevelMode levelMode, int level) {
    long levelPlayTime = GetLevelPlayTime();

    UserLevelData levels = dataManager.userData.levelData;
    UserLevelStatsData levelstats = levels.GetLevelStats(levelSetName, levelMode, level);
    UpdateLevelTotalPlayTime(levelSetName, levelMode, level, false);
    levels.SetLevelTotalFailCount(levelSetName, levelMode, level, levelstats.totalFailCount + 1, false);
    levels.Save();

    //Session Data
    UserSessionData sessions = dataManager.userData.sessionData;
    UserSessionStatsData sessionStats = sessions.GetLastSession();
    sessions.SetSessionTotalFailCount(sessionStats.id, sessionStats.totalFailCount + 1, false);
    sessions.SetSessionTotalPlayTime(sessionStats.id, sessionStats.totalPlayTime + levelPlayTime, false);
    sessions.SetLastPlayedLevelStatus(sessionStats.id, Level.GetLevelId(levelSetName, levelMode, level), UserSessionStatsData.LevelStatus.Failed, false);
    sessions.SetSessionLength(sessionStats.id, GetSessionLengthInSeconds(), false);
    sessions.Save();

    //Send Statistics to GS
    if (levelSetName == Level.mainLevelSetName && !isCurrentLevelFinishedBefore) {
      isAdjustmentsFresh = false;
      SendStatisticsAndGetAdjustments(levelSetName, levelMode, level, levelstats.GetAllDataAsDictionary("LevelFail", true), sessionStats.id, sessionStats.GetAllDataAsDictionary());
    }

    //The failed play is counted: a quit after it adds only the time since
    ResetLevelPlayTime();

    if (showDebugLogs) {
      Debug.Log("[UserLevelData] - Level Failed | Total Fail: " + levelstats.totalFailCount + " - Total Play Time: " + levelstats.totalPlayTime);
      Debug.Log("[SessionData] - Level Failed | Total Fail: " + sessionStats.totalFailCount + " - Total Play Time: " + sessionStats.totalPlayTime + " - Session Length: " + GetSessionLengthInSeconds());
    }
  }

  /// <summary>
  /// A quit whose reason is the completion reason was already counted by OnLevelCompleted, so only
  /// the current-level state is cleared; any other reason counts a quit together with its play
  /// time.
  /// </summary>
  void OnLevelQuit(string levelSetName, LevelMode levelMode, int level, string reason) {
    // The reason arrives as a string and is compared with the enum member's name.
    if (reason != MapMenu.ShowReason.PlayerCompleteLevel.ToString()) {
      long levelPlayTime = GetLevelPlayTime();

      UserLevelData levels = dataManager.userData.levelData;
      UserLevelStatsData levelstats = levels.GetLevelStats(levelSetName, levelMode, level);
      UpdateLevelTotalPlayTime(levelSetName, levelMode, level, false);
      levels.SetLevelQuitCount(levelSetName, levelMode, level, levelstats.quitCount + 1, false);
      levels.Save();

      //Session Data
      UserSessionData sessions = dataManager.userData.sessionData;
      UserSessionStatsData sessionStats = sessions.GetLastSession();
      sessions.SetSessionTotalPlayTime(sessionStats.id, sessionStats.totalPlayTime + levelPlayTime, false);
      sessions.SetLastPlayedLevelStatus(sessionStats.id, Level.GetLevelId(levelSetName, levelMode, level), UserSessionStatsData.LevelStatus.Quited, false);
      sessions.SetSessionLength(sessionStats.id, GetSessionLengthInSeconds(), false);
      sessions.Save();


      //Send Statistics to GS
      if (levelSetName == Level.mainLevelSetName && !isCurrentLevelFinishedBefore) {
        isAdjustmentsFresh = false;
        SendStatisticsAndGetAdjustments(levelSetName, levelMode, level, levelstats.GetAllDataAsDictionary("LevelQuit"), sessionStats.id, sessionStats.GetAllDataAsDictionary());
      }


      if (showDebugLogs) {
        Debug.Log("[UserLevelData] - Level Quit | Quit Count: " + levelstats.quitCount + " - Total Play Time: " + levelstats.totalPlayTime);
        Debug.Log("[SessionData] - Level Quit | Total Play Time: " + sessionStats.totalPlayTime + " - Session Length: " + GetSessionLengthInSeconds());
      }
    }

    // Clearing these stops the level clock and detaches later purchases and item uses from any
    // level.
    isLevelPlayingNow = false;
    currentLevelSetName = null;
    currentLevelMode = LevelMode.Casual;
    currentLevel = -1;
  }

  /// <summary>
  /// Counts one damage on the level; no Save is called here, so the value is persisted with the
  /// next save of level data.
  /// </summary>
  void OnStageFailed(string levelSetName, LevelMode levelMode, int level, int stage) {
    UserLevelData levels = dataManager.userData.levelData;
    UserLevelStatsData levelstats = levels.GetLevelStats(levelSetName, levelMode, level);
    levels.SetLevelTotalDamageCount(levelSetName, levelMode, level, levelstats.totalDamageCount + 1, false);

    if (showDebugLogs) {
      Debug.Log("[UserLevelData] - Stage Fail | Total Damage: " + levelstats.totalDamageCount);
    }
  }

  //UPDATE LEVEL PLAY TIME
  void UpdateLevelTotalPlayTime(string levelSetName, LevelMode levelMode, int level, bool save) {
    UserLevelData levelSessions = dataManager.userData.levelData;
    UserLevelStatsData levelstats = levelSessions.GetLevelStats(levelSetName, levelMode, level);
    long levelPlayTime = GetLevelPlayTime();
    levelSessions.SetLevelTotalPlayTime(levelSetName, levelMode, level, levelstats.totalPlayTime + levelPlayTime - levelPlayTimeAddedValue, false);
    // Remembers how much is now included so the next call does not add it again.
    levelPlayTimeAddedValue = levelPlayTime;
    if (save) {
      levelSessions.Save();
    }
  }
  /// <summary>
  /// Advances the level clock by the whole seconds since the last mark and returns the running
  /// total for this play, or 0 when no level is playing.
  /// </summary>
  long GetLevelPlayTime() {
    if (isLevelPlayingNow) {
      long time = (long)Time.realtimeSinceStartup;
      levelPlayTimeLastValue += (time - levelPlayTimeTrackTime);
      levelPlayTimeTrackTime = time;
      return levelPlayTimeLastValue;
    }

    return 0;
  }
  /// <summary>
  /// Starts a new play measurement; clearing levelPlayTimeAddedValue too keeps the difference in
  /// UpdateLevelTotalPlayTime from going negative.
  /// </summary>
  void ResetLevelPlayTime() {
    levelPlayTimeLastValue = 0;
    levelPlayTimeAddedValue = 0;
    levelPlayTimeTrackTime = (long)Time.realtimeSinceStartup;
  }

  //IAP - VGOOD PURCHASE - VGOOD USE
  void OnIAPMade(string name, int count) {
    // Zero or negative counts are ignored.
    if (count <= 0) { return; }

    //GET PACKAGE NAME FROM IAP PRODUCT NAME
    string packageName = UserStatsTools.GetIAPPackageName(name);

    UserSessionData sessions = dataManager.userData.sessionData;
    UserSessionStatsData sessionStats = sessions.GetLastSession();
    Dictionary<string, int> incompleteLevelsIap = sessionStats.iaps;
    // A package seen for the first time starts from 0.
    int incompleteLevelIapCount = incompleteLevelsIap.ContainsKey(packageName) ? incompleteLevelsIap[packageName] : 0;
    sessions.SetIAPCount(sessionStats.id, packageName, incompleteLevelIapCount + count, true);

    if(isLevelPlayingNow) {
      //Update data for incomplete level
      UserLevelData levels = dataManager.userData.levelData;
      UserLevelStatsData incompleteLevelStats = levels.GetLevelStats(currentLevelSetName, currentLevelMode, currentLevel);
      Dictionary<string, int> incompleteLevelAllIap = incompleteLevelStats.iaps;
      int incompleteLevelAllIapCount = incompleteLevelAllIap.ContainsKey(packageName) ? incompleteLevelAllIap[packageName] : 0;
      levels.SetIAPCount(currentLevelSetName, currentLevelMode, currentLevel, packageName, incompleteLevelAllIapCount + count, false);

      // The level's summed IAP count equals this purchase only when no earlier IAP was recorded
      // for the level: a first purchase of 1 gives 1 == 1, while a second gives 2 != 1.
      if(GetIAPCount(currentLevelSetName, currentLevelMode, currentLevel) == count) {
        //User has first time made IAP in current level play!
        UpdateLevelTotalPlayTime(currentLevelSetName, currentLevelMode, currentLevel, false);
        levels.SetLevelFailCountBeforeIAP(currentLevelSetName, currentLevelMode, currentLevel, incompleteLevelStats.totalFailCount, false);
        levels.SetLevelDamageCountBeforeIAP(currentLevelSetName, currentLevelMode, currentLevel, incompleteLevelStats.totalDamageCount, false);
        levels.SetLevelTotalPlayTimeBeforeIAP(currentLevelSetName, currentLevelMode, currentLevel, incompleteLevelStats.totalPlayTime, false);

        //Send Statistics to GS
        if (currentLevelSetName == Level.mainLevelSetName && !isCurrentLevelFinishedBefore) {
          SendStatisticsAndGetAdjustments(currentLevelSetName, currentLevelMode, currentLevel, incompleteLevelStats.GetAllDataAsDictionary("IAP"), sessionStats.id, sessionStats.GetAllDataAsDictionary());
        }
      }
      levels.Save();

      if (showDebugLogs) {
        Debug.Log("[UserLevelData] - IAP | Name: " + packageName + " - Total Count: " + incompleteLevelAllIap[packageName] +
          " - Fail B.IAP: " + incompleteLevelStats.failCountBeforeIAP + " - Damage B.IAP: " + incompleteLevelStats.damageCountBeforeIAP + " - Play Time B.IAP: " + incompleteLevelStats.totalPlayTimeBeforeIAP);
      }
    }

    if (showDebugLogs) { Debug.Log("[SessionData] - IAP | Name: " + packageName + " - Total Count: " + incompleteLevelsIap[packageName]); }
  }
  /// <summary>
  /// Follows the OnIAPMade pattern for used items: the session count is saved at once, and with a
  /// level playing its count and first-use snapshot are updated; no report is sent.
  /// </summary>
  void OnVGoodUsed(string name, int count) {
    if (count <= 0) { return; }

    UserSessionData sessions = dataManager.userData.sessionData;
    UserSessionStatsData sessionStats = sessions.GetLastSession();
    Dictionary<string, int> incompleteLevelsVGood = sessionStats.usedVGoods;
    int incompleteLevelVGoodCount = incompleteLevelsVGood.ContainsKey(name) ? incompleteLevelsVGood[name] : 0;
    sessions.SetUsedVGoodCount(sessionStats.id, name, incompleteLevelVGoodCount + count, true);

    if (isLevelPlayingNow) {
      //Update data for incomplete level
      UserLevelData levels = dataManager.userData.levelData;
      UserLevelStatsData incompleteLevelStats = levels.GetLevelStats(currentLevelSetName, currentLevelMode, currentLevel);
      Dictionary<string, int> incompleteLevelAllVGoods = incompleteLevelStats.usedVGoods;
      int incompleteLevelAllVGoodsCount = incompleteLevelAllVGoods.ContainsKey(name) ? incompleteLevelAllVGoods[name] : 0;
      levels.SetUsedVGoodCount(currentLevelSetName, currentLevelMode, currentLevel, name, incompleteLevelAllVGoodsCount + count, false);

      // Matches only when the level had no earlier recorded use, so the snapshot is taken once per
      // level.
      if (GetUsedVGoodsCount(currentLevelSetName, currentLevelMode, currentLevel) == count) {
        //User has first time used a VGood in current level play!
        UpdateLevelTotalPlayTime(currentLevelSetName, currentLevelMode, currentLevel, false);
        levels.SetLevelFailCountBeforeVGoodUse(currentLevelSetName, currentLevelMode, currentLevel, incompleteLevelStats.totalFailCount, false);
        levels.SetLevelDamageCountBeforeVGoodUse(currentLevelSetName, currentLevelMode, currentLevel, incompleteLevelStats.totalDamageCount, false);
        levels.SetLevelTotalPlayTimeBeforeVGoodUse(currentLevelSetName, currentLevelMode, currentLevel, incompleteLevelStats.totalPlayTime, false);
      }
      levels.Save();

      if (showDebugLogs) {
        Debug.Log("[UserLevelData] - VGood Used | Name: " + name + " - Total Count: " + incompleteLevelAllVGoods[name] +
          " - Fail B.VGoodUse: " + incompleteLevelStats.failCountBeforeVGoodUse + " - Damage B.VGoodUse: " + incompleteLevelStats.damageCountBeforeVGoodUse + " - Play Time B.VGoodUse: " + incompleteLevelStats.totalPlayTimeBeforeVGoodUse);
      }
    }

    if (showDebugLogs) { Debug.Log("[SessionData] - VGood Used | Name: " + name + " - Total Count: " + incompleteLevelsVGood[name]); }
  }
  /// <summary>
  /// Keeps hard-coin and soft-coin purchase counts apart; only hard-coin purchases take the
  /// first-purchase snapshot and can send a report.
  /// </summary>
  void OnVGoodPurchased(string name, int count, CoinType coinType) {
    if (count <= 0) { return; }

    UserSessionData sessions = dataManager.userData.sessionData;
    UserSessionStatsData sessionStats = sessions.GetLastSession();
    if (coinType == CoinType.Hard) {      
      Dictionary<string, int> incompleteLevelsVGood = sessionStats.hardPurchasedVGoods;
      int incompleteLevelVGoodCount = incompleteLevelsVGood.ContainsKey(name) ? incompleteLevelsVGood[name] : 0;
      sessions.SetHardPurchasedVGoodCount(sessionStats.id, name, incompleteLevelVGoodCount + count, true);
    } else {
      Dictionary<string, int> incompleteLevelsVGood = sessionStats.softPurchasedVGoods;
      int incompleteLevelVGoodCount = incompleteLevelsVGood.ContainsKey(name) ? incompleteLevelsVGood[name] : 0;
      sessions.SetSoftPurchasedVGoodCount(sessionStats.id, name, incompleteLevelVGoodCount + count, true);
    }

    if (isLevelPlayingNow) {
      //Update data for incomplete level
      UserLevelData levelSessions = dataManager.userData.levelData;
      UserLevelStatsData incompleteLevelStats = levelSessions.GetLevelStats(currentLevelSetName, currentLevelMode, currentLevel);

      if (coinType == CoinType.Hard) {
        Dictionary<string, int> incompleteLevelAllVGoods = incompleteLevelStats.hardPurchasedVGoods;
        int incompleteLevelAllVGoodsCount = incompleteLevelAllVGoods.ContainsKey(name) ? incompleteLevelAllVGoods[name] : 0;
        levelSessions.SetHardPurchasedVGoodCount(currentLevelSetName, currentLevelMode, currentLevel, name, incompleteLevelAllVGoodsCount + count, false);

        // Sums hard-coin purchases only, so soft-coin purchases never affect this first-purchase
        // check.
        if (GetHardCoinPurchaseCount(currentLevelSetName, currentLevelMode, currentLevel) == count) {
          //User has first time purchased with hard coin in current level play!
          UpdateLevelTotalPlayTime(currentLevelSetName, currentLevelMode, currentLevel, false);
          levelSessions.SetLevelFailCountBeforeHardCoinPurchase(currentLevelSetName, currentLevelMode, currentLevel, incompleteLevelStats.totalFailCount, false);
          levelSessions.SetLevelDamageCountBeforeHardCoinPurchase(currentLevelSetName, currentLevelMode, currentLevel, incompleteLevelStats.totalDamageCount, false);
          levelSessions.SetLevelTotalPlayTimeBeforeHardCoinPurchase(currentLevelSetName, currentLevelMode, currentLevel, incompleteLevelStats.totalPlayTime, false);

          //Send Statistics to GS
          if (currentLevelSetName == Level.mainLevelSetName && !isCurrentLevelFinishedBefore) {
            SendStatisticsAndGetAdjustments(currentLevelSetName, currentLevelMode, currentLevel, incompleteLevelStats.GetAllDataAsDictionary("VGoodPurchase"), sessionStats.id, sessionStats.GetAllDataAsDictionary());
          }
        }
        levelSessions.Save();
      } else {
        Dictionary<string, int> incompleteLevelAllVGoods = incompleteLevelStats.softPurchasedVGoods;
        int incompleteLevelAllVGoodsCount = incompleteLevelAllVGoods.ContainsKey(name) ? incompleteLevelAllVGoods[name] : 0;
        // The soft-coin level count is saved through its true argument, while the hard branch
        // saves after its snapshot.
        levelSessions.SetSoftPurchasedVGoodCount(currentLevelSetName, currentLevelMode, currentLevel, name, incompleteLevelAllVGoodsCount + count, true);
      }

      if (showDebugLogs) {
        // The before-purchase figures logged here are the hard-coin ones for either coin type.
        Debug.Log("[UserLevelData] - VGood Purchased | Name: " + name + " - Total Count: " + (coinType == CoinType.Hard ? incompleteLevelStats.hardPurchasedVGoods[name] : incompleteLevelStats.softPurchasedVGoods[name]) +
        " - Fail B.Purhcase: " + incompleteLevelStats.failCountBeforeHardCoinPurchase + " - Damage B.Purhcase: " + incompleteLevelStats.damageCountBeforeHardCoinPurchase + " - Play Time B.Purhcase: " + incompleteLevelStats.totalPlayTimeBeforeHardCoinPurchase);
      }
    }

    if (showDebugLogs) { Debug.Log("[SessionData] - VGood Purchased | Name: " + name + " - Total Count: " + (coinType == CoinType.Hard ? sessionStats.hardPurchasedVGoods[name] : sessionStats.softPurchasedVGoods[name])); }
  }

  /// <summary>
  /// Sums every package count stored for the level; a null or empty map gives 0.
  /// </summary>
  int GetIAPCount(string levelSetName, LevelMode levelMode, int level) {
    UserLevelData levels = dataManager.userData.levelData;
    UserLevelStatsData levelstats = levels.GetLevelStats(levelSetName, levelMode, level);

    Dictionary<string, int> dic = levelstats.iaps;
    int sum = 0;
    if (dic != null && dic.Count > 0) {
      foreach (int value in dic.Values)
        sum += value;
    }

    return sum;
  }
  /// <summary>
  /// Same sum, taken over the level's used items.
  /// </summary>
  int GetUsedVGoodsCount(string levelSetName, LevelMode levelMode, int level) {
    UserLevelData levels = dataManager.userData.levelData;
    UserLevelStatsData levelstats = levels.GetLevelStats(levelSetName, levelMode, level);

    Dictionary<string, int> dic = levelstats.usedVGoods;
    int sum = 0;
    if (dic != null && dic.Count > 0) {
      foreach (int value in dic.Values)
        sum += value;
    }

    return sum;
  }
  /// <summary>
  /// Same sum, taken over the level's hard-coin purchases.
  /// </summary>
  int GetHardCoinPurchaseCount(string levelSetName, LevelMode levelMode, int level) {
    UserLevelData levels = dataManager.userData.levelData;
    UserLevelStatsData levelstats = levels.GetLevelStats(levelSetName, levelMode, level);

    Dictionary<string, int> dic = levelstats.hardPurchasedVGoods;
    int sum = 0;
    if (dic != null && dic.Count > 0) {
      foreach (int value in dic.Values)
        sum += value;
    }

    return sum;
  }

  /// <summary>
  /// Counts one interstitial impression in the latest session; callers can pass false to leave the
  /// save to a later call.
  /// </summary>
  public void InterstitialAdSeen(bool save = true) {
    UserSessionData sessions = dataManager.userData.sessionData;
    UserSessionStatsData sessionStats = sessions.GetLastSession();
    sessions.SetInterstitialAdImpression(sessionStats.id, sessionStats.interstitialAdImpression + 1, false);
    if (save) {
      sessions.Save();
    }

    if (showDebugLogs) { Debug.Log("[SessionData] - Interstitial Ad Impression: " + sessionStats.interstitialAdImpression); }
  }
  /// <summary>
  /// Counts one rewarded video impression in the latest session; passing false defers the save in
  /// the same way.
  /// </summary>
  public void RewardedVideoSeen(bool save = true) {
    UserSessionData sessions = dataManager.userData.sessionData;
    UserSessionStatsData sessionStats = sessions.GetLastSession();
    sessions.SetRewardedVideoImpression(sessionStats.id, sessionStats.rewardedVideoImpression + 1, false);
    if (save) {
      sessions.Save();
    }

    if (showDebugLogs) { Debug.Log("[SessionData] - Rewarded Video Impression: " + sessionStats.rewardedVideoImpression); }
  }

  /// <summary>
  /// Switching users reruns StartSession, which resumes or opens a session in the data DataManager
  /// then holds.
  /// </summary>
  void OnUserChanged(string userId, UserData userData) {
    //Start a new session after user changed
    StartSession();
  }

  //+++++ Level Start Parameters +++++
  void SendStatisticsAndGetAdjustments(string levelSetName, LevelMode levelMode, int level, Dictionary<string, object> levelStatistics, string sessionId, Dictionary<string, object> sessionStatistics) {
    // The callback captures the set, mode and level number, so the reply is stored against the
    // level that sent the report.
    GSManager.Instance.ReportCurrentStateAndGetAdjustments(levelMode.ToString(), level, levelStatistics, sessionId, sessionStatistics, delegate (GSManager.LevelStartParameters parameters) { OnReceivedLevelStartParameters(levelSetName, levelMode, level, parameters); });
  }
  /// <summary>
  /// Stores the received difficulty for the level set and mode, keeps the reminder values, marks
  /// the adjustments fresh and raises UserLevelDifficultyChanged for listeners; everything after
  /// that only writes logs.
  /// </summary>
  public void OnReceivedLevelStartParameters(string levelSetName, LevelMode levelMode, int level, GSManager.LevelStartParameters parms) {
    UserSessionData sessions = dataManager.userData.sessionData;
    UserLevelDifficultyData difficultyData = sessions.AddLevelDifficulty(levelSetName, levelMode, parms, true);
    _powerUpToRemind = parms.powerUpToRemind;
    _damageToRemindPowerUp = parms.damageToRemindPowerUp;
    isAdjustmentsFresh = true;

    //Trigger an event that new difficulty data is received
    EventManager.UserLevelDifficultyChanged(difficultyData);

    if (showDebugLogs) {
      Debug.Log("* OnReceivedLevelStartParameters: LevelSetName: " + levelSetName + " - LevelMode: " + parms.levelMode + " - Level: " + parms.levelNumber + " - Difficulty: " + parms.difficulty);
      Debug.Log(" -- Offer: Key: " + parms.offerKey + " - Place: " + parms.offerPlace + " - Show: " + parms.showOffer);
      Debug.Log(" -- PowerUpReminder: PowerUpToRemind " + parms.powerUpToRemind + " - DamageToRemindPowerUp: " + parms.damageToRemindPowerUp);
      string text = string.Empty;
      // Each list that is present and non-empty adds a section to one log line, with stages
      // numbered from 0 and separated by bars.
      if (parms.spem != null && parms.spem.Count > 0) {
        text += "- Shape Percetage Deltas: ";
        foreach (float f in parms.spem) {
          text += f.ToString() + " ";
        }
      }
      if (parms.sbm != null && parms.sbm.Count > 0) {
        text += " --- Bonus Multipliers: ";
        for (int i = 0; i < parms.sbm.Count; i++) {
          if(i > 0) {
            text += " | ";
          }            
          text += "Stage #" + i + ": ";
          Dictionary<string, GSManager.LevelStartParameters.BonusModifier> bonuses = parms.sbm[i];
          int _i = 0;
          foreach (KeyValuePair<string, GSManager.LevelStartParameters.BonusModifier> kpv in bonuses) {
            if (_i > 0) {
              text += " - ";
            }
            text += kpv.Key + " (p: " + kpv.Value.thresholdMultiplier + " w: " + kpv.Value.weightMultiplier + " c: " + kpv.Value.cap + ")";
            _i++;
          }
        }
      }
      if (parms.spm != null && parms.spm.Count > 0) {
        text += " --- Physics Multipliers: ";
        for (int i = 0; i < parms.spm.Count; i++) {
          if (i > 0) {
            text += " | ";
          }
          text += "Stage #" + i + ": " + "(hit: " + parms.spm[i].haMult + " speed: " + parms.spm[i].sMult + ")";
        }
      }
      if (!string.IsNullOrEmpty(text)) {
        Debug.Log(text);
      }
    }
  }
  public void GetLevelAdjustments(string levelSetName, LevelMode levelMode, out UserLevelDifficultyData difficultyData, out string powerUpToRemind, out long damageToRemindPowerUp) {
    UserLevelDifficultyData _difficultyData = dataManager.userData.sessionData.GetLevelDifficulty(levelSetName, levelMode);
    // Stored difficulty is returned only if it may be used without a connection or a reply has
    // arrived since the last report; otherwise the result is null. The reminder values are always
    // the latest received.
    difficultyData = _difficultyData != null && (_difficultyData.keepUsingIfNoConnection || isAdjustmentsFresh) ? _difficultyData : null;
    powerUpToRemind = this._powerUpToRemind;
    damageToRemindPowerUp = this._damageToRemindPowerUp;
  }
  #region Pause - Resume Events
  void OnGamePause() {
    // Advances the level clock to the moment of pausing so the time up to then is kept.
    GetLevelPlayTime();
  }
  void OnGameResume() {
    // Moving the mark to now skips the paused interval: paused at 50 s and resumed at 80 s, the
    // next read counts from 80.
    levelPlayTimeTrackTime = (long)Time.realtimeSinceStartup;
  }
  /// <summary>
  /// Unity calls this with true when the app goes to the background and with false when it returns.
  /// </summary>
  void OnApplicationPause(bool pauseStatus) {
    if (pauseStatus) {
      // Saving here keeps the stored session length current even if the app does not come back.
      SaveSessionLength();

      //Send Report to GS that game might be closed
      ReportAppMightQuit(false);
    } else {
      // Restarting the mark leaves the background time out of the session length.
      sessionLengthTrackTime = (long)Time.realtimeSinceStartup;
    }
  }
  void OnApplicationQuit() {
    SaveSessionLength();

    //Send Report to GS that game might be closed
    ReportAppMightQuit(true);
  }
  /// <summary>
  /// Always sends session stats, but sends level stats only for an unfinished main-set level in
  /// play; otherwise the level fields go out as null and -1.
  /// </summary>
  void ReportAppMightQuit(bool onApplicationQuit) {
    string levelMode = null;
    int level = -1;
    Dictionary<string, object> levelStatistics = null;

    //Get Session stats
    UserSessionData sessions = dataManager.userData.sessionData;
    UserSessionStatsData sessionStats = sessions.GetLastSession();

    //If there is an incomplete level, get the stats
    if (isLevelPlayingNow && currentLevelSetName == Level.mainLevelSetName && !isCurrentLevelFinishedBefore) {
      levelMode = currentLevelMode.ToString();
      level = currentLevel;

      UserLevelData levels = dataManager.userData.levelData;
      UserLevelStatsData levelstats = levels.GetLevelStats(currentLevelSetName, currentLevelMode, currentLevel);
      levelStatistics = levelstats.GetAllDataAsDictionary(onApplicationQuit ? "AppQuit" : "AppPause");
    }
    GSManager.Instance.ReportAppMightQuit(levelMode, level, levelStatistics, sessionStats.id, sessionStats.GetAllDataAsDictionary(), null, onApplicationQuit);
  }
  #endregion


  #region On Enable - Disable
  void OnEnable() {
    //Level Actions
    EventManager.OnLevelWillStart += OnLevelWillStart;
    EventManager.OnLevelStart += OnLevelStarted;
    EventManager.OnLevelRestarted += OnLevelRestarted;
    EventManager.OnLevelCompleted += OnLevelCompleted;
    EventManager.OnLevelFailed += OnLevelFailed;
    EventManager.OnLevelQuit += OnLevelQuit;
    EventManager.OnStageFailed += OnStageFailed;

    //Other Actions
    EventManager.OnGamePause += OnGamePause;
    EventManager.OnGameResume += OnGameResume;
    EventManager.OnIAPMade += OnIAPMade;
    EventManager.OnVGoodUsed += OnVGoodUsed;
    EventManager.OnVGoodPurchased += OnVGoodPurchased;
    EventManager.OnUserChanged += OnUserChanged;
  }

  void OnDisable() {
    UnregisterEvents();
  }
  void OnDestroy() {
    UnregisterEvents();
  }
  /// <summary>
  /// Must list the same handlers as OnEnable, or a removed instance stays subscribed.
  /// </summary>
  void UnregisterEvents() {
    //Level Actions
    EventManager.OnLevelWillStart -= OnLevelWillStart;
    EventManager.OnLevelStart -= OnLevelStarted;
    EventManager.OnLevelRestarted -= OnLevelRestarted;
    EventManager.OnLevelCompleted -= OnLevelCompleted;
    EventManager.OnLevelFailed -= OnLevelFailed;
    EventManager.OnLevelQuit -= OnLevelQuit;
    EventManager.OnStageFailed -= OnStageFailed;

    //Other Actions
    EventManager.OnGamePause -= OnGamePause;
    EventManager.OnGameResume -= OnGameResume;
    EventManager.OnIAPMade -= OnIAPMade;
    EventManager.OnVGoodUsed -= OnVGoodUsed;
    EventManager.OnVGoodPurchased -= OnVGoodPurchased;
    EventManager.OnUserChanged -= OnUserChanged;
  }
  #endregion
}
