// Stand-in for the game's server, which can't be had here: a small in-memory server with the routes
// that the scripts call. Its replies are built from its state (a few users, the challenges made
// while it runs, one clan challenge pair, the field attacks) and the request. Not the real server.
// Start: dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:5080
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
WebApplication app = builder.Build();

List<User> users = new List<User>
{
    new User(1, "alice", "alice123", 56200),
    new User(2, "bob", "bob123", 20000),
    new User(3, "carol", "carol123", 300),
};
Dictionary<string, User> tokens = new Dictionary<string, User>();
Dictionary<long, Match> challenges = new Dictionary<long, Match>();
Dictionary<long, Match> pairs = new Dictionary<long, Match> { [2] = new Match(2, users[0], users[1], true) };
Dictionary<string, Attack> attacks = new Dictionary<string, Attack>();
object sync = new object();

app.MapPost("/oauth/token", async (HttpRequest request) =>
{
    IFormCollection form = await request.ReadFormAsync();
    User user = users.Find(u => u.username == form["username"]);
    if (!request.Headers.Authorization.ToString().StartsWith("Basic ") || form["grant_type"] != "password"
        || user == null || user.password != form["password"])
    {
        return Results.StatusCode(401);
    }
    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
    lock (sync) tokens[token] = user;
    return Results.Json(new { access_token = token });
});

app.MapGet("/users/me", (HttpRequest request) => Authorized(request, user => Results.Json(user.Json())));

app.MapPost("/challenges", (HttpRequest request, long user) => Authorized(request, caller =>
{
    User challengee = users.Find(u => u.id == user);
    if (challengee == null) return Results.StatusCode(404);
    Match match = new Match(challenges.Count + 1, caller, challengee, false);
    challenges[match.id] = match;
    return Results.Json(match.Json(), statusCode: 201);
}));

app.MapGet("/challenges/{id}", (HttpRequest request, long id) => Authorized(request, caller =>
    challenges.TryGetValue(id, out Match match) ? Results.Json(match.Json()) : Results.StatusCode(404)));

app.MapPut("/challenges/{id}/attempts", (HttpRequest request, long id, bool hit) => Authorized(request, caller =>
    Attempt(request, caller, challenges, id, hit, "X-CA-Verification", "cav")));

app.MapGet("/clans/challenges/pairs/{id}", (HttpRequest request, long id) => Authorized(request, caller =>
    pairs.TryGetValue(id, out Match match) ? Results.Json(match.Json()) : Results.StatusCode(404)));

app.MapPut("/clans/challenges/pairs/{id}/attempts", (HttpRequest request, long id, bool hit) => Authorized(request, caller =>
    Attempt(request, caller, pairs, id, hit, "X-CCA-Verification", "ccav")));

app.MapPost("/fields/{key}/attacks", (HttpRequest request, string key) => Authorized(request, caller =>
{
    string[] parts = key.Split(',');
    if (parts.Length != 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double latitude)
        || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double longitude))
    {
        return Results.StatusCode(400);
    }
    Attack attack = new Attack(caller, latitude, longitude, users[2]);
    attacks[caller.id + "/" + attack.Key] = attack;
    return Results.Json(attack.Json(), statusCode: 202);
}));

app.MapPut("/fields/{key}/attacks", (HttpRequest request, string key, bool hit) => Authorized(request, caller =>
{
    if (!attacks.TryGetValue(caller.id + "/" + key, out Attack attack)) return Results.StatusCode(404);
    if (caller.tokens < attack.attemptPrice) return Results.StatusCode(402);
    attack.Shot(hit);
    return Results.Json(attack.Json());
}));

app.Run();

// Every route but /oauth/token needs a known bearer token.
IResult Authorized(HttpRequest request, Func<User, IResult> handle)
{
    string header = request.Headers.Authorization.ToString();
    lock (sync)
    {
        if (!header.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) || !tokens.TryGetValue(header.Substring(7), out User user))
        {
            return Results.StatusCode(401);
        }
        return handle(user);
    }
}

