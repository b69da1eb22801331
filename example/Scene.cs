using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Unity's part, for the example and the tests: builds in code the objects that the game's scene
/// holds, sets the scripts' fields, wires the buttons and steps the player loop.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Only the top objects are kept; Show reaches the rest through their children, so an object
    /// made here with no parent and without Root never shows.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>release leaves the test screen out; apiUrl, where given, points it at a server.</summary>
    public static void Build(bool release, string apiUrl = null)
    {
        // Clears the objects and behaviours of an earlier Build so they get no more frames; roots
        // is cleared with it to match.
        Engine.Reset();
        roots.Clear();
        // Set on every Build, so a test that changed the environment does not carry it into the
        // next one.
        App.ENV = App.Environment.PROD;

        // No Awake runs during Build: components wake at the first Engine.Step, so every field set
        // below is in place by then. A SetActive(true) anywhere here would wake them early.
        GameObject app = Root("App");
        app.AddComponent<App>();
        app.AddComponent<HttpClient>();
        app.AddComponent<Localization>();
        app.AddComponent<PreventCheating>();

        GameObject canvas = Root("Canvas");
        UIMenager ui = canvas.AddComponent<UIMenager>();
        // Hidden before the first frame, so the label's components wake only once it is shown.
        ui.goalMessage = Label(canvas, "GoalMessage", "GOAL!", "game_goal").gameObject;
        ui.goalMessage.SetActive(false);
        ui.shootArea = Child(canvas, "ShootArea");
        ui.shootArea.AddComponent<Shoot>();
        Label(ui.shootArea, "Hint", "Swipe to shoot", "game_shoot_hint");
        ui.httpLoadingIndicator = Label(canvas, "Loading", "Loading...", "base_loading").gameObject;
        ui.httpLoadingIndicator.SetActive(false);

        ui.ChallengeMenu = Child(canvas, "ChallengeMenu", false);
        Label(ui.ChallengeMenu, "Title", "CHALLENGE", "challenge_title");
        ui.challengeHitholder = Child(ui.ChallengeMenu, "Hits");
        ui.challengeHit = Child(ui.ChallengeMenu, "HitTemplate");
        // The marks start hidden on the template, so a copy of it shows neither until one is
        // switched on.
        Label(ui.challengeHit, "Check", "hit").gameObject.SetActive(false);
        Label(ui.challengeHit, "Cross", "miss").gameObject.SetActive(false);
        ui.challengeRewardedVideo = Child(ui.ChallengeMenu, "RewardedVideo", false);

        ui.FieldAttackMenu = Child(canvas, "FieldAttackMenu", false);
        Label(ui.FieldAttackMenu, "Title", "FIELD ATTACK", "field_attack_title");
        ui.FieldAttackRemainingLevelsText = Label(ui.FieldAttackMenu, "RemainingLevels", "0");
        ui.FieldAttackAttackCostText = Label(ui.FieldAttackMenu, "AttackCost", "0");
        ui.FieldAttackGoldSpentText = Label(ui.FieldAttackMenu, "GoldSpent", "0");
        // TokensButtonText is the Text under the button, not the button itself.
        ui.FieldAttackTokensButtonText = Label(Button(ui.FieldAttackMenu, "TokensButton", PenaltyPlugin.didSelectBuyButton), "Text", "0");
        // No listener is added to this button here.
        ui.GiveUpButton = Child(canvas, "GiveUpButton").AddComponent<Button>();

        SceneLoader loader = Child(canvas, "Loader").AddComponent<SceneLoader>();
        loader.loadingScreen = Child(loader.gameObject, "LoadingScreen", false);
        loader.slider = Child(loader.loadingScreen, "Slider").AddComponent<Slider>();
        loader.progressText = Label(loader.loadingScreen, "Progress", "0%");
        Child(canvas, "SafeArea").AddComponent<iPhoneXFix>();

        Popup popup = Root("Popup").AddComponent<Popup>();
        popup.popupHolder = Child(popup.gameObject, "Holder");
        popup.title = Label(popup.popupHolder, "Title", string.Empty);
        popup.text = Label(popup.popupHolder, "Text", string.Empty);
        popup.TwoButtons = Child(popup.popupHolder, "TwoButtons");
        // A null action leaves onClick empty, so the popup buttons get no listener here.
        popup.buttonLeft = Button(popup.TwoButtons, "Left", null);
        popup.buttonTextLeft = Label(popup.buttonLeft, "Text", string.Empty);
        popup.coinsButtonLeft = Child(popup.buttonLeft, "Coins");
        popup.buttonRight = Button(popup.TwoButtons, "Right", null);
        popup.buttonTextRight = Label(popup.buttonRight, "Text", string.Empty);
        popup.coinsButtonRight = Child(popup.buttonRight, "Coins");
        popup.OneButtons = Child(popup.popupHolder, "OneButtons");
        popup.buttonFull = Button(popup.OneButtons, "Full", null);
        popup.buttonTextFull = Label(popup.buttonFull, "Text", string.Empty);
        popup.coinsButtonFull = Child(popup.buttonFull, "Coins");

        if (!release)
        {
            Testing testing = Root("Testing").AddComponent<Testing>();
            // With no url, the field keeps the value the Testing component already has.
            if (apiUrl != null) testing.api_url = apiUrl;
            // The holder starts hidden, so Show lists none of the test pages until it is
            // activated.
            testing.UITestHolder = Child(testing.gameObject, "UI", false);
            testing.testPageLogin = Child(testing.UITestHolder, "Login", false);
            testing.LoginUsernameField = Child(testing.testPageLogin, "Username").AddComponent<InputField>();
            testing.LoginPasswordField = Child(testing.testPageLogin, "Password").AddComponent<InputField>();
            Label(Button(testing.testPageLogin, "LogInButton", testing.LogIn), "Text", "Log in");
            testing.LoginErrorText = Label(testing.testPageLogin, "Error", string.Empty);

            testing.testPageOptions = Child(testing.UITestHolder, "Options", false);
            testing.challengeUserIdField = Child(testing.testPageOptions, "ChallengeUserId").AddComponent<InputField>();
            Label(Button(testing.testPageOptions, "StartChallengeButton", testing.StartChallenge), "Text", "Start challenge");
            testing.FieldAttackKeyField = Child(testing.testPageOptions, "FieldAttackKey").AddComponent<InputField>();
            Label(Button(testing.testPageOptions, "StartFAButton", testing.StartFA), "Text", "Start field attack");
            Label(Button(testing.testPageOptions, "ChallengeTrainingButton", testing.StartChallengeTraning), "Text", "Challenge training");
            Label(Button(testing.testPageOptions, "FATrainingButton", testing.StartFATraining), "Text", "Field attack training");
            Label(Button(testing.testPageOptions, "LogOutButton", testing.LogOut), "Text", "Log out");
            testing.ErrorText = Label(testing.testPageOptions, "Error", string.Empty);
        }

        GameObject background = Root("Background");
        background.AddComponent<Renderer>();
        background.AddComponent<TextureSlider>();
    }

    /// <summary>Steps frames until nothing waits, for ten seconds at most.</summary>
    public static void Run()
    {
        // The ten-second cap stops a coroutine that never ends from holding the loop for ever; the
        // do form steps at least one frame even when nothing waits.
        Stopwatch clock = Stopwatch.StartNew();
        do
        {
            Engine.Step();
            // Game time does not follow the clock: each Step adds Time.deltaTime, 0.02, so a
            // WaitForSeconds(1) needs 50 steps, whatever the sleep.
            if (Engine.Waiting) Thread.Sleep(1);
        }
        while (Engine.Waiting && !Engine.quit && clock.Elapsed.TotalSeconds < 10);
    }

    /// <summary>Each active object that shows a Text, InputField or Slider, with its path.</summary>
    public static string Show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (GameObject root in roots) Show(root, root.name, screen);
        return screen.ToString();
    }

    static void Show(GameObject obj, string path, StringBuilder screen)
    {
        // Returning here hides the whole subtree, as an inactive parent does in the game.
        if (!obj.activeSelf) return;
        Text text = obj.GetComponent<Text>();
        InputField field = obj.GetComponent<InputField>();
        Slider slider = obj.GetComponent<Slider>();
        // Blank texts, such as the popup's, add no line; an InputField shows even when empty, as
        // "[]". A line reads e.g. "Canvas/ShootArea/Hint: Swipe to shoot".
        if (text != null && text.text != string.Empty) screen.AppendLine(path + ": " + text.text);
        if (field != null) screen.AppendLine(path + ": [" + field.text + "]");
        if (slider != null) screen.AppendLine(path + ": " + slider.value);
        foreach (Transform child in obj.transform) Show(child.gameObject, path + "/" + child.gameObject.name, screen);
    }

    static GameObject Root(string name)
    {
        GameObject obj = new GameObject(name);
        roots.Add(obj);
        return obj;
    }

    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent.transform);
        // Only the inactive case calls SetActive: SetActive(true) wakes every active component at
        // once, before its fields are set.
        if (!active) obj.SetActive(false);
        return obj;
    }

    static Text Label(GameObject parent, string name, string text, string key = null)
    {
        Text label = Child(parent, name).AddComponent<Text>();
        label.text = text;
        // Without a key no LocalizedText is added, so counters and the hit and miss marks keep the
        // text given.
        if (key != null) label.gameObject.AddComponent<LocalizedText>().key = key;
        return label;
    }

    /// <summary>
    /// Returns the object rather than the Button, so a Label can go under it.
    /// </summary>
    static GameObject Button(GameObject parent, string name, UnityAction action)
    {
        GameObject obj = Child(parent, name);
        Button button = obj.AddComponent<Button>();
        if (action != null) button.onClick.AddListener(action);
        return obj;
    }
}
