/*
 * Tests feed shot results to ShootArea and check the bar, goal and hit markers, challenge counters
 * and stored keys in training, field attack, challenge and clan play.
 */
using UnityEngine;
using Xunit;

public class ShotTests
{
    static void Shoot(bool isGoal)
    {
        // The result is sent as the text "true" or "false", not as a bool.
        Game.Send("ShootArea", "ShotResult", isGoal ? "true" : "false");
    }

    [Fact]
    public void TrainingFieldAttackGoalsLowerProtectionUntilTheAttackEnds()
    {
        Game.Start();
        Game.Key(KeyCode.Keypad3);
        Shoot(true);
        // One goal drops the first bar value from 10, as seen in the tutorial test, to 9.
        Assert.Equal(new[] { "9", "387", "387", "55.8k" }, Game.Bar());
        Assert.Equal("GOAL!", Game.Text("GoalMessage"));
        // Eight more goals make nine in all and keep the shoot area open. The tenth drops the
        // first value to 0, finishes the game and hides the area.
        for (int i = 0; i < 8; i++) Shoot(true);
        Assert.True(UIMenager.share.shootArea.activeSelf);
        Shoot(true);
        Assert.Equal("0", Game.Bar()[0]);
        Assert.True(App.share.gameData.isFinish());
        Assert.False(UIMenager.share.shootArea.activeSelf);
    }

    [Fact]
    public void AFieldAttackShotShowsTheServersReply()
    {
        Game.LogIn();
        Game.Type("FieldAttackKey", "10,20");
        Game.Click("StartFAButton");
        Shoot(false);
        Assert.Equal(new[] { "5", "250", "250" }, Game.Bar()[..3]);
        // A miss in a server field attack is expected to give outcome FAIL and no goal message.
        Assert.Equal(FieldAttackObj.Outcome.FAIL, App.share.gameData.outcome);
        Assert.False(Game.Shown("GoalMessage"));
    }

    [Fact]
    public void AChallengeTrainingMissShowsACross()
    {
        Game.Start();
        Game.Key(KeyCode.Keypad2);
        Shoot(false);
        Assert.Equal("miss", Game.Text("Hits/hit_0/Cross"));
    }

    [Fact]
    public void ChallengeShotsAreCountedByTheServerUntilTheLastAttempt()
    {
        Game.StartChallenge();
        Shoot(true);
        Assert.Equal(1, App.share.challenge.challengerHits);
        // A hit the server counts leaves no stored attempt key behind.
        Assert.False(PlayerPrefs.HasKey("CUS::USER:1"));
        Assert.Equal("hit", Game.Text("Hits/hit_0/Check"));
        // After the first hit this loop shoots attempts − 1 misses, so 4 misses means attempts is
        // 5. The last one passes the turn to the challengee.
        for (int i = 1; i < App.share.challenge.attempts; i++) Shoot(false);
        Assert.Equal(4, App.share.challenge.challengerMisses);
        Assert.Equal(ChallangeObj.Status.CHALLENGEE_TURN, App.share.challenge.status);
        Assert.False(UIMenager.share.shootArea.activeSelf);
    }

    [Fact]
    public void AClanShotIsVerifiedAndCounted()
    {
        Game.LogIn();
        Game.Send("App", "InitGame", Game.Config("clanChallenge", "2"));
        int hits = App.share.challenge.challengerHits;
        Shoot(true);
        Assert.Equal(hits + 1, App.share.challenge.challengerHits);
        // The clan form uses the CLAN:1 key, which must also be gone after a verified shot.
        Assert.False(PlayerPrefs.HasKey("CUS::CLAN:1"));
    }

    [Fact]
    public void AShotDuringTheTutorialChangesNothing()
    {
        Game.Start();
        Game.Key(KeyCode.Keypad3);
        // Shooting while the shoot area is disabled, then letting Scene.Run finish, should leave
        // the bar at its starting values.
        UIMenager.share.disableShootArea();
        global::Shoot.share.ShotResult(true);
        Scene.Run();
        Assert.Equal(new[] { "10", "387", "0", "56.2k" }, Game.Bar());
        Assert.False(Game.Shown("GoalMessage"));
    }
}
