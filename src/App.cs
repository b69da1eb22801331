using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// The game's entry. It sits on the object that also holds HttpClient, Localization and
/// PreventCheating. The phone app starts a match by sending a JSON config to InitGame, which keeps
/// the running game's state here for Shoot.
/// </summary>
public class App : MonoBehaviour {
    public enum Environment {
        DEV,
        PROD
    }

    public static Environment ENV = Environment.PROD;
    public static App share;

    public string language = "en";

    public string gameType;
    public bool training;
    public GameFieldAttackData gameData;
    public FieldAttackObj fieldAttack;
    public Challenge.GameMode gameMode;
    public ChallangeObj challenge;
    public long userId;
    public string challengeId;

    void Awake() {
        share = this;
    }

    void Start() {
        StartCoroutine(Localization.share.LoadLocalizedText(language));
        GetComponent<HttpClient>().Language = language;
    }

    public static string T(string key, string text) {
        return Localization.share.Trans(key, text);
    }

    public static void QuitGame() {
        PenaltyPlugin.didSelectBackButton();
        Application.Quit();
    }

    public static string Sha256(string s) {
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(s));
        return System.Convert.ToHexString(hash).ToLowerInvariant();
    }

    /// <summary>
    /// The first descendant of that name, inactive ones included, or null.
    /// </summary>
    public static GameObject getChildGameObjectByName(GameObject parent, string name) {
        foreach (Transform child in parent.transform) {
            if (child.gameObject.name == name) {
                return child.gameObject;
            }
            GameObject found = getChildGameObjectByName(child.gameObject, name);
            if (found != null) {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// config: type (field_attack, challenge or clanChallenge), training, mute_sound, api_url,
    /// accesstoken, and the game's own values (see Testing for each form).
    /// </summary>
    public void InitGame(string config) {
        JSONNode c = JSON.Parse(config);
        HttpClient httpClient = GetComponent<HttpClient>();

        if (c["api_url"] != null) {
            httpClient.baseUrl = c["api_url"].Value;
        }
        if (c["accesstoken"] != null) {
            httpClient.AccessToken = c["accesstoken"].Value;
        }
        AudioListener.volume = c["mute_sound"].AsBool ? 0 : 1;
        PenaltyPlugin.didStart();

        gameType = c["type"].Value;
        training = c["training"].AsBool;

        if (gameType == "field_attack") {
            if (training) {
                gameData = new GameFieldAttackData(long.Parse(c["tokens"].Value), c["attemptPrice"].AsInt,
                    c["protectionLevel"].AsInt, c["wallLevel"].AsInt, c["defenderLevel"].AsInt);
            } else {
                fieldAttack = new FieldAttackObj(c["field_attack"]);
                gameData = new GameFieldAttackData(fieldAttack);
            }
            UIMenager.share.FieldAttack();
            UIMenager.share.enableShootArea();
        } else if (training) {
            UIMenager.share.Challenge();
            UIMenager.share.ChallengeResults = new int[10];
            UIMenager.share.enableShootArea();
        } else {
            gameMode = gameType == "clanChallenge" ? Challenge.GameMode.CLAN : Challenge.GameMode.USER;
            userId = long.Parse(c["user_id"].Value);
            challengeId = c["challenge_id"].Value;
            GetComponent<PreventCheating>().CheckUnfinished(userId, () => { LoadChallenge(true); });
        }
    }

    /// <summary>
    /// Loads the challenge of InitGame. A new game shows the challenge menu with an empty hits bar;
    /// either way the shoot area is on only while the player may shoot.
    /// </summary>
    public void LoadChallenge(bool newGame) {
        HttpClentRequest request = new HttpClentRequest();
        request.type = HttpClient.REQUEST_TYPE.GET;
        request.url = (gameMode == Challenge.GameMode.CLAN ? "/clans/challenges/pairs/" : "/challenges/") + challengeId;

        GetComponent<HttpClient>().Request(request, (long code, string data) => {
            if (code != 200) {
                PopupObj p = new PopupObj();
                p.title = T("error_popup_title", "Error");
                p.text = code + ", data: " + data;
                p.status = PopupObj.Status.ERROR;
                p.buttonTextFull = T("base_btn_home", "HOME");
                p.actionButtonFull = () => { QuitGame(); };
                Popup.share.Open(p);
                return;
            }

            challenge = new ChallangeObj(data, gameMode);
            if (newGame) {
                UIMenager.share.Challenge();
                UIMenager.share.ChallengeResults = new int[10];
            }
            if (!challenge.IsFinished() && challenge.IsMyTurn(userId) && !challenge.isCCUserFinished(userId)) {
                UIMenager.share.enableShootArea();
            } else {
                UIMenager.share.disableShootArea();
            }
        });
    }
}
