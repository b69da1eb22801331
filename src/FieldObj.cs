/*
 * Parses a field's name, center coordinates and protection levels, plus its owner when one is
 * present.
 */
using SimpleJSON;

public class FieldObj {
    public double centerLatitude;
    public double centerLongitude;
    public int currentProtectionLevel;
    public int maxProtectionLevel;
    public string fieldName;
    public UserObj owner;

    public FieldObj(JSONNode obj) {
        parseJson(obj);
    }
    public FieldObj(string jsonString) {
        parseJson(JSON.Parse(jsonString));
    }

    void parseJson(JSONNode obj) {
        fieldName = obj["fieldName"].Value;
        centerLatitude = obj["centerLatitude"].AsDouble;
        centerLongitude = obj["centerLongitude"].AsDouble;
        currentProtectionLevel = obj["currentProtectionLevel"].AsInt;
        maxProtectionLevel = obj["maxProtectionLevel"].AsInt;

        // The node's boolean conversion gates owner; when it is false, owner stays null.
        if (obj["owner"]) {
            owner = new UserObj(obj["owner"]);
        }
    }
}
