using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// The game scene as a player runs it through the start: cutting, stages, the end popups, reports and the level's objects.
public class GameTests : IDisposable
{
    /// <summary>
    /// Each access searches the scene again, so after the game scene is left this is null, which
    /// the energy test's Assert.Null relies on.
    /// </summary>
    static GameController Game => UnityEngine.Object.FindObjectOfType<GameController>();
    static BoundaryShape Shape => UnityEngine.Object.FindObjectOfType<BoundaryShape>();
    static DataManager Data => DataManager.Instance;
    /// <summary>
    /// Cut stores the axis of the line it chose here (0 for x, 1 for y) and stores the line's
    /// coordinate on that axis in cutAt. A test reads them after Run(Cut(...)) to work out which
    /// side of the shape was kept.
    /// </summary>
    static int cutAxis;
    static float cutAt;

    /// <summary>
    /// The console output of these commands is not captured, so tests wrap Run in GameRun.Capture
    /// when they assert on the log. Open passes empty strings for the steps it leaves out.
    /// </summary>
    static void Run(params string[] commands) => Array.ForEach(commands, c => Program.Execute(c));
    static string Screen() => GameRun.Capture(() => Program.Execute("dump"));

    // The stars' random starts and turns, the same in every run.
    public GameTests()
    {
        // xUnit builds a new instance for each test, so every test starts from the same seed.
        UnityEngine.Random.InitState(11);
    }

    public void Dispose()
    {
        // Quits the program after each test, whether the test passed or failed.
        Program.Execute("quit");
    }

    static void Fresh()
    {
        // Starts from a new data folder with reset statics, then runs the program for half a
        // second of game time.
        GameRun.Fresh();
        GameRun.Start();
    }

    // A new player with the first main levels finished goes from the map into the level.
    internal static void Open(int level, int finished = 0, bool ninja = false, int swords = 3, string booster = null)
    {
        Fresh();
        // Sets the number of failures allowed in a level. The HUD's sword badge starts at this
        // count, as the "Badge: 3" check in the death-ring test shows with the default of 3.
        Data.basicSettings.maxFailedCountInLevel = swords;
        // Wins levels 1 to finished with one star each, so level finished + 1 is open on the map.
        // For example, Open(4, 3) wins levels 1, 2 and 3.
        for (int i = 1; i <= finished; i++)
            Data.LevelCompleted(Level.mainLevelSetName, LevelMode.Casual, i, 1);
        if (ninja)
            Data.userData.LevelSetUnlocked(Level.mainLevelSetName, LevelMode.Ninja, true);
        // The steps are: leave the start screen, optionally open the Ninja tab, tap the level's
        // tile, optionally pick a booster, then tap the level popup's Play. The waits give scene
        // loads and popups time to finish.
        Run("wait 1", "tap Play", "wait 2", ninja ? "tap Tab Main Ninja" : "", "wait 1", "tap Level - " + level, "wait 3", booster != null ? "tap " + booster + " Booster" : "", "tap Play", "wait 1");
        Assert.Equal(level, Game.level);
    }

    // A swipe between two points of the shape's plane.
    static string Swipe(Vector2 a, Vector2 b)
    {
        // A point on the shape's plane is placed at the shape's front z, moved into world space by
        // the shape's transform and projected by the camera. Converting the result to Vector2
        // drops its depth.
        Func<Vector2, Vector2> screen = p => GameController.cameraPerspective.WorldToScreenPoint(Shape.transform.TransformPoint(new Vector3(p.x, p.y, Shape.frontZ)));
        Vector2 from = screen(a), to = screen(b);
        // Pixel coordinates are truncated to whole numbers for the command.
        return string.Format("swipe {0} {1} {2} {3}", (int)from.x, (int)from.y, (int)to.x, (int)to.y);
    }

