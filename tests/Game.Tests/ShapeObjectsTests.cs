/*
 * Drives the running game through Program.Execute commands to check what sits on the cut shape:
 * bamboo, big and doom stars, comet and dragon chains, a rotated iron edge, and bonuses thrown
 * while cutting. Most tests call Open to reach a level from a fresh save. They then send swipes
 * built by Swipe, which maps shape-plane coordinates to screen pixels, and read results from
 * Game's fields or from the text dump that Screen captures. Dispose sends "quit" after each test.
 * The last three tests skip the menus and call obstacle slicing, iron bar making and bamboo piece
 * pushing directly on components they build.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// What lives on the shape, played from the map: the star kinds, a rotated iron edge, and the bonuses thrown
// while cutting (levels 6 to 10 of the main set).
public class ShapeObjectsTests : IDisposable
{
    /// <summary>
    /// These look their objects up on every access, so they follow whichever level is loaded at
    /// that moment rather than keeping an old reference.
    /// </summary>
    static GameController Game => UnityEngine.Object.FindObjectOfType<GameController>();
    static BoundaryShape Shape => UnityEngine.Object.FindObjectOfType<BoundaryShape>();
    static PowerUpController PowerUps => Game.powerUpController;

    /// <summary>
    /// Commands run in order, each through Program.Execute, so a "wait" delays every command after
    /// it.
    /// </summary>
    static void Run(params string[] commands) => Array.ForEach(commands, c => Program.Execute(c));
    /// <summary>
    /// The captured output of the "dump" command; tests search it for object path lines such as
    /// "HUD/Sword Button/Badge: 3".
    /// </summary>
    static string Screen() => GameRun.Capture(() => Program.Execute("dump"));

    public void Dispose()
    {
        // Ending the run after each test lets the next one start over with GameRun.Fresh.
        Program.Execute("quit");
    }

    // A new player who finished the levels before it (and so has ninja mode) goes from the map, past the
    // daily challenge's unlock popup, into the level.
    static void Open(int level)
    {
        // Fresh comes before Start so progress saved by an earlier test does not carry into this
        // one.
        GameRun.Fresh();
        GameRun.Start();
        // Each level below the target is marked completed in casual mode; for Open(8) that is
        // levels 1 to 7, so level 8 can be chosen on the map.
        for (int i = 1; i < level; i++)
            DataManager.Instance.LevelCompleted(Level.mainLevelSetName, LevelMode.Casual, i, 1);
        DataManager.Instance.userData.LevelSetUnlocked(Level.mainLevelSetName, LevelMode.Ninja, true);
        Run("wait 1", "tap Play", "wait 4");
        // The unlock popup does not show on every start, so Close is tapped only when the dump
        // lists it.
        if (Screen().Contains("Level Mode Unlocked Popup"))
            Run("tap Close", "wait 2");
        Run("tap Level - " + level, "wait 3", "tap Play", "wait 1");
        // Confirms the tap opened the requested level before any swipe is made.
        Assert.Equal(level, Game.level);
    }

    // A swipe between two points of the shape's plane.
    static string Swipe(float x1, float y1, float x2, float y2)
    {
        // Each point goes from shape-local (x, y) at the shape's front depth to world space
        // through the shape's transform, then to screen pixels through the perspective camera, so
        // a swipe lands on the same spot of the shape wherever the shape is placed.
        Func<float, float, Vector2> screen = (x, y) => GameController.cameraPerspective.WorldToScreenPoint(Shape.transform.TransformPoint(new Vector3(x, y, Shape.frontZ)));
        Vector2 from = screen(x1, y1), to = screen(x2, y2);
        // Pixel coordinates are truncated to ints for the command text, giving a command of the
        // form "swipe 120 300 600 300".
        return string.Format("swipe {0} {1} {2} {3}", (int)from.x, (int)from.y, (int)to.x, (int)to.y);
    }

    /// <summary>
    /// First throws when the level has no star of that kind, which fails the test.
    /// </summary>
    static Star Kind(Star.StarType type) => Game.stars.First(s => s.type == type);
    /// <summary>
    /// Tests check how this line ends (": 3" or ": 2") to count the swords left.
    /// </summary>
    static string Badge() => Screen().Split('\n').First(l => l.StartsWith("HUD/Sword Button/Badge"));

    [Fact]
    public void BambooShattersABigStarTakesTheHitAndADoomStarBeepsThenExplodesIntoItsChildren()
    {
        string output = GameRun.Capture(() => {
            Open(6);
            Star bamboo = Kind(Star.StarType.Bamboo);
            // A swipe from x -4 to 4 at the bamboo's height crosses the shape through the bamboo.
            Run(Swipe(-4f, bamboo.position.y, 4f, bamboo.position.y), "wait 0.2");
            // A destroyed Unity object converts to false, so this checks that the bamboo was
            // destroyed.
            Assert.False(bamboo);
            Assert.DoesNotContain(Game.stars, s => s.type == Star.StarType.Bamboo);
            string screen = Screen();
            Assert.Equal(2, screen.Split('\n').Count(l => l == "Bamboo Body"));
            Assert.Equal(2, screen.Split('\n').Count(l => l == "Bamboo Rope"));
            // shapePercent below 1 shows that the same swipe also cut the shape.
            Assert.True(Game.shapePercent < 1f);
            // Cutting the bamboo costs no sword: the badge still ends in ": 3".
            Assert.EndsWith(": 3", Badge());

            float y = Kind(Star.StarType.Big).position.y;
            Run(Swipe(-4f, y, 4f, y), "wait 0.2");
            // Hitting the big star costs one sword, and the level stats record a single collision
            // under "Big".
            Assert.EndsWith(": 2", Badge());
            Assert.Equal(1, Game.levelStats.collidedObjectsInLevel["Big"]);

            Run("wait 1.5");
            DoomStar doom = (DoomStar)Kind(Star.StarType.Doom);
            Assert.False(doom.glowLight.activeSelf);
            // Waits out the rest of the countdown plus half a second; with explodeTime 5 and 2
            // seconds elapsed, that is a wait of 3.5 seconds, after which both glow objects are
            // active.
            Run("wait " + (doom.explodeTime - doom.elapsedExplodeTime + 0.5f));
            Assert.True(doom.glowLight.activeSelf && doom.glowPlane.gameObject.activeSelf);
            Run("wait 9");
            // Nine seconds later the explosion clone is in the scene, the doom star is destroyed
            // and three DoomChild stars have replaced it.
            Assert.Contains("Doom Star Explosion(Clone)", Screen());
            Assert.False(doom);
            Assert.Equal(3, Game.stars.Count(s => s.type == Star.StarType.DoomChild));
        });
        // The whole run is captured so that any exception logged during it fails the test.
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void ACometsAndADragonsChainFallsTogetherWithTheirHeadOnTheRemovedPiece()
    {
        Open(7);
        Star comet = Kind(Star.StarType.Comet);
        Dragon dragon = Game.stars.OfType<Dragon>().Single();
        CometChild[] tail = UnityEngine.Object.FindObjectsOfType<CometChild>();
        DragonChild[] body = UnityEngine.Object.FindObjectsOfType<DragonChild>();
        // Level 7 starts with a comet tail of two children and a dragon body of eight.
        Assert.Equal(2, tail.Length);
        Assert.Equal(8, body.Length);

        // A vertical cut at x = -1 removes only the comet's side.
        Run(Swipe(-1f, -4f, -1f, 4f), "wait 0.2");
        Assert.DoesNotContain(comet, Game.stars);
        // The comet and each tail child are detached and have a Rigidbody, so they fall with the
        // removed piece, while every dragon child stays attached.
        Assert.All(tail.Append<Star>(comet), s => Assert.True(s.isDetached && s.GetComponent<Rigidbody>() != null));
        Assert.All(body, s => Assert.False(s.isDetached));

        // A second cut at x = 1 removes the dragon's side in the same way.
        Run(Swipe(1f, -4f, 1f, 4f), "wait 0.2");
        Assert.DoesNotContain(dragon, Game.stars);
        Assert.All(body.Append<Star>(dragon), s => Assert.True(s.isDetached && s.GetComponent<Rigidbody>() != null));
        // Two stars remain, and because nothing is recorded as a collision, a chain falling away
        // does not count as a hit.
        Assert.Equal(2, Game.stars.Count());
        Assert.Empty(Game.levelStats.collidedObjectsInLevel);
    }

    [Fact]
    public void ACutAcrossARotatedIronEdgeStopsWhileOneBesideItGoesThrough()
    {
        Open(10);
        IronEdge edge = UnityEngine.Object.FindObjectOfType<IronEdge>();
        // The edge sits rotated to -90 degrees, checked to one decimal place.
        Assert.Equal(-90f, edge.rotationAngle, 1);

        // From the top edge to the iron edge on the right: nothing is cut
        Run(Swipe(0f, 4f, 4f, 0f), "wait 0.2");
        // shapePercent stays at exactly 1, so nothing was removed.
        Assert.Equal(1f, Game.shapePercent);

        // Top to bottom, beside the iron edge (where an unrotated edge would lie): the right part falls with the edge
        Run(Swipe(1.5f, -4f, 1.5f, 4f), "wait 0.2");
        // A quarter of the shape is removed, checked to two decimal places.
        Assert.Equal(0.75f, Game.shapePercent, 2);
        // The iron edge is reparented under the removed shape, so it falls with that piece.
        Assert.True(edge.transform.IsChildOf(UnityEngine.Object.FindObjectOfType<RemovedShape>().transform));
    }

    [Fact]
    public void ACaughtBuddhaBonusRunsItsWarningEffectAndTimerForItsTimeAndEndsWithItsCallback()
    {
        Open(8);
        // In level 8, a cut at y = -1 reaches the share that throws the Buddha bonus; the bonus is
        // thrown but not yet active.
        Run(Swipe(-4f, -1f, 4f, -1f), "wait 0.5");
        Assert.Contains("\nBuddha Bonus\n", Screen());
        Assert.Equal(BonusType.None, PowerUps.activeBonus);

        // Tapping catches it: the thrown object leaves the dump and the warning line, timer and
        // particle effect appear.
        Run("tap Buddha Bonus", "wait 0.5");
        string screen = Screen();
        Assert.DoesNotContain("\nBuddha Bonus\n", screen);
        Assert.Contains("Buddha Bonus Warning(Clone)/Line", screen);
        Assert.Contains("Buddha Timer/Progress", screen);
        Assert.Equal(BonusType.Buddha, PowerUps.activeBonus);
        BuddhaFx fx = UnityEngine.Object.FindObjectOfType<BuddhaFx>();
        Assert.True(fx.GetComponent<ParticleSystem>().particleCount > 0);
        PowerUpHudTimer timer = UnityEngine.Object.FindObjectOfType<PowerUpHudTimer>();
        // About 0.5 seconds have passed since the tap, so the timer reads between 0.3 and 0.6.
        Assert.InRange(timer.time, 0.3f, 0.6f);
        Assert.Equal(PowerUps.buddhaDuration, timer.duration);
        Assert.Equal(1, Game.levelStats.GetBonusUseCount(0, BonusType.Buddha));

        // A piece cut off while it runs goes see-through
        Run(Swipe(-4f, -0.5f, 4f, -0.5f), "wait 0.1");
        // While the bonus runs, the cut-off piece's first material has a name containing
        // "-Transparent".
        Assert.Contains("-Transparent", UnityEngine.Object.FindObjectOfType<RemovedShape>().GetComponentInChildren<MeshRenderer>().materials[0].name);

        // About 0.6 seconds had passed since the tap, so this wait brings the total to duration -
        // 0.2 and the bonus is still active; the next 0.5 seconds take it to duration + 0.3, after
        // it has ended.
        Run("wait " + (PowerUps.buddhaDuration - 0.8f));
        Assert.Equal(BonusType.Buddha, PowerUps.activeBonus);
        Run("wait 0.5");
        Assert.Equal(BonusType.None, PowerUps.activeBonus);
        // The timer object is destroyed when the bonus ends. The warning line is gone a second
        // later, and the particles drain to zero after four more seconds.
        Assert.False(timer);
        Run("wait 1");
        Assert.DoesNotContain("Buddha Bonus Warning(Clone)/Line", Screen());
        Run("wait 4");
        Assert.Equal(0, fx.GetComponent<ParticleSystem>().particleCount);
    }

    [Fact]
    public void ACaughtShieldAbsorbsTheNextHitAndTheIceBlockFreezesItsStarThenBreaks()
    {
        Open(9);
        // In level 9 one swipe throws both the shield and the ice bonus, and the two taps catch
        // them.
        Run(Swipe(-4f, -1f, 4f, -1f), "wait 0.5", "tap Shield Bonus", "tap Ice Bonus", "wait 0.5");
        Assert.Equal(1, PowerUps.shieldCount);
        string screen = Screen();
        Assert.Contains("Shield Counter/Count: 1", screen);
        Assert.Contains("Shield Counter Info(Clone)/Label: TUTORIAL/SHIELD", screen);

        Star[] stars = Game.stars.ToArray();
        Assert.Equal(2, stars.Length);
        // Every star left in the level gets an ice block child.
        Assert.All(stars, s => Assert.NotNull(s.GetComponentInChildren<PowerUpIceBlock>()));
        Run("wait 1.5");
        Vector3[] at = stars.Select(s => s.position).ToArray();
        Run("wait 1");
        // Positions sampled one second apart match exactly, so frozen stars do not move.
        Assert.Equal(at, stars.Select(s => s.position).ToArray());

        // The shield takes the hit on a frozen star: no sword is lost
        Run(Swipe(stars[0].position.x, -4f, stars[0].position.x, 4f), "wait 0.2");
        // The badge stays at ": 3" because the shield is spent instead; its counter and info label
        // are removed.
        Assert.EndsWith(": 3", Badge());
        Assert.Equal(0, PowerUps.shieldCount);
        Assert.DoesNotContain("Shield Counter/Count", Screen());
        Assert.DoesNotContain("Shield Counter Info(Clone)", Screen());

        // The ice breaks into pieces after its time and the star moves again
        Star left = Game.stars.First();
        // About 3.2 seconds have passed since the catch, so this wait reaches iceDuration + 0.2
        // and the ice block has been replaced by pieces.
        Run("wait " + (PowerUps.iceDuration - 3f));
        Assert.Null(left.GetComponentInChildren<PowerUpIceBlock>());
        Assert.Contains("\nIce Piece(Clone)\n", Screen());
        Vector3 before = left.position;
        Run("wait 0.5");
        // Half a second later the star's position has changed.
        Assert.NotEqual(before, left.position);

        // With no shield left the next hit fails the stage: a sword is lost, or the save-me offer opens when enough is cut
        Run(Swipe(-4f, left.position.y, 4f, left.position.y), "wait 0.2");
        // Either outcome passes, because which one happens depends on how much of the shape has
        // been cut.
        Assert.True(Badge().EndsWith(": 2") || Screen().Contains("\nSave Me Popup\n"));
    }

    [Fact]
    public void ABonusIsThrownOnlyOnceTheCutReachesItsShareAndOneLeftUntappedIsMissed()
    {
        Open(8);
        // A cut at y = -2.75 removes some of the shape but does not reach the share that throws a
        // bonus.
        Run(Swipe(-4f, -2.75f, 4f, -2.75f), "wait 0.5");
        Assert.True(Game.shapePercent < 1f);
        Assert.DoesNotContain("\nBuddha Bonus\n", Screen());

        Run(Swipe(-4f, -1f, 4f, -1f), "wait 0.5");
        // The cut at y = -1 reaches the share. Left untapped for three seconds, the bonus
        // disappears.
        Assert.Contains("\nBuddha Bonus\n", Screen());
        Run("wait 3");
        Assert.DoesNotContain("\nBuddha Bonus\n", Screen());
        // The counts come to one throw, no use and one miss.
        Assert.Equal(new[] { 1, 0, 1 }, new[] { Game.levelStats.GetBonusThrowCount(0, BonusType.Buddha), Game.levelStats.GetBonusUseCount(0, BonusType.Buddha), Game.levelStats.GetBonusMissCount(0, BonusType.Buddha) });

        // A further cut does not throw another Buddha bonus.
        Run(Swipe(-4f, 0f, 4f, 0f), "wait 0.5");
        Assert.DoesNotContain("\nBuddha Bonus\n", Screen());
    }

    // A plane cut of an obstacle whose slash ends inside it crosses one edge: nothing is cut, and the next slash
    // across it cuts off the piece below.
    [Fact]
    public void AnObstaclePlaneCutCrossingOneEdgeCutsNothingAndTheNextSlashAcrossCutsItsPiece()
    {
        GameRun.Fresh();
        ObstacleShape obstacle = new GameObject("Obstacle").AddComponent<ObstacleShape>();
        obstacle.meshSettings = new MeshCreatorSettings();
        // The obstacle is a 2 by 2 square centered on the origin, with an area of 4.
        obstacle.Init(new[] { new Vector3(-1f, 1f), new Vector3(1f, 1f), new Vector3(1f, -1f), new Vector3(-1f, -1f) }, Vector2.zero, 0f);
        obstacle.InitShatterToolkit();
        // A plane through y = 0.5 whose normal points up.
        Plane[] planes = { new Plane(Vector3.up, new Vector3(0f, 0.5f, 0f)) };
        GameObject removed;
        // The slash runs from x -2 to 0 and ends inside the square, so it crosses only the left
        // edge: Slice returns false and gives no removed object.
        Assert.False(obstacle.Slice(new Vector2(-2f, 0.5f), new Vector2(0f, 0.5f), planes, null, out removed));
        Assert.Null(removed);

        // The points describe the part below y = 0.5: a 2 by 1.5 rectangle with an area of 3.
        var below = new[] { new miraTo.ShapePoint(-1f, 0.5f, miraTo.ShapePointType.Normal, 0), new miraTo.ShapePoint(1f, 0.5f, miraTo.ShapePointType.Normal, 1),
            new miraTo.ShapePoint(1f, -1f, miraTo.ShapePointType.Normal, 2), new miraTo.ShapePoint(-1f, -1f, miraTo.ShapePointType.Normal, 3) };
        Assert.True(obstacle.Slice(new Vector2(-2f, 0.5f), new Vector2(2f, 0.5f), planes, below, out removed));
        Assert.NotNull(removed);
        // Removing that area of 3 from the square's 4 leaves 1, the 2 by 0.5 strip above the cut.
        Assert.Equal(1f, obstacle.currentArea, 3);
    }

    // An iron bar made with its pivot at the middle of its top edge lies below the pivot, its mesh as its points.
    [Fact]
    public void AnIronBarMadeWithItsPivotAtTheMiddleOfItsTopEdgeLiesBelowIt()
    {
        // The two null slots receive Make's outputs: args[8] becomes a Mesh and args[9] a
        // ShapePoint array.
        object[] args = { 2f, 1f, 0.2f, 0.05f, 0.05f, 90f, 90f, new Vector3(0.5f, 0f, 0f), null, null };
        // ObstacleShapeTool is found by name in the game's assembly. Invoke writes the out values
        // back into args.
        typeof(ObstacleShape).Assembly.GetType("ObstacleShapeTool").GetMethod("Make").Invoke(null, args);
        float[] ys = ((miraTo.ShapePoint[])args[9]).Select(p => p.y).ToArray();
        // Both the points and the mesh bounds run from y 0 down to -1, so the bar hangs below its
        // pivot.
        Assert.Equal(0f, ys.Max(), 3);
        Assert.Equal(-1f, ys.Min(), 3);
        Bounds bounds = ((Mesh)args[8]).bounds;
        Assert.Equal(0f, bounds.max.y, 3);
        Assert.Equal(-1f, bounds.min.y, 3);
    }

    // The bamboo's slice pieces: each split pushes its pieces to alternate sides with the set force, scaled by 0.8 to 1.2.
    [Fact]
    public void ABambooSlicePiecePushesEachSplitsPiecesToAlternateSidesFromItsSetForce()
    {
        GameRun.Fresh();
        BambooStarSlicePiece slicer = new GameObject("Bamboo").AddComponent<BambooStarSlicePiece>();
        // The configured force is kept so the test can check that PostSplit never changes it.
        Vector3 set = slicer.force;
        // Two splits in a row check that the behaviour repeats with the same force.
        for (int split = 0; split < 2; split++) {
            GameObject[] pieces = { new GameObject("A"), new GameObject("B"), new GameObject("C") };
            slicer.PostSplit(pieces);
            float[] x = pieces.Select(p => p.GetComponent<Rigidbody>().velocity.x).ToArray();
            // Each piece gets a Rigidbody whose x speed lies within 0.8 to 1.2 times |force.x|,
            // with a 0.001 tolerance; for a force.x of 5 that is 4 to 6.
            Assert.All(x, v => Assert.InRange(Mathf.Abs(v), 0.8f * Mathf.Abs(set.x) - 0.001f, 1.2f * Mathf.Abs(set.x) + 0.001f));
            // Negative products of neighbours mean the signs alternate piece by piece.
            Assert.True(x[0] * x[1] < 0 && x[1] * x[2] < 0);
            Assert.Equal(set, slicer.force);
        }
    }
}
