/*
 * Turns a challenge JSON node into plain fields in one of two key layouts: the CLAN game mode
 * reads left/right keys, and any other mode reads challenger/challengee keys. Both layouts fill
 * the same challenger and challengee fields, so callers can read scores and defender levels
 * without knowing the mode. parseJson branches on gameMode, so the mode has to be set before
 * parsing, and only the string constructor sets it. IsMyTurn and isCCUserFinished also branch on
 * that stored mode.
 */
using SimpleJSON;

public class ChallangeObj {
    /// <summary>
    /// Turn states come only from the non-CLAN layout; the CLAN layout yields only FINISHED or
    /// STARTED.
    /// </summary>
    public enum Status
    {
        CHALLENGER_TURN,
        CHALLENGEE_TURN,
        FINISHED, 
        STARTED
    }

    public long           id;
    public Status         status;
    public UserObj        challenger;
    public int            challengerHits;
    public int            challengerMisses;
    public int[]          challengerDefenderLevels;

    public UserObj        challengee;
    public int            challengeeHits;
    public int            challengeeMisses;
    public int[]          challengeeDefenderLevels;

    public int            attempts;
    public int            complexity;
    public long           stake;

    public bool           rematchAvailable;

    /// <summary>
    /// Per-side finish flags are filled only by the CLAN layout, where the left side maps to
    /// challenger and the right side to challengee.
    /// </summary>
    public bool           leftUserFinished;
    public bool           rightUserFinished;

    /// <summary>
    /// Read by parseJson, IsMyTurn and isCCUserFinished; the JSONNode constructor does not set it,
    /// so there it keeps the enum's default value.
    /// </summary>
    private Challenge.GameMode gameMode;


    public ChallangeObj(JSONNode obj) {
        parseJson(obj);
    }

    /// <summary>
    /// Stores the mode before parsing because parseJson picks its key layout from gameMode.
    /// </summary>
    public ChallangeObj(string jsonString, Challenge.GameMode gM) {
        gameMode = gM;
        parseJson(JSON.Parse(jsonString));
    }

    void parseJson(JSONNode obj) {
        id = long.Parse(obj["id"].Value);
        attempts = obj["attempts"].AsInt;

        if (gameMode == Challenge.GameMode.CLAN) {

            challenger = new UserObj(obj["leftUser"]);
            challengee = new UserObj(obj["rightUser"]);
            
            challengerHits = obj["leftUserHits"].AsInt;
            challengerMisses = obj["leftUserMisses"].AsInt;
            challengeeHits = obj["rightUserHits"].AsInt;
            challengeeMisses = obj["rightUserMisses"].AsInt;
            leftUserFinished = obj["leftUserFinished"].AsBool;
            rightUserFinished = obj["rightUserFinished"].AsBool;


            // Each array is sized from the JSON array's Count and copied element by element, so
            // [3,5] becomes an int[2] holding 3 and 5.
            challengerDefenderLevels = new int[obj["leftDefenderLevels"].Count];
            for (int i = 0; i < obj["leftDefenderLevels"].Count; i++) {
                challengerDefenderLevels[i] = obj["leftDefenderLevels"][i].AsInt;
            }

            challengeeDefenderLevels = new int[obj["rightDefenderLevels"].Count];
            for (int i = 0; i < obj["rightDefenderLevels"].Count; i++) {
                challengeeDefenderLevels[i] = obj["rightDefenderLevels"][i].AsInt;
            }


            // Any status other than FINISHED, including an absent one, becomes STARTED.
            switch (obj["status"].Value) {
                case "FINISHED":
                    status = Status.FINISHED;
                    break;
                default:
                    status = Status.STARTED;
                    break;
            }


        } else {

            challenger = new UserObj(obj["challenger"]);
            challengee = new UserObj(obj["challengee"]);
            
            challengerHits = obj["challengerHits"].AsInt;
            challengerMisses = obj["challengerMisses"].AsInt;
            challengeeHits = obj["challengeeHits"].AsInt;
            challengeeMisses = obj["challengeeMisses"].AsInt;
            attempts = obj["attempts"].AsInt;
            complexity = obj["complexity"].AsInt;
            stake = long.Parse(obj["stake"].Value);
            rematchAvailable = obj["rematchAvailable"].AsBool;

            challengerDefenderLevels = new int[obj["challengerDefenderLevels"].Count];
            for (int i = 0; i < obj["challengerDefenderLevels"].Count; i++) {
                challengerDefenderLevels[i] = obj["challengerDefenderLevels"][i].AsInt;
            }

            challengeeDefenderLevels = new int[obj["challengeeDefenderLevels"].Count];
            for (int i = 0; i < obj["challengeeDefenderLevels"].Count; i++) {
                challengeeDefenderLevels[i] = obj["challengeeDefenderLevels"][i].AsInt;
            }

            // An unrecognised status leaves the field untouched; on a fresh object that is
            // CHALLENGER_TURN, the enum's zero value.
            switch (obj["status"].Value) {
                case "CHALLENGER_TURN":
                    status = Status.CHALLENGER_TURN;
                    break;
                case "CHALLENGEE_TURN":
                    status = Status.CHALLENGEE_TURN;
                    break;
                case "FINISHED":
                    status = Status.FINISHED;
                    break;
            }
        }

    }

    public bool IsFinished () {
        return (status == Status.FINISHED);
    }

    /// <summary>
    /// In CLAN mode every user may play at any time, so it returns true without checking ids. In
    /// other modes the user must be on the side the status names: a challenger during
    /// CHALLENGEE_TURN gets false, and so does any user once the status is FINISHED.
    /// </summary>
    public bool IsMyTurn (long user_id) {
        if (gameMode == Challenge.GameMode.CLAN) {
            return true;
        }

        if (challenger.id == user_id && status == Status.CHALLENGER_TURN) {
            return true;
        }
        if (challengee.id == user_id && status == Status.CHALLENGEE_TURN) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Other modes always return false; in CLAN mode leftUserFinished belongs to challenger and
    /// rightUserFinished to challengee.
    /// </summary>
    public bool isCCUserFinished (long user_id) {
        if (gameMode != Challenge.GameMode.CLAN) {
            return false;
        }
        if (challenger.id == user_id && leftUserFinished) {
            return true;
        }

        if (challengee.id == user_id && rightUserFinished) {
            return true;
        }
        return false;
    }
}
