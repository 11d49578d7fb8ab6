using System;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// The daily challenge as a player runs it through the start: the map's tile, its popup, the parts played in the game scene,
// the reward and the challenge's time.
public class DailyChallengeTests : IDisposable
{
    const string Win = "Daily Challenge Popup/Window/";
    const string Strip = Win + "Parts/Daily Challenge Parts(Clone)/";

    static DataManager Data => DataManager.Instance;
    static DailyChallengeManager DC => Data.dailyChallengeManager;
    static GameController Game => UnityEngine.Object.FindObjectOfType<GameController>();
    static BoundaryShape Shape => UnityEngine.Object.FindObjectOfType<BoundaryShape>();
    static DailyChallengeButton Tile => UnityEngine.Object.FindObjectOfType<DailyChallengeButton>();

    static string Run(params string[] commands) => GameRun.Capture(() => { foreach (string c in commands) Program.Execute(c); });

    static string[] Screen() => Run("dump").Split('\n').Select(l => l.TrimEnd('\r')).ToArray();

    public void Dispose()
    {
        Program.Execute("quit");
    }

    // A new player with the first main levels finished with three stars each, as many as give the stars the daily challenge
    // asks for, or one fewer; the challenge's data may be changed before the map opens.
    static void ToMap(bool enoughStars = true, Action<UserDailyChallengeData> change = null)
    {
        GameRun.Fresh();
        GameRun.Start();
        int levels = DC.settings.requiredLevelStars / 3 - (enoughStars ? 0 : 1);
        for (int level = 1; level <= levels; level++)
            Data.LevelCompleted(Level.mainLevelSetName, LevelMode.Casual, level, 3);
        Run("wait 1");
        change?.Invoke(Data.userData.dailyChallengeData);
        Run("tap Play", "wait 3");
    }

    // On the map with the challenge just unlocked: the unlock popup closes and the tile opens the challenge's popup.
    static void OpenChallenge()
    {
        ToMap();
        Run("tap Close", "wait 1", "tap Daily Challenge Button", "wait 3");
    }

    static long Now => Ixtefen.Utils.GetGMTInSeconds();

    // Waits on the wall clock for the end's very second, runs frames in it, and again a second later.
    static void RunPastTheEnd(long end)
    {
        while (Now < end)
            System.Threading.Thread.Sleep(5);
        Run("wait 1.2");
        System.Threading.Thread.Sleep(1000);
        Run("wait 1.2");
    }

    static int PartLevel(int part) => DC.GetLevelNumber(DC.levelsInCurrentDC[part]);

    // The tile's image and icon, by their placeholders' names.
    static string TileLook() => Tile.rendererImage.sprite?.name + "," + Tile.rendererIcon.sprite?.name;

    // What each part of the popup's strip shows, by its sprite's name, and which one pulses as the current part.
    static string[] Parts()
    {
        string[] screen = Screen();
        return Enumerable.Range(1, 3).Select(i => {
            var indicator = GameObject.Find(Strip + "Part " + i).GetComponent<DailyChallengePartIndicator>();
            string current = screen.Contains(Strip + "Part " + i + "/Daily Challenge Indicator Anim(Clone)") ? " current" : "";
            return indicator.spriteRenderer.sprite.name + current;
        }).ToArray();
    }

