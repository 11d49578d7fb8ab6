/*
 * Checks the data layer end to end: the player's save files, the shipped level files, the energy
 * refill timer and the Save Me offer rules. Most tests call GameRun.Fresh and GameRun.Start to get
 * a new player with the default data, then end with the "quit" command. Restarting with
 * GameRun.Restart reads back what the previous run wrote. Each test depends on
 * DataManager.Instance, MainTimer.Instance and the files in GameRun.dataDir, which every run
 * changes.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using UnityEngine;
using Xunit;

public class StartupDataTests
{
    [Fact]
    public void FirstRunCreatesThePlayerAndASecondRunReadsItBackAndADamagedFileStartsFresh()
    {
        GameRun.Fresh();
        GameRun.Start();
        DataManager dm = DataManager.Instance;
        Assert.Equal(10, dm.GetTotalLevelCount(Level.mainLevelSetName));
        Assert.Equal(100, dm.softCoin);
        Assert.Equal(5, dm.energyItem.count);
        dm.SetSoftCoin(160, true);
        dm.ChangeInGameItemCount(dm.energyItem, 3, true);
        dm.ChangeInGameItemCount(dm.GetInGameItem("ExtraSlash"), 4, true);
        // Finishing main level 1 in Casual mode with 2 stars should survive the restart, and Ninja
        // mode's level 1 should stay unfinished.
        dm.LevelCompleted(Level.mainLevelSetName, LevelMode.Casual, 1, 2);
        // Quitting writes the save, so a single UserData_ file exists afterwards.
        Program.Execute("quit");
        string userFile = Directory.GetFiles(GameRun.dataDir, "UserData_*").Single();

        GameRun.Restart();
        GameRun.Start();
        dm = DataManager.Instance;
        Assert.Equal(160, dm.softCoin);
        Assert.Equal(3, dm.energyItem.count);
        Assert.Equal(4, dm.GetInGameItem("ExtraSlash").count);
        Assert.True(dm.IsLevelFinished(Level.mainLevelSetName, LevelMode.Casual, 1));
        Assert.Equal(2, dm.GetLevelStars(Level.mainLevelSetName, LevelMode.Casual, 1));
        Assert.False(dm.IsLevelFinished(Level.mainLevelSetName, LevelMode.Ninja, 1));
        Program.Execute("quit");

        // Cuts the save off in the middle of a tag, so the next start has to parse broken XML.
        File.WriteAllText(userFile, "<UserData><int k=");
        GameRun.Restart();
        string log = GameRun.Capture(() => GameRun.Start());
        Assert.Contains("XML Parse Error", log);
        // The broken file is logged as "XML Parse Error" and the player starts again from the
        // 100-coin default instead of failing.
        Assert.Equal(100, DataManager.Instance.softCoin);
        Program.Execute("quit");
        // XmlDocument.Load throws on XML that is not well-formed, so this only passes if quitting
        // replaced the damaged file with a complete one.
        new XmlDocument().Load(userFile);
    }

    [Fact]
    public void ShippedLevelsParseAnswerPerModeAndWriteBackTheSameModel()
    {
        // On a device whose locale has a decimal comma the settings and levels are still read and written with a point.
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // German formatting writes 0.2 as "0,2", so any parse or format that follows the current
        // culture would give wrong numbers here; the finally block puts the culture back for the
        // other tests.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try {
            GameRun.Fresh();
            GameRun.Start();
            Assert.Equal(0.2f, DataManager.Instance.saveMeSettings.maxLeftPercentageToOffer);
            Assert.Equal(0.5f, DataManager.Instance.powerUpSettings.buddhaBonusShapeSlicePercentFactor);
            LevelData[] levels = DataManager.Instance.GetLevels(Level.mainLevelSetName);
            LevelStageData stage = levels[2].stages[0];
            Assert.Single(stage.deathRings);
            Assert.Single(stage.deathSticks);
            Assert.NotEmpty(levels[1].stages[0].obstacles);
            // The same stage has a different target percentage and a different number of stars for
            // each mode: 0.35 and 3 stars in Casual, 0.25 and 4 in Ninja.
            Assert.Equal(0.35f, stage.GetTargetPercent(LevelMode.Casual));
            Assert.Equal(0.25f, stage.GetTargetPercent(LevelMode.Ninja));
            Assert.Equal(3, stage.GetStars(LevelMode.Casual).Count);
            Assert.Equal(4, stage.GetStars(LevelMode.Ninja).Count);

            LevelStageData boss = levels[3].stages[1];
            Assert.Equal(GameMode.Boss, boss.gameMode);
            Assert.Equal(40f, boss.boss.GetBossHp(LevelMode.Casual));
            Assert.Equal(55f, boss.boss.GetBossHp(LevelMode.Ninja));
            // Compared to 4 decimal places, because the value that was read is a float that need
            // not equal 0.6f exactly.
            Assert.Equal(0.6f, boss.GetTargetPercent(LevelMode.Casual), 4);
            // A boss made directly from its constructor also answers its HP per mode, without any
            // level file.
            Assert.Equal(60f, new LevelBossData(BossType.Dragon, 2, 0, 0).GetBossHp(LevelMode.Ninja));

            // Fractions, negative angles and an obstacle whose point list was empty are written and read back too.
            stage.deathRings[0].angle = -22.5f;
            stage.GetStars(LevelMode.Casual)[0].angle = 22.5f;
            stage.windBlades = new List<LevelWindBladeData> { new LevelWindBladeData("Wind Blade 1", Vector2.zero, MoveableRotateType.CW, 1.25f, -45f, 5) };
            stage.shape.decals.Add(new LevelDecalData("Decal 1", 1, Vector3.zero, new Vector2(1.5f, 0.5f), 12.5f));
            levels[6].stages[0].dragons[0].angle = -90f;
            var noPoints = new XmlDocument();
            noPoints.LoadXml("<ob><t>1</t><p>0,0</p><a>0</a><rt>0</rt><ps></ps></ob>");
            // Builds an obstacle from XML whose point list is empty, to check that the empty list
            // also survives a round trip.
            levels[1].stages[0].obstacles.Add(new LevelObstacleData(noPoints.DocumentElement.ChildNodes));

            var back = new LevelData[levels.Length];
            for (int i = 0; i < levels.Length; i++) {
                // Each level is written, parsed again and written a second time. The two strings
                // must match, so reading followed by writing keeps every field, including the
                // edits made above.
                string xml = levels[i].GetXMLString(false);
                var doc = new XmlDocument();
                doc.LoadXml(xml);
                back[i] = new LevelData(doc.DocumentElement.ChildNodes);
                Assert.Equal(xml, back[i].GetXMLString(false));
            }
            string written = levels[2].GetXMLString(false);
            // A point as decimal separator, even under de-DE, shows that the writer ignores the
            // thread culture.
            Assert.Contains("<p>0.35</p>", written);
            Assert.Contains("<a1>22.5</a1>", written);
            LevelStageData stageBack = back[2].stages[0];
            Assert.Equal(-22.5f, stageBack.deathRings[0].angle);
            Assert.Equal(22.5f, stageBack.GetStars(LevelMode.Casual)[0].angle);
            Assert.Equal(-45f, stageBack.windBlades[0].angle);
            Assert.Equal(1.25f, stageBack.windBlades[0].size);
            Assert.Equal(1.5f, stageBack.shape.decals[0].scale.x);
            Assert.Equal(0.5f, stageBack.shape.decals[0].scale.y);
            Assert.Equal(12.5f, stageBack.shape.decals[0].rotation);
            Assert.Equal(-90f, back[6].stages[0].dragons[0].angle);
            Assert.Equal(levels[1].stages[0].obstacles[0].points, back[1].stages[0].obstacles[0].points);
            // The obstacle whose point list was empty reads back with null points rather than an
            // empty list.
            Assert.Null(back[1].stages[0].obstacles.Last().points);
            Program.Execute("quit");
        } finally {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void PlayerFilesAreSavedAsXmlReadBackAndRenamedWithThePlayerId()
    {
        GameRun.Fresh();
        // UserData keeps each player in four files named with the player id: general data, level
        // data, session data and daily-challenge data.
        var user = new UserData("p1");
        user.levelData.SetLevelPlayCount("Main", LevelMode.Ninja, 3, 4, false);
        string session = user.sessionData.CreateNewSession(false).id;
        user.dailyChallengeData.SetCurrentDCId(7, false);
        user.LevelSetUnlocked("Main", LevelMode.Ninja, false);
        user.Save();
        foreach (string name in new[] { "UserData_p1", "UserLevelData_p1", "UserSessionData_p1", "UserDCData_p1" })
            new XmlDocument().Load(Path.Combine(GameRun.dataDir, name));

        // A new UserData with the same id reads the four files back from disk.
        user = new UserData("p1");
        Assert.Equal(4, user.levelData.GetLevelStats("Main", LevelMode.Ninja, 3).playCount);
        Assert.Equal(session, user.sessionData.GetLastSession().id);
        Assert.Equal(7, user.dailyChallengeData.currentDCId);
        Assert.True(user.IsLevelSetUnlocked("Main", LevelMode.Ninja));

        // Changing the id renames all four files, leaving none with the old suffix, and the
        // renamed files still load under the new id.
        user.ChangePlayerId("p2");
        Assert.Empty(Directory.GetFiles(GameRun.dataDir, "*_p1"));
        Assert.Equal(4, Directory.GetFiles(GameRun.dataDir, "*_p2").Length);
        Assert.Equal(7, new UserData("p2").dailyChallengeData.currentDCId);
    }

    [Fact]
    public void SpendingEnergyStartsTheRefillTimerWhichRefillsAndStopsAtTheMaximum()
    {
        GameRun.Fresh();
        GameRun.Start();
        DataManager dm = DataManager.Instance;
        Timer upTimer = null;
        EventManager.TimerIsUpAction onUp = t => upTimer = t;
        EventManager.OnTimerIsUp += onUp;
        try {
            // With the full 5 energy the refill timer does not run; spending down to 3 starts it.
            Assert.False(dm.energyTimer.isRunning);
            dm.ChangeInGameItemCount(dm.energyItem, 3, true);
            InGameItemTimer timer = (InGameItemTimer)MainTimer.Instance.GetTimer(InGameItemKeys.GetEnergyKey());
            Assert.Same(dm.energyTimer, timer);
            Assert.True(timer.isRunning);
            int h, m, s;
            timer.GetTime(out h, out m, out s);
            // One refill period is 1200 seconds. The range allows 1199 because a second may pass
            // between starting the timer and reading it.
            Assert.InRange(h * 3600 + m * 60 + s, 1199, 1200);

            // Two refill periods have passed while the game ran: both come back, one a frame.
            timer.SetEndTime(Ixtefen.Utils.GetGMTInSeconds() - 1201);
            Engine.Step();
            Assert.Same(timer, upTimer);
            Assert.Equal(4, dm.energyItem.count);
            Assert.True(timer.isRunning);
            Engine.Step();
            Assert.Equal(5, dm.energyItem.count);
            Assert.False(timer.isRunning);
        } finally {
            EventManager.OnTimerIsUp -= onUp;
        }

        // 90061 seconds is 86400 + 3600 + 60 + 1, so the day form gives 1 day, 1 hour and 1
        // minute, while GetTime adds the day into the hours: 25:01:01.
        var split = new Timer("split", Ixtefen.Utils.GetGMTInSeconds() + 90061);
        split.StartTimer();
        int d, hh, mm, ss;
        split.GetTimeWithDay(out d, out hh, out mm);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { d, hh, mm });
        split.GetTime(out hh, out mm, out ss);
        Assert.Equal(new[] { 25, 1, 1 }, new[] { hh, mm, ss });
        Program.Execute("quit");
    }

    [Fact]
    public void SaveMeIsOfferedFromSettingsCoinsAndStageStatsOrRefusedWithItsReason()
    {
        GameRun.Fresh();
        GameRun.Start();
        var go = new GameObject("Game Controller");
        // Deactivating the object before AddComponent stops Unity from calling the
        // GameController's Awake, so the component only holds the level data that LevelStats
        // needs.
        go.SetActive(false);
        GameController gc = go.AddComponent<GameController>();
        gc.levelData = DataManager.Instance.GetLevels(Level.mainLevelSetName)[0];
        var stats = new LevelStats(gc);
        try {
            SaveMe.SaveMeOfferReason reason;
            // Leaving 0.24 of the shape earns an offer for its percentage, but 0.3 does not, until
            // a stage play time of 61 seconds earns one for level time.
            Assert.True(SaveMe.ShouldOffer(1, 0, 0.24f, stats, out reason));
            Assert.Equal(SaveMe.SaveMeOfferReason.Percentage, reason);
            Assert.False(SaveMe.ShouldOffer(1, 0, 0.3f, stats, out reason));
            Assert.Equal(SaveMe.SaveMeOfferReason.NoOffered, reason);
            stats.stagePlayTime = 61f;
            Assert.True(SaveMe.ShouldOffer(1, 0, 0.3f, stats, out reason));
            Assert.Equal(SaveMe.SaveMeOfferReason.LevelTime, reason);

            DataManager.Instance.SetHardCoin(5, false);
            stats.stagePlayTime = 0f;
            // With 5 hard coins the same 0.24 case is refused, so the coin balance also decides
            // the offer.
            Assert.False(SaveMe.ShouldOffer(1, 0, 0.24f, stats, out reason));
            stats.stagePlayTime = 61f;
            DataManager.Instance.userData.SetSaveMeOfferDismissCountAfterLastUse(3, false);
            // After the player has dismissed the offer 3 times since last using it, it is refused
            // even though the level time alone would allow it.
            Assert.False(SaveMe.ShouldOffer(1, 0, 0.3f, stats, out reason));
            Assert.Equal(SaveMe.SaveMeOfferReason.NoOffered, reason);
        } finally {
            // LevelStats is disposed in finally so it is released even when an assertion fails.
            stats.Dispose();
        }
        Program.Execute("quit");
    }
}
