/*
 * Checks the example's screens end to end through Game: the test screen's key shortcuts, the phone
 * app's InitGame message, popups, localization, the hits bar, the scene loader, the iPhone X
 * inset, the Android plugin calls, challenge parsing and dropping a stale stored attempt. Tests
 * that change shared statics such as the platform or screen size put them back in a finally block,
 * because the scene and engine are one set of statics shared by every test.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    const string FieldAttackTraining = "{\"type\":\"field_attack\",\"training\":\"true\",\"mute_sound\":\"false\"," +
        "\"tokens\": 56200,\"attemptPrice\": 387,\"protectionLevel\": 10,\"wallLevel\": 0,\"defenderLevel\": 12}";

    [Fact]
    public void FieldAttackTrainingFromTheTestScreenShowsTheAttackBar()
    {
        Game.Start();
        Game.Key(KeyCode.Keypad3);
        // From FieldAttackTraining: protectionLevel 10 becomes the levels left, attemptPrice 387
        // the cost, nothing is spent yet, and tokens 56200 are shown shortened as 56.2k.
        Assert.Equal(new[] { "10", "387", "0", "56.2k" }, Game.Bar());
        Assert.True(UIMenager.share.shootArea.activeSelf);
    }

    [Fact]
    public void ThePhoneAppStartsAMatchThroughInitGame()
    {
        Application.platform = RuntimePlatform.Android;
        try
        {
            Game.Start(true);
            // The log is read to see that starting the match reached the Android plugin.
            string log = Game.Log(() => Game.Send("App", "InitGame", FieldAttackTraining));
            Assert.Equal(new[] { "10", "387", "0", "56.2k" }, Game.Bar());
            Assert.Contains("com.unity.plugins.PenaltyPlugin._didStart()", log);
            // mute_sound is "false" in the config, so the volume stays at 1.
            Assert.Equal(1, AudioListener.volume);
        }
        finally
        {
            Application.platform = RuntimePlatform.LinuxPlayer;
        }
    }

    [Fact]
    public void ChallengeTrainingShowsAnEmptyHitsBar()
    {
        Game.Start();
        Game.Key(KeyCode.Keypad2);
        Assert.Equal("CHALLENGE", Game.Text("ChallengeMenu/Title"));
        Assert.Equal(10, UIMenager.share.challengeHitholder.transform.childCount);
        // The holder has ten hit slots, yet no path under Hits/ appears in the scene listing
        // before any shot.
        Assert.DoesNotContain("Hits/", Scene.Show());
    }

    [Fact]
    public void BadInputOnTheTestScreenAsksToCheckTheFormat()
    {
        Game.Start();
        Game.Key(KeyCode.Keypad1);
        // Each of the three forms below gets input its format check rejects, and each shows its
        // own error label.
        Game.Type("ChallengeUserId", "12a");
        Game.Click("StartChallengeButton");
        Assert.Equal("Check input format", Game.Text("Options/Error"));
        Game.Type("FieldAttackKey", "52.1;21.5");
        Game.Click("StartFAButton");
        Assert.Equal("Check input format", Game.Text("Options/Error"));
        Game.Type("Username", "al");
        Game.Click("LogInButton");
        Assert.Equal("Check input format", Game.Text("Login/Error"));
    }

    [Fact]
    public void PopupRunsTheTappedButtonsActionAndANewOpenDropsTheOldOnes()
    {
        Game.Start(true);
        int left = 0, right = 0;
        Popup.share.Open(new PopupObj { buttonTextLeft = "L", buttonTextRight = "R", coins_icon_position = "LEFT", actionButtonLeft = () => left++ });
        Game.Click("TwoButtons/Left");
        // Reopening replaces the old actions, so the later left click finds no left action and
        // left stays 1; RIGHT moves the coins icon to the right button only.
        Popup.share.Open(new PopupObj { buttonTextLeft = "L2", buttonTextRight = "R2", coins_icon_position = "RIGHT", actionButtonRight = () => right++ });
        Assert.Equal("R2", Game.Text("TwoButtons/Right/Text"));
        Assert.False(Game.Shown("TwoButtons/Left/Coins"));
        Assert.True(Game.Shown("TwoButtons/Right/Coins"));
        Game.Click("TwoButtons/Left");
        Game.Click("TwoButtons/Right");
        Assert.Equal(1, left);
        Assert.Equal(1, right);
    }

    [Fact]
    public void LocalizationFallsBackToEnglishAndFillsParameters()
    {
        PlayerPrefs.DeleteAll();
        Scene.Build(true);
        // "xx" has no translations, so lookups fall back to English.
        GameObject.Find("App").GetComponent<App>().language = "xx";
        Scene.Run();
        Assert.True(Localization.share.GetIsReady());
        Assert.Equal("HOME", App.T("base_btn_home", "home"));
        // An unknown key with a null default comes back as the key itself.
        Assert.Equal("unknown", App.T("unknown", null));
        // The :n placeholder is filled from the dictionary, giving "Score 3".
        Assert.Equal("Score 3", Localization.share.Trans("score", "Score :n", new Dictionary<string, string> { { "n", "3" } }));
    }

    [Fact]
    public void LocalizedTextShowsItsTranslation()
    {
        PlayerPrefs.DeleteAll();
        Scene.Build(true);
        Text label = new GameObject("Label").AddComponent<Text>();
        label.text = "?";
        label.gameObject.AddComponent<LocalizedText>().key = "base_btn_again";
        // Running the scene lets LocalizedText replace the placeholder "?" with the English text
        // for its key.
        Scene.Run();
        Assert.Equal("AGAIN", label.text);
    }

    [Fact]
    public void HitsBarShowsCheckForAHitAndCrossForAMiss()
    {
        Game.Start(true);
        UIMenager.share.Challenge();
        UIMenager.share.ChallengeResults = new[] { -1, -1, 0, 0, 0, 0, 0, 0, 0, 0 };
        Scene.Run();
        // The bar is set twice to check it redraws on change; afterwards slot 0 holds 1 and shows
        // Check, slot 1 holds -1 and shows Cross, and slots at 0 show neither.
        UIMenager.share.ChallengeResults = new[] { 1, -1, 0, 0, 0, 0, 0, 0, 0, 0 };
        Scene.Run();
        Assert.Equal(10, UIMenager.share.challengeHitholder.transform.childCount);
        Assert.Equal("hit", Game.Text("Hits/hit_0/Check"));
        Assert.Equal("miss", Game.Text("Hits/hit_1/Cross"));
        Assert.DoesNotContain("hit_2/", Scene.Show());
    }

    [Fact]
    public void SceneLoaderFillsItsBar()
    {
        Game.Start(true);
        Game.Send("Loader", "LoadScene", "1");
        // The stub load stops reporting progress at 0.9, but once done the loader shows 100% and a
        // full slider.
        Assert.Equal("100%", Game.Text("LoadingScreen/Progress"));
        Assert.Equal(1, GameObject.Find("LoadingScreen/Slider").GetComponent<Slider>().value);
    }

    [Fact]
    public void TextureSliderMovesItsTexture()
    {
        Game.Start(true);
        Material material = GameObject.Find("Background").GetComponent<Renderer>().material;
        float before = material.GetTextureOffset("_MainTex").x;
        // One engine frame is enough for the slider to shift the texture's x offset down.
        Engine.Step();
        Assert.True(material.GetTextureOffset("_MainTex").x < before);
    }

    [Fact]
    public void IPhoneXFixInsetsOnlyAnIPhoneX()
    {
        Application.platform = RuntimePlatform.IPhonePlayer;
        try
        {
            // At 1125 by 2436 the safe area is inset 66 at top and bottom; at 1242 wide the inset
            // is 0.
            Screen.width = 1125;
            Screen.height = 2436;
            Game.Start(true);
            Assert.Equal(66, GameObject.Find("SafeArea").GetComponent<RectTransform>().offsetMin.y);
            Assert.Equal(-66, GameObject.Find("SafeArea").GetComponent<RectTransform>().offsetMax.y);
            Screen.width = 1242;
            Game.Start(true);
            Assert.Equal(0, GameObject.Find("SafeArea").GetComponent<RectTransform>().offsetMin.y);
        }
        finally
        {
            Application.platform = RuntimePlatform.LinuxPlayer;
            Screen.width = 1080;
            Screen.height = 1920;
        }
    }

    [Fact]
    public void PenaltyPluginReachesTheAndroidAppOutsideDevOnly()
    {
        Application.platform = RuntimePlatform.Android;
        try
        {
            Game.Start(true);
            Action calls = () =>
            {
                PenaltyPlugin.didSelectBuyButton();
                PenaltyPlugin.didSelectBackButton();
                PenaltyPlugin.didSelectMuteButton(1);
                PenaltyPlugin.didStart();
            };
            string log = Game.Log(calls);
            foreach (string call in new[] { "_didSelectBuyButton()", "_didSelectBackButton()", "_didSelectMuteButton(1)", "_didStart()" })
            {
                Assert.Contains("com.unity.plugins.PenaltyPlugin." + call, log);
            }
            // With the DEV environment the same calls reach nothing and log nothing.
            App.ENV = App.Environment.DEV;
            Assert.Equal(string.Empty, Game.Log(calls));
        }
        finally
        {
            Application.platform = RuntimePlatform.LinuxPlayer;
        }
    }

    [Fact]
    public void ChallangeObjParsesBothForms()
    {
        // The user form: challengee tokens given as the string "5" parse to 5, and CHALLENGEE_TURN
        // makes it the turn of user 2, the challengee, but not of user 1.
        ChallangeObj user = new ChallangeObj(JSON.Parse("{\"id\":7,\"status\":\"CHALLENGEE_TURN\",\"challenger\":{\"id\":1}," +
            "\"challengee\":{\"id\":2,\"tokens\":\"5\"},\"challengerHits\":2,\"stake\":100,\"challengeeDefenderLevels\":[3,4]}"));
        Assert.Equal(ChallangeObj.Status.CHALLENGEE_TURN, user.status);
        Assert.Equal(2, user.challengerHits);
        Assert.Equal(new[] { 3, 4 }, user.challengeeDefenderLevels);
        Assert.Equal(5, user.challengee.tokens);
        Assert.True(user.IsMyTurn(2));
        Assert.False(user.IsMyTurn(1));
        Assert.False(user.isCCUserFinished(2));

        // The clan form maps leftUser to challenger and leftUserHits to challengerHits, reads OPEN
        // as STARTED, and rightUserFinished marks user 2, the right user, as finished.
        ChallangeObj clan = new ChallangeObj("{\"id\":2,\"status\":\"OPEN\",\"leftUser\":{\"id\":1},\"rightUser\":{\"id\":2}," +
            "\"leftUserHits\":3,\"rightUserFinished\":true,\"leftDefenderLevels\":[1]}", Challenge.GameMode.CLAN);
        Assert.Equal(ChallangeObj.Status.STARTED, clan.status);
        Assert.Equal(3, clan.challengerHits);
        Assert.Equal(new[] { 1 }, clan.challengerDefenderLevels);
        Assert.True(clan.IsMyTurn(1));
        Assert.True(clan.isCCUserFinished(2));
        Assert.False(clan.isCCUserFinished(1));
    }

    [Fact]
    public void AStaleStoredAttemptIsDropped()
    {
        Game.Start(true);
        PlayerPrefs.SetString("CUS::USER:5", "9");
        PlayerPrefs.SetInt("CUS:Status::USER:5", 1);
        // The stored attempt for user 5 is six minutes old, which counts as stale here.
        PlayerPrefs.SetString("CUS:Time::USER:5", DateTime.UtcNow.AddMinutes(-6).ToString("o"));
        bool done = false;
        App.share.GetComponent<PreventCheating>().CheckUnfinished(5, () => done = true);
        Scene.Run();
        // The callback still runs, the stored keys are gone and no popup is left open.
        Assert.True(done);
        Assert.False(PlayerPrefs.HasKey("CUS::USER:5"));
        Assert.False(Popup.share.IsOpen);
    }
}