    // A swipe across the shape along x or y that cuts off the most while it keeps 0.7 off the stars and 0.4 off the death
    // rings; a short wait when no such line cuts.
    static string CutOff()
    {
        var points = Shape.shapePoints.Select(p => new Vector2(p.x, p.y)).ToList();
        var stars = Game.stars.Select(s => (Vector2)(s.position + s.velocity * 0.1f)).ToList();
        DeathRing[] rings = UnityEngine.Object.FindObjectsOfType<DeathRing>();
        float best = 0f;
        string swipe = "wait 0.1";
        for (int axis = 0; axis < 2; axis++)
            foreach (int side in new[] { -1, 1 })
                for (float at = side < 0 ? stars.Min(s => s[axis]) - 0.7f : stars.Max(s => s[axis]) + 0.7f; Mathf.Abs(at) < 4f; at += side * 0.2f) {
                    Vector2 a = new Vector2(-6f, -6f), b = new Vector2(6f, 6f), off = Vector2.zero;
                    a[axis] = b[axis] = at;
                    off[axis] = 0.4f;
                    Vector3 hit;
                    if (rings.Any(r => new[] { -1, 0, 1 }.Any(k => r.IsCollideWithSegment(a + off * k, b + off * k, out hit))))
                        continue;
                    float cut = side < 0 ? at - points.Min(p => p[axis]) : points.Max(p => p[axis]) - at;
                    if (cut > best) {
                        best = cut;
                        Func<Vector2, Vector2> screen = p => GameController.cameraPerspective.WorldToScreenPoint(Shape.transform.TransformPoint(new Vector3(p.x, p.y, Shape.frontZ)));
                        swipe = string.Format("swipe {0} {1} {2} {3}", (int)screen(a).x, (int)screen(a).y, (int)screen(b).x, (int)screen(b).y);
                    }
                    break;
                }
        return swipe;
    }

    // Taps the popup's play button and wins the level it starts; back on the map the popup plays the part's animation.
    static int PlayAndWin()
    {
        Run("tap Play", "wait 3", "tap Play", "wait 1");
        int level = Game.level;
        Assert.Equal(DailyChallenge.generalSetName, Game.levelSetName);
        for (int i = 0; i < 20 && Game.shapePercent > Game.targetPercent; i++)
            Run(CutOff(), "wait 0.3");
        Assert.True(Game.shapePercent <= Game.targetPercent);
        Run("wait 6");
        return level;
    }

    // Taps the popup's play button and slashes through the stars until no sword is left, then gives up.
    static int PlayAndFail()
    {
        Run("tap Play", "wait 3", "tap Play", "wait 1");
        int level = Game.level;
        for (int i = 0; i < 6 && !Screen().Contains("Extra Sword Buy Popup"); i++) {
            Star star = Game.stars.First();
            Vector2 at = star.position + star.velocity * 0.08f;
            Func<float, Vector2> screen = x => GameController.cameraPerspective.WorldToScreenPoint(Shape.transform.TransformPoint(new Vector3(x, at.y, Shape.frontZ)));
            Run(string.Format("swipe 0 {0} 720 {1}", (int)screen(-6f).y, (int)screen(6f).y), "wait 2");
        }
        Run("back", "wait 6");
        return level;
    }

    [Fact]
    public void TheTileOpensTheRequirementsWhileLockedThePartsAndRewardWhenActiveAndTheCountdownWhileWaiting()
    {
        ToMap(false);
        Assert.Equal("Daily Challenge Passive,Daily Challenge Lock", TileLook());
        Run("tap Daily Challenge Button", "wait 1");
        Assert.Contains("Level Mode Requirements Popup", Screen());

        OpenChallenge();
        Assert.Equal("Daily Challenge Active,Daily Challenge Play", TileLook());
        Assert.Equal(new[] { "Indicator current", "Indicator", "Indicator" }, Parts());
        DailyChallengeReward reward = DC.currentDCReward;
        var counts = new[] { reward.hardCoinCount, reward.softCoinCount }.Concat(reward.vGoods?.Values ?? Enumerable.Empty<int>()).Where(n => n > 0);
        Assert.Equal(counts.Select(n => Win + "Rewards/Daily Challenge Reward Icon(Clone)/Count: <#ffd600>x</color>" + n),
            Screen().Where(l => l.StartsWith(Win + "Rewards/") && l.Contains("/Count")));
        Assert.Contains(Win + "Play/Label: BUTTON/PLAY", Screen());

        ToMap(true, dc => dc.SetDCExpireTimeInSeconds(Now + 600, false));
        Assert.Equal("Daily Challenge Active,", TileLook());
        Run("tap Daily Challenge Button", "wait 1");
        string[] screen = Screen();
        Assert.Contains("Level Mode Wait Popup/Window/Text Title: Daily Challenge", screen);
        const string countdown = "Level Mode Wait Popup/Window/Text: New levels in ";
        long shown = (long)TimeSpan.Parse(screen.Single(l => l.StartsWith(countdown)).Substring(countdown.Length)).TotalSeconds;
        Assert.InRange(shown, DC.currentDCExpireTimeInSeconds - Now, DC.currentDCExpireTimeInSeconds - Now + 3);

        // The same popup for the ninja mode's new levels counts down too.
        Run("tap Ok", "wait 1");
        PopupManager.CreateLevelModeWaitPopup(Level.mainLevelSetName, LevelMode.Ninja, Now + 600).Show();
        Run("wait 1");
        Assert.Contains(Screen(), l => l.StartsWith(countdown + "00:"));
    }