    // A swipe across the shape along x or y = cutAt, missing every star by 0.6; it cuts off the most or the least.
    internal static string Cut(bool most = true)
    {
        // The shape's bounding box, which the scan below walks in steps of 5%.
        Vector2 min = new Vector2(Shape.shapePoints.Min(p => p.x), Shape.shapePoints.Min(p => p.y));
        Vector2 max = new Vector2(Shape.shapePoints.Max(p => p.x), Shape.shapePoints.Max(p => p.y));
        // Uses the stars' current positions, whereas Hit looks ahead to where its star will be.
        List<Vector2> stars = Game.stars.Select(s => (Vector2)s.position).ToList();
        float best = -1f;
        string swipe = null;
        for (int axis = 0; axis < 2; axis++)
            for (float t = 0.05f; t < 0.96f; t += 0.05f) {
                float c = Mathf.Lerp(min[axis], max[axis], t);
                int below = stars.Count(s => s[axis] < c);
                // off is the share of the box expected to be cut away, taking the piece with fewer
                // stars as the one removed. For example, with 4 stars and 1 below a line at t =
                // 0.3, the low side goes and off is 0.3. With 3 below, off is 0.7. With 2 below,
                // off is the smaller of t and 1 − t.
                float off = below * 2 < stars.Count ? t : below * 2 > stars.Count ? 1f - t : Mathf.Min(t, 1f - t);
                // Skips lines that pass within 0.6 of a star. With most false the score is 1 −
                // off, so the smallest cut wins. Because of the strict comparison, the first of
                // several equal lines is kept.
                if (stars.Any(s => Mathf.Abs(s[axis] - c) < 0.6f) || (most ? off : 1f - off) <= best)
                    continue;
                best = most ? off : 1f - off;
                cutAxis = axis;
                cutAt = c;
                // For axis 0 this gives the vertical line x = c running from 0.5 below the box to
                // 0.5 above it, so the swipe starts and ends off the shape.
                Vector2 a = min - Vector2.one * 0.5f, b = max + Vector2.one * 0.5f;
                a[axis] = b[axis] = c;
                swipe = Swipe(a, b);
            }
        // Fails the test when every candidate line comes within 0.6 of a star.
        Assert.NotNull(swipe);
        return swipe;
    }

    // A swipe across the shape through the first star, where it will be when the cut is made.
    internal static string Hit()
    {
        Star star = Game.stars.First();
        // Predicts the star's height 0.08 s ahead, when the swipe is expected to land. The
        // horizontal line makes the star's x and its x velocity irrelevant.
        float y = star.position.y + star.velocity.y * 0.08f;
        return Swipe(new Vector2(-4f, y), new Vector2(4f, y));
    }

    static void CutToTarget()
    {
        int stage = Game.stage;
        // Stops when the stage changes, when the level-complete popup shows, or after 8 cuts. Each
        // check takes a fresh dump of the screen.
        for (int i = 0; i < 8 && Game.stage == stage && !Screen().Contains("Level Complete Popup"); i++)
            Run(Cut(), "wait 0.3");
    }

    /// <summary>
    /// Last throws when no event with this key has been sent, which fails the test.
    /// </summary>
    static GSData LastEvent(string key) => GameSparksServerStandIn.ReadEvents().Last(e => e.GetString("eventKey") == key).GetGSData("attributes");

    [Fact]
    public void ASwipeAcrossTheShapeCutsOffThePieceWithFewerStarsAndScoresWhileAMissCutsNothing()
    {
        Open(1);
        Assert.Equal(0, NewScoreKeeper.current.score.totalScore);
        // These pixels are near the screen's bottom edge and clear of the shape, so this swipe is
        // a miss and the next line expects nothing cut.
        Run("swipe 40 1250 700 1200", "wait 0.2");
        Assert.Equal(1f, Game.shapePercent);

        MeshFilter bar = GameObject.Find("Slice Bar/Bar").GetComponent<MeshFilter>();
        // The x position of the bar's third vertex marks where the slice bar ends before the cut.
        // The cut should pull it back, as checked further down.
        float barEnd = bar.sharedMesh.vertices[2].x;
        int stars = Game.stars.Count();
        Run(Cut(false));
        // After the cut every point lies on one side of the line, within a tolerance of 0.02.
        // lowStays tells which side was kept.
        bool lowStays = Shape.shapePoints.All(p => (cutAxis == 0 ? p.x : p.y) < cutAt + 0.02f);
        Assert.True(lowStays || Shape.shapePoints.All(p => (cutAxis == 0 ? p.x : p.y) > cutAt - 0.02f));
        // The expected value treats the shape as spanning −2.5 to 2.5 on the cut axis. For
        // example, keeping the low side of a cut at 1.0 leaves (1 + 2.5) / 5 = 0.7.
        Assert.Equal(lowStays ? (cutAt + 2.5f) / 5f : (2.5f - cutAt) / 5f, Game.shapePercent, 2);
        // leftPercent rescales the remaining share from the range 0.3 to 1 onto the range 0 to 1.
        // For example, a shapePercent of 0.65 gives 0.5.
        Assert.Equal((Game.shapePercent - 0.3f) / 0.7f, Game.leftPercent, 4);
        // At most half of the stars were cut away with the removed piece.
        Assert.True(Game.stars.Count() * 2 >= stars);
        Assert.All(Game.stars, s => Assert.True(Shape.PointIsInside(s.position)));
        Assert.Contains("Board/Shape_Removed_0", Screen());
        Assert.Contains("RemovedSliceBar_0", Screen());
        Assert.True(bar.sharedMesh.vertices[2].x < barEnd);
        int score = NewScoreKeeper.current.score.totalScore;
        Assert.True(score > 0);

        float left = Game.shapePercent;
        // The wait gives the removed piece time to go, so the dump below no longer lists
        // Shape_Removed_0.
        Run("wait 2");
        Run(Cut(), "wait 3");
        Assert.True(Game.shapePercent < left);
        Assert.True(NewScoreKeeper.current.score.totalScore > score);
        string screen = Screen();
        Assert.DoesNotContain("Shape_Removed_0", screen);
        // The dump shows one Gold Star object for each star still in play.
        Assert.Equal(Game.stars.Count(), screen.Split('\n').Count(l => l.EndsWith("/Stars/Gold Star(Clone)")));
    }

