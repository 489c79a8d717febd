using System;
using System.Collections.Generic;
using System.Linq;
using ProtectedSaveFiles.Basic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// A versus match of two: ANA on gamepad1 (player 0) and BOB on gamepad2 (player 1).
/// </summary>
public abstract class VersusTest : GameTest
{
    protected static Player P(int i) => PlaySessionManager.instance.players[i];

    protected static string[] Lines => Screen.Split('\n').Select(l => l.Trim()).ToArray();

    /// <summary>
    /// Both join the versus lobby and ready up; the match has begun when this returns.
    /// </summary>
    protected void StartVersus(int anasHighestWave = 5)
    {
        SaveProfile("ANA", anasHighestWave);
        SaveProfile("BOB");
        OpenLobby("versus");
        JoinAndReady();
    }

    /// <summary>
    /// ANA's and BOB's pads join the open lobby and ready up; six seconds later they are fighting.
    /// </summary>
    protected static void JoinAndReady()
    {
        Join("gamepad1", "buttonSouth");
        Join("gamepad2", "buttonSouth");
        Run("tap gamepad1 buttonSouth", "tap gamepad2 buttonSouth", "wait 6");
    }

    /// <summary>
    /// Moves the player off the arena (a surfboard first rides and is used up on the way back) and
    /// runs until the KO takes a life; then until a respawned player has landed.
    /// </summary>
    protected static void KnockOut(Player player)
    {
        int lives = player.GetRemainingLivesInVersus();
        while (player.HasActiveSurfboard())
        {
            player.transform.position = new Vector3(30f, 0f, 0f);
            StandIn.Frame();
            player.transform.position = new Vector3(0f, 3f, 0f);
            StandIn.Frame();
        }
        player.transform.position = new Vector3(30f, 0f, 0f);
        for (int i = 0; i < 100 && player.GetRemainingLivesInVersus() == lives; i++)
            StandIn.Frame();
        Assert.Equal(lives - 1, player.GetRemainingLivesInVersus());
        RunLandingClear(2.5f);
    }

    /// <summary>
    /// Runs the game for that long, but a player who respawns lands on the spot farthest from the
    /// others instead of at random (landing on someone knocks them away).
    /// </summary>
    protected static void RunLandingClear(float seconds)
    {
        var moved = new HashSet<Player>();
        for (int frame = 0; frame < seconds / StandIn.step; frame++)
        {
            StandIn.Frame();
            foreach (Player p in PlaySessionManager.instance.players)
            {
                if (p.GetComponent<Animator>().currentState != "monkey-appear")
                    moved.Remove(p);
                else if (moved.Add(p))
                    p.transform.position = Enumerable.Range(0, 8)
                        .Select(i => new Vector2(3f * MathF.Cos(i * MathF.PI / 4f), 3f * MathF.Sin(i * MathF.PI / 4f)))
                        .OrderByDescending(spot => PlaySessionManager.instance.players.Where(o => o != p)
                            .Min(o => Vector2.Distance(spot, o.transform.position)))
                        .First();
            }
        }
    }

    protected static void WinRound(Player loser)
    {
        for (int i = 0; i < 3; i++)
            KnockOut(loser);
    }
}

/// <summary>
/// Versus: rounds, lives, KOs, round wins, the victory screen, a rematch, and the demo's
/// rematch limit (at the intermission); then the lives and round-win rules.
/// </summary>
public class VersusTests : VersusTest
{
    /// <summary>
    /// The player's versus HUD line: name, lives, round wins and placing.
    /// </summary>
    private static string Hud(string name) => Lines.Single(l => l.StartsWith(name + "  Lives"));

