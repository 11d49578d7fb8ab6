using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using Xunit;

// The friend list with more friends than its window holds, as a player scrolls it from the map.
public class FriendListTests : IDisposable
{
    static string Run(params string[] commands) => GameRun.Capture(() => { foreach (string c in commands) Program.Execute(c); });

    // The names on the friend list's rows that are on the screen, from the top.
    static string[] Rows() => Run("dump").Split('\n').Select(l => l.TrimEnd('\r'))
        .Where(l => l.Contains("/Friend List Item(Clone)/") && l.Contains("/Label: ")).Select(l => l.Substring(l.LastIndexOf(' ') + 1)).ToArray();

    public void Dispose()
    {
        Program.Execute("quit");
    }

    [Fact]
    public void WithNineFriendsTheListScrollsAndOkInvitesTheTickedOnes()
    {
        string[] names = { "Ayla", "Bora", "Cem", "Deniz", "Ece", "Fikret", "Gul", "Hakan", "Ilke" };
        GameRun.Fresh();
        GameRun.Start();
        GameSparksServerStandIn.SetPlayerData(GSManager.GetDeviceId(), "friends",
            names.Select((n, i) => (object)new Dictionary<string, object> { { "id", (201 + i).ToString() }, { "name", n } }).ToList());
        // On the map: sign in from the avatar, open the connect reward's box with three slashes, collect, close.
        Run("wait 1", "tap Play", "wait 2", "tap Avatar Button", "wait 1", "tap Facebook", "wait 1",
            "swipe 100 660 620 640", "swipe 620 600 100 620", "swipe 100 640 620 660", "wait 0.5", "tap Collect", "wait 1", "back", "wait 1",
            "tap Friend Invite", "wait 1");
        Assert.Equal(names.Take(7), Rows());

        // A swipe up that starts on a row scrolls the list without ticking that row.
        Run("swipe 360 500 360 800", "wait 0.5");
        Assert.Equal(names.Skip(2), Rows());
        Run("tap Ilke", "wait 0.5", "tap Ok", "wait 1");
        Assert.DoesNotContain("Friend Invite Popup", Run("dump"));
        GSData invite = GameSparksServerStandIn.ReadEvents().Where(e => e.GetString("eventKey") == "SendFriendMessage").Select(e => e.GetGSData("attributes")).Single();
        Assert.Equal("201,202,203,204,205,206,207,208", invite.GetString("To"));
    }
}
