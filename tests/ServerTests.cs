/*
 * Tests drive the game through the Game helper against a test server and check the stored
 * PlayerPrefs, the shown pages and the App state. A successful login stores UID and ACTK and swaps
 * the Login page for Options. Logging out, or getting a 401, clears the UID and brings back Login.
 * Other tests cover starting a challenge or field attack, loading a clan challenge, resending a
 * stored attempt, and retrying a request that failed because no server was listening.
 */
using System;
using UnityEngine;
using Xunit;

public class ServerTests
{
    [Fact]
    public void LogInStoresTheUserAndShowsTheOptions()
    {
        // A wrong password should leave error text starting with "401" and no stored UID, so a
        // failed login stores nothing.
        Game.LogIn("alice", "wrong");
        Assert.StartsWith("401", Game.Text("Login/Error"));
        Assert.Equal(string.Empty, PlayerPrefs.GetString("UID"));

        // With no arguments, LogIn is expected to log in as user 1 and store a non-empty access
        // token.
        Game.LogIn();
        Assert.Equal("1", PlayerPrefs.GetString("UID"));
        Assert.NotEqual(string.Empty, PlayerPrefs.GetString("ACTK"));
        Assert.True(Game.Shown("Testing/UI/Options"));
        Assert.False(Game.Shown("Testing/UI/Login"));
    }

    [Fact]
    public void LogOutShowsTheLoginPage()
    {
        Game.LogIn();
        Game.Click("LogOutButton");
        Assert.True(Game.Shown("Testing/UI/Login"));
        Assert.False(Game.Shown("Testing/UI/Options"));
        Assert.Equal(string.Empty, PlayerPrefs.GetString("UID"));
    }

    [Fact]
    public void StartChallengeLoadsTheChallengeAndA401GoesBackToLogin()
    {
        // The first half expects a challenge against user 2, waiting on the challenger, with the
        // shoot area visible.
        Game.StartChallenge();
        Assert.Equal("CHALLENGE", Game.Text("ChallengeMenu/Title"));
        Assert.Equal(2, App.share.challenge.challengee.id);
        Assert.Equal(ChallangeObj.Status.CHALLENGER_TURN, App.share.challenge.status);
        Assert.True(UIMenager.share.shootArea.activeSelf);

        Game.LogIn();
        // Setting the Testing component's token to "expired" makes the next request unauthorized,
        // and that 401 should clear the UID and reopen Login.
        GameObject.Find("Testing").GetComponent<Testing>().accessToken = "expired";
        Game.Type("ChallengeUserId", "2");
        Game.Click("StartChallengeButton");
        Assert.True(Game.Shown("Testing/UI/Login"));
        Assert.Equal(string.Empty, PlayerPrefs.GetString("UID"));
    }

    [Fact]
    public void StartFAShowsTheServersAttack()
    {
        Game.LogIn();
        Game.Type("FieldAttackKey", "52.1,21.5");
        Game.Click("StartFAButton");
        // The range [..3] compares only the first three bar values and ignores the rest.
        Assert.Equal(new[] { "5", "250", "0" }, Game.Bar()[..3]);
        Assert.Equal("52.1,21.5", App.share.fieldAttack.fieldKey);
    }

    [Fact]
    public void AClanChallengeLoadsThePairInTheClanForm()
    {
        Game.LogIn();
        Game.Send("App", "InitGame", Game.Config("clanChallenge", "2"));
        Assert.Equal("alice", App.share.challenge.challenger.username);
        Assert.Equal("bob", App.share.challenge.challengee.username);
        Assert.Equal(ChallangeObj.Status.STARTED, App.share.challenge.status);
        Assert.Equal("CHALLENGE", Game.Text("ChallengeMenu/Title"));
        Assert.True(UIMenager.share.shootArea.activeSelf);
    }

    [Fact]
    public void AStoredAttemptIsResentAndItsKeyDeleted()
    {
        Game.StartChallenge();
        string id = App.share.challengeId;
        // These three keys for user 1 hold the challenge id, status 1 and a round-trip ("o")
        // timestamp three minutes old. InitGame on that challenge should count the stored hit and
        // delete the id key.
        PlayerPrefs.SetString("CUS::USER:1", id);
        PlayerPrefs.SetInt("CUS:Status::USER:1", 1);
        PlayerPrefs.SetString("CUS:Time::USER:1", DateTime.UtcNow.AddMinutes(-3).ToString("o"));
        Game.Send("App", "InitGame", Game.Config("challenge", id));
        Assert.Equal(1, App.share.challenge.challengerHits);
        Assert.False(PlayerPrefs.HasKey("CUS::USER:1"));
    }

    [Fact]
    public void WithNoServerTheRetryPopupSendsTheRequestAgain()
    {
        // Nothing listens on this port yet, so the login request fails and the retry popup opens
        // with AGAIN on its right button.
        int port = Server.FreePort();
        Game.Start(false, "http://127.0.0.1:" + port);
        Game.Type("Username", "alice");
        Game.Type("Password", "alice123");
        Game.Click("LogInButton");
        Assert.True(Popup.share.IsOpen);
        Assert.Equal("AGAIN", Game.Text("TwoButtons/Right/Text"));

        Server.Start(port);
        // A request started later and done doesn't take the failed one's place.
        App.share.GetComponent<HttpClient>().Request(new HttpClentRequest { type = "GET", url = "/users/me" }, null);
        Scene.Run();
        // With the server now up, AGAIN resends the failed login, which should close the popup and
        // show Options.
        Game.Click("TwoButtons/Right");
        Assert.False(Popup.share.IsOpen);
        Assert.True(Game.Shown("Testing/UI/Options"));
    }
}
