/*
 * Drives the scene the way a player would: each helper acts on a named object, such as typing into
 * a field, clicking a button, pressing a key or sending a message, and then runs the scene so the
 * effects land before the test reads labels back. Server starts the game server in this process
 * once, on a free loopback port, and every later login reuses that address. Log swaps the console
 * writer so a test can read whatever an action logs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scene is one set of statics, as in Unity: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scene as a player would.</summary>
static class Game
{
    /// <summary>
    /// Prefs are cleared first so no token or stored state from an earlier test leaks into the
    /// freshly built scene.
    /// </summary>
    public static void Start(bool release = false, string apiUrl = null)
    {
        PlayerPrefs.DeleteAll();
        Scene.Build(release, apiUrl);
        Scene.Run();
    }

    public static void LogIn(string username = "alice", string password = "alice123")
    {
        // Reading Server.Url starts the server on first use, so only tests that log in pay for it.
        Start(false, Server.Url);
        Type("Username", username);
        Type("Password", password);
        Click("LogInButton");
    }

    /// <summary>A config as the test screen builds it, for the logged-in user 1.</summary>
    public static string Config(string type, string challengeId)
    {
        return "{\"type\":\"" + type + "\",\"accesstoken\":\"" + PlayerPrefs.GetString("ACTK") + "\",\"user_id\":\"1\"," +
            "\"challenge_id\":" + challengeId + ",\"mute_sound\":\"true\",\"api_url\":\"" + Server.Url + "\"}";
    }

    public static void StartChallenge()
    {
        LogIn();
        Type("ChallengeUserId", "2");
        Click("StartChallengeButton");
    }

    public static void Type(string path, string text)
    {
        GameObject.Find(path).GetComponent<InputField>().text = text;
    }

    public static void Click(string path)
    {
        GameObject.Find(path).GetComponent<Button>().onClick.Invoke();
        // Listeners only set state; running the scene afterwards lets the frames that follow act
        // on it before the test looks.
        Scene.Run();
    }

    public static void Key(KeyCode key)
    {
        Input.Press(key);
        Scene.Run();
    }

    public static void Send(string path, string method, string argument)
    {
        GameObject.Find(path).SendMessage(method, argument);
        Scene.Run();
    }

    /// <summary>The text an active label shows, or null when it isn't shown.</summary>
    public static string Text(string path)
    {
        GameObject label = GameObject.Find(path);
        return label == null ? null : label.GetComponent<Text>().text;
    }

    public static bool Shown(string path)
    {
        return GameObject.Find(path) != null;
    }

    /// <summary>The attack bar: levels left, attack cost, gold spent, tokens.</summary>
    public static string[] Bar()
    {
        // Labels that are not active come back as null in their slot.
        return new[] { "RemainingLevels", "AttackCost", "GoldSpent", "TokensButton/Text" }.Select(l => Text("FieldAttackMenu/" + l)).ToArray();
    }

    public static string Log(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Debug.Log in the stub writes through Console.Out, so redirecting it captures those
        // lines; the finally block puts the real writer back even when the action throws.
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }
}

/// <summary>The game server's stand-in, run in this process on a loopback port.</summary>
static class Server
{
    static string url;

    public static string Url
    {
        // The server is started at most once per process and its address cached.
        get { return url ??= Start(FreePort()); }
    }

    public static int FreePort()
    {
        // Port 0 lets the system choose a free port; stopping the listener releases it for the
        // server to bind.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static string Start(int port)
    {
        string address = "http://127.0.0.1:" + port;
        string[] args = { "--urls", address, "--Logging:LogLevel:Default=Warning" };
        // A background thread runs the server's entry point, so it cannot keep the test process
        // alive.
        new Thread(() => Assembly.Load("GameServer").EntryPoint.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
        // Polls with a plain TCP connect up to 200 times, 100 ms apart, so about 20 seconds before
        // giving up.
        for (int i = 0; i < 200; i++)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port)) return address;
            }
            catch (SocketException)
            {
                Thread.Sleep(100);
            }
        }
        throw new TimeoutException("the game server stand-in did not start");
    }
}
