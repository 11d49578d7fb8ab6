/*
 * Plays the store and offer screens through typed commands, as a player would, and checks the dump
 * of the screen, the player's coins and boosters, and the events sent to the server.
 * GameSparksServerStandIn is set up before GameRun.Start with the new-player offers, special
 * offers, session data and refusals that the test needs. Unibiller.testPaid decides whether a
 * purchase is paid. Dispose resets it and quits after each test, because xUnit makes a new
 * instance of the class for every test and disposes it afterwards. Screen lines have the form
 * "object path: text", and the constants are shared path prefixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// The store and the offers as a player meets them from the start: soft coins, badges, starter packs, special offers.
public class StoreTests : IDisposable
{
    const string Bar = "Menu/Map Menu/Dashboard/Board/";
    const string Starter = "Menu/Map Menu/Starter Pack/";
    const string Offer = "Menu/Map Menu/Special Offer/";
    const string Coin = "com.dalvelor.miraTo2.";

    /// <summary>
    /// Pairs alternating keys and values into a dictionary for GSData; ("a", 1, "b", true) gives
    /// {a: 1, b: true}, and an odd final key is dropped.
    /// </summary>
    static Dictionary<string, object> D(params object[] kv) => Enumerable.Range(0, kv.Length / 2).ToDictionary(i => (string)kv[2 * i], i => kv[2 * i + 1]);

    static string Run(params string[] commands) => GameRun.Capture(() => { foreach (string c in commands) Program.Execute(c); });

    /// <summary>
    /// The dump is split on '\n' and each trailing '\r' is trimmed, so Windows line endings still
    /// match exact lines.
    /// </summary>
    static HashSet<string> Screen() => new HashSet<string>(Run("dump").Split('\n').Select(l => l.TrimEnd('\r')));

    /// <summary>
    /// Popup names are the dumped lines that end in " Popup", which are the popup roots rather than
    /// their child elements.
    /// </summary>
    static string[] Popups() => Screen().Where(l => l.EndsWith(" Popup")).ToArray();

    /// <summary>
    /// Returns the attributes of each event with the given eventKey that the server object has
    /// recorded, in the order they were read.
    /// </summary>
    static List<GSData> Sent(string key) =>
        GameSparksServerStandIn.ReadEvents().Where(e => e.GetString("eventKey") == key).Select(e => e.GetGSData("attributes")).ToList();

    /// <summary>
    /// Finds the popup among the active objects by exact name; it throws if no popup has that name.
    /// </summary>
    static T Content<T>(string popup) where T : PopupContent => Engine.ActiveObjects().Find(o => o.name == popup).GetComponent<T>();

    // A new player the server allows these offers, on the map after finishing the first casual levels.
    static DataManager Start(int levels = 0, bool starterPack = false, bool coinStarterPack = false)
    {
        GameRun.Fresh();
        GameSparksServerStandIn.SetNewPlayerOffers(new GSData(D("starterPack", starterPack, "coinStarterPack", coinStarterPack)));
        // The offer flags are set before GameRun.Start so that starting up reads them as the new
        // player's offers.
        GameRun.Start();
        // With the default levels = 0 the loop in Finish does not run and no level is finished.
        Finish(1, levels);
        // Plays one second, taps Play and waits two more, which leaves the player on the map.
        Run("wait 1", "tap Play", "wait 2");
        return DataManager.Instance;
    }

    static void Finish(int first, int last)
    {
        // Both bounds are inclusive, so Finish(3, 4) completes levels 3 and 4 in Casual mode with
        // one star each.
        for (int level = first; level <= last; level++)
            DataManager.Instance.LevelCompleted(Level.mainLevelSetName, LevelMode.Casual, level, 1);
    }

    static int Boosters(BoosterType type) => DataManager.Instance.GetInGameItem(InGameItemKeys.GetBoosterKey(type)).count;

    public void Dispose()
    {
        Unibiller.testPaid = false;
        Program.Execute("quit");
    }

    [Fact]
    public void SoftCoinsAreBoughtWithHardCoinsInTheStoreAndTooFewOpenTheHardCoinStoreForTheMissingAmount()
    {
        DataManager dm = Start();
        Run("tap Store", "wait 1");
        Assert.Contains("Store Popup/Soft Coins/soft_s/soft_s/Price: 10", Screen());
        // soft_s costs 10 hard coins and adds 500 yin-yangs, so the new player's 10 hard and 100
        // soft become 0 and 600, and both values survive a restart.
        Run("tap soft_s", "wait 2");
        Assert.Contains(Bar + "Soft Coin/Text: 600", Screen());
        Assert.Contains(Bar + "Hard Coin/Text: 0", Screen());
        Assert.Contains("Item Buy Info Popup/Window/Title: 500 yin-yangs", Screen());
        Run("quit");
        GameRun.Restart();
        GameRun.Start();
        Assert.Equal(new[] { 600, 0 }, new[] { DataManager.Instance.softCoin, DataManager.Instance.hardCoin });

        // With 0 hard coins left, soft_l opens the hard coin store for the whole price, which is
        // the 25 coins still needed.
        Run("wait 1", "tap Play", "wait 2", "tap Store", "wait 1", "tap soft_l", "wait 2");
        Assert.Equal(new[] { "Hard Coin Buy Popup" }, Popups());
        Assert.Equal(25, Content<HardCoinBuyPopupContent>("Hard Coin Buy Popup").neededCoin);
    }

    [Fact]
    public void AnAffordableSoftCoinPackTheServerCannotSellShowsTheErrorAndCreditsNothing()
    {
        GameRun.Fresh();
        // The server refuses device authentication, so the soft coin purchase cannot finish. The
        // error is shown instead of an exception, and the 10 hard and 100 soft coins stay the
        // same.
        GameSparksServerStandIn.refused.Add("DeviceAuthenticationRequest");
        GameRun.Start();
        Run("wait 1", "tap Play", "wait 2", "tap Store", "wait 1");
        string output = Run("tap soft_s", "wait 1");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[Analytics] Purchase:SoftCoin:soft_s:Select:", output);
        Assert.Contains("Error Popup", Popups());
        Assert.Equal(new[] { 10, 100 }, new[] { DataManager.Instance.hardCoin, DataManager.Instance.softCoin });
    }

    [Fact]
    public void AfterTheHardCoinsArePaidTheWaitingSoftCoinPurchaseFinishesAndACancelLeadsBackToTheStore()
    {
        DataManager dm = Start();
        dm.SetHardCoin(5, true);
        // With 5 of the 10 hard coins, closing the hard coin store returns to the store alone.
        Run("tap Store", "wait 1", "tap soft_s", "wait 2", "tap Close", "wait 1");
        Assert.Equal(new[] { "Store Popup" }, Popups());

        Unibiller.testPaid = true;
        // Paying for the coin pack lets the waiting soft coin purchase finish: 5 hard coins plus
        // the pack minus 10 for soft_s leaves 45, and soft coins reach 600.
        Run("tap soft_s", "wait 2", "tap " + Coin + "s_coin", "wait 2");
        Assert.Equal(new[] { 45, 600 }, new[] { dm.hardCoin, dm.softCoin });
        Assert.Equal(new[] { "Item Buy Info Popup" }, Popups());
        // The first Continue closes the purchase result; the second one closes what is left, so no
        // popup remains.
        Run("tap Continue", "wait 1", "tap Continue", "wait 1");
        Assert.Empty(Popups());
    }

    [Fact]
    public void APriceButtonsGlowTurnedOffAndOnAgainStaysShownWithOnePulse()
    {
        Start();
        Run("tap Store", "wait 1");
        PurchaseButton button = Engine.ActiveObjects().Select(o => o.GetComponent<PurchaseButton>()).First(b => b != null && b.buttonName == "soft_s");
        // After the glow is turned off and on again, it is still visible and exactly one tween
        // runs on its transform; HOTween.Kill returns how many tweens it stopped.
        GameRun.ToggleAttractionAnimation(button);
        Assert.True(button.glow.gameObject.activeSelf);
        Assert.Equal(1, Holoville.HOTween.HOTween.Kill(button.glow.transform));
    }

    [Fact]
    public void ADiscountBadgeFromTheServerShowsOnItsPack()
    {
        GameRun.Fresh();
        // The discount badge is listed by uniformId inside the session data, so only the m_coin
        // pack shows it.
        GameSparksServerStandIn.SetSessionData(new GSData(D("storeBadges", D("discountBadges", new List<object> { D("uniformId", Coin + "m_coin", "text", "-20%") }))));
        GameRun.Start();
        Run("wait 1", "tap Play", "wait 2", "tap Store", "wait 1");
        HashSet<string> screen = Screen();
        Assert.Contains("Store Popup/" + Coin + "m_coin/Discount Badge/Label: -20%", screen);
        Assert.DoesNotContain(screen, l => l.StartsWith("Store Popup/" + Coin + "s_coin/Discount Badge"));
    }

    [Fact]
    public void UnpaidStarterPackSpecialOfferAndNewsPurchasesShowTheFailedResultAndCreditNothing()
    {
        GameRun.Fresh();
        GameSparksServerStandIn.SetNewPlayerOffers(new GSData(D("starterPack", true)));
        GameSparksServerStandIn.SetSpecialOffers(new GSData(D("spring", D("name", "premiumPack", "offerId", 1L, "duration", 3600L))));
        GameSparksServerStandIn.SetSessionData(new GSData(D("news", new List<object> { D("newsId", 3L, "title", "Pack", "text", "Buy it", "actionType", "Buy", "actionIAP", Coin + "holidaypack") })));
        GameRun.Start();
        Finish(1, 2);
        DataManager dm = DataManager.Instance;
        int[] boosters = { Boosters(BoosterType.ExtraSlash), Boosters(BoosterType.PowerSlash) };
        Run("wait 1", "tap Play", "wait 2");
        // The news welcomes the player; the offers open from their buttons on the map.
        foreach (var (popup, open, buy) in new[] { ("News Popup", "wait 0", "tap Action"), ("Special Offer Popup", "tap Offer Pack", "tap Purchase"), ("Starter Pack Popup", "tap Starter Pack Button", "tap Purchase") }) {
            Run(open, "wait 1");
            Assert.Equal(new[] { popup }, Popups());
            Run(buy, "wait 2");
            // An unpaid purchase shows the failed result, leaves the coins at 10 and 100, and
            // after Continue returns to the popup it came from.
            Assert.Contains("Item Buy Info Popup/Window/Description: STORE/PURCHASE_FAILED", Screen());
            Assert.Equal(new[] { 10, 100 }, new[] { dm.hardCoin, dm.softCoin });
            Run("tap Continue", "wait 1");
            Assert.Equal(new[] { popup }, Popups());
            Run("tap Close", "wait 1");
        }
        // No failed purchase changed the booster counts from before.
        Assert.Equal(boosters, new[] { Boosters(BoosterType.ExtraSlash), Boosters(BoosterType.PowerSlash) });
    }

    [Fact]
    public void AStarterPackStartsAtItsLevelWithItsButtonAndPopupEndsWithItsTimerAndTheNextWaitsItsTurn()
    {
        // With only level 1 finished the starter pack has not started, so nothing under its button
        // path is on screen.
        DataManager dm = Start(1, starterPack: true);
        Assert.DoesNotContain(Screen(), l => l.StartsWith(Starter));
        Finish(2, 2);
        Run("wait 1");
        HashSet<string> screen = Screen();
        Assert.Equal(0, dm.starterPackCurrentOfferId);
        Assert.Contains(Starter + "Price Tag/Label: 50% off", screen);
        // The timer shows 24:00:00 or one second less, since a second may pass before the dump.
        Assert.Contains(screen, l => Regex.IsMatch(l, "^" + Starter + "Timer: (24:00:00|23:59:..)$"));
        Run("tap Starter Pack Button", "wait 1");
        Assert.Equal(new[] { "Starter Pack Popup" }, Popups());
        Assert.Contains("Starter Pack Popup/Window/Goods: 100 coins + 4 power-ups", Screen());
        Assert.Contains(Screen(), l => Regex.IsMatch(l, "^Starter Pack Popup/Window/Timer: Expires in (24:00:00|23:59:..)$"));
        Run("tap Close", "wait 1");

        // Its time runs out: the button goes, and the next pack waits for its level and the time between offers.
        dm.starterPackStartTime = Ixtefen.Utils.GetGMTInSeconds() - dm.starterPackSettings.lifetime + 1;
        EventManager.OfferDataChanged();
        Run("pause 2", "wait 1");
        Assert.DoesNotContain(Screen(), l => l.StartsWith(Starter));
        Assert.Null(MainTimer.Instance.GetTimer("StarterPack"));
        Finish(3, 4);
        Run("wait 1");
        // The next offer is still 0 after levels 3 and 4, since the minimum time between offers
        // has not passed.
        Assert.Equal(0, dm.starterPackCurrentOfferId);
        // Moving the start back by the minimum gap lets the next finished level start offer 1.
        dm.starterPackStartTime -= dm.starterPackSettings.minTimeBetweenOffers;
        // Once its time has come the next pack starts with the next level, its button counting down.
        Finish(5, 5);
        Run("wait 1");
        Assert.Equal(1, dm.starterPackCurrentOfferId);
        Assert.Contains(Screen(), l => Regex.IsMatch(l, "^" + Starter + "Timer: (24:00:00|23:59:..)$"));
        Run("quit");
        GameRun.Restart();
        GameRun.Start();
        Run("wait 1", "tap Play", "wait 2");
        // After a restart the saved offer 1 is active again and its button shows.
        Assert.Equal(1, DataManager.Instance.starterPackCurrentOfferId);
        Assert.True(OfferManager.Instance.isStarterPackActive);
        Assert.Contains(Starter + "Starter Pack Button", Screen());
    }

    [Fact]
    public void APaidStarterPackCreditsItsGoodsOnceAndEndsTheOffer()
    {
        DataManager dm = Start(2, starterPack: true);
        int[] boosters = { Boosters(BoosterType.ExtraSlash), Boosters(BoosterType.PowerSlash) };
        Unibiller.testPaid = true;
        Run("tap Starter Pack Button", "wait 1", "tap Purchase", "wait 2", "tap Continue", "wait 2");
        // The pack adds 100 hard coins to the starting 10 and 2 of each booster, and sets the
        // offer id to -1 so no further starter pack follows.
        Assert.Equal(110, dm.hardCoin);
        Assert.Equal(new[] { boosters[0] + 2, boosters[1] + 2 }, new[] { Boosters(BoosterType.ExtraSlash), Boosters(BoosterType.PowerSlash) });
        Assert.Equal(new object[] { -1, true, false }, new object[] { dm.starterPackCurrentOfferId, dm.starterPackPurchased, OfferManager.Instance.isStarterPackActive });
        Assert.Empty(Popups());
        Assert.DoesNotContain(Screen(), l => l.StartsWith(Starter));
        // Exactly one IAPReceipt event is sent for the purchase.
        Assert.Single(Sent("IAPReceipt"));
    }

    [Fact]
    public void TheCoinStarterPackShowsInTheCoinStoreAndItsPopupAndAPaidOneCreditsItsCoinsOnce()
    {
        DataManager dm = Start(2, coinStarterPack: true);
        Assert.Contains(Starter + "Title: STORE/COIN_STARTER_PACK_BUTTON", Screen());
        Run("tap Store", "wait 1");
        Assert.Contains("Store Popup/Window/Starter Pack Strip/Description: 100 coins + 1000 yin-yangs", Screen());
        Run("tap Close", "wait 1", "tap Starter Pack Button", "wait 1");
        HashSet<string> screen = Screen();
        Assert.Contains("Coin Starter Pack Popup/Window/Goods: 100 coins + 1000 yin-yangs", screen);
        Assert.Contains("Coin Starter Pack Popup/Window/Price Tag/New Price: $0.99", screen);
        Assert.Contains("Coin Starter Pack Popup/Window/Discount Badge/Label: 50% discount", screen);

        Unibiller.testPaid = true;
        Run("tap Purchase", "wait 2", "tap Continue", "wait 2");
        // The coin starter pack adds 100 hard coins and 1000 yin-yangs to the starting 10 and 100.
        Assert.Equal(new[] { 110, 1100 }, new[] { dm.hardCoin, dm.softCoin });
        Assert.Empty(Popups());
    }

    [Fact]
    public void APaidSpecialOfferPackGivesItsInfiniteEnergyWhichTheTopBarShows()
    {
        GameRun.Fresh();
        GameSparksServerStandIn.SetSpecialOffers(new GSData(D("spring", D("name", "premiumPack", "offerId", 1L, "duration", 3600L))));
        GameRun.Start();
        Run("wait 1", "tap Play", "wait 2");
        // Before the purchase the energy text reads 5/5. After the special offer gives infinite
        // energy, the top bar drops the energy count, and the flag is still set after a restart.
        Assert.Contains(Bar + "Energy/Text: 5/5", Screen());
        Unibiller.testPaid = true;
        Run("tap Purchase", "wait 2", "tap Continue", "wait 2");
        Assert.Equal(210, DataManager.Instance.hardCoin);
        Assert.DoesNotContain(Screen(), l => l.StartsWith(Bar + "Energy/Text"));
        Run("quit");
        GameRun.Restart();
        GameRun.Start();
        Assert.True(DataManager.Instance.userData.hasInfiniteEnergy);
    }

    [Fact]
    public void ASpecialOfferFromTheServerStartsOpensItsPopupOnceAndItsButtonGoesAtItsEnd()
    {
        GameRun.Fresh();
        GameSparksServerStandIn.SetSpecialOffers(new GSData(D("spring", D("name", "premiumPack", "offerId", 1L, "duration", 7200L))));
        GameRun.Start();
        // Starting up records a SpecialOfferStarted event with the offer's name as soon as the
        // server sends the offer.
        Assert.Equal("premiumPack", Sent("SpecialOfferStarted").Single().GetString("Name"));
        Run("wait 1", "tap Play", "wait 2");
        Assert.Equal(new[] { "Special Offer Popup" }, Popups());
        HashSet<string> screen = Screen();
        Assert.Contains("Special Offer Popup/Window/Discount Badge/Label: 50% discount", screen);
        Assert.Contains("Special Offer Popup/Window/Old Price/Label: $0.99", screen);
        Assert.Contains("Special Offer Popup/Window/Purchase/Label: $0.99", screen);
        Assert.Contains("Special Offer Popup/Window/Tag/Label: PACKS/LAST_DAY", screen);
        // The duration of 7200 seconds shows as 02:00:00, or one second less.
        Assert.Contains(screen, l => Regex.IsMatch(l, "^Special Offer Popup/Window/Timer: (02:00:00|01:59:..)$"));
        Assert.Contains(Offer + "Offer Pack", screen);
        // Skipping marks offer 1 of premiumPack as seen, so after the restart its popup stays
        // closed while its map button remains.
        Run("tap Skip", "wait 1");
        Assert.True(DataManager.Instance.storeOfferManager.HasSpecialOfferSeen("premiumPack", 1));

        Run("quit");
        GameRun.Restart();
        GameRun.Start();
        SpecialOfferData run = DataManager.Instance.userData.GetSpecialOfferStatus("premiumPack");
        // Leaving 2 seconds on the offer lets "pause 2" end it. The button disappears, and a
        // SpecialOfferEnd event with the result "Expired" is sent.
        run.endTime = Ixtefen.Utils.GetGMTInSeconds() + 2;
        Run("wait 1", "tap Play", "wait 2");
        Assert.Empty(Popups());
        Assert.Contains(Offer + "Offer Pack", Screen());
        Run("pause 2", "wait 1");
        Assert.DoesNotContain(Offer + "Offer Pack", Screen());
        Assert.Equal("Expired", Sent("SpecialOfferEnd").Single().GetString("Result"));
    }
}