    [Fact]
    public void ReachingTheTargetFinishesTheStageAndBringsTheNextAndTheLastStageCompletesTheLevel()
    {
        Open(4, 3);
        // Level 4 has a target of 0.4 in its first stage, and its second stage's target is checked
        // at 0.6 below.
        Assert.Equal(0.4f, Game.targetPercent);
        CutToTarget();
        Assert.Equal(1, Game.stage);
        Run("wait 2");
        string screen = Screen();
        Assert.Contains("Board/Boundary Shape 2/Shape", screen);
        Assert.DoesNotContain("Boundary Shape 1", screen);
        // The target is rounded to 4 places because it comes out of float arithmetic and is not
        // exactly 0.6.
        Assert.Equal(new[] { 1f, 0.6f }, new[] { Game.shapePercent, (float)Math.Round(Game.targetPercent, 4) });
        // The HUD shows one stage point for each of the level's two stages.
        Assert.Equal(2, screen.Split('\n').Count(l => l == "HUD/Stage Bar/Stage Point(Clone)"));

        CutToTarget();
        Run("wait 2");
        Assert.Contains("Level Complete Popup", Screen());
        Assert.True(Data.IsLevelFinished(Level.mainLevelSetName, LevelMode.Casual, 4));
    }

    [Fact]
    public void LevelCompleteShowsTheScorePartsAndStarsCreditsCoinsSavesProgressAndNextOpensTheNextLevel()
    {
        Open(1);
        CutToTarget();
        var titles = new List<string>();
        // Steps the engine one frame at a time for 400 frames. Each new text of the score title is
        // recorded as the popup counts through its parts. Engine.Step runs after each pass of the
        // loop body.
        for (int i = 0; i < 400; i++, Engine.Step()) {
            GameObject title = GameObject.Find("Level Complete Popup/Window/Score Title");
            if (title != null && titles.LastOrDefault() != title.GetComponent<TMPro.TextMeshPro>().text)
                titles.Add(title.GetComponent<TMPro.TextMeshPro>().text);
        }
        // The count starts with the slash score and ends with the total. The check below expects
        // neither a bonus-catch part nor an extra-move part for this play.
        Assert.Equal(new[] { "LEVEL_COMPLETE/SLASH", "LEVEL_COMPLETE/TOTAL" }, new[] { titles.First(), titles.Last() });
        Assert.Empty(titles.Intersect(new[] { "LEVEL_COMPLETE/BONUS_CATCH", "LEVEL_COMPLETE/EXTRA_MOVE" }));

        int stars = Data.GetLevelStars(Level.mainLevelSetName, LevelMode.Casual, 1);
        Assert.Equal(NewScoreKeeper.current.numStars, stars);
        Assert.InRange(stars, 1, 3);
        string screen = Screen();
        Assert.Contains("Score: " + NewScoreKeeper.current.score.totalScore.ToString("n0"), screen);
        // The coin reward is 10 per star, and the soft-coin check below expects it added to a new
        // player's 100.
        Assert.Contains("Coin Reward: " + 10 * stars, screen);
        for (int i = 1; i <= 3; i++)
            Assert.Equal(i <= stars, screen.Contains("Star Bg " + i + "/Star " + i));
        Assert.Equal(100 + 10 * stars, Data.softCoin);

        Run("tap Next", "wait 3");
        screen = Screen();
        Assert.Contains("Level - 1/Star " + stars, screen);
        Assert.DoesNotContain("Level - 1/Star " + (stars + 1), screen);
        Assert.Contains("Level - 2/Map Point Current", screen);
        // Quits and then restarts on the same data folder, so the checks that follow read the
        // progress that was saved.
        Run("quit");

        GameRun.Restart();
        GameRun.Start();
        Assert.Equal(100 + 10 * stars, Data.softCoin);
        Assert.Equal(stars, Data.GetLevelStars(Level.mainLevelSetName, LevelMode.Casual, 1));
        Run("tap Play", "wait 2", "tap Level - 2", "wait 3");
        Assert.Equal(2, Game.level);
    }

