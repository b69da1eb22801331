/*
 * Parses a user node into flat fields, reading the nested favouriteTeam, country and userTitle
 * objects into name and icon strings.
 */
using SimpleJSON;

public class UserObj {
    public long id;
    public string username;
    public string avatarUrl;

    public string favouriteTeamName;
    public string favouriteTeamEmblemUrl;

    public string countryName;
    public string countryIconUrl;

    public string userTitleName;
    public string userTitleIconUrl;

    public long tokens;
    public long diamonds;

    public bool timeoutActive;
    public bool banActive;

    public UserObj(JSONNode obj) {
        parseJson(obj);
    }
    public UserObj(string jsonString) {
        parseJson(JSON.Parse(jsonString));
    }

    void parseJson(JSONNode obj) {
        // id is parsed from its string value, so it must be present and numeric.
        id = long.Parse(obj["id"].Value);
        username = obj["username"].Value;
        avatarUrl = obj["avatarUrl"].Value;
        favouriteTeamName = obj["favouriteTeam"]["Name"].Value;
        favouriteTeamEmblemUrl = obj["favouriteTeam"]["emblemUrl"].Value;

        countryName = obj["country"]["name"].Value;
        countryIconUrl = obj["country"]["iconUrl"].Value;

        userTitleName = obj["userTitle"]["name"].Value;
        userTitleIconUrl = obj["userTitle"]["iconUrl"].Value;
        timeoutActive = obj["timeoutActive"].AsBool;
        banActive = obj["banActive"].AsBool;

        // tokens and diamonds become 0 when their node compares equal to null; otherwise their
        // string value is parsed as a long.
        tokens = obj["tokens"] == null ? 0 : long.Parse(obj["tokens"].Value);
        diamonds = obj["diamonds"] == null ? 0 : long.Parse(obj["diamonds"].Value);
    }
}
