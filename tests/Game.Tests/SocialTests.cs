/*
 * Runs Facebook features through the game's command loop: sign-in and sign-out from the avatar,
 * settings and invite buttons, server messages, the friend list and invites, and sign-in kept
 * across restarts. Before reaching the map, a test can seed friends and messages into the player's
 * server record. Events reads back what the game sent to the server, filtered by event key.
 * Results are checked against dump lines from Screen, popups from Popups, and the state of
 * DataManager and GSManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// Facebook sign-in, friends, messages and avatars as a player runs them from the map.
public class SocialTests : IDisposable
{
    /// <summary>
    /// Path prefixes of dump lines for the map's player info panel and the connect popup's window.
    /// </summary>
    const string Info = "Menu/Map Menu/Player Info/";
    const string Connect = "Facebook Connect Popup/Window/";

    /// <summary>
    /// A command string may hold several commands separated by newlines, so a compound constant
    /// such as OpenBox runs as one step. Everything the commands print is captured and returned.
    /// </summary>
    static string Run(params string[] commands) => GameRun.Capture(() => { foreach (string c in commands) foreach (string line in c.Split('\n')) Program.Execute(line); });

    /// <summary>
    /// Lines are trimmed of '\r' and put in a set, so tests look up whole path lines. Identical
    /// lines collapse, so a count over the set counts distinct lines.
    /// </summary>
    static HashSet<string> Screen() => new HashSet<string>(Run("dump").Split('\n').Select(l => l.TrimEnd('\r')));

    /// <summary>
    /// Popup names are the dump lines ending in " Popup".
    /// </summary>
    static string[] Popups() => Screen().Where(l => l.EndsWith(" Popup")).ToArray();

    /// <summary>
    /// Builds a dictionary from alternating keys and values. D("id", "m1", "type", "LifeSent")
    /// gives id → m1 and type → LifeSent, and a repeated key keeps its last value.
    /// </summary>
    static Dictionary<string, object> D(params object[] kv)
    {
        var d = new Dictionary<string, object>();
        for (int i = 0; i < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
        return d;
    }

    /// <summary>
    /// Keeps the events whose eventKey equals key and returns the "attributes" data of each.
    /// </summary>
    static List<GSData> Events(string key) =>
        GameSparksServerStandIn.ReadEvents().Where(e => e.GetString("eventKey") == key).Select(e => e.GetGSData("attributes")).ToList();

    // A new player on the map, whose record on the server holds these friends and messages.
    static void ToMap(List<object> friends = null, List<object> messages = null)
    {
        GameRun.Fresh();
        GameRun.Start();
        // The lists are stored under this device's id before the map opens.
        if (friends != null) GameSparksServerStandIn.SetPlayerData(GSManager.GetDeviceId(), "friends", friends);
        if (messages != null) GameSparksServerStandIn.SetPlayerData(GSManager.GetDeviceId(), "messages", messages);
        Run("wait 1", "tap Play", "wait 2");
    }

    // Signs in through the avatar's connect popup and closes what opened.
    static void SignIn() => Run("tap Avatar Button", "wait 1", "tap Facebook", "wait 1", OpenBox, "tap Collect", "wait 1", "back", "wait 1");

    // Three slashes across the reward box open it.
    const string OpenBox = "swipe 100 660 620 640\nswipe 620 600 100 620\nswipe 100 640 620 660\nwait 0.5";

    /// <summary>
    /// The sprite of the first active object named "Avatar"; it is null while the player is signed
    /// out.
    /// </summary>
    static Sprite Picture() => Engine.ActiveObjects().Find(o => o.name == "Avatar").GetComponent<SpriteRenderer>().sprite;

    public void Dispose()
    {
        // Ends the run so the next test starts over with GameRun.Fresh.
        Program.Execute("quit");
    }

    [Fact]
    public void TheAvatarsConnectPopupSignsInShowsThePictureOffersTheRewardOnceAndSignsOut()
    {
        ToMap();
        Assert.Null(Picture());
        Run("tap Avatar Button", "wait 1");
        Assert.Equal(new[] { "Facebook Connect Popup" }, Popups());
        Assert.Contains(Connect + "Facebook/Label: BUTTON/CONNECT", Screen());
        // The Gift line marks the connect reward that has not been collected yet.
        Assert.Contains(Connect + "Facebook/Gift", Screen());

        Run("tap Facebook", "wait 1");
        string id = DataManager.Instance.userData.facebookId;
        Assert.True(GSManager.Instance.IsFacebookLoggedIn());
        Assert.False(string.IsNullOrEmpty(id));
        Assert.Contains(Connect + "Facebook/Label: BUTTON/DISCONNECT", Screen());
        Assert.Contains(Connect + "Description: Connected as " + SocialManager.Instance.playerProfile.name, Screen());
        // The avatar's texture is named "Picture " followed by the Facebook id.
        Assert.Equal("Picture " + id, Picture().texture.name);
        Assert.Equal(id, Events("FacebookConnect").Single().GetString("FacebookId"));
        // Connecting for the first time opens the reward popup on top of the connect popup.
        Assert.Equal(new[] { "Facebook Connect Popup", "Level Reward Popup" }, Popups());

        DataManager dm = DataManager.Instance;
        // The expected coin total is the current coins plus the connect reward's hardCoin;
        // collecting must add that amount exactly once.
        int hard = dm.hardCoin + dm.GetReward(RewardManager.facebookConnectRewardsKey).hardCoin;
        Run(OpenBox, "tap Collect", "wait 1");
        Assert.Equal(hard, dm.hardCoin);
        Assert.DoesNotContain(Connect + "Facebook/Gift", Screen());

        Run("tap Facebook", "wait 1");
        Assert.False(GSManager.Instance.IsFacebookLoggedIn());
        // After sign-out, null and empty count as the same cleared id.
        Assert.Equal("", dm.userData.facebookId ?? "");
        Assert.Contains(Connect + "Facebook/Label: BUTTON/CONNECT", Screen());
        Assert.Single(Events("FacebookDisconnect"));

        // The same user again: the reward was collected, so it is not offered again.
        Run("tap Facebook", "wait 1");
        // Signing in again restores the same id, and no reward popup opens.
        Assert.Equal(id, dm.userData.facebookId);
        Assert.Equal(new[] { "Facebook Connect Popup" }, Popups());
        Assert.Equal(hard, dm.hardCoin);
    }

    [Fact]
    public void MessagesOnTheServerShowOnTheBadgeAndAcceptingOneProcessesIt()
    {
        ToMap(messages: new List<object> {
            D("id", "m1", "type", "LifeSent", "from", "201", "name", "Ayla"),
            D("id", "m2", "type", "LifeRequest", "from", "202", "name", "Bora") });
        Assert.DoesNotContain(Info + "Messages Badge", Screen());
        SignIn();
        Assert.Contains(Info + "Messages Badge/Label: 2", Screen());

        Run("tap Avatar Button", "wait 1");
        Assert.Equal(new[] { "Messages Popup" }, Popups());
        // Because Screen is a set, a count of 2 means that both a COLLECT line and a SEND line
        // appear.
        Assert.Equal(2, Screen().Count(l => l.EndsWith("/Accept/Label: BUTTON/COLLECT") || l.EndsWith("/Accept/Label: BUTTON/SEND")));

        Run("tap Accept", "wait 1");
        // Accepting the sent life credits one energy, sends m1 for processing, lowers the badge to
        // 1 and marks the item Done.
        Assert.Equal(1, DataManager.Instance.collectedEnergyCount);
        Assert.Equal("m1", Events("ProcessMessage").Single().GetString("MessageId"));
        Assert.Contains(Info + "Messages Badge/Label: 1", Screen());
        Assert.Single(Screen(), l => l.EndsWith("/Messages Item(Clone)/Done"));

        Run("tap Accept", "wait 1");
        GSData answer = Events("ProcessMessage").Last();
        Assert.Equal("m2", answer.GetString("MessageId"));
        // Accepting the request answers it with a LifeSent reply, credits no energy and clears the
        // badge.
        Assert.Equal("LifeSent", answer.GetString("Reply"));
        Assert.Equal(1, DataManager.Instance.collectedEnergyCount);
        Assert.DoesNotContain(Info + "Messages Badge", Screen());
    }

    [Fact]
    public void TheFriendListShowsTheServersFriendsAndInvitesTheSelectedOnes()
    {
        ToMap(friends: new List<object> { D("id", "201", "name", "Ayla"), D("id", "202", "name", "Bora"), D("id", "203", "name", "Cem") });
        // Bora plays here too and has finished casual level 2, so her picture shows at level 3.
        GameSparksServerStandIn.SetPlayerData("bora-device", "facebookId", "202");
        GameSparksServerStandIn.SetPlayerData("bora-device", "levels", D("Casual", D("completed", 2L)));
        SignIn();
        // Exactly one map avatar picture is shown, at level 3.
        Assert.Equal(new[] { "Menu/Map Menu/Main Map/Content/Level - 3/Map Player Avatar(Clone)/Picture" },
            Screen().Where(l => l.Contains("Map Player Avatar") && l.EndsWith("/Picture")).ToArray());
        Run("tap Friend Invite", "wait 1");
        Assert.Equal(new[] { "Friend Invite Popup" }, Popups());
        HashSet<string> screen = Screen();
        foreach (string name in new[] { "Ayla", "Bora", "Cem" })
            Assert.Contains("Friend Invite Popup/Window/Mask/Scroller/Friend List Item(Clone)/" + name + "/Label: " + name, screen);

        Run("tap Bora", "wait 0.5", "tap Ok", "wait 1");
        Assert.Empty(Popups());
        GSData invite = Events("SendFriendMessage").Single();
        Assert.Equal("Invite", invite.GetString("Type"));
        // The To attribute joins the ids 201 and 203 with a comma, and the tapped id 202 is not
        // among them.
        Assert.Equal("201,203", invite.GetString("To"));
    }

    [Fact]
    public void AMessageTheServerFailsToProcessIsReadyAgainAndCreditsNothing()
    {
        ToMap(messages: new List<object> { D("id", "m1", "type", "LifeSent", "from", "201", "name", "Ayla") });
        SignIn();
        // Once "ProcessMessage" is in refused, accepting credits no energy, and both the Accept
        // button and the badge count of 1 stay.
        GameSparksServerStandIn.refused.Add("ProcessMessage");
        Run("tap Avatar Button", "wait 1", "tap Accept", "wait 1");
        Assert.Equal(0, DataManager.Instance.collectedEnergyCount);
        Assert.Contains("Messages Popup/Window/Mask/Scroller/Messages Item(Clone)/Accept", Screen());
        Assert.Contains(Info + "Messages Badge/Label: 1", Screen());
    }

    [Fact]
    public void ASignedInPlayerIsSignedInAgainAtTheNextStartAndASignedOutOneGetsTheConnectPopupFromTheInviteButton()
    {
        ToMap(messages: new List<object> { D("id", "m1", "type", "LifeRequest", "from", "201", "name", "Ayla") });
        Run("tap Friend Invite", "wait 1");
        Assert.Equal(new[] { "Facebook Connect Popup" }, Popups());
        // Connects from the popup, backs out of the two popups, then quits.
        Run("tap Facebook", "wait 1", "back", "wait 1", "back", "wait 1", "quit");

        // Restart keeps the saved state, so the game signs in again at start and records a second
        // FacebookConnect.
        GameRun.Restart();
        GameRun.Start();
        Run("wait 1", "tap Play", "wait 2");
        Assert.True(GSManager.Instance.IsFacebookLoggedIn());
        Assert.Contains(Info + "Messages Badge/Label: 1", Screen());
        Assert.Equal(2, Events("FacebookConnect").Count);
    }

    [Fact]
    public void TheSettingsPopupSignsASignedInPlayerOutAndInAgain()
    {
        ToMap();
        SignIn();
        Run("quit");
        GameRun.Restart();
        GameRun.Start();
        Run("wait 1", "tap Play", "wait 2", "tap Settings", "wait 1");
        Assert.Contains("Settings Popup/Window/Facebook/Label: BUTTON/DISCONNECT", Screen());

        Run("tap Facebook", "wait 1");
        Assert.False(GSManager.Instance.IsFacebookLoggedIn());
        Assert.Single(Events("FacebookDisconnect"));
        Assert.Contains("Settings Popup/Window/Facebook/Label: BUTTON/CONNECT", Screen());

        Run("tap Facebook", "wait 1");
        Assert.True(GSManager.Instance.IsFacebookLoggedIn());
        // There are three connects in all: the first sign-in, the sign-in at restart, and this
        // one.
        Assert.Equal(3, Events("FacebookConnect").Count);
        Assert.Contains("Settings Popup/Window/Facebook/Label: BUTTON/DISCONNECT", Screen());
    }

    [Fact]
    public void TheFacebookButtonsGlowTurnedOffAndOnAgainStaysShownWithOnePulse()
    {
        ToMap();
        Run("tap Settings", "wait 1");
        FacebookButton button = Engine.ActiveObjects().Find(o => o.name == "Facebook").GetComponent<FacebookButton>();
        // Turns the button's attraction animation off and on again.
        GameRun.ToggleAttractionAnimation(button);
        Assert.Contains("Settings Popup/Window/Facebook/Glow", Screen());
        // HOTween.Kill returns the number of tweens it killed on the glow's transform; a result of
        // 1 means toggling left a single pulse tween.
        Assert.Equal(1, Holoville.HOTween.HOTween.Kill(button.glow.transform));
    }
}