    [Fact]
    public void RunningOutOfSlashesFailsTheStageAndTheLastSwordLeadsToTheFailedPopupWhichTakesEnergyAndRetries()
    {
        // Ninja mode with two swords. Its target for level 1 is 0.2.
        Open(1, 0, true, 2);
        Assert.Equal(0.2f, Game.targetPercent);
        Run("swipe 40 1250 700 1200", "wait 0.2");
        // Five smallest cuts leave the shape between 21% and 99%. The sixth cut, captured next,
        // fails the stage with one damage.
        for (int i = 0; i < 5; i++)
            Run(Cut(false), "wait 0.3");
        Assert.InRange(Game.shapePercent, 0.21f, 0.99f);
        Assert.Contains("Stage Fail | Total Damage: 1", GameRun.Capture(() => Run(Cut(false))));
        Run("wait 2");
        // After a failed stage the shape comes back whole, and one sword is left on the badge.
        Assert.Equal(1f, Game.shapePercent);
        Assert.DoesNotContain("Extra Sword Buy Popup", Screen());
        Assert.Contains("HUD/Sword Button/Badge: 1", Screen());

        // Hitting a star with the last sword brings up the offer of an extra sword.
        Run(Hit(), "wait 2");
        Assert.Contains("Extra Sword Buy Popup", Screen());
        // Energy is still 5 while the offer is shown. After the offer is declined and the failed
        // popup has been up for a while, energy has dropped by one.
        Assert.Equal(5, Data.energyItem.count);
        Run("back", "wait 2");
        Assert.Contains("Level Failed Popup/Window/Restart/Label: BUTTON/RETRY", Screen());
        Run("wait 3");
        Assert.Equal(4, Data.energyItem.count);
        Run("tap Restart", "wait 3");
        Assert.DoesNotContain("Level Failed Popup", Screen());
        Assert.Equal(1f, Game.shapePercent);
        Run(Cut(false), "wait 0.1");
        Assert.True(Game.shapePercent < 1f);
    }

    [Fact]
    public void AFreeSwordRestartsTheStageAndWithoutEnoughEnergyRetryIsRefusedAndCancelReturnsToTheMap()
    {
        Open(1, 0, false, 1);
        Data.ChangeInGameItemCount(Data.energyItem, 1, true);
        Run(Hit(), "wait 2");
        // The first extra-sword offer here is free, and buying it restarts the stage with the
        // shape whole.
        Assert.Contains("Extra Sword Buy Popup/Window/Purchase/Price: BUTTON/FREE", Screen());
        Run("tap Purchase", "wait 3");
        Assert.DoesNotContain("Extra Sword Buy Popup", Screen());
        Assert.Equal(1f, Game.shapePercent);
        // One hit for each sword the purchase gave uses them all up, so the offer comes back.
        for (int i = 0; i < BoosterController.extraSwordCount; i++)
            Run(Hit(), "wait 2");
        Assert.Contains("Extra Sword Buy Popup", Screen());
        Run("back", "wait 4");
        Assert.Equal(0, Data.energyItem.count);
        Run("tap Restart", "wait 1");
        // With no energy left, retrying brings up the out-of-energy popup instead of restarting.
        Assert.Contains("Out Of Energy Popup", Screen());
        Run("back", "wait 1", "tap Cancel", "wait 3");
        // Cancelling the failed popup leaves the game scene for the map.
        Assert.Null(Game);
        Assert.Contains("Menu/Map Menu/Main Map/Content/Level - 1", Screen());
    }

    [Fact]
    public void TheLevelsStatsReachTheSessionManagerAndTheServerAtLevelStartAndEnd()
    {
        Open(1);
        // Starting the level counts one play, and the server receives a LevelStarted event with
        // the mode's name and the level number.
        Assert.Equal(1, Data.userData.levelData.GetLevelStats(Level.mainLevelSetName, LevelMode.Casual, 1).playCount);
        Assert.Equal(new object[] { "Casual", 1L }, new object[] { LastEvent("LevelStarted").GetString("Mode"), LastEvent("LevelStarted").GetNumber("LevelNumber") });

        Run(Hit(), "wait 2");
        // A hit on a star counts as damage in the level's stats.
        Assert.Equal(1, Data.userData.levelData.GetLevelStats(Level.mainLevelSetName, LevelMode.Casual, 1).totalDamageCount);
        CutToTarget();
        Run("wait 1");
        UserLevelStatsData stats = Data.userData.levelData.GetLevelStats(Level.mainLevelSetName, LevelMode.Casual, 1);
        Assert.Equal(new int?[] { 1, 1 }, new[] { stats.completeCount, stats.damageCountBeforeFinishLevel });
        // The win reports no fails before it, because the one hit cost a sword but did not fail
        // the play.
        Assert.Equal(new long?[] { 1, 0 }, new[] { LastEvent("LevelComplete").GetNumber("LevelNumber"), LastEvent("LevelComplete").GetNumber("FailsBeforeWin") });
        GSData report = LastEvent("UpdateMiscData").GetGSData("UserInfo");
        Assert.Equal("LevelComplete", report.GetString("report"));
        // The UpdateMiscData report names its trigger and carries the level's stats, including the
        // one damage.
        Assert.Equal(1L, report.GetGSData("levelStats").GetNumber("totalDamage"));
    }

