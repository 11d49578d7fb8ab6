/*
 * Drives the menu scene with text commands such as tap, wait, swipe, back and dump, sent to
 * Program.Execute, and checks the results in the dump, the scene manager and the data singletons.
 * Each test calls Start, which clears saved data, starts the game and then records finished casual
 * levels, so the map, tabs and popups are built from that progress when Play opens the map. Screen
 * and Popups parse the dump, Marks reads the level points from it, and Find reaches live objects
 * by name. Dispose sends quit after every test, so each test begins its own run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// The menu scene as a player runs it through the start: map, tabs, welcome popups, top bar, buttons, sounds.
public class MenuTests : IDisposable
{
    /// <summary>
    /// Dump path prefix of the main map's level points. Marks cuts it off to leave each point's
    /// child names.
    /// </summary>
    const string Pts = "Menu/Map Menu/Main Map/Content/";
    /// <summary>
    /// Dump path prefix of the top bar cells. Tests compare whole lines such as Bar + "Energy/Text:
    /// 5/5".
    /// </summary>
    const string Bar = "Menu/Map Menu/Dashboard/Board/";

    /// <summary>
    /// Runs the commands in the given order inside GameRun.Capture and returns what that collected.
    /// Tests search the result for log lines such as the tutorial start.
    /// </summary>
    static string Run(params string[] commands) => GameRun.Capture(() => { foreach (string c in commands) Program.Execute(c); });

    /// <summary>
    /// Drops a trailing carriage return from each line so exact matches work with either line
    /// ending. The lines go into a set, so duplicates collapse and tests only check membership.
    /// </summary>
    static HashSet<string> Screen() => new HashSet<string>(Run("dump").Split('\n').Select(l => l.TrimEnd('\r')));

    // The popups on screen, by name, in the dump's order.
    static string[] Popups() => Screen().Where(l => l.EndsWith(" Popup")).ToArray();

    // A new player who has finished the first casual levels with these stars.
    static DataManager Start(int levels = 0, int stars = 3)
    {
        // Clears saved data first, so every test begins as a new player.
        GameRun.Fresh();
        GameRun.Start();
        // With the default of 0 levels, Finish runs no iterations and nothing is recorded.
        Finish(1, levels, stars);
        return DataManager.Instance;
    }

    /// <summary>
    /// Records levels first through last, inclusive, as completed in casual mode with the same
    /// stars. If first is greater than last, nothing is recorded.
    /// </summary>
    static void Finish(int first, int last, int stars)
    {
        for (int level = first; level <= last; level++)
            DataManager.Instance.LevelCompleted(Level.mainLevelSetName, LevelMode.Casual, level, stars);
    }

    /// <summary>
    /// Waits one second on the main menu, taps Play, then waits 2 s by default so the map and any
    /// popups have settled.
    /// </summary>
    static void ToMap(float wait = 2f) => Run("wait 1", "tap Play", "wait " + wait);

    // What each level point shows besides its number and boss head, level by level.
    static string[] Marks()
    {
        // Gives one string per level from 1 to 5. For level 3 with only the current marker, the
        // line Pts + "Level - 3/Map Point Current(Clone)" becomes "Map Point Current(Clone)".
        // Labels and the boss head are left out, a point with nothing else gives "", and the
        // trailing slash keeps level 1 from matching level 10.
        HashSet<string> screen = Screen();
        return Enumerable.Range(1, 5).Select(level => string.Join(",", screen
            .Where(l => l.StartsWith(Pts + "Level - " + level + "/") && !l.Contains("/Label") && !l.EndsWith("/Boss Head"))
            .Select(l => l.Substring((Pts + "Level - " + level + "/").Length)))).ToArray();
    }

    /// <summary>
    /// Takes the first active object whose name matches exactly and returns its component of type
    /// T.
    /// </summary>
    static T Find<T>(string name) where T : Component => Engine.ActiveObjects().Find(o => o.name == name).GetComponent<T>();

    public void Dispose()
    {
        // Ends the run after every test, including tests that already quit and restarted on their
        // own.
        Program.Execute("quit");
    }


    [Fact]
    public void MapShowsEachLevelFinishedCurrentOrLockedAndOnlyTheCurrentOneStartsTheGame()
    {
        // Level 1 has three stars and level 2 one star, so the star count is 3 + 1 = 4 and level 3
        // is current.
        DataManager dm = Start(1);
        dm.LevelCompleted(Level.mainLevelSetName, LevelMode.Casual, 2, 1);
        ToMap();
        // Finished: its stars (one star is the middle one); current: the marker; locked: its number alone.
        Assert.Equal(new[] { "Star 1,Star 2,Star 3", "Star 3", "Map Point Current(Clone)", "", "" }, Marks());
        Assert.Contains("Menu/Map Menu/Player Info/Stars/Star Count: 4", Screen());

        // Level 4 is locked, so tapping it leaves the Menu scene loaded. The current level 3 loads
        // Game with 3 as its "level" argument.
        Run("tap Level - 4", "wait 1");
        Assert.Equal("Menu", SceneManager.currentSceneName);
        Run("tap Level - 3", "wait 1");
        Assert.Equal("Game", SceneManager.currentSceneName);
        Assert.Equal(3, SceneManager.GetSceneArguments()["level"]);
    }

    [Fact]
    public void ReturningFromALevelUnlocksTheNextPointAndADragOrTooLittleEnergyStartsNoLevel()
    {
        // Levels 1 and 2 are finished with two stars each.
        DataManager dm = Start(2, 2);
        // Opens the map for level 3 with the reason a completed level gives.
        SceneManager.LoadMap(3, true, MapMenu.ShowReason.PlayerCompleteLevel);
        Run("wait 0.5");
        // Half a second in, point 3 still shows nothing. After 1.5 s more it carries the current
        // marker, so the new point appears with a delay.
        Assert.Equal(new[] { "Star 1,Star 2", "Star 1,Star 2", "", "", "" }, Marks());
        Run("wait 1.5");
        Assert.Equal("Map Point Current(Clone)", Marks()[2]);

        Transform content = Find<Transform>("Content");
        // The screen position of level 3's collider centre, so the swipe begins on that point.
        Vector2 point = Camera.main.WorldToScreenPoint(Find<Collider2D>("Level - 3").bounds.center);
        // Drags 200 pixels down from the point. The map content scrolls, its y falling below -1,
        // and the drag starts no level.
        Run(string.Format("swipe {0} {1} {0} {2}", point.x, point.y, point.y - 200f), "wait 1");
        Assert.True(content.localPosition.y < -1f);
        Assert.Equal("Menu", SceneManager.currentSceneName);

        // Sets energy to zero. Tapping the current level then only opens the out-of-energy popup.
        dm.ChangeInGameItemCount(dm.energyItem, 0, true);
        Run("tap Level - 3", "wait 1");
        Assert.Equal(new[] { "Out Of Energy Popup" }, Popups());
        Assert.Equal("Menu", SceneManager.currentSceneName);
    }

    [Fact]
    public void LockedNinjaTabShowsItsRequirementAndTheUnlockRunsTheTutorialOnceThenSwitchesTheMap()
    {
        // Only level 1 is finished, with three stars, so the ninja tab is locked and asks for
        // ninjaModeReqLevelStars - 3 more stars.
        DataManager dm = Start(1);
        ToMap();
        Run("tap Tab Main Ninja", "wait 1");
        Assert.Equal(new[] { "Level Mode Requirements Popup" }, Popups());
        Assert.Contains("Collect " + (dm.basicSettings.ninjaModeReqLevelStars - 3) + " more stars to unlock.", Screen());
        // Closes the requirement popup and goes back to the main menu, so the next Play enters the
        // map again.
        Run("tap Ok", "wait 1", "tap Home", "wait 1");

        // Levels 2 to 4 add three stars each. On the next map entry the unlock is shown.
        Finish(2, 4, 3);
        // Close dismisses the popup shown on entry. The captured log must then contain the ninja
        // tutorial start.
        string log = Run("tap Play", "wait 3", "tap Close", "wait 2.5");
        Assert.Contains("Tutorial:NinjaMode:Start", log);
        Assert.Contains("Tutorial Ninja Mode(Clone)", Screen());
        // Tapping the ninja tab inside the tutorial completes it and switches the map to ninja
        // mode. No ninja level is finished there, so the star count is 0 and level 1 is current.
        log = Run("tap Tab Main Ninja", "wait 1.5");
        Assert.Contains("Tutorial:NinjaMode:Complete", log);
        Assert.Equal(LevelMode.Ninja, dm.currentLevelMode);
        HashSet<string> screen = Screen();
        Assert.Contains(Pts + "Level - 1/Map Point Current(Clone)", screen);
        Assert.Contains("Menu/Map Menu/Player Info/Stars/Star Count: 0", screen);
        Assert.DoesNotContain("Tutorial Ninja Mode(Clone)", screen);
        Assert.True(Find<LevelModeButton>("Tab Main Ninja").isSelected);

        // The menu and the bar are back after the tutorial: the casual tab and the home button answer.
        Assert.True(Dashboard.Instance.isActive);
        // After switching back to casual and going home, the next Play must not start the tutorial
        // again.
        Run("tap Tab Main Casual", "wait 1.5", "tap Home", "wait 1");
        Assert.Equal(LevelMode.Casual, dm.currentLevelMode);
        Assert.Contains("Menu/Main Menu/Play", Screen());
        log = Run("tap Play", "wait 4");
        Assert.DoesNotContain("Tutorial:NinjaMode:Start", log);
        Assert.DoesNotContain("Tutorial Ninja Mode(Clone)", Screen());
    }

    [Fact]
    public void WelcomeChainOpensNothingWhenNoneIsDueElseUpdateNewsAndUnlockOneAfterAnother()
    {
        // A player with no finished levels, no news and no update gets no popup on the map.
        Start();
        ToMap(3);
        Assert.Empty(Popups());
        // Quits before GameRun.Restart so the second run starts from the data saved by the first.
        Run("quit");

        GameRun.Restart();
        // One news item with id 7 is set before Start, so it is present when the game signs in.
        GameSparksServerStandIn.SetSessionData(new GSData(new Dictionary<string, object> {
            {"news", new List<object> { new Dictionary<string, object> { {"newsId", 7}, {"title", "Hello"}, {"text", "News text"} } } } }));
        GameRun.Start();
        // Four finished levels and a recommended update make three welcome popups due.
        Finish(1, 4, 3);
        EventManager.AppUpdateRecommended();
        // The popups come one at a time: update features, then the news with its text, then, after
        // a further second with nothing open, the level mode unlock.
        ToMap(1);
        Assert.Equal(new[] { "Update Features Popup" }, Popups());
        Run("tap Close", "wait 0.5");
        Assert.Equal(new[] { "News Popup" }, Popups());
        Assert.Contains("News Popup/Window/Text: News text", Screen());
        Run("tap Close", "wait 0.5");
        Assert.Empty(Popups());
        Run("wait 1");
        Assert.Equal(new[] { "Level Mode Unlocked Popup" }, Popups());
    }

    [Fact]
    public void TopBarFollowsCoinAndEnergyEventsCountsDownBelowTheMaximumAndIsOffUnderAPopup()
    {
        DataManager dm = Start();
        ToMap();
        // A new player's values are 5 of 5 energy, 100 soft coins and 10 hard coins. At full
        // energy the dump has no timer line.
        Assert.Subset(Screen(), new HashSet<string> { Bar + "Energy/Text: 5/5", Bar + "Soft Coin/Text: 100", Bar + "Hard Coin/Text: 10" });
        Assert.DoesNotContain(Screen(), l => l.StartsWith(Bar + "Energy Timer/"));

        // After these three changes the bar shows the new values within half a second.
        dm.SetSoftCoin(150, true);
        dm.SetHardCoin(3, true);
        dm.ChangeInGameItemCount(dm.energyItem, 2, true);
        // The timer ends 65 s from now. The label reads 01:05, or 01:04 if a second has passed
        // before the dump.
        dm.energyTimer.SetEndTime(Ixtefen.Utils.GetGMTInSeconds() + 65);
        Run("wait 0.5");
        HashSet<string> screen = Screen();
        Assert.Subset(screen, new HashSet<string> { Bar + "Energy/Text: 2/5", Bar + "Soft Coin/Text: 150", Bar + "Hard Coin/Text: 3" });
        Assert.Contains(screen, l => l == Bar + "Energy Timer/Board/Time/Label: 01:05" || l == Bar + "Energy Timer/Board/Time/Label: 01:04");

        // Energy back at 5 of 5 removes the timer lines again.
        dm.ChangeInGameItemCount(dm.energyItem, 5, true);
        Run("wait 0.5");
        Assert.Contains(Bar + "Energy/Text: 5/5", Screen());
        Assert.DoesNotContain(Screen(), l => l.StartsWith(Bar + "Energy Timer/"));

        // While the settings popup is open, the store, energy and soft coin buttons are inactive.
        Run("tap Settings", "wait 0.5");
        Dashboard bar = Dashboard.Instance;
        Assert.False(bar.storeButton.isActive || bar.energyCell.button.isActive || bar.softCoinCell.button.isActive);
        // The store and energy buttons each open their own popup. While the store popup is open,
        // the store button's object is off.
        Run("tap Close", "wait 0.5", "tap Store", "wait 0.5");
        Assert.Equal(new[] { "Store Popup" }, Popups());
        Assert.False(bar.storeButton.gameObject.activeSelf);
        Run("tap Close", "wait 0.5", "tap Energy Button", "wait 0.5");
        Assert.Equal(new[] { "Energy Buy Popup" }, Popups());
    }

    [Fact]
    public void TopBarAndItsTimerShownAgainWhileTheyGoAwayStayShownAndTheCellsKeepTheirLayoutWhenScaled()
    {
        DataManager dm = Start();
        ToMap();
        Dashboard bar = Dashboard.Instance;
        // Hide followed at once by Show leaves the bar visible with its board active a second
        // later.
        bar.Hide();
        bar.Show();
        Run("wait 1");
        Assert.True(bar.status == Dashboard.DashboardStatus.Visible && bar.board.activeSelf);
        // Hide(false), Show and Hide in a row: the last call wins and the bar ends invisible.
        bar.Hide(false);
        bar.Show();
        bar.Hide();
        Run("wait 1");
        Assert.True(bar.status == Dashboard.DashboardStatus.Invisible && !bar.board.activeSelf);
        bar.Show(false);

        // Energy back to the maximum and spent again at once: the countdown fades out and in again.
        dm.ChangeInGameItemCount(dm.energyItem, 2, true);
        Run("wait 0.5");
        dm.ChangeInGameItemCount(dm.energyItem, 5, true);
        dm.ChangeInGameItemCount(dm.energyItem, 4, true);
        Run("wait 1");
        Assert.Contains(Screen(), l => l.StartsWith(Bar + "Energy Timer/Board/Time/Label: "));

        // A cell shrunk for a narrow screen: the icon starts at its left edge and the button ends at its right edge.
        DashboardCell cell = bar.energyCell;
        // The cell is scaled to 0.8 and given its short background before its edges are measured.
        cell.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        cell.SetLongBg(false);
        // The cell's edges are its centre x plus or minus half of currentWidth. The icon's left
        // edge and the button's right edge must match them to three decimals.
        float half = cell.currentWidth * 0.5f, x = cell.transform.position.x;
        Assert.Equal(x - half, cell.icon.bounds.min.x, 3);
        Assert.Equal(x + half, cell.button.GetComponent<SpriteRenderer>().bounds.max.x, 3);
    }

    // A piece scrolled out of view and back in while it still loads ends loaded.
    [Fact]
    public void AMapPieceAskedForAgainWhileItLoadsEndsLoaded()
    {
        Start();
        ToMap();
        MapPiece piece = Find<MapPiece>("Piece 1");
        // Unload then Load starts a load. The second Unload and Load arrive while isLoading is
        // still true.
        piece.Unload();
        piece.Load();
        Assert.True(piece.isLoading);
        piece.Unload();
        piece.Load();
        Run("wait 0.5");
        Assert.True(piece.isReady);
    }

    [Fact]
    public void OnANarrowScreenTheDojoButtonKeepsItsSizeEachTimeTheMapShows()
    {
        // Reads Device's private static _contentScale by reflection. The finally block restores it
        // so later tests see the old value.
        FieldInfo scale = typeof(Device).GetField("_contentScale", BindingFlags.NonPublic | BindingFlags.Static);
        object old = scale.GetValue(null);
        try {
            Start();
            // Set after Start and before the map first opens. The map then shows twice, and the
            // Dojo must still be at 0.8, not shrunk again.
            scale.SetValue(null, 0.8f);
            ToMap();
            Run("tap Home", "wait 1", "tap Play", "wait 2");
            Assert.Equal(0.8f, Find<Transform>("Dojo").localScale.x, 3);
        } finally {
            scale.SetValue(null, old);
        }
    }

    /// <summary>
    /// Added to the map menu object during the tap test. It logs each down and up with the button's
    /// name, in arrival order.
    /// </summary>
    class Receiver : MonoBehaviour
    {
        public readonly List<string> messages = new List<string>();
        void On_ButtonDown(Button b) { messages.Add("down " + b.buttonName); }
        void On_ButtonUp(Button b) { messages.Add("up " + b.buttonName); }
    }

    /// <summary>
    /// Builds a bare button at y -2 and z -1 with a sprite renderer and a 1 by 1 box collider, so
    /// taps by name and swipes at its screen point can reach it.
    /// </summary>
    static T AddButton<T>(string name, float x) where T : Button
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, -2f, -1f);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<BoxCollider2D>().size = Vector2.one;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Creates an empty object named as given under the parent's transform.
    /// </summary>
    static GameObject Child(Component parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    [Fact]
    public void ButtonsRaiseDownAndUpOnATapNothingWhenSlidOffAndCheckboxSwitchChangerAndTabsChangeOnTap()
    {
        // Four levels finished, with ninja mode and the daily challenge unlocked before the map
        // opens.
        DataManager dm = Start(4);
        dm.userData.LevelSetUnlocked(Level.mainLevelSetName, LevelMode.Ninja, true);
        dm.dailyChallengeManager.UnlockDailyChallenge();
        ToMap();
        Receiver receiver = Find<MapMenu>("Map Menu").gameObject.AddComponent<Receiver>();
        Vector2 home = Camera.main.WorldToScreenPoint(Find<Collider2D>("Home").bounds.center);
        // Presses Home and slides to y 640 before release. Only the down is logged, and the map
        // stays open.
        Run(string.Format("swipe {0} {1} {0} 640", home.x, home.y), "wait 0.5");
        Assert.Equal(new[] { "down Home" }, receiver.messages);
        Assert.Contains("Menu/Map Menu", Screen());
        receiver.messages.Clear();

        Checkbox checkbox = AddButton<Checkbox>("Test Checkbox", -2f);
        GameObject check = Child(checkbox, "Check");
        check.SetActive(false);
        // The check icon renderer is a private field, so it is set by reflection. The check object
        // starts hidden.
        typeof(Checkbox).GetField("checkIconRenderer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(checkbox, check.AddComponent<SpriteRenderer>());
        CircleButton toggle = AddButton<CircleButton>("Test Switch", 0f);
        toggle.type = CircleButton.CircleButtonType.Switch;
        toggle.offLabel = Child(toggle, "Off");
        toggle.offLabel.SetActive(false);
        CircleButton changer = AddButton<CircleButton>("Test Changer", 2f);
        changer.type = CircleButton.CircleButtonType.Changer;
        changer.iconRenderer = Child(changer, "Icon").AddComponent<SpriteRenderer>();
        changer.items.Add(new CircleButton.CircleButtonItem("Easy", new Sprite()));
        changer.items.Add(new CircleButton.CircleButtonItem("Hard", new Sprite()));
        Vector2 box = Camera.main.WorldToScreenPoint(checkbox.transform.position);
        // The swipe from the checkbox's screen point slides off without checking it. Then come one
        // tap each on the checkbox and the switch and three taps on the changer, which has two
        // items and ends on Hard with the icon showing that item's sprite.
        Run(string.Format("swipe {0} {1} {0} 1000", box.x, box.y), "tap Test Checkbox", "tap Test Switch", "tap Test Changer", "tap Test Changer", "tap Test Changer");
        Assert.True(checkbox.isChecked && check.activeSelf);
        // One tap turns the switch off and shows its off label.
        Assert.True(!toggle.isOn && toggle.offLabel.activeSelf);
        Assert.Equal("Hard", changer.currentItemName);
        Assert.Same(changer.items[1].sprite, changer.iconRenderer.sprite);

        // Selecting the ninja tab deselects the casual one.
        Run("tap Tab Main Ninja", "wait 1.5");
        Assert.True(Find<LevelModeButton>("Tab Main Ninja").isSelected);
        Assert.False(Find<LevelModeButton>("Tab Main Casual").isSelected);

        // A full tap on Home adds the up after the earlier down and returns to the main menu.
        Run("tap Home", "wait 0.5");
        Assert.Equal(new[] { "down Home", "up Home" }, receiver.messages);
        Assert.Contains("Menu/Main Menu/Play", Screen());
    }

    [Fact]
    public void BackKeyClosesOnlyTheTopPopupAndLeavesTheMapWhenNothingHoldsIt()
    {
        Start();
        // Back right after Play, while the map is still opening, leaves the map shown.
        Run("wait 1", "tap Play", "back", "wait 0.1");
        Assert.Contains("Menu/Map Menu", Screen());
        Run("wait 2", "tap Settings", "wait 0.5");
        // An error popup opens over the settings popup. One back closes only the error popup.
        PopupManager.CreateError().Show();
        Run("wait 0.5", "back", "wait 0.5");
        Assert.Equal(new[] { "Settings Popup" }, Popups());
        Run("back", "wait 0.5");
        Assert.Empty(Popups());
        Assert.Contains("Menu/Map Menu", Screen());
        // With no popup open, back leaves the map for the main menu.
        Run("back", "wait 0.5");
        Assert.Contains("Menu/Main Menu/Play", Screen());
        Assert.DoesNotContain("Menu/Map Menu", Screen());
    }

    /// <summary>
    /// Clip names of the object's audio sources that are playing now, in component order.
    /// </summary>
    static string[] Playing(GameObject go) => go.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();

    [Fact]
    public void SoundsAndMusicPlayByNameAndNothingWhileTheirSwitchIsOff()
    {
        DataManager dm = Start();
        ToMap();
        GameObject sounds = SoundManager.Instance.gameObject;
        // The tap itself plays Button Down.
        Run("tap Settings");
        Assert.Equal(new[] { "Button Down" }, Playing(sounds));
        SoundManager.Instance.Play("Coin", 0.5f);
        // Ordered by name because the two clips may play on sources in either order.
        Assert.Equal(new[] { "Button Down", "Coin" }, Playing(sounds).OrderBy(n => n));
        Run("wait 1.5");
        // After the clips end, sound is switched off. Neither the Close tap nor Play starts
        // anything.
        dm.isSoundEnabled = false;
        Run("tap Close");
        SoundManager.Instance.Play("Coin", 1f);
        Assert.Empty(Playing(sounds));

        MusicManager music = MusicManager.Instance;
        // Turning music off stops the track, and Play while off starts nothing. Turning it on
        // again plays the track asked for while it was off.
        music.Play("Level Complete");
        Assert.Equal(new[] { "Level Complete" }, Playing(music.gameObject));
        dm.isMusicEnabled = false;
        Assert.Empty(Playing(music.gameObject));
        music.Stop();
        music.Play("Level Complete");
        Assert.Empty(Playing(music.gameObject));
        dm.isMusicEnabled = true;
        Assert.Equal(new[] { "Level Complete" }, Playing(music.gameObject));

        // A track faded in plays from the start; one asked for while the last fades out keeps playing.
        music.Stop();
        music.Play("Level Complete", -1f, 1f);
        Assert.Equal(new[] { "Level Complete" }, Playing(music.gameObject));
        // Adds a track named Other by replacing the musics array with a longer one.
        music.musics = music.musics.Concat(new[] { new MusicManager.MusicItem { name = "Other", sound = new AudioClip { name = "Other" } } }).ToArray();
        Run("wait 1.5");
        // Stop(1f) starts a one-second fade. Other is asked for halfway through, and 1.5 s later
        // it plays with volume above 0.5.
        music.Stop(1f);
        Run("wait 0.5");
        music.Play("Other");
        Run("wait 1.5");
        Assert.Equal(new[] { "Other" }, Playing(music.gameObject));
        Assert.True(music.GetComponent<AudioSource>().volume > 0.5f);
    }

    [Fact]
    public void AfterTheDailyChallengeUnlockPopupTheCurrentLevelOpens()
    {
        // Levels 1 and 2 are finished with three stars each, then the map opens as after
        // completing level 3.
        Start(2, 3);
        SceneManager.LoadMap(3, true, MapMenu.ShowReason.PlayerCompleteLevel);
        Run("wait 4");
        Assert.Equal(new[] { "Level Mode Unlocked Popup" }, Popups());
        // Back closes the unlock popup, and then tapping level 3 opens a game at level 3.
        Run("back", "wait 1", "tap Level - 3", "wait 3");
        Assert.Equal(3, UnityEngine.Object.FindObjectOfType<GameController>().level);
    }
}
