/*
 * Drives a debug menu that logs into the game API, keeps the session in PlayerPrefs and starts
 * game modes by passing hand-built JSON strings to App.share.InitGame. Start shows either the
 * login page or the options page, depending on whether a user id is stored. LogIn gets an access
 * token and then the user's id from the profile endpoint; StartChallenge and StartFA use that
 * token to create a challenge or a field attack on the server and pass the response on to the
 * game. Number-pad keys in Update skip the pages and start training runs or fixed test games. The
 * request builders at the end only fill HttpClentRequest objects; HttpClient sends them and calls
 * back with the status code and body.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using SimpleJSON;
using System.Text.RegularExpressions;
using System;

public class Testing : MonoBehaviour
{
    public GameObject UITestHolder;
    public GameObject testPageLogin;
    public InputField LoginUsernameField;
    public InputField LoginPasswordField;
    public Text LoginErrorText;
    public GameObject testPageOptions;
    public InputField challengeUserIdField;
    public InputField FieldAttackKeyField;
    public Text ErrorText;

    /// <summary>
    /// Fetched in Start from App.share; every server request in this class goes through it.
    /// </summary>
    private HttpClient httpClient;
    /// <summary>
    /// Both are stored under the PlayerPrefs keys "ACTK" and "UID"; an empty uid is read as nobody
    /// being logged in.
    /// </summary>
    public string accessToken = string.Empty;
    public string uid = string.Empty;

    /// <summary>
    /// Assigned to httpClient.baseUrl and also sent to the game inside the launch JSON as api_url.
    /// </summary>
    public string api_url = "https://api.game.example";

    private void Awake()
    {
        // Runs in Awake, before this component's Start.
        App.ENV = App.Environment.DEV;
    }

    IEnumerator Start()
    {
        // Waits until the end of the first frame before reading App.share and its HttpClient.
        yield return new WaitForEndOfFrame();

        httpClient = App.share.GetComponent<HttpClient>();
        httpClient.baseUrl = api_url;

        uid = PlayerPrefs.GetString("UID", string.Empty);
        accessToken = PlayerPrefs.GetString("ACTK", string.Empty);

        UITestHolder.SetActive(true);
        // Only the stored uid decides the page; the token is not checked here, so an expired token
        // shows up as a 401 on the next request.
        if (uid == string.Empty)
        {
            testPageLogin.SetActive(true);
        }
        else
        {
            testPageOptions.SetActive(true);
        }
    }
    

    private void Update()
    {
        // Keypad shortcuts: 1 reopens the options page, 2 and 3 start training runs, 4 and 5
        // launch challenges with the fixed values written below.
        if (Input.GetKeyDown(KeyCode.Keypad1))
        {
            testPageOptions.SetActive(true);
        }

        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            StartChallengeTraning();
        }

        if (Input.GetKeyDown(KeyCode.Keypad3))
        {
            StartFATraining();
        }

        if (Input.GetKeyDown(KeyCode.Keypad4))
        {
            testPageOptions.SetActive(false);

            // Values are spliced in without escaping, so the string is valid JSON only while
            // accessToken, uid and api_url contain no quotes or backslashes.
            string p = "{\"type\":\"challenge\"," +
                "\"accesstoken\":\"" + accessToken + "\"," +
                "\"user_id\":\"" + uid + "\"," +
                "\"challenge_id\":" + 29122 + "," +
                "\"mute_sound\":\"true\"," +
                "\"api_url\":\"" + api_url +"\"}";

            App.share.InitGame(p);
        }

        if (Input.GetKeyDown(KeyCode.Keypad5))
        {
            testPageOptions.SetActive(false);

            // Unlike key 4, this uses fixed user and token values rather than the stored session.
            string p = "{\"type\":\"clanChallenge\"," +
                "\"accesstoken\":\"<ACCESS_TOKEN>\"," +
                "\"user_id\":\"" + 420 + "\"," +
                "\"challenge_id\":" + 2 + "," +
                "\"mute_sound\":\"true\"," +
                "\"api_url\":\"" + api_url + "\"}";

            App.share.InitGame(p);
        }
    }

    public void StartChallengeTraning()
    {
        testPageOptions.SetActive(false);

        // Training launches send no challenge_id.
        string p = "{\"type\":\"challenge\"," +
                   "\"training\":\"true\"," +
                   "\"user_id\":\"" + uid + "\"," +
                   "\"accesstoken\":\"" + accessToken + "\"," +
                   "\"api_url\":\"" + api_url + "\"," +
                   "\"mute_sound\":\"false\"}";
        
        App.share.InitGame(p);
    }

    public void StartFATraining()
    {
        testPageOptions.SetActive(false);

        // Field-attack training carries its game numbers inline and sends no token, user id or
        // api_url.
        string p = "{\"type\":\"field_attack\"," +
                    "\"training\":\"true\"," +
                    "\"mute_sound\":\"false\"," +
                    "\"tokens\": 56200," +
                    "\"attemptPrice\": 387," +
                    "\"protectionLevel\": 10," +
                    "\"wallLevel\": 0," +
                    "\"defenderLevel\": 12}";

        App.share.InitGame(p);
    }

    public void StartChallenge()
    {
        ErrorText.text = string.Empty;

        // Accepts one or more ASCII digits only, so signs, spaces and empty input are rejected; a
        // digit string too large for a long still passes and makes long.Parse throw an
        // OverflowException.
        Regex r = new Regex("^[0-9]{1,}$");

        if (!r.IsMatch(challengeUserIdField.text))
        {
            ErrorText.text = "Check input format";
            return;
        }

        HttpClentRequest request = ChallengeUserRequest(long.Parse(challengeUserIdField.text));
        httpClient.Request(request, (long code, string data) =>
        {

            // 201 means the challenge was created; the id from the response becomes challenge_id,
            // so a body with "id":"57" launches challenge 57.
            if(code == 201)
            {
                testPageOptions.SetActive(false);

                JSONNode ch = JSON.Parse(data);
                long challenge_id = long.Parse(ch["id"].Value);

                string p = "{\"type\":\"challenge\",\"accesstoken\":\"" + accessToken + "\",\"user_id\":\"" + uid + "\",\"challenge_id\":" + challenge_id + ",\"mute_sound\":\"true\"," +
                    "\"api_url\":\"" + api_url + "\"}";

                App.share.InitGame(p);
            }

            // 401 clears the stored uid and goes back to the login page; every other code, success
            // codes included, is written to ErrorText.
            if(code == 401)
            {
                PlayerPrefs.SetString("UID", string.Empty);
                testPageOptions.SetActive(false);
                testPageLogin.SetActive(true);
            }
            else
            {
                ErrorText.text = code + ", data: " + data;
            }

        });
    }

    public void StartFA()
    {
        ErrorText.text = string.Empty;

        // Accepts digits, dots, commas and minus signs, such as "12.5,-3"; the same text becomes
        // both a path segment and the userLocation query value.
        Regex r = new Regex("^[0-9\\.,-]{1,}$");

        if (!r.IsMatch(FieldAttackKeyField.text))
        {
            ErrorText.text = "Check input format";
            return;
        }

        HttpClentRequest request = FARequest(FieldAttackKeyField.text);
        httpClient.Request(request, (long code, string data) =>
        {
            Debug.Log(code + ", data: " + data);
            // 202 means the attack was accepted; the response body is inserted unparsed as the
            // field_attack value, so it must itself be valid JSON.
            if (code == 202)
            {
                testPageOptions.SetActive(false);

                App.share.InitGame("{\"type\":\"field_attack\"," +
                    "\"accesstoken\":\"" + accessToken + "\"," +
                    "\"user_id\":\"" + uid + "\"," +
                    "\"mute_sound\":\"false\"," +
                    "\"api_url\":\"" + api_url + "\"," +
                    "\"field_attack\":" + data + "}");
            }


            if (code == 401)
            {
                PlayerPrefs.SetString("UID", string.Empty);
                testPageOptions.SetActive(false);
                testPageLogin.SetActive(true);
            }
            else
            {
                ErrorText.text = code + ", data: " + data;
            }

        });
    }

    public void LogIn()
    {
        testPageOptions.SetActive(false);
        testPageLogin.SetActive(true);
        LoginErrorText.text = string.Empty;

        // Both fields need at least three characters; the dot does not match a newline.
        Regex r = new Regex("^(.){3,}$");

        if (!r.IsMatch(LoginUsernameField.text) || !r.IsMatch(LoginPasswordField.text))
        {
            LoginErrorText.text = "Check input format";
            return;
        }

        HttpClentRequest request = LoginUserRequest(LoginUsernameField.text, LoginPasswordField.text);
        httpClient.Request(request, (long code, string data) =>
        {
            // Login takes two calls in order: the token call, then the profile call, whose bearer
            // header uses the accessToken that was just stored.
            if (code == 200)
            {
                JSONNode login = JSON.Parse(data);

                // The token is saved before the profile call, so if that call fails a token stays
                // stored with no uid, and Start will still show the login page.
                PlayerPrefs.SetString("ACTK", login["access_token"].Value);
                accessToken = login["access_token"].Value;

                var profile = ProfileRequest();
                httpClient.Request(profile, (long c, string d) =>
                {
                    Debug.Log(c + " data: " + d);
                    if (c == 200)
                    {
                        JSONNode uidNode = JSON.Parse(d);

                        // The uid is saved only after the profile call succeeds, and that is the
                        // value Start checks to skip the login page.
                        PlayerPrefs.SetString("UID", uidNode["id"].Value);
                        uid = uidNode["id"].Value;

                        testPageLogin.SetActive(false);
                        testPageOptions.SetActive(true);
                    }
                    else
                    {
                        LoginErrorText.text = c + ", data: " + d;
                    }
                });
            }
            else
            {
                LoginErrorText.text = code + ", data: " + data;
            }
        });
    }

    public void LogOut()
    {
        // Empties both stored values, which Start then reads as logged out.
        PlayerPrefs.SetString("ACTK", string.Empty);
        PlayerPrefs.SetString("UID", string.Empty);

        testPageLogin.SetActive(true);
        testPageOptions.SetActive(false);
    }

    #region Http requests
    /// <summary>
    /// Creates a challenge against the given user; the id goes in the user query parameter, not in
    /// a body.
    /// </summary>
    HttpClentRequest ChallengeUserRequest(long user_id)
    {
        HttpClentRequest request = new HttpClentRequest();
        request.type = HttpClient.REQUEST_TYPE.POST;
        request.url = "/challenges";

        request.query = new Dictionary<string, string>();
        request.query.Add("user", user_id.ToString());

        request.headers = new Dictionary<string, string>();
        request.headers.Add("Authorization", "bearer " + accessToken);
        return request;
    }

    /// <summary>
    /// Builds an OAuth2 password-grant form; unlike the other builders, it sends a Basic
    /// Authorization header instead of the bearer token.
    /// </summary>
    HttpClentRequest LoginUserRequest(string username, string password)
    {
        HttpClentRequest request = new HttpClentRequest();
        request.type = HttpClient.REQUEST_TYPE.POST;
        request.url = "/oauth/token";

        request.formParams = new WWWForm();
        request.formParams.AddField("username", username);
        request.formParams.AddField("password", password);
        request.formParams.AddField("scope", "read write");
        request.formParams.AddField("grant_type", "password");

        request.headers = new Dictionary<string, string>();
        request.headers.Add("Authorization", "Basic <CLIENT_CREDENTIALS>");

        return request;
    }

    HttpClentRequest ProfileRequest()
    {
        HttpClentRequest request = new HttpClentRequest();
        request.type = HttpClient.REQUEST_TYPE.GET;
        request.url = "/users/me";

        request.headers = new Dictionary<string, string>();
        request.headers.Add("Authorization", "bearer " + accessToken);
        return request;
    }

    /// <summary>
    /// fieldKey goes into the path unencoded; StartFA's regex limits it to digits, dots, commas and
    /// minus signs.
    /// </summary>
    HttpClentRequest FARequest(string fieldKey)
    {
        HttpClentRequest request = new HttpClentRequest();
        request.type = HttpClient.REQUEST_TYPE.POST;
        request.url = "/fields/"+ fieldKey + "/attacks";

        request.query = new Dictionary<string, string>();
        request.query.Add("userLocation", fieldKey);

        request.headers = new Dictionary<string, string>();
        request.headers.Add("Authorization", "bearer " + accessToken);
        return request;
    }
    #endregion
}