    [Fact]
    public void ALevelShowsAndRunsItsObstaclesIronEdgesDeathRingsSticksAndDragons()
    {
        Fresh();
        LevelStageData first = Data.GetLevels(Level.mainLevelSetName)[0].stages[0];
        first.dragons = new List<LevelDragonData> { new LevelDragonData("Dragon", Vector2.zero, 30f) };
        var path = new PathData { points = new List<Vector3> { new Vector3(1f, 1f, 0f), new Vector3(-1f, 1f, 0f) }, positionOnPath = 0.5f };
        var fire = new LevelObjectActionSettings(LevelObjectActionSettings.ActionMode.Fire, 1f, 0f, true);
        // Adds a dragon and a fire death ring that moves on a two-point path to level 1's first
        // stage, in the data that the fresh run has loaded.
        first.deathRings = new List<LevelDeathRingData> { new LevelDeathRingData("Still", Vector2.one, 0.5f, 0f, 0f) { pathData = path, settings = fire } };
        // The level is opened by hand rather than with Open, because Open would call Fresh again
        // after these edits.
        Run("tap Play", "wait 2", "tap Level - 1", "wait 3", "tap Play", "wait 1");
        string screen = Screen();
        Assert.Contains("Board/Boundary Shape 1/Others/Death Ring(Clone)/Death Ring Fire(Clone)", screen);
        Assert.Contains("Board/Boundary Shape 1/Others/Dragon(Clone) - Tail", screen);
        // Level 1 starts with four stars.
        Assert.Equal(4, Game.stars.Count());

        Open(3, 2);
        screen = Screen();
        Assert.Contains("Board/Boundary Shape 1/Iron Edges/Iron Edge(Clone)", screen);
        Assert.Contains("Board/Boundary Shape 1/Others/Death Stick(Clone)", screen);
        DeathRing ring = UnityEngine.Object.FindObjectOfType<DeathRing>();
        DeathStick stick = UnityEngine.Object.FindObjectOfType<DeathStick>();
        Vector3 ringAt = ring.position;
        float stickAngle = stick.rotationAngle;
        // Half a second of play should move level 3's death ring by more than 0.3 and turn its
        // stick by more than 10 degrees.
        Run("wait 0.5");
        Assert.True(Vector3.Distance(ringAt, ring.position) > 0.3f);
        Assert.True(Mathf.Abs(stick.rotationAngle - stickAngle) > 10f);

        Open(2, 1);
        Obstacle obstacle = UnityEngine.Object.FindObjectOfType<Obstacle>();
        // Level 2's obstacle is an iron one, and it should move by more than 0.2 in half a second.
        Assert.Equal(Obstacle.ObstacleType.Iron, obstacle.type);
        Vector3 at = obstacle.position;
        Run("wait 0.5");
        Assert.True(Vector3.Distance(at, obstacle.position) > 0.2f);
    }

