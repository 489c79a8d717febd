using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does Unity's part for the game: registers the scenes, loads MenuScene, then reads one command a
/// line from standard input and runs frames on simulated time, until Application.Quit or the end of
/// input. Settings: env HIGHSCORE_SERVER (e.g. http://127.0.0.1:5080) and GAME_DATA (saves and
/// preferences folder).
/// </summary>
public static class Program
{
    public static int Main()
    {
        Game.Start(Environment.GetEnvironmentVariable("GAME_DATA"), Environment.GetEnvironmentVariable("HIGHSCORE_SERVER"));
        StandIn.Frame();

        string line;
        while (!StandIn.quitRequested && (line = Console.ReadLine()) != null)
            Commands.Run(line);

        return 0;
    }
}

/// <summary>
/// Start-up shared by the program and the tests.
/// </summary>
public static class Game
{
    /// <summary>
    /// Base address of the highscore server and build-number file, without a trailing '/'; null
    /// keeps the addresses the game's fields hold.
    /// </summary>
    public static string Server;

    /// <summary>
    /// Sets the data folder (saves, preferences, StreamingAssets) and the server, registers the
    /// three scenes and loads MenuScene.
    /// </summary>
    public static void Start(string dataFolder = null, string server = null)
    {
        if (!string.IsNullOrEmpty(dataFolder))
        {
            Directory.CreateDirectory(dataFolder);
            StandIn.persistentDataPath = dataFolder;
            StandIn.dataPath = dataFolder;
        }

        Server = string.IsNullOrEmpty(server) ? null : server.TrimEnd('/');

        SceneManager.RegisterScene("MenuScene", MenuScene.Create);
        SceneManager.RegisterScene("ArcadeScene", ArcadeScene.Create);
        SceneManager.RegisterScene("VersusScene", VersusScene.Create);
        SceneManager.LoadScene("MenuScene");
    }
}
