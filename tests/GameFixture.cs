using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ProtectedSaveFiles;
using ProtectedSaveFiles.Basic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a reset engine, an empty event bus, a fresh data folder with its save loaded, and
/// starts the game through the host (Game.Start) when it calls Start; lines run as typed input.
/// </summary>
public abstract class GameTest : IDisposable
{
    // Every closed form of the game's static event bus (each has its own listener dictionary).
    private static readonly Type[] EventBuses =
    {
        typeof(EventManager), typeof(EventManager<int>), typeof(EventManager<Enemy>), typeof(EventManager<Entity>),
        typeof(EventManager<Player>), typeof(EventManager<DynamicHighscoreEntryItem>), typeof(EventManager<Player, int>),
        typeof(EventManager<PlayerConfig, Sprite>), typeof(EventManager<PlayerConfig, int>),
        typeof(EventManager<PlayerConfig, string>), typeof(EventManager<int, float>),
        typeof(EventManager<PlayerConfig, int, int>), typeof(EventManager<ScoreModBundle, Entity, int>),
        typeof(EventManager<int, float, bool>),
    };

    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Clear();
        Directory.CreateDirectory(Folder);
        StandIn.persistentDataPath = Folder;
        SaveController.Load();
    }

    /// <summary>
    /// Starts the game on the shared server stand-in (same version as the game) unless another is given.
    /// </summary>
    protected void Start(string server = null)
    {
        Game.Start(Folder, server ?? Server.Shared);
        StandIn.Frame();
    }

    /// <summary>
    /// Quits and starts the game again on the same data folder.
    /// </summary>
    protected void Restart()
    {
        Clear();
        StartAtMenu();
    }

    private static void Clear()
    {
        StandIn.Reset();
        foreach (Type bus in EventBuses)
            ((IDictionary)bus.GetField("EventDictionary", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    }

    /// <summary>
    /// Starts the game and waits for the update check to reach the main panel.
    /// </summary>
    protected void StartAtMenu(string server = null)
    {
        Start(server);
        Run("wait 1");
    }

    protected void OpenLobby(string mode = "normal")
    {
        StartAtMenu();
        Run("click play", "wait 1", "click " + mode, "wait 1");
    }

    /// <summary>
    /// A press of a device no player holds joins the lobby.
    /// </summary>
    protected static void Join(string device, string control)
    {
        Run($"press {device} {control}", $"release {device} {control}");
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines)
            Assert.True(Commands.Run(line), line);
    }

    protected static string Screen => Commands.Show();

    protected static PlayerProfileDataBundle.PlayerProfile SaveProfile(string name, int highestWave = 5)
    {
        var profile = new PlayerProfileDataBundle.PlayerProfile(name);
        profile.SetHighestWaveReached(highestWave);
        SaveController.Data.playerProfileData.registeredProfiles.Add(profile);
        SaveController.Save();
        return profile;
    }

    public void Dispose()
    {
        StandIn.Reset();
        Directory.Delete(Folder, true);
    }
}

/// <summary>
/// The highscore server stand-in (stubs/HighscoreServer) run in-process on a free port.
/// </summary>
public static class Server
{
    private static readonly HttpClient Client = new HttpClient();

    public static readonly string Shared = Start(MenuScene.BuildVersion);

    public static string Start(string version)
    {
        int port = FreePort();
        string[] args = new[] { "--port", port.ToString(), "--version", version }
            .Concat(Enumerable.Range(1, 4).SelectMany(n => new[] { "--board", $"YOUR_DREAMLO_PUBLIC_CODE_{n}P=YOUR_DREAMLO_PRIVATE_CODE_{n}P" }))
            .ToArray();
        MethodInfo main = Assembly.Load("HighscoreServer").GetType("Program").GetMethod("Main");
        new Thread(() => main.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
        string url = "http://127.0.0.1:" + port + "/";
        for (int i = 0; i < 100 && !Answers(url); i++)
            Thread.Sleep(50);
        return url;
    }

    /// <summary>
    /// An address where nothing listens: the server stopped.
    /// </summary>
    public static string Stopped => "http://127.0.0.1:" + FreePort() + "/";

    public static string Get(string url)
    {
        return Client.GetStringAsync(url).GetAwaiter().GetResult();
    }

    private static bool Answers(string url)
    {
        try
        {
            Get(url + "build-no.txt");
            return true;
        }
        catch (HttpRequestException)
        {
            return false;
        }
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
