/*
 * Seeds local highscore boards in the save and global boards on the test server, then reads both
 * back through the menu's highscore overlay. A second test changes every setting, restarts, and
 * checks the values on screen, in the audio mixer and on objects spawned in a game.
 */
using System;
using System.Linq;
using ProtectedSaveFiles.Basic;
using ProtectedSaveFiles.SaveVariables;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu's highscore overlay, settings.
/// </summary>
public class OverlayTests : GameTest
{
    /// <summary>
    /// Makes one name per player, for example LOC1 and LOC2 for prefix LOC and 2 players.
    /// </summary>
    private static string[] Names(string prefix, int players) =>
        Enumerable.Range(1, players).Select(i => prefix + i).ToArray();

    [Fact]
    public void HighscoreOverlayShowsLocalAndGlobalBoards()
    {
        string server = Server.Start(MenuScene.BuildVersion);
        var boards = SaveController.Data.highscoreData;
        Action<HighscoreDataBundle.HighscoreEntryData[]>[] update =
            { boards.UpdateLeaderboard1P, boards.UpdateLeaderboard2P, boards.UpdateLeaderboard3P, boards.UpdateLeaderboard4P };
        // For each team size n, the local board gets one entry scoring 100n and the server gets
        // one global entry scoring 1000n through its add path.
        for (int n = 1; n <= 4; n++)
        {
            update[n - 1](new[] { new HighscoreDataBundle.HighscoreEntryData("1.0.0.0", Names("LOC", n), 100 * n, 0, 0) });
            Server.Get($"{server}YOUR_DREAMLO_PRIVATE_CODE_{n}P/add/{string.Join(",", Names("GLO", n))}/{1000 * n}/1/2/1.0.0.0");
        }
        SaveController.Save();

        StartAtMenu(server);
        Run("click highscores", "wait 1");
        for (int n = 1; n <= 4; n++)
        {
            Run($"click local {n}p");
            // Expected names go through displayedNames on a throwaway entry, so the check follows
            // the game's own joining format instead of hard-coding it.
            Assert.Contains($"#1  {new HighscoreDataBundle.HighscoreEntryData("", Names("LOC", n), 0, 0, 0).displayedNames}  {100 * n}", Screen);
            Run($"click global {n}p", "wait 1");
            string screen = Screen;
            Assert.Contains($"#1  {new HighscoreDataBundle.HighscoreEntryData("", Names("GLO", n), 0, 0, 0).displayedNames}  {1000 * n}", screen);
            Assert.Contains($"#2  {new HighscoreDataBundle.HighscoreEntryData("", Names("LOC", n), 0, 0, 0).displayedNames}  {100 * n}", screen); // uploaded from the local tab
        }
    }

    [Fact]
    public void SettingsAreSavedAndReadBack()
    {
        SaveProfile("ANA");
        StartAtMenu();
        // Each click on a volume row changes it by one step; music shows 75% after a single click.
        Run("click settings", "wait 1", "click music volume", "click mute", "click screenshake", "click inverse aim");
        Run("click sfx volume", "click sfx volume", "click screech volume", "click screech volume", "click screech volume", "click screech volume");
        Assert.Contains("[MUSIC VOLUME]  75%", Screen);

        Restart();
        Run("click settings", "wait 1");
        Assert.Contains("[SCREENSHAKE]  OFF", Screen);
        Assert.Contains("[MUTE]  ON", Screen);
        var mixer = GlobalSfxPlayer.instance.mixer;
        // Mixer volumes are in decibels as 20·log10 of the fraction, so 0.75 gives about -2.5 dB;
        // mute holds the master at -80.
        Assert.True(mixer.GetFloat("MusicVolume", out float music) && Math.Abs(music - 20 * Math.Log10(0.75)) < 0.01);
        Assert.True(mixer.GetFloat("SfxVolume", out float sfx) && Math.Abs(sfx + 6.02) < 0.01); // 50%: about -6 dB
        Assert.True(mixer.GetFloat("ScreechVolume", out float screech) && Math.Abs(screech + 60) < 0.01); // 0%: the -60 dB floor
        Assert.True(mixer.GetFloat("MasterVolume", out float master) && master == -80);

        Run("click back", "wait 1", "click play", "wait 1", "click normal", "wait 1");
        Join("keyboard", "enter");
        // Readying one player and waiting five seconds starts a game, where Build.Get reads the
        // named fields on the spawned impact simulator and player.
        Run("tap keyboard enter", "wait 5");
        Assert.False((bool)Build.Get(UnityEngine.Object.FindObjectOfType<ImpactSimulator>(), "enableScreenshake"));
        Assert.True((bool)Build.Get(UnityEngine.Object.FindObjectOfType<Player>(), "inverseAimDir"));
    }
}
