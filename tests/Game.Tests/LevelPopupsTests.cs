/*
 * Drives the game through text commands passed to Program.Execute, and checks it by reading the
 * "dump" output, one line per on-screen object path, along with live values from DataManager and
 * the GameController. Each test starts a run through Fresh or GameTests.Open, then taps, waits and
 * swipes. It asserts on popup lines, item counts, coins, and private GameController fields read by
 * reflection. Some tests quit and call GameRun.Restart and Start to check what a restart keeps.
 * xUnit builds a new instance for each test, so the constructor seeds Unity's random generator
 * before every test and Dispose sends "quit" after it.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The popups inside a level and the settings, as a player reaches them through the start: boosters before a level
// and in it, pause, sound and music, the save-me and extra-slash offers, the reward box and the energy popups.
public class LevelPopupsTests : IDisposable
{
    /// <summary>
    /// Game and Shape search the scene on every access, so they follow the current level;
    /// FindObjectOfType gives null when no such object exists.
    /// </summary>
    static DataManager Data => DataManager.Instance;
    static GameController Game => UnityEngine.Object.FindObjectOfType<GameController>();
    static BoundaryShape Shape => UnityEngine.Object.FindObjectOfType<BoundaryShape>();

    static void Run(params string[] commands) => Array.ForEach(commands, c => Program.Execute(c));
    /// <summary>
    /// Splits the captured dump into lines and trims trailing carriage returns, so exact
    /// comparisons match however the capture ends its lines.
    /// </summary>
    static string[] Screen() => GameRun.Capture(() => Program.Execute("dump")).Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
    /// <summary>
    /// Keeps only lines ending in " Popup": "Pre Booster Popup" is kept, but "Pre Booster
    /// Popup/Window/Boosters/..." is not.
    /// </summary>
    static string[] Popups() => Screen().Where(l => l.EndsWith(" Popup")).ToArray();
    /// <summary>
    /// Looks the item up by the enum member's name, so BoosterType.ExtraSlash reads the
    /// "ExtraSlash" item.
    /// </summary>
    static int Count(BoosterType type) => Data.GetInGameItem(type.ToString()).count;
    /// <summary>
    /// Reads a non-public instance field of the current GameController and unboxes it as int; a
    /// wrong name or a non-int field makes this throw.
    /// </summary>
    static int Private(string field) => (int)typeof(GameController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);

    // The stars' random starts and turns, the same in every run.
    public LevelPopupsTests()
    {
        UnityEngine.Random.InitState(11);
    }

    public void Dispose()
    {
        // Runs after each test, whether it passed or failed, even when the test already sent
        // "quit".
        Program.Execute("quit");
    }

    static void Fresh()
    {
        GameRun.Fresh();
        GameRun.Start();
    }

    // Cuts off small pieces until no more than this part is left to cut.
    static void CutUntilLeft(float left)
    {
        // Passes true to Cut while more than 70% is left and false after that. The 20-cut limit
        // makes a stuck shape fail on the assert below instead of looping forever; with left 0.25
        // the loop stops once leftPercent is 0.25 or less.
        for (int i = 0; i < 20 && Game.leftPercent > left; i++)
            Run(GameTests.Cut(Game.leftPercent > 0.7f), "wait 0.3");
        // The 0.01 floor checks that the stage was not finished and that a piece is still left.
        Assert.InRange(Game.leftPercent, 0.01f, left);
    }

    [Fact]
    public void TappingALevelOffersTheBoostersOfItsModeAndPlayStartsItWithTheChosenOneTakenFromTheCount()
    {
        // Path prefix shared by every booster slot in the dump.
        const string slots = "Pre Booster Popup/Window/Boosters/";
        Fresh();
        Run("wait 1", "tap Play", "wait 2", "tap Level - 1", "wait 3");
        // In the default tab, level 1 offers GetBackPiece but no ExtraSlash slot.
        Assert.Contains(slots + "GetBackPiece Booster", Screen());
        Assert.DoesNotContain(Screen(), l => l.StartsWith(slots + "ExtraSlash Booster"));
        Run("quit");

        Fresh();
        // With no PowerSlash left, its badge is expected to show a coin price rather than a count.
        Data.ChangeInGameItemCount(Data.GetInGameItem("PowerSlash"), 0, true);
        // Unlocks Ninja mode so its tab can be tapped.
        Data.userData.LevelSetUnlocked(Level.mainLevelSetName, LevelMode.Ninja, true);
        Run("wait 1", "tap Play", "wait 2", "tap Tab Main Ninja", "wait 1", "tap Level - 1", "wait 3");
        string[] screen = Screen();
        Assert.Equal(new[] { "Pre Booster Popup" }, Popups());
        Assert.Contains(slots + "ExtraSlash Booster/Badge/Count: 2", screen);
        Assert.Contains(slots + "PowerSlash Booster/Badge/Soft Coin", screen);
        Assert.Contains(slots + "GetBackPiece Booster/Badge/Count: 1", screen);
        // While the pre-booster popup is open, the level's shape has not been built.
        Assert.Null(GameObject.Find("Board/Boundary Shape 1"));

        // Tapping a booster with a count of zero opens the buy popup instead of selecting it.
        Run("tap PowerSlash Booster", "wait 1");
        screen = Screen();
        Assert.Contains("Booster Buy Popup/Window/Title: BOOSTER/POWERSLASH/NAME", screen);
        Assert.Contains("Booster Buy Popup/Window/Description: Price: 400 yin-yangs", screen);
        // ExtraSlash, then GetBackPiece, then ExtraSlash again; the asserts expect only the last
        // pick to end selected.
        Run("tap Continue", "wait 1", "tap ExtraSlash Booster", "tap GetBackPiece Booster", "tap ExtraSlash Booster");
        screen = Screen();
        Assert.Contains(slots + "ExtraSlash Booster/Selected", screen);
        Assert.DoesNotContain(slots + "GetBackPiece Booster/Selected", screen);

        int used = 0;
        // Adds 1 for ExtraSlash and 100 for any other type, so a total of 1 proves exactly one
        // ExtraSlash use and nothing else.
        EventManager.BoosterAction onUsed = type => used += type == BoosterType.ExtraSlash ? 1 : 100;
        EventManager.OnBoosterUsed += onUsed;
        // Unsubscribing in finally keeps the handler from outliving the test if Run throws.
        try {
            Run("tap Play", "wait 1");
        } finally {
            EventManager.OnBoosterUsed -= onUsed;
        }
        Assert.Empty(Popups());
        Assert.NotNull(Shape);
        Assert.Equal(1, used);
        Assert.Equal(BoosterType.ExtraSlash, Game.activeBooster);
        // ExtraSlash went from 2 to 1; GetBackPiece stays at 1 because it was not chosen.
        Assert.Equal(1, Count(BoosterType.ExtraSlash));
        Assert.Equal(1, Count(BoosterType.GetBackPiece));
        Assert.Equal(1, Game.levelStats.GetTotalBoosterUseCountInLevel());
        Run("quit");
        // Checks after a restart that the used booster stays spent.
        GameRun.Restart();
        GameRun.Start();
        Assert.Equal(1, Count(BoosterType.ExtraSlash));
    }

    [Fact]
    public void BoostersTakeEffectExtraSlashesInNinjaModeAndAPowerSlashPassesAStarOnce()
    {
        GameTests.Open(1, 0, true, 3, "ExtraSlash");
        // Ninja mode is expected to start with its slashes plus BoosterController.extraSlashCount.
        Assert.Equal(6 + BoosterController.extraSlashCount, Private("slashesLeft"));
        GameTests.Open(1, 0, false, 3, "PowerSlash");
        int stars = Game.stars.Count();
        // The power slash lets the first hit pass: the sword count stays 3 while the shape shrinks
        // and a star goes.
        Run(GameTests.Hit(), "wait 0.3");
        Assert.Equal(3, Private("swordCount"));
        Assert.True(Game.shapePercent < 1f);
        Assert.True(Game.stars.Count() < stars);
        // Hits again, up to 3 times, until a sword is lost or a popup opens.
        for (int i = 0; i < 3 && Private("swordCount") == 3 && Popups().Length == 0; i++)
            Run(GameTests.Hit(), "wait 0.3");
        // A second pass is not allowed, so either a sword was lost or the save-me offer appeared.
        Assert.True(Private("swordCount") == 2 || Popups().SequenceEqual(new[] { "Save Me Popup" }));
    }

    [Fact]
    public void GetBackPieceBringsTheLastPieceBackWithItsAreaPercentageSliceBarAndScore()
    {
        GameTests.Open(1, 0, false, 3, "GetBackPiece");
        Assert.Equal(0, Count(BoosterType.GetBackPiece));
        Assert.DoesNotContain("HUD/Get Back Piece", Screen());
        Run(GameTests.Cut(false), "wait 0.5");
        MeshFilter bar = GameObject.Find("Slice Bar/Bar").GetComponent<MeshFilter>();
        // Takes the values after the first cut; vertex 2's x of the bar mesh is used as the bar's
        // end.
        float area = Shape.currentArea, percent = Game.shapePercent, left = Game.leftPercent, barEnd = bar.sharedMesh.vertices[2].x;
        int score = NewScoreKeeper.current.score.totalScore;
        Run(GameTests.Cut(false), "wait 0.5");
        Assert.True(Game.shapePercent < percent && NewScoreKeeper.current.score.totalScore > score && bar.sharedMesh.vertices[2].x < barEnd);
        Assert.Contains("HUD/Get Back Piece", Screen());

        // The get-back must return area, percentages and bar to the values before the second cut,
        // within 3 decimal places, and the score exactly.
        Run("tap Get Back Piece", "wait 1");
        Assert.Equal(area, Shape.currentArea, 3);
        Assert.Equal(percent, Game.shapePercent, 3);
        Assert.Equal(left, Game.leftPercent, 3);
        Assert.Equal(barEnd, bar.sharedMesh.vertices[2].x, 3);
        Assert.Equal(score, NewScoreKeeper.current.score.totalScore);
        // The button goes once used and does not come back after a later cut, so it works once per
        // level.
        Assert.DoesNotContain("HUD/Get Back Piece", Screen());
        Run(GameTests.Cut(false), "wait 0.5");
        Assert.True(Game.shapePercent < percent);
        Assert.DoesNotContain("HUD/Get Back Piece", Screen());
        // Finishes the level, with at most 8 more cuts.
        for (int i = 0; i < 8 && !Popups().Contains("Level Complete Popup"); i++)
            Run(GameTests.Cut(), "wait 0.3");
        // Stage 0 records GetBackPiece as the booster active when it was completed.
        Assert.Equal(BoosterType.GetBackPiece, Game.levelStats.GetActiveBoosterTypeWhenStageComplete(0));
    }

    [Fact]
    public void PauseByBackKeyOrButtonResumesRestartsWithEnergyTakenOrOutOfEnergyAndEndGameFails()
    {
        int paused = 0, resumed = 0;
        EventManager.SimpleAction onPause = () => paused++, onResume = () => resumed++;
        EventManager.OnGamePause += onPause;
        EventManager.OnGameResume += onResume;
        // The handlers are removed in finally so the counts don't leak into other tests.
        try {
            GameTests.Open(1);
            // The back key opens the same pause popup as the Pause button.
            Run("back", "wait 1");
            Assert.Equal(new[] { "Pause Popup" }, Popups());
            Assert.Contains("Pause Popup/Window/Title: Level 1", Screen());
            Run("tap Resume", "wait 1");
            Assert.Empty(Popups());
            Assert.Equal(1, paused);
            Assert.Equal(1, resumed);
            Run(GameTests.Cut(false), "wait 0.3");
            Assert.True(Game.shapePercent < 1f);

            // Restart from the pause resets the shape to full and is expected to leave 4 energy;
            // it raises a second pause event but no resume.
            Run("tap Pause", "wait 1", "tap Restart", "wait 1");
            Assert.Empty(Popups());
            Assert.Equal(1f, Game.shapePercent);
            Assert.Equal(4, Data.energyItem.count);
            Assert.Equal(2, paused);
        } finally {
            EventManager.OnGamePause -= onPause;
            EventManager.OnGameResume -= onResume;
        }

        Run(GameTests.Cut(false), "wait 0.3");
        // With no energy, Restart opens the out-of-energy popup on top of the pause popup.
        Data.ChangeInGameItemCount(Data.energyItem, 0, true);
        Run("tap Pause", "wait 1", "tap Restart", "wait 1");
        Assert.Equal(new[] { "Pause Popup", "Out Of Energy Popup" }, Popups());
        Assert.Contains("Out Of Energy Popup/Window/Description: 1 energy needed", Screen());
        // Continue closes the energy popup, End Game fails the level, and Cancel goes back to the
        // map.
        Run("tap Continue", "wait 1", "tap End Game", "wait 2");
        Assert.Equal(new[] { "Level Failed Popup" }, Popups());
        Run("tap Cancel", "wait 3");
        Assert.Contains("Menu/Map Menu", Screen());
    }

    [Fact]
    public void SoundAndMusicSwitchedOffInTheSettingsOrThePauseStayOffAfterARestart()
    {
        Fresh();
        Run("wait 1", "tap Play", "wait 2", "tap Settings", "wait 1");
        Assert.Equal(new[] { "Settings Popup" }, Popups());
        // Music starts on, so no Off label shows yet.
        Assert.DoesNotContain("Settings Popup/Window/Music/Off: SETTINGS/OFF", Screen());
        // The music switch changes music only; sound stays on.
        Run("tap Music", "wait 0.5");
        Assert.False(Data.isMusicEnabled);
        Assert.True(Data.isSoundEnabled);
        Run("quit");

        // After a restart, music is still off in the data and in the settings label.
        GameRun.Restart();
        GameRun.Start();
        Assert.False(Data.isMusicEnabled);
        Run("wait 1", "tap Play", "wait 2", "tap Settings", "wait 1");
        Assert.Contains("Settings Popup/Window/Music/Off: SETTINGS/OFF", Screen());
        Run("tap Close", "wait 1", "tap Level - 1", "wait 3", "tap Play", "wait 1", "tap Pause", "wait 1");
        // The pause popup shows the same stored music setting.
        Assert.Contains("Pause Popup/Window/Music/Off: SETTINGS/OFF", Screen());
        Run("tap Sound", "wait 0.5", "quit");

        GameRun.Restart();
        GameRun.Start();
        // The sound switched off in the pause also survives the restart, along with the music.
        Assert.False(Data.isSoundEnabled);
        Assert.False(Data.isMusicEnabled);
    }

    [Fact]
    public void NearlyCutStageFailingOffersSaveMeWhichContinuesForCoinsSkippingFailsAndTooFewCoinsOpenTheStore()
    {
        GameTests.Open(1);
        CutUntilLeft(0.25f);
        float percent = Game.shapePercent;
        // With the shape nearly cut, this hit is expected to open the save-me offer.
        Run(GameTests.Hit(), "wait 0.5");
        Assert.Equal(new[] { "Save Me Popup" }, Popups());
        Assert.Contains("Save Me Popup/Window/Helper Title: GAME_HELPER/SAVE_ME/TITLE", Screen());
        // Buying leaves 1 coin (the skip case below keeps 10), gives 3 swords back, and keeps the
        // cut progress.
        Run("tap Purchase", "wait 1");
        Assert.Empty(Popups());
        Assert.Equal(1, Data.hardCoin);
        Assert.Equal(3, Private("swordCount"));
        Assert.Equal(percent, Game.shapePercent);
        Run(GameTests.Cut(false), "wait 0.3");
        // The next cut may shrink the shape, move to stage 1 or finish the level; all three count
        // as going on.
        Assert.True(Game.shapePercent < percent || Game.stage == 1 || Popups().Contains("Level Complete Popup"));

        GameTests.Open(1);
        CutUntilLeft(0.25f);
        // Skipping the offer fails the level and spends no coins.
        Run(GameTests.Hit(), "wait 3", "tap Skip", "wait 2");
        Assert.Equal(new[] { "Level Failed Popup" }, Popups());
        Assert.Equal(10, Data.hardCoin);

        GameTests.Open(1);
        // With only 5 coins, Purchase opens the store over the offer, and the coins stay
        // unchanged.
        Data.SetHardCoin(5, true);
        CutUntilLeft(0.2f);
        Run(GameTests.Hit(), "wait 0.5", "tap Purchase", "wait 1");
        Assert.Equal(new[] { "Save Me Popup", "Store Popup" }, Popups());
        Assert.Equal(5, Data.hardCoin);
    }

    [Fact]
    public void OutOfSlashesInNinjaModeOffersExtraSlashesWhichGoOnForCoins()
    {
        GameTests.Open(1, 0, true);
        // Cuts with true while more than half is left, at most 12 times, until one slash remains.
        for (int i = 0; i < 12 && Private("slashesLeft") > 1; i++)
            Run(GameTests.Cut(Game.leftPercent > 0.5f), "wait 0.3");
        Assert.Equal(1, Private("slashesLeft"));
        // Leaves under 40% so that the last slash runs out before the stage is done.
        Assert.InRange(Game.leftPercent, 0.01f, 0.4f);
        Run(GameTests.Cut(false), "wait 0.5");
        Assert.Equal(new[] { "Save Me Popup" }, Popups());
        Assert.Contains("Save Me Popup/Window/Helper Title: GAME_HELPER/EXTRA_SLASH/TITLE", Screen());
        // Buying leaves 4 coins, sets the slashes to extraSlashCount, and restores 3 swords.
        Run("tap Purchase", "wait 1");
        Assert.Empty(Popups());
        Assert.Equal(4, Data.hardCoin);
        Assert.Equal(BoosterController.extraSlashCount, Private("slashesLeft"));
        Assert.Equal(3, Private("swordCount"));
    }

    [Fact]
    public void TheRewardBoxOpensOnlyWhenSlashedAndCollectCreditsItsRewardOnce()
    {
        Fresh();
        Run("wait 1", "tap Play", "wait 2");
        RewardData reward = Data.GetReward(RewardManager.facebookConnectRewardsKey);
        Assert.Equal(20, reward.hardCoin);
        // Shows the reward popup straight from code with the 20-coin reward.
        PopupManager.CreateLevelRewardPopup(reward, "Test").Show();
        // Taps on the box do not open it: no Collect button, and coins stay at 10.
        Run("wait 1", "tap 360 640", "wait 0.2", "tap 370 620", "wait 0.5");
        Assert.DoesNotContain(Screen(), l => l.Contains("/Collect"));
        Assert.Equal(10, Data.hardCoin);

        // Three swipes across the box open it.
        Run("swipe 100 660 620 640", "swipe 620 600 100 620", "swipe 100 640 620 660", "wait 0.5");
        string[] screen = Screen();
        Assert.Contains("Level Reward Popup/Window/Description: 20 gold coins", screen);
        Assert.Contains("Level Reward Popup/Window/Collect/Label: BUTTON/COLLECT", screen);
        // Collect tapped twice credits once: 10 + 20 = 30.
        Run("tap Collect", "tap Collect", "wait 1");
        Assert.Empty(Popups());
        Assert.Equal(30, Data.hardCoin);
        Assert.True(Data.rewardManager.IsRewardCollected(RewardManager.facebookConnectRewardsKey));
    }

    [Fact]
    public void ASlashAcrossTheRewardBoxThatLiftsInsideItCountsAsASlashAndNotATap()
    {
        Fresh();
        Run("wait 1", "tap Play", "wait 2");
        PopupManager.CreateLevelRewardPopup(Data.GetReward(RewardManager.facebookConnectRewardsKey), "Test").Show();
        Run("wait 1");
        // Across the box from left to right, back into it and up there
        foreach (Vector2 at in new[] { new Vector2(100, 660), new Vector2(360, 650), new Vector2(620, 640), new Vector2(360, 640) }) {
            // Each move gets its own engine step, so the game sees every position in its own
            // frame.
            EasyTouch.HostTouchMove(at);
            Engine.Step();
        }
        // The touch ends inside the box, where a tap would land.
        EasyTouch.HostTouchEnd(new Vector2(360, 640));
        Run("wait 0.1");
        Assert.DoesNotContain(Screen(), l => l.Contains("Level Reward Tutorial"));
    }

    [Fact]
    public void EnergyOutOfEnergyAndUnlockedPopupsShowTheirEnergyTimeAndMode()
    {
        Fresh();
        // With 3 energy, the buy popup is expected to show a countdown to the next one.
        Data.ChangeInGameItemCount(Data.energyItem, 3, true);
        Run("wait 1", "tap Play", "wait 2", "tap Energy Button", "wait 1");
        string[] screen = Screen();
        string text = screen.Single(l => l.StartsWith("Energy Buy Popup/Window/Description: "));
        // Accepts 19:00 to 19:59 or 20:00, allowing for seconds passed since the countdown began.
        Assert.Matches(@"Next energy in (19:[0-5]\d|20:00)$", text);
        // The price is expected on the dump line right after the description.
        Assert.Equal("Price: 10 gold coins", screen[Array.IndexOf(screen, text) + 1]);
        Run("tap Continue", "wait 1");
        Data.ChangeInGameItemCount(Data.energyItem, 0, true);
        Run("tap Level - 1", "wait 1");
        Assert.Equal(new[] { "Out Of Energy Popup" }, Popups());
        Assert.Contains("Out Of Energy Popup/Window/Description: 1 energy needed", Screen());
        Run("quit");

        GameRun.Restart();
        GameRun.Start();
        // Completing casual levels 1 to 4 is expected to unlock Ninja mode, announced when the map
        // opens.
        for (int level = 1; level <= 4; level++)
            Data.LevelCompleted(Level.mainLevelSetName, LevelMode.Casual, level, 3);
        Run("wait 1", "tap Play", "wait 3");
        Assert.Equal(new[] { "Level Mode Unlocked Popup" }, Popups());
        Assert.Contains("Level Mode Unlocked Popup/Window/Description: Ninja Mode unlocked!", Screen());
    }

    // The piece a get-back brings back is the one the last cut took, points and all.
    [Fact]
    public void GetBackPieceBringsBackThePieceWithThePointsTheCutTook()
    {
        GameTests.Open(1, 0, false, 3, "GetBackPiece");
        Run(GameTests.Cut(false), "wait 0.5");
        float area = Shape.currentArea;
        Run(GameTests.Cut(false), "wait 0.5");
        // The area the second cut removed.
        float taken = area - Shape.currentArea;
        Run("tap Get Back Piece");
        RegeneratedShape piece = UnityEngine.Object.FindObjectOfType<RegeneratedShape>();
        Assert.NotNull(piece.shapePoints);
        // The returned piece's outline must enclose the same area, within 3 decimal places.
        Assert.Equal(taken, miraTo.Math.ShapeArea(piece.shapePoints), 3);
    }
}
