/*
 * Parses one field attack result: the attacking user, the target field, the updated levels and
 * costs, and an optional outcome string. The field's center coordinates also form fieldKey.
 */
using SimpleJSON;

public class FieldAttackObj {
    public enum Outcome {
        START,
        FAIL,
        PARTIAL,
        SUCCESS
    }

    public string fieldKey;
    public UserObj attacker;
    public FieldObj field;
    public int protectionLevelReduction;
    public int currentBalance;
    public int wallLevel;
    public int defenderLevel;
    public int attemptPrice;
    public Outcome outcome;


    public FieldAttackObj(JSONNode obj) {
        parseJson(obj);
    }
    public FieldAttackObj(string jsonString) {
        parseJson(JSON.Parse(jsonString));
    }

    void parseJson(JSONNode obj) {
        attacker = new UserObj(obj["attacker"]);
        field = new FieldObj(obj["field"]);
        protectionLevelReduction = obj["protectionLevelReduction"].AsInt;
        currentBalance = obj["currentBalance"].AsInt;
        wallLevel = obj["wallLevel"].AsInt;
        defenderLevel = obj["defenderLevel"].AsInt;
        attemptPrice = obj["attemptPrice"].AsInt;
        // Builds a key such as "52.5,13.4" from the field's center latitude and longitude.
        fieldKey = field.centerLatitude + "," + field.centerLongitude;

        // Without an outcome node the field keeps the enum default START, and an unknown outcome
        // string also maps to START.
        if (obj["outcome"] != null) {
            switch (obj["outcome"].Value) {
                case "FAIL":
                    outcome = Outcome.FAIL;
                    break;
                case "PARTIAL":
                    outcome = Outcome.PARTIAL;
                    break;
                case "SUCCESS":
                    outcome = Outcome.SUCCESS;
                    break;
                default:
                    outcome = Outcome.START;
                    break;
            }
        }
    }
}
