using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the shoot area. The ball's flight is the engine's; a finished shot reaches the game
/// through ShotResult, which applies it to the game that App.InitGame started.
/// </summary>
public class Shoot : MonoBehaviour {
    public static Shoot share;

    public bool _isInTutorial = true;

    void Awake() {
        share = this;
    }

    public void ShotResult(bool isGoal) {
        if (_isInTutorial) {
            return;
        }

        App app = App.share;
        UIMenager.share.goalMessage.SetActive(isGoal);

        if (app.gameType == "field_attack") {
            if (app.training) {
                app.gameData.trainingUpdateScore(isGoal);
                EndFieldAttack();
                return;
            }

            HttpClentRequest request = new HttpClentRequest();
            request.type = HttpClient.REQUEST_TYPE.PUT;
            request.url = "/fields/" + app.fieldAttack.fieldKey + "/attacks";
            request.query = new Dictionary<string, string>();
            request.query.Add("hit", isGoal ? "true" : "false");

            app.GetComponent<HttpClient>().Request(request, (long code, string data) => {
                if (code == 200) {
                    app.gameData.UpdateByApiObj(new FieldAttackObj(data));
                }
                EndFieldAttack();
            });
            return;
        }

        // The next empty slot of the hits bar; assigning the array back rebuilds the bar.
        int[] results = UIMenager.share.ChallengeResults;
        int slot = System.Array.IndexOf(results, 0);
        if (slot >= 0) {
            results[slot] = isGoal ? 1 : -1;
            UIMenager.share.ChallengeResults = results;
        }

        if (app.training) {
            if (System.Array.IndexOf(results, 0) < 0) {
                UIMenager.share.disableShootArea();
            }
            return;
        }

        // Saved first, so an attempt that doesn't reach the server is resent on the next start.
        string key = (app.gameMode == Challenge.GameMode.CLAN ? "CLAN" : "USER") + ":" + app.userId;
        PlayerPrefs.SetString("CUS::" + key, app.challengeId);
        PlayerPrefs.SetInt("CUS:Status::" + key, isGoal ? 1 : 2);
        PlayerPrefs.SetString("CUS:Time::" + key, System.DateTime.UtcNow.ToString("o"));

        app.GetComponent<PreventCheating>().CheckUnfinished(app.userId, () => { app.LoadChallenge(false); });
    }

    void EndFieldAttack() {
        GameFieldAttackData gameData = App.share.gameData;
        if (gameData.isFinish() || !gameData.enoughTokens()) {
            UIMenager.share.disableShootArea();
        }
    }
}