    [Fact]
    public void ScoresAverageTheShapesRoundedAFinishedShapeGetsItsFloorAndStarsFollowTheThresholds()
    {
        // Builds a score keeper directly, without the game. Its star thresholds for this shape
        // must be exactly the three numbers listed.
        var keeper = new NewScoreKeeper(new[] { new NewScoreKeeper.ShapeScoreParameters(false, 6, 0.3f) }, 1, null, null, null);
        Assert.Equal(0, keeper.score.totalScore);
        Assert.Equal(new[] { 11571, 20827, 23142 }, keeper.starScores);
        // A slice that leaves 0.9 of the shape earns no star yet.
        keeper.AddSliceScore(0.9f, 0.1f, 0);
        Assert.Equal(0, keeper.numStars);
        keeper.AddSliceScore(0.29f, 0.01f, 0);
        // The second slice brings the total to 11581. That is above the first threshold of 11571
        // and below the second of 20827, so it earns one star.
        Assert.Equal(new[] { 11581, 1 }, new[] { keeper.score.totalScore, keeper.numStars });

        var parts = new NewScoreKeeper.ShapeScoreParameters(true, 5, 0.2f);
        var three = new NewScoreKeeper(new[] { parts, parts, parts }, 1, 100, null, null);
        three.ReplaceScore(new NewScoreKeeper.NewScore { sliceScore = 10, extraMoveScore = 11 }, 1);
        // A replaced score is averaged over the three shapes and rounded. For example, 10 / 3 =
        // 3.33 gives 3, 11 / 3 = 3.67 gives 4, and the total is 3 + 4 = 7.
        Assert.Equal(new[] { 3, 4, 7 }, new[] { three.score.sliceScore, three.score.extraMoveScore, three.score.totalScore });
    }
    [Fact]
    public void ACallbackThatRemovesItselfDuringACallLeavesTheLaterOnesToRun()
    {
        var action = new TMPro.FastAction();
        var calls = new List<string>();
        Action first = null;
        // The first callback removes itself while the first Call is running. The second callback
        // must still run in that Call, and only the second runs in the next Call.
        first = () => { calls.Add("first"); action.Remove(first); };
        action.Add(first);
        action.Add(() => calls.Add("second"));
        action.Call();
        action.Call();
        Assert.Equal(new[] { "first", "second", "second" }, calls);
    }

    [Fact]
    public void APhoneSizedSliceBarKeepsItsLastSlashOffsetAndItsLowGlowStopsOnceHidden()
    {
        Open(1);
        SliceBar slice = Game.sliceBar;
        // Sets the offset of the last slash to 0.2 world units and sets up the bar for a width of
        // 5.89.
        slice.lastSlashBarOffsetInWorldPoint = 0.2f;
        slice.Init(5.89f);
        slice.SetPercentage(0f, 1f);
        float end = slice.bar.GetComponent<MeshFilter>().sharedMesh.vertices[2].x;
        // The expected end is 5.89 × (0.2 / scale − 0.5). For example, a scale of 1 gives 5.89 ×
        // (−0.3) = −1.767.
        Assert.Equal(5.89f * (0.2f / slice.transform.localScale.x - 0.5f), end, 3);

        slice.Reset();
        Run("wait 1.5");
        // A low value turns on the background glow. Going back to full must hide the glow and
        // leave no HOTween tween on its renderer.
        slice.SetPercentage(0.05f, 0f);
        Run("wait 0.5");
        Assert.True(slice.bgGlow.activeSelf);
        slice.SetPercentage(0f, 1f);
        Run("wait 1");
        Assert.False(slice.bgGlow.activeSelf);
        Assert.False(Holoville.HOTween.HOTween.IsTweening(slice.bgGlow.GetComponent<SpriteRenderer>()));
    }

    [Fact]
    public void TheSlashCountWarningShowsAgainAfterAResetAndFollowsAQuickChangeOfLevel()
    {
        Open(1, 0, true);
        SlashCountWarning warning = Game.slashCountWarning;
        // The warning counts as shown when its Line object appears in the dump.
        Func<bool> shown = () => Screen().Contains("HUD/Slash Count Warning/Line");
        Assert.False(shown());
        warning.SetWarningType(SlashCountWarning.WarningTypes.High);
        Run("wait 1");
        Assert.True(shown());
        warning.Reset();
        // Reset hides the warning at once, and setting it again afterwards must show it again.
        Assert.False(shown());
        warning.SetWarningType(SlashCountWarning.WarningTypes.High);
        Run("wait 1");
        Assert.True(shown());

        // Off and back to a low warning within the 0.4 s fade
        warning.SetWarningType(SlashCountWarning.WarningTypes.None);
        Run("wait 0.2");
        // Switches to a low warning while the fade-out from None is still running.
        warning.SetWarningType(SlashCountWarning.WarningTypes.Low);
        Run("wait 1.5");
        Assert.True(shown());
    }

    [Fact]
    public void AStoppedPowerUpTimerStaysStoppedWhenTheGamePausesAndResumes()
    {
        Open(1);
        Game.powerUpController.ThrowBonus(BonusType.Buddha);
        // Tapping the thrown bonus collects it and starts its timer.
        Run("wait 0.5", "tap Buddha Bonus", "wait 0.5");
        PowerUpHudTimer timer = UnityEngine.Object.FindObjectOfType<PowerUpHudTimer>();
        Assert.Equal(BonusType.Buddha, Game.powerUpController.activeBonus);
        // Stopping the timer ends the active bonus.
        timer.StopTimer();
        Assert.Equal(BonusType.None, Game.powerUpController.activeBonus);
        float time = timer.time;
        timer.PauseTimer();
        timer.ResumeTimer();
        Engine.Step();
        // Pausing and resuming after the timer was stopped must not start it again, so one more
        // frame leaves its time unchanged.
        Assert.Equal(time, timer.time);
    }

