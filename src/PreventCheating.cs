/*
 * Resends an attempt result that was stored in PlayerPrefs for a challenge session and not yet
 * reported. CheckUnfinished looks for a stored USER session first, then CLAN, and ChallangeStore
 * sends it as a PUT through the HttpClient on the same object unless the entry is more than five
 * minutes old. In each path the callback runs, either right away or when the request returns a
 * response.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreventCheating : MonoBehaviour {
    HttpClient httpClient;

    public void CheckUnfinished (long user_id, System.Action callback) {

        // When both a USER and a CLAN entry exist, only the USER one is handled in this call.
        if (PlayerPrefs.HasKey("CUS::USER:" + user_id)) {
            ChallangeStore(user_id, "USER", callback);
        } else if (PlayerPrefs.HasKey("CUS::CLAN:" + user_id)) {
            ChallangeStore(user_id, "CLAN", callback);
        } else {
            callback();
        }
    }
    
    private void ChallangeStore (long user_id, string type, System.Action callback) {
        // [string ("CUS::id"), int (0 - error/unknown, 1 - hit, 2 - miss)]
        // CUS = Challenge::User::Session
        string id = PlayerPrefs.GetString("CUS::" + type + ":" + user_id);
        // A missing status reads as 0, which like 2 is sent as hit=false; only 1 sends hit=true.
        int status = PlayerPrefs.GetInt("CUS:Status::" + type + ":" + user_id);
        string strTime = PlayerPrefs.GetString("CUS:Time::" + type + ":" + user_id);
        
        System.DateTime timeNow = System.DateTime.Now;
        System.DateTime timeTo = System.DateTime.Parse(strTime).ToLocalTime();
        // The stored time expires five minutes later, so an entry stored 301 seconds ago is
        // dropped without a request.
        timeTo = timeTo.AddSeconds(5 * 60);

        if (System.DateTime.Compare(timeNow, timeTo) > 0) {
            // Only the session key that CheckUnfinished tests is removed; the status and time keys
            // stay.
            PlayerPrefs.DeleteKey("CUS::" + type + ":" + user_id);
            callback();
            return;
        }

        httpClient = GetComponent<HttpClient>();

        HttpClentRequest request = new HttpClentRequest();
        request.type = "PUT";


        if (type == "USER")
        {
            request.url = "/challenges/" + id + "/attempts";
        }
        else if (type == "CLAN")
        {
            request.url = "/clans/challenges/pairs/" + id + "/attempts";
        }

        request.query = new Dictionary<string, string>();
        request.query.Add("hit", status == 1 ? "true" : "false");

        request.headers = new Dictionary<string, string>();
        if (type == "USER") {
            // The header carries App.Sha256 of a prefixed string made of the id and the user id;
            // clans use a different prefix and header name.
            request.headers.Add("X-CA-Verification", App.Sha256("cav:" + id + ":" + user_id));
        } else if (type == "CLAN") {
            request.headers.Add("X-CCA-Verification", App.Sha256("ccav:" + id + ":" + user_id));
        }

        // The entry is removed on any response code, including errors, and then the caller's
        // callback runs.
        httpClient.Request(request, (long code, string data) => {
            Debug.Log("PreventCheating Response code: " + id + " status: " + code);
            PlayerPrefs.DeleteKey("CUS::" + type + ":" + user_id);
            callback();
        });
    }
}