// The header is the SHA-256 hex of "prefix:challenge id:user id".
IResult Attempt(HttpRequest request, User caller, Dictionary<long, Match> store, long id, bool hit, string header, string prefix)
{
    if (!store.TryGetValue(id, out Match match)) return Results.StatusCode(404);
    string expected = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(prefix + ":" + id + ":" + caller.id)));
    if (!string.Equals(request.Headers[header].ToString(), expected, StringComparison.OrdinalIgnoreCase)) return Results.StatusCode(403);
    return match.Attempt(caller, hit) ? Results.Json(match.Json()) : Results.StatusCode(409);
}

class User(long id, string username, string password, long tokens)
{
    public long id = id;
    public string username = username;
    public string password = password;
    public long tokens = tokens;

    public object Json() => new
    {
        id, username, avatarUrl = "",
        favouriteTeam = new { Name = "Team " + id, emblemUrl = "" },
        country = new { name = "Country", iconUrl = "" },
        userTitle = new { name = "Rookie", iconUrl = "" },
        timeoutActive = false, banActive = false, tokens, diamonds = 0,
    };
}

// A challenge between two users, or a clan challenge pair (left and right user).
class Match(long id, User left, User right, bool clan)
{
    public long id = id;
    const int attempts = 5;
    readonly int[] hits = new int[2], misses = new int[2];
    string status = clan ? "STARTED" : "CHALLENGER_TURN";

    bool Done(int side) => hits[side] + misses[side] == attempts;

    // The challenger shoots first, then the challengee; a clan pair shoots in any order.
    public bool Attempt(User user, bool hit)
    {
        int side = user == left ? 0 : user == right ? 1 : -1;
        bool turn = clan ? side >= 0 && !Done(side) : status == (side == 0 ? "CHALLENGER_TURN" : side == 1 ? "CHALLENGEE_TURN" : "");
        if (!turn) return false;
        if (hit) hits[side]++; else misses[side]++;
        if (Done(0) && Done(1)) status = "FINISHED";
        else if (!clan && Done(0)) status = "CHALLENGEE_TURN";
        return true;
    }

    public Dictionary<string, object> Json()
    {
        string[] names = clan ? new[] { "leftUser", "rightUser" } : new[] { "challenger", "challengee" };
        Dictionary<string, object> json = new Dictionary<string, object> { ["id"] = id, ["status"] = status, ["attempts"] = attempts };
        User[] sides = { left, right };
        for (int side = 0; side < 2; side++)
        {
            json[names[side]] = sides[side].Json();
            json[names[side] + "Hits"] = hits[side];
            json[names[side] + "Misses"] = misses[side];
            json[(clan ? names[side].Replace("User", "") : names[side]) + "DefenderLevels"] = new[] { 1, 2, 3 };
            if (clan) json[names[side] + "Finished"] = Done(side);
        }
        if (!clan)
        {
            json["complexity"] = 1;
            json["stake"] = 100;
            json["rematchAvailable"] = false;
        }
        return json;
    }
}

// One user's attack on the field at those coordinates, by the rule of the game's training.
class Attack(User attacker, double latitude, double longitude, User owner)
{
    public int attemptPrice = 250;
    int protection = 5, reduction, balance, wallLevel;
    string outcome = "START";

    public string Key => latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture);

    public void Shot(bool hit)
    {
        balance += attemptPrice;
        attacker.tokens -= attemptPrice;
        if (hit)
        {
            reduction++;
            protection--;
        }
        wallLevel = reduction == 2 ? 2 : reduction == 3 ? 4 : reduction == 4 ? 6 : wallLevel;
        outcome = protection == 0 ? "SUCCESS" : hit ? "PARTIAL" : "FAIL";
    }

    public object Json() => new
    {
        attacker = attacker.Json(),
        field = new
        {
            fieldName = "Field " + Key, centerLatitude = latitude, centerLongitude = longitude,
            currentProtectionLevel = protection, maxProtectionLevel = 5, owner = owner.Json(),
        },
        protectionLevelReduction = reduction, currentBalance = balance, wallLevel, defenderLevel = 8, attemptPrice, outcome,
    };
}