    [Fact]
    public void ASlashAcrossADeathRingHurtsAndFailsTheStageWhileASlashClearOfTheHazardsCuts()
    {
        Open(3, 2);
        DeathRing ring = UnityEngine.Object.FindObjectOfType<DeathRing>();
        DeathStick stick = UnityEngine.Object.FindObjectOfType<DeathStick>();
        Func<Vector2, Vector2, bool> near = (a, b) => {
            Vector3 hit;
            Vector2 side = new Vector2(b.y - a.y, a.x - b.x).normalized * 0.4f;
            return new[] { -1f, 0f, 1f }.Any(k => ring.IsCollideWithSegment(a + side * k, b + side * k, out hit) || stick.IsCollideWithSegment(a + side * k, b + side * k, out hit))
                || Game.stars.Any(s => Vector2.Distance(new Vector2(a.x == b.x ? a.x : s.position.x, a.y == b.y ? a.y : s.position.y), s.position) < 0.7f);
        };

        // A vertical or horizontal line clear of the stars, the ring, the stick and the iron edge cuts
        string clear = null;
        // Tries up to 40 times, 0.1 s apart, because the ring and the stick move. Each try scans c
        // from −2.4 to 1.1. Vertical lines are tried only left of x = −0.3; otherwise a horizontal
        // line at the same c is tried.
        for (int n = 0; n < 40 && clear == null; n++, Run("wait 0.1"))
            for (float c = -2.4f; c < 1.1f && clear == null; c += 0.1f) {
                if (!near(new Vector2(c, -3.5f), new Vector2(c, 3.5f)) && c < -0.3f)
                    clear = Swipe(new Vector2(c, -3.5f), new Vector2(c, 3.5f));
                else if (!near(new Vector2(-3.5f, c), new Vector2(3.5f, c)))
                    clear = Swipe(new Vector2(-3.5f, c), new Vector2(3.5f, c));
            }
        Assert.NotNull(clear);
        Run(clear, "wait 0.2");
        Assert.True(Game.shapePercent < 1f);
        // A clear cut records no collision and costs no sword.
        Assert.Empty(Game.levelStats.collidedObjectsInLevel);
        Assert.Contains("HUD/Sword Button/Badge: 3", Screen());

        // A slash through the ring's centre counts a collision with it and costs a sword
        Vector2 at = ring.position + ring.velocity * 0.08f;
        // A horizontal swipe at the ring's height 0.08 s ahead goes through its centre.
        string output = GameRun.Capture(() => Run(Swipe(new Vector2(-3.5f, at.y), new Vector2(3.5f, at.y)), "wait 0.2"));
        Assert.Equal(1, Game.levelStats.collidedObjectsInLevel["DeathRing"]);
        Assert.Contains("Stage Fail", output);
        // After the failed stage the shape is whole again, with one sword fewer.
        Run("wait 2");
        Assert.Equal(1f, Game.shapePercent);
        Assert.Contains("HUD/Sword Button/Badge: 2", Screen());
    }
    [Fact]
    public void AWonLevelsStarsScoreAndDifficultyReachTheServerAndTheServersTargetsApply()
    {
        Open(1, 0, false, 1);
        GameSparksServerStandIn.SetLevelStartParameters("Casual", new GSData(new Dictionary<string, object> { { "spem", new List<object> { 1.2 } } }));
        // One hit uses the only sword. Backing out of the offer then leads to the failed popup,
        // where Restart starts the level again.
        Run(Hit(), "wait 2", "back", "wait 5", "tap Restart", "wait 3");

        // The server answered the failed play with difficulty 1 (one fail) and a target 1.2 times the level's.
        Assert.Equal(Game.levelData.stages[0].GetTargetPercent(LevelMode.Casual) * 1.2f, Game.targetPercent, 3);
        Assert.Equal(1, Data.userData.levelData.GetLevelStats(Level.mainLevelSetName, LevelMode.Casual, 1).lastDifficulty);
        CutToTarget();
        Run("wait 1");
        NewScoreKeeper scores = NewScoreKeeper.current;
        Assert.True(scores.numStars > 0 && scores.score.totalScore > 0);
        Assert.Equal(new long?[] { scores.numStars, scores.score.totalScore }, new[] { LastEvent("LevelComplete").GetNumber("Stars"), LastEvent("LevelComplete").GetNumber("Score") });
        Assert.Contains("<v k=\"Score\" t=\"n\">" + scores.score.totalScore + "</v>", System.IO.File.ReadAllText(System.IO.Path.Combine(GameRun.dataDir, "gs_player.xml")));
        Assert.Equal(1L, LastEvent("UpdateMiscData").GetGSData("UserInfo").GetGSData("levelStats").GetNumber("lastDifficulty"));
    }