    [Fact]
    public void MatchOfRoundsEndsInVictoryThenRematch()
    {
        StartVersus();
        Assert.Contains("FIGHT!", Lines);
        Assert.Equal("ANA  Lives: 3  Wins: 0", Hud("ANA"));

        KnockOut(P(1));
        Assert.Equal("BOB  Lives: 2  Wins: 0  2nd", Hud("BOB"));
        Assert.Contains("x2", Lines);
        KnockOut(P(1));
        KnockOut(P(1));
        Assert.Contains("Round 2", Lines);
        Assert.EndsWith("Wins: 1  1st", Hud("ANA"));
        Assert.Equal("BOB  Lives: 3  Wins: 0  2nd", Hud("BOB"));
        Assert.True(P(1).HasActiveSurfboard()); // the last-placed player gets the surfboard

        WinRound(P(1));
        WinRound(P(1));
        Assert.Contains("ANA wins!", Lines);
        Assert.Equal(2, Lines.Count(l => l == "Ready  Quit"));

        Run("tap gamepad1 buttonSouth", "tap gamepad2 buttonSouth", "wait 1");
        Assert.DoesNotContain("ANA wins!", Lines);
        Assert.Contains("FIGHT!", Lines);
        Assert.StartsWith("ANA  Lives: 3  Wins: 0", Hud("ANA"));
        Assert.StartsWith("BOB  Lives: 3  Wins: 0", Hud("BOB"));
    }

    /// <summary>
    /// The last one standing falls while the round's end waits: no one wins it, and the next round starts.
    /// </summary>
    [Fact]
    public void RoundWithNoOneLeftStartsTheNextRound()
    {
        StartVersus();
        KnockOut(P(0));
        KnockOut(P(0));
        KnockOut(P(1));
        KnockOut(P(1));
        P(1).transform.position = new Vector3(30f, 0f, 0f);
        for (int i = 0; i < 100 && P(1).GetRemainingLivesInVersus() > 0; i++)
            StandIn.Frame();
        P(0).transform.position = new Vector3(30f, 0f, 0f); // BOB is benched; ANA falls while the round's end waits for her
        RunLandingClear(3f);
        Assert.Contains("Round 2", Lines);
        Assert.StartsWith("ANA  Lives: 3  Wins: 0", Hud("ANA"));
        Assert.StartsWith("BOB  Lives: 3  Wins: 0", Hud("BOB"));
        Assert.True(P(0).IsAlive() && P(1).IsAlive());
    }

    [Fact]
    public void DemoRematchesStopAtTheLimitAndReadyLoadsTheMenu()
    {
        SaveProfile("ANA");
        SaveProfile("BOB");
        OpenLobby("versus");
        GameManager.instance.buildType = BuildType.Demo;
        JoinAndReady();

        int permitted = GameManager.instance.permittedVersusGamesInDemo;
        for (int game = 1; game <= permitted; game++)
        {
            Assert.Equal(game, SaveController.Data.demoVersusGamesPlayed);
            for (int round = 0; round < 3; round++)
                WinRound(P(1));
            Assert.Contains("ANA wins!", Lines);
            if (game < permitted)
                Run("tap gamepad1 buttonSouth", "tap gamepad2 buttonSouth", "wait 1");
        }

        Assert.Equal(2, Lines.Count(l => l == "Quit  Quit"));
        Run("tap gamepad2 buttonSouth", "wait 1");
        Assert.Equal("MenuScene", SceneManager.GetSceneAt(0).name);
        SaveController.Load();
        Assert.Equal(permitted, SaveController.Data.demoVersusGamesPlayed);
    }

    [Fact]
    public void BenchedPlayerSitsOutAndHudRanksByWinsThenLives()
    {
        SaveProfile("ANA");
        SaveProfile("BOB");
        SaveProfile("CY");
        OpenLobby("versus");
        Join("gamepad1", "buttonSouth");
        Join("gamepad2", "buttonSouth");
        Join("gamepad3", "buttonSouth");
        Run("tap gamepad1 buttonSouth", "tap gamepad2 buttonSouth", "tap gamepad3 buttonSouth", "wait 6");

        WinRound(P(2));
        KnockOut(P(1));
        Run("wait 3");
        Assert.False(P(2).IsAlive()); // out of lives: not respawned
        Assert.True(P(1).IsAlive());
        Assert.DoesNotContain("Round 2", Lines); // two are left
        Assert.Equal("ANA  Lives: 3  Wins: 0  1st", Hud("ANA"));
        Assert.Equal("BOB  Lives: 2  Wins: 0  2nd", Hud("BOB"));
        Assert.Equal("CY  Lives: 0  Wins: 0  3rd", Hud("CY"));

        KnockOut(P(1));
        KnockOut(P(1));
        Assert.Contains("Round 2", Lines);
        Assert.True(P(2).IsAlive());
        Assert.Equal("ANA  Lives: 3  Wins: 1  1st", Hud("ANA"));
        Assert.StartsWith("CY  Lives: 3  Wins: 0", Hud("CY"));
    }
}