    [Fact]
    public void PlayStartsTheCurrentPartsLevelAWinMovesOnToTheNextPartAndAFailStartsTheChallengeOver()
    {
        OpenChallenge();
        Data.basicSettings.maxFailedCountInLevel = 1;
        Assert.Equal(PartLevel(0), PlayAndWin());
        Assert.Equal(Level.mainLevelSetName, Data.currentLevelSetName);
        Assert.Contains("Menu/Map Menu/Dojo", Screen());
        Assert.Equal(new[] { "Indicator Completed", "Indicator current", "Indicator" }, Parts());
        Assert.Equal(1, DC.GetCurrentPart(LevelMode.Casual));

        Assert.Equal(PartLevel(1), PlayAndFail());
        Assert.Equal(new[] { "Indicator Completed", "Indicator Failed", "Indicator" }, Parts());
        Assert.Equal(-1, DC.GetCurrentPart(LevelMode.Casual));
        Run("tap Play", "wait 3");
        Assert.Equal(PartLevel(0), Game.level);
    }

    [Fact]
    public void WinningTheThirdPartCreditsTheRewardSavesReportsItAndTheTileShowsTheChallengeCompleted()
    {
        ToMap(true, dc => dc.SetRewardDataInXML(DC.settings.rewardsInXML.Last(), false));
        Run("tap Close", "wait 1", "tap Daily Challenge Button", "wait 3");
        DailyChallengeReward reward = DC.currentDCReward;
        int hard = Data.hardCoin, soft = Data.softCoin;
        var items = reward.vGoods.ToDictionary(v => v.Key, v => Data.GetInGameItem(v.Key).count + v.Value);
        for (int part = 0; part < 3; part++)
            Assert.Equal(PartLevel(part), PlayAndWin());

        Assert.Equal(new[] { "Indicator Completed", "Indicator Completed", "Indicator Completed" }, Parts());
        int icons = items.Count + (reward.hardCoinCount > 0 ? 1 : 0) + (reward.softCoinCount > 0 ? 1 : 0);
        Assert.Equal(icons, Screen().Count(l => l.StartsWith(Win + "Rewards/") && l.EndsWith("/Collected")));
        GSData report = GameSparksServerStandIn.ReadEvents().Last(e => e.GetString("eventKey") == "DailyLevelCompleted").GetGSData("attributes");
        Assert.Equal(UserDailyChallengeData.GetDailyChallengeStringId(DC.currentDCId, LevelMode.Casual), report.GetString("DailyLevelId"));
        Run("tap Close", "wait 1");
        Assert.Equal("Daily Challenge Passive,Daily Challenge Check", TileLook());
        Run("tap Daily Challenge Button", "wait 1");
        Assert.DoesNotContain(Screen(), l => l.EndsWith(" Popup"));

        GameRun.Restart();
        GameRun.Start();
        Assert.Equal(new[] { hard + reward.hardCoinCount, soft + reward.softCoinCount }, new[] { Data.hardCoin, Data.softCoin });
        Assert.All(items, i => Assert.Equal(i.Value, Data.GetInGameItem(i.Key).count));
        Assert.True(Data.userData.dailyChallengeData.IsDailyChallengeCompleted(DC.currentDCId, LevelMode.Casual));
    }