    [Fact]
    public void ALevelFailedThenStartedAgainFromTheMapReportsTheDifficultyItPlaysAtFromItsStart()
    {
        Open(1, 0, false, 1);
        GameSparksServerStandIn.SetLevelStartParameters("Casual", new GSData(new Dictionary<string, object> { { "spem", new List<object> { 0.6 } } }));
        // After one failed play, cancelling goes to the map, and the same level is started again
        // from its tile.
        Run(Hit(), "wait 2", "back", "wait 5", "tap Cancel", "wait 3", "tap Level - 1", "wait 3", "tap Play", "wait 1");
        Assert.Equal(Game.levelData.stages[0].GetTargetPercent(LevelMode.Casual) * 0.6f, Game.targetPercent, 3);
        GSData start = GameSparksServerStandIn.ReadEvents().Select(e => e.GetGSData("attributes").GetGSData("UserInfo")).Last(i => i?.GetString("report") == "LevelStart");
        // The LevelStart report sent for the new start already carries the difficulty from the
        // failed play.
        Assert.Equal(1L, start.GetGSData("levelStats").GetNumber("lastDifficulty"));
    }

    [Fact]
    public void ThePauseCommandSendsPauseAndResumeAndTheSessionLeavesOutTheTimeAway()
    {
        Open(1);
        // Ten seconds of play, a 5-second pause, then ten more seconds.
        Run("wait 10", "pause 5", "wait 10");
        GSData report = LastEvent("UpdateMiscData").GetGSData("UserInfo");
        Assert.Equal("AppPause", report.GetString("report"));
        Assert.Equal(1L, report.GetNumber("level"));
        UserSessionData sessions = Data.userData.sessionData;
        Run("quit");
        long length = sessions.GetLastSession().sessionLength;
        // The session length is expected to be the real time since start minus the 5-second pause,
        // within one second either way.
        Assert.InRange(length, (long)Time.realtimeSinceStartup - 6, (long)Time.realtimeSinceStartup - 4);
    }

    [Fact]
    public void SkippingOrBackingOutOfTheExtraSwordOfferInADailyChallengeLevelReachesTheMap()
    {
        // Runs the same path twice: once declining the offer with back and once with its Skip
        // button.
        foreach (string skip in new[] { "back", "tap Skip" }) {
            Open(1, 0, false, 1);
            Data.userData.SetOutOfSwordOfferLastPurchaseTime(skip == "back" ? 0 : 1, false);
            Data.currentLevelSetName = DailyChallenge.generalSetName;
            // Makes the daily challenge's set current and loads its level 1 directly, without
            // going through the map.
            SceneManager.LoadGame(1);
            Run("wait 3", "tap Play", "wait 1");
            Assert.True(Game.isDailyChallengeLevel);
            Run(Hit(), "wait 4");
            Assert.Contains("Extra Sword Buy Popup", Screen());
            string log = GameRun.Capture(() => Run(skip, "wait 3"));
            // Leaving the offer in a daily-challenge level must log no exception and must return
            // to the Menu scene.
            Assert.DoesNotContain("Exception", log);
            Assert.Null(Game);
            Assert.Equal("Menu", SceneManager.currentSceneName);
        }
    }

    [Fact]
    public void CompleteTimesRunOnOverFailsUntilTheNextCompleteAndEachStageReachesTheAnalyticsOnce()
    {
        Open(4, 3, false, 2);
        // Records one slice of Bamboo, so the analytics line checked below has a known value.
        Game.levelStats.ObjectSliced("Bamboo", 1);
        string log = GameRun.Capture(() => { CutToTarget(); Run("wait 2"); CutToTarget(); });
        Assert.Contains("[Analytics] Gameplay:Slice:Bamboo = 1", log);
        Run("wait 8", "tap Restart", "wait 6");
        // Takes both times after the restart. A fail must keep them running: the stage time grows
        // by the next fail, and the level time grows by the next retry.
        float levelTime = Game.levelStats.levelCompleteTime, stageTime = Game.levelStats.stageCompleteTime;
        Run(Hit(), "wait 2");
        Assert.True(Game.levelStats.stageCompleteTime > stageTime, "stage complete time");
        Run(Hit(), "wait 2");
        // Backing out of the offer after a fail must not send the slash-count analytics again.
        Assert.DoesNotContain("Gameplay:SlashCount", GameRun.Capture(() => Run("back", "wait 5")));
        Run("tap Restart", "wait 3");
        Assert.True(Game.levelStats.levelCompleteTime > levelTime, "level complete time");
    }
}
