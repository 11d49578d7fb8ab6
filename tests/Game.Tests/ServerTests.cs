/*
 * Runs the game against GameSparksServerStandIn and checks what reaches it and what is saved:
 * sessions and time-outs, level start and complete reports, per-level-set parameters, play time,
 * player files, sign-in data, ad rules, the request classes and the sign-in retry. Tests start
 * from GameRun.Fresh, move time with Engine.Run and Engine.Step, and raise game events through
 * EventManager instead of the menu. Sent and LastReport read recorded events back, Saved reads the
 * stored session file, and RestartLater ages that file to imitate time passing across a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;
using Xunit;

public class ServerTests
{
    static readonly string main = Level.mainLevelSetName;

    /// <summary>
    /// Pairs alternating keys and values: D("a", 1L, "b", 2L) gives a to 1 and b to 2. Integer
    /// halving drops an odd trailing item.
    /// </summary>
    static Dictionary<string, object> D(params object[] kv) => Enumerable.Range(0, kv.Length / 2).ToDictionary(i => (string)kv[2 * i], i => kv[2 * i + 1]);

    // The attributes of each event with this key that the server stand-in recorded, oldest first.
    static List<GSData> Sent(string key) =>
        GameSparksServerStandIn.ReadEvents().Where(e => e.GetString("eventKey") == key).Select(e => e.GetGSData("attributes")).ToList();

    /// <summary>
    /// UserInfo of the newest UpdateMiscData event with this report. Last throws if no event
    /// matches.
    /// </summary>
    static GSData LastReport(string report) => Sent("UpdateMiscData").Select(a => a.GetGSData("UserInfo")).Last(i => i.GetString("report") == report);

    /// <summary>
    /// A new object built from the device id, so it reflects what was saved rather than the live
    /// session data.
    /// </summary>
    static UserSessionData Saved() => new UserSessionData(GSManager.GetDeviceId());

    // Quits, moves the stored session times back as if the clock had run on that long, and starts again.
    static void RestartLater(long seconds)
    {
        // Quits first so the run's session data is in the file before it is edited.
        Program.Execute("quit");
        string file = Path.Combine(GameRun.dataDir, "UserSessionData_" + GSManager.GetDeviceId());
        var doc = new XmlDocument();
        doc.Load(file);
        // Moves each session's st and lat back by seconds. For example, 1000 with 200 seconds
        // becomes 800, as if 200 s had passed since.
        foreach (XmlNode n in doc.SelectNodes("//s/st | //s/lat")) n.InnerText = (long.Parse(n.InnerText) - seconds).ToString();
        File.WriteAllText(file, doc.OuterXml);
        GameRun.Restart();
        GameRun.Start();
    }

    /// <summary>
    /// Sends LevelWillStart and then LevelStart, then runs the given seconds of game time.
    /// </summary>
    static void StartLevel(LevelMode mode, int level, float seconds)
    {
        EventManager.LevelWillStart(main, mode, level);
        EventManager.LevelStart(main, mode, level);
        Engine.Run(seconds);
    }

    /// <summary>
    /// Records three stars, sends LevelComplete and takes one step. After that step the reports and
    /// the stored parameters are in place.
    /// </summary>
    static void CompleteLevel(LevelMode mode, int level)
    {
        DataManager.Instance.LevelCompleted(main, mode, level, 3);
        EventManager.LevelComplete(main, mode, level);
        Engine.Step();
    }

    static UserLevelDifficultyData Adjustments(LevelMode mode)
    {
        // Only the difficulty data is kept; the power-up reminder outputs are discarded.
        SessionManager.Instance.GetLevelAdjustments(main, mode, out var data, out _, out _);
        return data;
    }

    [Fact]
    public void ASessionCountsGameTimeAndAfterTheTimeOutIsReportedAndANewOneStarts()
    {
        GameRun.Fresh();
        GameRun.Start();
        string first = DataManager.Instance.userData.sessionData.GetLastSession().id;
        // 30 s idle and a 20 s level make a 50 s session with 20 s of play.
        Engine.Run(30);
        StartLevel(LevelMode.Casual, 1, 20);
        EventManager.LevelQuit(main, LevelMode.Casual, 1, MapMenu.ShowReason.PlayerQuitLevel.ToString());
        // One second past the time-out, the next start opens a new session and reports the old one
        // as SessionCompleted.
        RestartLater(DataManager.Instance.basicSettings.sessionTimeOutTimeInSeconds + 1);

        Assert.NotEqual(first, DataManager.Instance.userData.sessionData.GetLastSession().id);
        GSData report = LastReport("SessionCompleted"), stats = report.GetGSData("sessionStats");
        Assert.Equal(first, report.GetString("sessionId"));
        Assert.Equal(new long?[] { 50, 20 }, new[] { stats.GetNumber("sessionLength"), stats.GetNumber("totalPlayTime") });
        Program.Execute("quit");
    }

    [Fact]
    public void AContinuedSessionKeepsItsLengthAndLastActiveTimeLeavesOutTheBackgroundAndKeepsTheSessionCap()
    {
        GameRun.Fresh();
        GameRun.Start();
        long timeOut = DataManager.Instance.basicSettings.sessionTimeOutTimeInSeconds;
        string first = Saved().GetLastSession().id;
        Engine.Run(10);
        // Pausing saves the 10 s so far. The 100 s in the background are not counted.
        SessionManager.Instance.gameObject.SendMessage("OnApplicationPause", true);
        Assert.Equal(10, Saved().GetLastSession().sessionLength);
        Engine.Run(100);
        SessionManager.Instance.gameObject.SendMessage("OnApplicationPause", false);
        Engine.Run(10);

        // Back shortly before the time-out ran out, then again 200 s after that run: the session goes on.
        RestartLater(timeOut - 100);
        Engine.Run(10);
        RestartLater(200);
        Assert.Equal(first, Saved().GetLastSession().id);
        // Three runs of 10 s in the foreground: before the pause, after resuming and after the
        // first restart.
        Assert.Equal(30, Saved().GetLastSession().sessionLength);

        UserSessionData sessions = DataManager.Instance.userData.sessionData;
        int cap = DataManager.Instance.basicSettings.maxSessionCountToKeep;
        while (sessions.GetTotalSessionCount() < cap) sessions.CreateNewSession(true);
        RestartLater(timeOut + 1);
        Assert.Equal(cap, Saved().GetTotalSessionCount());
        Program.Execute("quit");
    }

    [Fact]
    public void LevelStartAndCompleteReachTheServerAndItsParametersAreStoredPerLevelSet()
    {
        GameRun.Fresh();
        // Parameters the server returns when a casual level starts.
        GameSparksServerStandIn.SetLevelStartParameters("Casual", new GSData(D("spem", new List<object> { 0.9, 0.8 }, "powerUpToRemind", "Bomb", "damageToRemindPowerUp", 2L)));
        GameRun.Start();
        StartLevel(LevelMode.Casual, 1, 20);
        Assert.Equal(1L, LastReport("LevelStart").GetGSData("levelStats").GetNumber("playCount"));
        Assert.Equal(new object[] { "Casual", 1L }, new object[] { Sent("LevelStarted").Last().GetString("Mode"), Sent("LevelStarted").Last().GetNumber("LevelNumber") });
        SessionManager.Instance.GetLevelAdjustments(main, LevelMode.Casual, out var data, out var powerUp, out var damage);
        Assert.Equal(1, data.level);
        Assert.Equal(new List<float> { 0.9f, 0.8f }, data.shapePercentageMults);
        Assert.Equal(new object[] { "Bomb", 2L }, new object[] { powerUp, damage });

        DataManager.Instance.LevelCompleted(main, LevelMode.Casual, 1, 3);
        EventManager.LevelComplete(main, LevelMode.Casual, 1);
        // Between LevelComplete and the next step the casual adjustments are cleared. After the
        // step they hold level 2 with the same multipliers and are still in the file after quit.
        Assert.Null(Adjustments(LevelMode.Casual));
        Engine.Step();
        GSData stats = LastReport("LevelComplete").GetGSData("levelStats");
        Assert.Equal(new long?[] { 1, 20, 20 }, new[] { stats.GetNumber("completeCount"), stats.GetNumber("minCompleteTime"), stats.GetNumber("totalPlayTime") });
        Assert.Equal(1L, Sent("LevelComplete").Last().GetNumber("LevelNumber"));
        Assert.Equal(2, Adjustments(LevelMode.Casual).level);
        Program.Execute("quit");
        UserLevelDifficultyData stored = Saved().GetLevelDifficulty(main, LevelMode.Casual);
        Assert.Equal(2, stored.level);
        Assert.Equal(new List<float> { 0.9f, 0.8f }, stored.shapePercentageMults);
    }

    [Fact]
    public void PlayTimeLeavesOutPausesAFinishedLevelIsNotReportedAndOnlyParametersMarkedToBeKeptOutliveAFailedReport()
    {
        GameRun.Fresh();
        // Ninja parameters marked keepUsingIfNoConnection.
        GameSparksServerStandIn.SetLevelStartParameters("Ninja", new GSData(D("keepUsingIfNoConnection", true)));
        GameRun.Start();
        StartLevel(LevelMode.Casual, 1, 0);
        // Two rounds of 10 s play and 5 s pause, then 10 s more: 30 s of play with the pauses left
        // out.
        for (int i = 0; i < 2; i++) {
            Engine.Run(10);
            EventManager.GamePaused();
            Engine.Run(5);
            EventManager.GameResumed();
        }
        Engine.Run(10);
        CompleteLevel(LevelMode.Casual, 1);
        Assert.Equal(30, DataManager.Instance.userData.levelData.GetLevelStats(main, LevelMode.Casual, 1).totalPlayTime);

        // Finishing level 1 a second time sends no further event.
        int recorded = GameSparksServerStandIn.ReadEvents().Count;
        StartLevel(LevelMode.Casual, 1, 1);
        CompleteLevel(LevelMode.Casual, 1);
        Assert.Equal(recorded, GameSparksServerStandIn.ReadEvents().Count);

        StartLevel(LevelMode.Ninja, 1, 1);
        Assert.Equal(new[] { 1, 2 }, new[] { Adjustments(LevelMode.Ninja).level, Adjustments(LevelMode.Casual).level });
        var failed = new List<int>();
        GSEventManager.LeaderboardUpdatedDelegate onFailed = (key, level) => failed.Add(level);
        GSEventManager.OnLeaderboardUpdateFailed += onFailed;
        // "*" makes every request fail, so the ninja completion report fails and
        // OnLeaderboardUpdateFailed fires once with level 1.
        GameSparksServerStandIn.refused.Add("*");
        CompleteLevel(LevelMode.Ninja, 1);
        GSEventManager.OnLeaderboardUpdateFailed -= onFailed;
        Assert.Equal(new[] { 1 }, failed);
        // After the failed report the ninja parameters stay at level 1, while the casual ones,
        // which lack the keep flag, are gone.
        Assert.Equal(1, Adjustments(LevelMode.Ninja).level);
        Assert.Null(Adjustments(LevelMode.Casual));
        Program.Execute("quit");
    }

    [Fact]
    public void AFirstPurchaseInALevelAndAFailedLevelLeftToTheMapCountThePlayTimeOnce()
    {
        GameRun.Fresh();
        GameRun.Start();
        StartLevel(LevelMode.Casual, 1, 10);
        // A hard-coin purchase partway through the level.
        EventManager.VGoodPurchased("Bomb", 1, CoinType.Hard);
        Engine.Run(10);
        EventManager.LevelFailed(main, LevelMode.Casual, 1);
        // The 10 s before and the 10 s after the purchase are counted once: 20.
        Assert.Equal(20, DataManager.Instance.userData.levelData.GetLevelStats(main, LevelMode.Casual, 1).totalPlayTime);
        Engine.Run(5);
        EventManager.LevelQuit(main, LevelMode.Casual, 1, MapMenu.ShowReason.PlayerFailedLevel.ToString());
        // Leaving the failed level for the map 5 s later adds those seconds to both the level and
        // the session: 25.
        Assert.Equal(25, DataManager.Instance.userData.levelData.GetLevelStats(main, LevelMode.Casual, 1).totalPlayTime);
        Assert.Equal(25, DataManager.Instance.userData.sessionData.GetLastSession().totalPlayTime);
        Program.Execute("quit");
    }

    [Fact]
    public void PlayerFilesKeepFractionsInAnyLocaleANewerProgressVersionAndStartEmptyWhenCorruptOrNameless()
    {
        GameRun.Fresh();
        Directory.CreateDirectory(GameRun.dataDir);
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        try {
            // German culture writes commas as decimal marks. The fractions must still read back
            // exactly.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            var parms = new GSManager.LevelStartParameters { levelNumber = 2, spem = new List<float> { 0.9f, 0.8f },
                sbm = new List<Dictionary<string, GSManager.LevelStartParameters.BonusModifier>> { new Dictionary<string, GSManager.LevelStartParameters.BonusModifier> { { "Ice", new GSManager.LevelStartParameters.BonusModifier { thresholdMultiplier = 1.5f, weightMultiplier = 0.5f, cap = 2 } } } },
                spm = new List<GSManager.LevelStartParameters.PhysicsModifier> { new GSManager.LevelStartParameters.PhysicsModifier { haMult = 1.25f, sMult = 0.75f } } };
            new UserSessionData("p").AddLevelDifficulty(main, LevelMode.Casual, parms);
            UserLevelDifficultyData stored = new UserSessionData("p").GetLevelDifficulty(main, LevelMode.Casual);
            Assert.Equal(new List<float> { 0.9f, 0.8f }, stored.shapePercentageMults);
            Assert.Equal(new object[] { 1.5f, 0.5f, 2L }, new object[] { stored.bonusModifiers[0][BonusType.Ice].thresholdMultiplier, stored.bonusModifiers[0][BonusType.Ice].weightMultiplier, stored.bonusModifiers[0][BonusType.Ice].cap });
            Assert.Equal(new[] { 1.25f, 0.75f }, new[] { stored.physicsModifiers[0].haMult, stored.physicsModifiers[0].sMult });
        } finally {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }

        var dc = new UserDailyChallengeData("p");
        // A lower progress version does not replace a higher one, either in memory or in the file.
        dc.SetDailyChallengeProgressVersion(2);
        dc.SetDailyChallengeProgressVersion(1);
        Assert.Equal(new[] { 2L, 2L }, new[] { dc.dailyChallengeProgressVersion, new UserDailyChallengeData("p").dailyChallengeProgressVersion });
        // A player with an empty name still keeps values in memory.
        var nameless = new UserDailyChallengeData("");
        nameless.SetCurrentDCId(3, false);
        Assert.Equal(3, nameless.currentDCId);

        // Files that are not valid XML: the data starts empty, and later writes are saved and read
        // back.
        foreach (string file in new[] { "UserSessionData_q", "UserDCData_q" })
            File.WriteAllText(Path.Combine(GameRun.dataDir, file), "<broken");
        var sessions = new UserSessionData("q");
        sessions.CreateNewSession();
        Assert.Equal(1, new UserSessionData("q").GetTotalSessionCount());
        new UserDailyChallengeData("q").SetCurrentDCId(4);
        Assert.Equal(4, new UserDailyChallengeData("q").currentDCId);
    }

    [Fact]
    public void SignInFillsServerDataAndTheSessionDataWithItsEvents()
    {
        GameRun.Fresh();
        GameSparksServerStandIn.SetSessionData(new GSData(D(
            "news", new List<object> { D("newsId", 4L, "actionType", "Link", "actionLinkURL_Android", "http://a"), D("title", "no id") },
            "adLocations", D("Map", D("frequency", 2L, "firstShow", 1L)),
            "storeBadges", D("infoBadges", new List<object> { D("uniformId", "pack1", "scale", 1.5, "bg", D("r", 255L, "g", 0L, "b", 51L)) }))));
        var raised = new List<string>();
        GSEventManager.SessionDataUpdatedDelegate news = () => raised.Add("news"), ads = () => raised.Add("ads"), badges = () => raised.Add("badges");
        GSEventManager.OnNewsItemsChanged += news; GSEventManager.OnAdsChanged += ads; GSEventManager.OnStoreBadgesChanged += badges;
        GameRun.Start();
        GSEventManager.OnNewsItemsChanged -= news; GSEventManager.OnAdsChanged -= ads; GSEventManager.OnStoreBadgesChanged -= badges;
        // The handlers are called in the order news, ads, badges during Start.
        Assert.Equal(new[] { "news", "ads", "badges" }, raised);
        ServerData server = GSManager.Instance.serverData;
        Assert.Equal(new object[] { true, GSManager.GetDeviceId(), false, null }, new object[] { server.valid, server.playerId, server.didSpendMoney, server.hardCoins });
        SessionDataManager.NewsItem item = SessionDataManager.Instance.newsItems.Single();
        Assert.Equal(new object[] { 4, SessionDataManager.NewsItemAction.Link, "http://a" }, new object[] { item.newsId, item.actionType, item.actionLinkURL });
        SessionDataManager.StoreBadge badge = SessionDataManager.Instance.infoBadges.Single();
        Assert.Equal(new object[] { "pack1", 1.5f, new Color(1f, 0f, 0.2f), Color.white }, new object[] { badge.uniformId, badge.scale, badge.bgColor, badge.labelColor });

        StartLevel(LevelMode.Casual, 1, 1);
        CompleteLevel(LevelMode.Casual, 1);
        // After a level and a restart, the server data holds both coin counts and casual progress
        // at level 1.
        RestartLater(0);
        server = GSManager.Instance.serverData;
        Assert.Equal(new long?[] { 10, 100 }, new[] { server.hardCoins, server.softCoins });
        Assert.Equal(1L, server.ProgressDictionaryForKey("Casual")["LevelNumber"]);
        Program.Execute("quit");
    }

    [Fact]
    public void AdsFollowFirstShowFrequencyPauseMinimumLevelAndTheSwitch()
    {
        GameRun.Fresh();
        GameRun.Start();
        // A separate SessionDataManager that receives responses directly, without a sign-in.
        var session = new SessionDataManager();
        Action<Dictionary<string, object>> load = data => session.CheckResponseForSessionData(new GSTypedResponse(new GSData(D("scriptData", D("SessionData", data)))));
        load(D("minSecondsBetweenAds", 0L, "adLocations", D(
            "Map", D("frequency", 3L, "firstShow", 2L), "Never", D("frequency", 0L, "firstShow", 1L),
            "Slow", D("frequency", 1L, "firstShow", 1L, "minSeconds", 60L), "Broken", D("firstShow", 1L))));
        Func<string, bool> ask = session.ShouldShowAdInLocation;
        // With firstShow 2, the first ask is no and the second yes. After a showing, frequency 3
        // gives no, no, yes.
        Assert.Equal(new[] { false, true }, new[] { ask("Map"), ask("Map") });
        session.DidShowAdInLocation("Map");
        Assert.Equal(new[] { false, false, true }, new[] { ask("Map"), ask("Map"), ask("Map") });
        // Also no: frequency 0, a 60 s minimum right after loading, a location with no frequency,
        // and an unknown name.
        Assert.Equal(new[] { false, false, false, false }, new[] { ask("Never"), ask("Slow"), ask("Broken"), ask("Unknown") });

        // With minLevelForAds 1 there is no ad until a level is finished.
        load(D("minLevelForAds", 1L));
        Assert.False(ask("Map"));
        DataManager.Instance.LevelCompleted(main, LevelMode.Casual, 1, 1);
        Assert.True(ask("Map"));
        load(D("adsDisabled", true));
        Assert.False(ask("Map"));
        // A rewarded video counts in the saved session separately from interstitial impressions,
        // which stay 0.
        SessionManager.Instance.RewardedVideoSeen();
        Assert.Equal(new[] { 0, 1 }, new[] { Saved().GetLastSession().interstitialAdImpression, Saved().GetLastSession().rewardedVideoImpression });
        Program.Execute("quit");
    }

    [Fact]
    public void EachRequestClassSendsItsEventKeyAndAttributesAndAFailureReachesTheErrorCallback()
    {
        GameRun.Fresh();
        GameRun.Start();
        // Every LogEventRequest_ and LogChallengeEventRequest_ class in the requests namespace;
        // there must be 43.
        Type[] types = typeof(LogEventRequest).Assembly.GetTypes().Where(t => t.Namespace == "GameSparks.Api.Requests"
            && (t.Name.StartsWith("LogEventRequest_") || t.Name.StartsWith("LogChallengeEventRequest_"))).ToArray();
        Assert.Equal(43, types.Length);
        foreach (Type type in types) {
            object request = Activator.CreateInstance(type);
            var values = new Dictionary<string, object>();
            foreach (MethodInfo set in type.GetMethods().Where(m => m.Name.StartsWith("Set"))) {
                Type p = set.GetParameters()[0].ParameterType;
                // Each setter gets a value chosen by parameter type: "v" plus the setter's name
                // for strings, 7 for longs, otherwise GSData with n set to 1.
                object v = p == typeof(string) ? "v" + set.Name : p == typeof(long) ? (object)7L : new GSData(D("n", 1L));
                set.Invoke(request, new[] { v });
                // Only Set_ setters are expected among the recorded attributes, keyed by the name
                // after Set_, with GSData compared as its base dictionary.
                if (set.Name.StartsWith("Set_")) values[set.Name.Substring(4)] = v is GSData ? ((GSData)v).BaseData : v;
            }
            GSTypedResponse ok = null, failed = null;
            Action<GSTypedResponse> onOk = r => ok = r, onFail = r => failed = r;
            type.GetMethods().Single(m => m.Name == "Send" && m.GetParameters().Length == 2).Invoke(request, new object[] { onOk, onFail });
            Engine.Step();
            if (type.Name.StartsWith("LogChallengeEventRequest_")) {
                // The stand-in knows the key and its attributes, but no challenge instance to log it in.
                Assert.Null(ok);
                Assert.Equal(new[] { "challengeInstanceId" }, failed.Errors.BaseData.Keys.ToArray());
                continue;
            }
            Assert.True(ok != null, type.Name + " failed");
            GSData recorded = GameSparksServerStandIn.ReadEvents().Last();
            // The event key is the class name after its first underscore.
            Assert.Equal(type.Name.Substring(type.Name.IndexOf('_') + 1), recorded.GetString("eventKey"));
            Assert.Equal(values, recorded.GetGSData("attributes").BaseData);
        }
        Program.Execute("quit");
    }

    [Fact]
    public void AFailedSignInReportsItselfAndIsRetriedAfterThirtySeconds()
    {
        GameRun.Fresh();
        // Sign-in is refused at start. Auth reports false, and a hard-coin buy is refused.
        GameSparksServerStandIn.refused.Add("DeviceAuthenticationRequest");
        var auth = new List<bool>();
        GSEventManager.AuthEvent onAuth = auth.Add;
        GSEventManager.OnGSAuthChange += onAuth;
        GameRun.Start();
        Assert.False(GSManager.Instance.BuySaveMeWithHardCoins(3, null, null));
        GameSparksServerStandIn.refused.Clear();
        // The retry comes at 30 s: nothing has happened at 29 s, and auth reports true at 30 s.
        Engine.Run(29);
        Assert.Equal(new[] { false }, auth);
        Engine.Run(1);
        GSEventManager.OnGSAuthChange -= onAuth;
        Assert.Equal(new[] { false, true }, auth);
        Assert.True(GSManager.Instance.BuySaveMeWithHardCoins(3, null, null));
        Program.Execute("quit");
    }
}