    // In the very second the challenge ends neither the tile's once-a-second check nor the map's sees it as ended; a second
    // later they pick the new challenge.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AChallengeThatEndsWhileTheMapIsShownIsReplacedAndTheTileShowsTheNewOne(bool completed)
    {
        long end = Now + 3;
        ToMap(true, dc => { dc.SetDCExpireTimeInSeconds(end, false); if (completed) dc.DailyChallengeCompleted(dc.currentDCId, LevelMode.Casual, false); });
        int id = DC.currentDCId;
        Run("tap Close", "wait 1");
        Assert.Equal(completed ? "Daily Challenge Passive,Daily Challenge Check" : "Daily Challenge Active,", TileLook());
        RunPastTheEnd(end);
        Assert.Equal(id + 1, DC.currentDCId);
        Assert.True(DC.currentDCExpireTimeInSeconds > Now);
        Assert.Equal("Daily Challenge Active,Daily Challenge Play", TileLook());
        Assert.Contains(Screen(), l => l.StartsWith("Menu/Map Menu/Daily Challenge/Timer: ") && l.EndsWith(" hours"));
        Run("tap Daily Challenge Button", "wait 1");
        string[] screen = Screen();
        Assert.Contains("Daily Challenge Popup", screen);
        Assert.DoesNotContain("Error Popup", screen);
    }

    // A part won, then the challenge ends while the map shows it (a level finished meanwhile refreshes the tile).
    [Fact]
    public void AChallengeThatEndsAfterAPartIsWonIsReplacedOnTheMap()
    {
        OpenChallenge();
        PlayAndWin();
        Run("tap Close", "wait 1");
        int id = DC.currentDCId;
        long end = Now + 2;
        Data.userData.dailyChallengeData.SetDCExpireTimeInSeconds(end, false);
        Data.LevelCompleted(Level.mainLevelSetName, LevelMode.Casual, 1, 3);
        RunPastTheEnd(end);
        Assert.Equal(id + 1, DC.currentDCId);
        Assert.Equal("Daily Challenge Active,Daily Challenge Play", TileLook());
    }

    // A new challenge asked for when the last one ended is asked for once until the server answers, however often the manager
    // is checked meanwhile; the answer brings the new challenge.
    [Fact]
    public void AnEndedChallengeIsAskedForOnceUntilTheServerAnswers()
    {
        ToMap();
        Run("tap Close", "wait 1");
        Func<int> asked = () => GameSparksServerStandIn.ReadEvents().Count(e => e.GetString("eventKey") == "DailyLevelHandShake");
        int before = asked();
        Data.userData.dailyChallengeData.SetDCExpireTimeInSeconds(Now - 1, false);
        DC.Update();
        DC.Update();
        Run("wait 0.5");
        Assert.Equal(before + 1, asked());
        Assert.True(DC.currentDCExpireTimeInSeconds > Now);
    }

    // A part's indicator set without animation calls back as with it.
    [Fact]
    public void APartSetCompletedOrFailedWithoutAnimationCallsBack()
    {
        OpenChallenge();
        var indicator = GameObject.Find(Strip + "Part 3").GetComponent<DailyChallengePartIndicator>();
        int calls = 0;
        indicator.SetStatus(DailyChallengePartIndicator.Status.Completed, false, () => calls++);
        indicator.SetStatus(DailyChallengePartIndicator.Status.Failed, false, () => calls++);
        Assert.Equal(2, calls);
    }

    [Fact]
    public void AfterAPartTheMapTakesTouchesOnceThePopupClosesAndAfterARestartInAPartItShowsTheMainSet()
    {
        OpenChallenge();
        PlayAndWin();
        Run("tap Close", "wait 1", "tap Level - 2", "wait 3");
        Assert.Equal(Level.mainLevelSetName, Game.levelSetName);
        Assert.Equal(2, Game.level);

        Run("quit");
        GameRun.Restart();
        GameRun.Start();
        Run("wait 1", "tap Play", "wait 3", "tap Daily Challenge Button", "wait 3", "tap Play", "wait 3");
        Assert.Equal(DailyChallenge.generalSetName, Game.levelSetName);
        Run("quit");
        GameRun.Restart();
        GameRun.Start();
        Run("wait 1", "tap Play", "wait 3");
        Assert.Equal(Level.mainLevelSetName, Data.currentLevelSetName);
        Assert.Contains("Menu/Map Menu/Dojo", Screen());
    }
}
